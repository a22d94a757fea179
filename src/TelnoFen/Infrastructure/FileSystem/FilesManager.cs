/*
 * Loads the game's files. Each AddLoad... call puts a FileHolder task on the given queue (the
 * default queue when none is given) and returns the holder at once; the file is fetched when the
 * queue reaches the task, and tasks queued after it can read the holder. With useDefaultHosting
 * the path is taken from defaultHosting (the deploy host); without it the path is used as it is
 * (file:///...). A file is fetched once per address and shared by later requests.
 */
using System.Collections.Generic;
using TelnoFen.MagicCraft;

namespace TelnoFen.Infrastructure.FileSystem
{
    public class FilesManager : Singleton
    {
        private readonly Dictionary<string, FileGetter> getters_ = new Dictionary<string, FileGetter>();

        public string defaultHosting = ServerConfig.DEPLOY_BASE_URL;

        public FileHolder AddLoadTask(string path, FileType type, TaskQueue queue = null, bool useDefaultHosting = true)
        {
            string address = useDefaultHosting ? defaultHosting.TrimEnd('/') + "/" + path.TrimStart('/') : path;

            FileGetter getter;
            if (!getters_.TryGetValue(address, out getter))
            {
                getter = new FileGetter(address);
                getters_.Add(address, getter);
            }

            // The queues belong to the running state, so the state's QueueManager is asked each time.
            var holder = new FileHolder(getter, type);
            SingletonManager.Get<QueueManager>().AddTask(holder, queue);
            return holder;
        }

        public FileHolder AddLoadTextTask(string path, TaskQueue queue = null, bool useDefaultHosting = true)
        {
            return AddLoadTask(path, FileType.Text, queue, useDefaultHosting);
        }

        public FileHolder AddLoadAmfArrayTask(string path, TaskQueue queue = null, bool useDefaultHosting = true)
        {
            return AddLoadTask(path, FileType.AmfArray, queue, useDefaultHosting);
        }

        public FileHolder AddLoadBundleTask(string path, TaskQueue queue = null, bool useDefaultHosting = true)
        {
            return AddLoadTask(path, FileType.Bundle, queue, useDefaultHosting);
        }
    }
}
