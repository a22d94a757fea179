/*
 * Keeps settings objects between runs, one JSON file per type (its public fields) named after the
 * type in Application.persistentDataPath. Get hands out one shared instance per file, read from
 * it on first use (or new when there is none), so every holder sees the others' changes;
 * Save makes the given instance the shared one and writes it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

namespace TelnoFen
{
    public static class PersistanceManager
    {
        private static readonly Dictionary<string, object> loaded_ = new Dictionary<string, object>();
        private static readonly JsonSerializerOptions options_ = new JsonSerializerOptions { IncludeFields = true, WriteIndented = true };

        public static void Get<T>(out T settings) where T : class, new()
        {
            lock (loaded_)
            {
                string path = PathOf(typeof(T));
                object value;
                if (!loaded_.TryGetValue(path, out value))
                {
                    value = Load<T>(path);
                    loaded_[path] = value;
                }
                settings = (T)value;
            }
        }

        public static void Save<T>(T settings) where T : class, new()
        {
            lock (loaded_)
            {
                string path = PathOf(typeof(T));
                loaded_[path] = settings;
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllText(path, JsonSerializer.Serialize(settings, options_));
            }
        }

        private static T Load<T>(string path) where T : class, new()
        {
            if (File.Exists(path))
            {
                try
                {
                    return JsonSerializer.Deserialize<T>(File.ReadAllText(path), options_) ?? new T();
                }
                catch (JsonException e)
                {
                    Log.Warning("Settings file {0} is unreadable: {1}", path, e.Message);
                }
            }
            return new T();
        }

        private static string PathOf(Type type)
        {
            return Path.Combine(Application.persistentDataPath, type.Name + ".json");
        }
    }
}
