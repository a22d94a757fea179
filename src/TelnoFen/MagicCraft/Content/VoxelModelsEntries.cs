/*
 * One row of the voxel_models table, keyed by id, with a title and a filename.
 */
using DG.Tweening;
using UnityEngine;


namespace TelnoFen.MagicCraft.Content
{
    public class VoxelModelsEntries : ContentItem
    {
        public int id;
        public string title;
        public string filename;


        

        public string GetFullnamePath()
        {
            // Adds the prefix content/voxel_models/, so filename rock.vox gives
            // content/voxel_models/rock.vox.
            return "content/voxel_models/" + filename;
        }


        public override void Deserialize()
        {

            base.Deserialize();

            id = TryGetInt("id");
            intKey = id;

            title = TryGetString("title");
            filename = TryGetString("filename");

            base.Deserialize(); 
        }
    }
}
