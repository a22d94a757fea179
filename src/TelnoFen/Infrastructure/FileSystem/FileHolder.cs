/*
 * One requested file, as a task on a queue: when the queue starts it, the holder waits for its
 * file getter's bytes, decodes them by its FileType (text, AMF array, asset bundle; the bytes are
 * always kept) and then completes, so the tasks queued behind it can read the result.
 */
using System;
using System.IO;
using System.Text;
using Interlace.Amf;
using UnityEngine;

namespace TelnoFen.Infrastructure.FileSystem
{
    public class FileHolder : ITask, IDisposable
    {
        private readonly FileType type_;

        public FileHolder(FileGetter fileGetter, FileType type)
        {
            this.fileGetter = fileGetter;
            type_ = type;
        }

        public FileGetter fileGetter { get; private set; }

        public byte[] loadedBytes { get; private set; }
        public string loadedText { get; private set; }
        public AmfArray loadedAmfArray { get; private set; }
        public AssetBundle loadedAssetBundle { get; private set; }

        public event EventHandler<EventArgs> Completed;

        public void Start()
        {
            fileGetter.Load(Decode);
        }

        /// <summary>
        /// The bundle's main asset: the one named after the bundle file.
        /// </summary>
        public UnityEngine.Object GetBundle()
        {
            return GetBundle<GameObject>();
        }

        public T GetBundle<T>() where T : UnityEngine.Object
        {
            if (loadedAssetBundle == null)
                return null;
            return loadedAssetBundle.LoadAsset<T>(Path.GetFileName(fileGetter.Address));
        }

        public void Dispose()
        {
            loadedBytes = null;
            loadedText = null;
            loadedAmfArray = null;
            loadedAssetBundle = null;
        }

        private void Decode(byte[] bytes)
        {
            loadedBytes = bytes;
            try
            {
                if (type_ == FileType.Text)
                    loadedText = Encoding.UTF8.GetString(bytes);
                else if (type_ == FileType.AmfArray)
                    loadedAmfArray = (AmfArray)AmfReader.Read(bytes);
                else if ((type_ & FileType.IsBundle) != 0)
                    loadedAssetBundle = AssetBundle.LoadFromMemory(bytes);
            }
            catch (Exception e)
            {
                Log.Error("Can't read {0} as {1}: {2}", fileGetter.Address, type_, e.Message);
            }

            if (Completed != null)
                Completed(this, EventArgs.Empty);
        }
    }
}
