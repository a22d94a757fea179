/*
 * Fetches the bytes of one address once: over HTTP, or from disk for a file:/// address, on a
 * worker thread, trying DataStorage.RETRY_COUNT times. The result is handed over on the main
 * thread: Loaded turns true, the waiting holders get the bytes, then Completed is raised. When
 * every try fails the error is logged and shown as ErrorCode.DownloadFile, and the waiting holders
 * stay unfinished.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using TelnoFen.MagicCraft;

namespace TelnoFen.Infrastructure.FileSystem
{
    public class FileGetter
    {
        private static readonly HttpClient http_ = new HttpClient();

        private readonly List<Action<byte[]>> waiting_ = new List<Action<byte[]>>();
        private bool started_;
        private byte[] bytes_;

        public FileGetter(string address)
        {
            Address = address;
        }

        public string Address { get; private set; }
        public bool Loaded { get; private set; }

        public event EventHandler<EventArgs> Completed;

        /// <summary>
        /// Calls done on the main thread with the bytes, in a later frame even when they are
        /// already here. Called on the main thread.
        /// </summary>
        internal void Load(Action<byte[]> done)
        {
            if (Loaded)
            {
                MainThreadPump.Current.Post(() => done(bytes_));
                return;
            }

            waiting_.Add(done);
            if (started_)
                return;

            started_ = true;
            var pump = MainThreadPump.Current;
            Task.Run(() => Fetch(pump));
        }

        private async Task Fetch(MainThreadPump pump)
        {
            Exception error = null;
            for (int attempt = 0; attempt < DataStorage.RETRY_COUNT; attempt++)
            {
                try
                {
                    byte[] bytes = Address.StartsWith("file://", StringComparison.OrdinalIgnoreCase)
                        ? File.ReadAllBytes(Address.Substring("file://".Length))
                        : await http_.GetByteArrayAsync(Address);
                    pump.Post(() => Finish(bytes));
                    return;
                }
                catch (Exception e)
                {
                    error = e;
                    await Task.Delay(500);
                }
            }
            pump.Post(() => Fail(error));
        }

        private void Finish(byte[] bytes)
        {
            bytes_ = bytes;
            Loaded = true;
            Log.Info("Loaded {0} ({1} bytes)", Address, bytes.Length);

            var waiting = waiting_.ToArray();
            waiting_.Clear();
            foreach (var done in waiting)
                done(bytes);

            if (Completed != null)
                Completed(this, EventArgs.Empty);
        }

        private void Fail(Exception error)
        {
            // A later Load tries again.
            started_ = false;
            Log.Error("Can't load {0}: {1}", Address, error.Message);

            DialogueManager dialogueManager;
            if (SingletonManager.TryGet(out dialogueManager))
                dialogueManager.HandleError(ErrorCode.DownloadFile, " " + Address);
        }
    }
}
