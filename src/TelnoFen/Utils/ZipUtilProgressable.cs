/*
 * Extracts a zip archive held in memory into a folder on a worker thread. Progress is the share of
 * entries done; Completed or ErrorHappened is raised on the main thread in a later frame, so
 * handlers attached right after ExtractFile still hear it. ExtractFile is called on the main
 * thread.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Threading.Tasks;
using TelnoFen.Infrastructure;
using TelnoFen.Infrastructure.FileSystem;

namespace TelnoFen.Utils
{
    public class ZipUtilProgressable : IProgressable
    {
        private volatile float progress_;

        public ZipUtilProgressable()
        {
        }

        public float Progress { get { return progress_; } }

        public event EventHandler<ProgressEventArguments> Progressed;
        public event EventHandler<EventArgs> Completed;
        public event EventHandler<ErrorEventArguments> ErrorHappened;

        public void ExtractFile(byte[] data, string destination)
        {
            var pump = MainThreadPump.Current;
            Task.Run(() =>
            {
                try
                {
                    using (var archive = new ZipArchive(new MemoryStream(data), ZipArchiveMode.Read))
                    {
                        string root = Path.GetFullPath(destination);
                        int done = 0;
                        foreach (var entry in archive.Entries)
                        {
                            string target = Path.GetFullPath(Path.Combine(root, entry.FullName));
                            if (!target.StartsWith(root, StringComparison.Ordinal))
                                throw new IOException("Zip entry outside the destination: " + entry.FullName);

                            if (entry.FullName.EndsWith("/"))
                            {
                                Directory.CreateDirectory(target);
                            }
                            else
                            {
                                Directory.CreateDirectory(Path.GetDirectoryName(target));
                                entry.ExtractToFile(target, true);
                            }
                            progress_ = (float)++done / archive.Entries.Count;
                        }
                    }
                    progress_ = 1f;
                    pump.Post(() =>
                    {
                        if (Progressed != null)
                            Progressed(this, new ProgressEventArguments(1f));
                        if (Completed != null)
                            Completed(this, EventArgs.Empty);
                    });
                }
                catch (Exception e)
                {
                    pump.Post(() =>
                    {
                        if (ErrorHappened != null)
                            ErrorHappened(this, new ErrorEventArguments(e.Message, -1));
                    });
                }
            });
        }
    }
}
