/*
 * One row of the textures table, keyed by id; Deserialize fills only title, filename and the int
 * flags from the data.
 */
using DG.Tweening;
using UnityEngine;
using TelnoFen.Infrastructure.FileSystem;


namespace TelnoFen.MagicCraft.Content
{
    public class TexturesEntries : ContentItem
    {
        public int id;
        public string title;
        public string filename;
        public int flags;

        /// <summary>
        /// asset, file, textureAsset, atlasX and atlasY are never set in this class; they stay null
        /// or zero until other code assigns them.
        /// </summary>
        public Texture2D asset;
        public FileHolder file;
        public Texture textureAsset;

        public float atlasX;
        public float atlasY;

        

        public string GetFullnamePath()
        {
            // Adds the prefix content/textures/, so filename grass.png gives
            // content/textures/grass.png.
            return "content/textures/" + filename;
        }


        public override void Deserialize()
        {

            base.Deserialize();

            id = TryGetInt("id");
            intKey = id;

            title = TryGetString("title");
            filename = TryGetString("filename");
            flags = TryGetInt("flags");

            base.Deserialize(); 
        }
    }
}
