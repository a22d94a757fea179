/*
 * Extracts a zip, held as loaded bytes in a FileHolder, into a folder under
 * Application.persistentDataPath named after the zip file and the given directory. Progress is
 * reported each frame until the extraction completes or fails. The destination is computed in the
 * constructor and exposed as Destination.
 */
using System;
using System.IO;
using TelnoFen.Infrastructure;
using TelnoFen.Infrastructure.FileSystem;
using TelnoFen.Utils;
using UnityEngine;

namespace TelnoFen.MagicCraft.GameStates
    {
    public class UnzipTask : ProgressableTask
        {
        FileHolder fileHolder_;
        UnityEvent unityEvent_;
        ZipUtilProgressable zip_;

        public string Destination { get; private set; }

        public UnzipTask(string directory, FileHolder fileHolder)
            {
            this.zip_ = new ZipUtilProgressable();

            this.fileHolder_ = fileHolder;
            string zipName = Path.GetFileNameWithoutExtension(fileHolder_.fileGetter.Address);
            // The zip name comes first; for example, address ".../assets.zip" with directory
            // "maps" gives persistentDataPath/assets/maps.
            string dir = Path.Combine(zipName, directory);

            string root = Application.persistentDataPath;
            this.Destination = Path.Combine(root, dir);
            }

        public override void Start()
            {
            Log.Info("UnzipTask to directory {0}", Destination);

            byte[] data = fileHolder_.loadedBytes;

            // An existing folder counts as already extracted; a failed extraction deletes its
            // folder, so the next start extracts again.
            if (Directory.Exists(Destination))
                {
                Complete();
                }
            else
                {
                SingletonManager.Get<UnityEvent>(out unityEvent_);
                // Progress is polled each frame while extraction runs and the subscription is
                // dropped when it ends.
                unityEvent_.Subscribe(UnityEventType.Update, Report);

                IOUtils.DeleteDirectory(Destination);
                Directory.CreateDirectory(Destination);

                zip_.ExtractFile(data, Destination);

                zip_.Completed += HandleZipCompleted;
                zip_.ErrorHappened += HandleError;
                }
            }

        private void HandleZipCompleted(object sender, EventArgs e)
            {
            unityEvent_.Unsubscribe(UnityEventType.Update, Report);
            Complete();
            }

        private void HandleError(object sender, ErrorEventArguments e)
            {
            unityEvent_.Unsubscribe(UnityEventType.Update, Report);
            IOUtils.DeleteDirectory(Destination);
            // The partial folder is removed before the task ends with error code -1.
            CompleteWithError(e.Message, -1);
            }

        private void Report()
            {
            ReportProgress(zip_.Progress);
            }
        }
    }
