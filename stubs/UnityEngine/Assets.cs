// Stand-ins for Unity's Resources and AssetBundle. Art and prefabs are not in the repository, so
// both hand out blank placeholders (a placeholder prefab for GameObject, blank textures, materials,
// fonts, clips...) unless the host or a test registered a real asset with Resources.Register; a
// prefab described by <dataPath>/Resources/<path>.prefab.json is built from that file (see
// Placeholders.cs). A bundle made from zip bytes holds one asset per entry (a TextAsset gets the
// entry's text; an entry <name>.prefab.json describes the prefab <name> the same way).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly Dictionary<string, Object> registered_ = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
		static readonly Dictionary<string, Object> placeholders_ = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

		/// Makes Load(path) return this asset (for the host and tests).
		public static void Register(string path, Object asset) { registered_[path] = asset; }

		/// <summary>
		/// Unity's untyped Load finds an asset of any type and gives null when there is none,
		/// whereas this stub asks for a GameObject and hands out a placeholder.
		/// </summary>
		public static Object Load(string path) { return Load(path, typeof(GameObject)); }

		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

		public static Object Load(string path, Type systemTypeInstance)
		{
			Object asset;
			if (registered_.TryGetValue(path, out asset) && asset != null && systemTypeInstance.IsInstanceOfType(asset))
			{
				return asset;
			}
			if (asset is GameObject && typeof(Component).IsAssignableFrom(systemTypeInstance))
			{
				return ((GameObject)asset).GetComponent(systemTypeInstance);
			}
			string key = systemTypeInstance.FullName + ":" + path;
			if (!placeholders_.TryGetValue(key, out asset) || asset == null)
			{
				string file = Path.Combine(Application.dataPath, "Resources", path + ".prefab.json");
				if ((systemTypeInstance == typeof(GameObject) || typeof(Component).IsAssignableFrom(systemTypeInstance)) && File.Exists(file))
				{
					GameObject prefab = Placeholders.CreatePrefab(Path.GetFileName(path), File.ReadAllText(file));
					asset = systemTypeInstance == typeof(GameObject) ? prefab : prefab.GetComponent(systemTypeInstance);
				}
				else
				{
					asset = Placeholders.CreateAsset(systemTypeInstance, Path.GetFileName(path));
				}
				placeholders_[key] = asset;
			}
			return asset;
		}

		/// <summary>
		/// Only registered assets whose path starts with the given text are found, whereas Unity
		/// loads every asset in that Resources folder.
		/// </summary>
		public static T[] LoadAll<T>(string path) where T : Object
		{
			List<T> list = new List<T>();
			foreach (KeyValuePair<string, Object> pair in registered_)
			{
				if (pair.Key.StartsWith(path, StringComparison.OrdinalIgnoreCase) && pair.Value is T)
				{
					list.Add((T)pair.Value);
				}
			}
			return list.ToArray();
		}

		/// <summary>
		/// The asset is loaded before the request is returned, whereas Unity loads it over later
		/// frames.
		/// </summary>
		public static ResourceRequest LoadAsync<T>(string path) where T : Object { return new ResourceRequest { asset = Load<T>(path) }; }

		public static ResourceRequest LoadAsync(string path) { return new ResourceRequest { asset = Load(path) }; }

		/// <summary>
		/// Does nothing, whereas Unity frees the asset's memory.
		/// </summary>
		public static void UnloadAsset(Object assetToUnload) { }

		/// <summary>
		/// Nothing is unloaded, whereas Unity frees assets that nothing references.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }

		internal static void Reset()
		{
			registered_.Clear();
			placeholders_.Clear();
		}
	}

	public sealed class ResourceRequest : AsyncOperation
	{
		public Object asset { get; internal set; }
	}

	public sealed class AssetBundleCreateRequest : AsyncOperation
	{
		public AssetBundle assetBundle { get; internal set; }
	}

	public sealed class AssetBundleRequest : AsyncOperation
	{
		public Object asset { get; internal set; }
	}

	public sealed class AssetBundle : Object
	{
		readonly Dictionary<string, byte[]> entries_ = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);
		readonly Dictionary<string, Object> loaded_ = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

		AssetBundle() { }

		/// Zip bytes: one asset per entry; anything else: an empty bundle (every asset a placeholder).
		public static AssetBundle LoadFromMemory(byte[] binary)
		{
			AssetBundle bundle = new AssetBundle();
			// Bytes that are not a zip give an empty bundle, whereas Unity gives null for data
			// that is not a bundle.
			if (binary != null && binary.Length >= 4 && binary[0] == 'P' && binary[1] == 'K')
			{
				try
				{
					using (ZipArchive zip = new ZipArchive(new MemoryStream(binary), ZipArchiveMode.Read))
					{
						foreach (ZipArchiveEntry e in zip.Entries)
						{
							if (e.FullName.EndsWith("/"))
							{
								continue;
							}
							MemoryStream ms = new MemoryStream();
							using (Stream s = e.Open())
							{
								s.CopyTo(ms);
							}
							bundle.entries_[e.FullName] = ms.ToArray();
						}
					}
				}
				catch (InvalidDataException)
				{
					bundle.entries_.Clear();
				}
			}
			return bundle;
		}

		/// <summary>
		/// The crc is ignored, whereas Unity fails the load when the checksum does not match.
		/// </summary>
		public static AssetBundle LoadFromMemory(byte[] binary, uint crc) { return LoadFromMemory(binary); }

		public static AssetBundleCreateRequest LoadFromMemoryAsync(byte[] binary) { return new AssetBundleCreateRequest { assetBundle = LoadFromMemory(binary) }; }

		public static AssetBundle LoadFromFile(string path) { return File.Exists(path) ? LoadFromMemory(File.ReadAllBytes(path)) : null; }

		public static AssetBundleCreateRequest LoadFromFileAsync(string path) { return new AssetBundleCreateRequest { assetBundle = LoadFromFile(path) }; }

		/// The entry for an asset name: its full path, its file name, or its name without extension.
		byte[] Entry(string name)
		{
			byte[] data;
			if (entries_.TryGetValue(name, out data))
			{
				return data;
			}
			foreach (KeyValuePair<string, byte[]> pair in entries_)
			{
				string file = Path.GetFileName(pair.Key);
				if (string.Equals(file, name, StringComparison.OrdinalIgnoreCase) || string.Equals(Path.GetFileNameWithoutExtension(file), name, StringComparison.OrdinalIgnoreCase) || string.Equals(file, Path.GetFileName(name), StringComparison.OrdinalIgnoreCase))
				{
					return pair.Value;
				}
			}
			return null;
		}

		public bool Contains(string name) { return Entry(name) != null; }

		public string[] GetAllAssetNames() { return new List<string>(entries_.Keys).ToArray(); }

		public T LoadAsset<T>(string name) where T : Object { return (T)LoadAsset(name, typeof(T)); }

		public Object LoadAsset(string name) { return LoadAsset(name, typeof(Object)); }

		public Object LoadAsset(string name, Type type)
		{
			string key = type.FullName + ":" + name;
			Object asset;
			if (loaded_.TryGetValue(key, out asset) && asset != null)
			{
				return asset;
			}
			byte[] data = Entry(name);
			string assetName = Path.GetFileNameWithoutExtension(name);
			if (type == typeof(Object))
			{
				type = data != null && LooksLikeText(data) ? typeof(TextAsset) : typeof(GameObject);
			}
			byte[] described;
			if (type == typeof(GameObject) && entries_.TryGetValue(Path.GetFileName(name) + ".prefab.json", out described))
			{
				asset = Placeholders.CreatePrefab(assetName, Encoding.UTF8.GetString(described));
			}
			else if (data != null && type.IsAssignableFrom(typeof(TextAsset)))
			{
				asset = new TextAsset(Encoding.UTF8.GetString(data), data);
				asset.name = assetName;
			}
			else
			{
				asset = Placeholders.CreateAsset(type, assetName);
				if (data != null && asset is Texture2D)
				{
					((Texture2D)asset).LoadImage(data);
				}
			}
			loaded_[key] = asset;
			return asset;
		}

		public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object { return new AssetBundleRequest { asset = LoadAsset<T>(name) }; }

		public T[] LoadAllAssets<T>() where T : Object
		{
			List<T> list = new List<T>();
			foreach (string n in entries_.Keys)
			{
				list.Add(LoadAsset<T>(n));
			}
			return list.ToArray();
		}

		static bool LooksLikeText(byte[] data)
		{
			for (int i = 0; i < Math.Min(data.Length, 4096); i++)
			{
				if (data[i] == 0)
				{
					return false;
				}
			}
			return true;
		}

		public void Unload(bool unloadAllLoadedObjects)
		{
			if (unloadAllLoadedObjects)
			{
				foreach (Object o in loaded_.Values)
				{
					Destroy(o);
				}
			}
			loaded_.Clear();
			destroyed_ = true;
		}
	}
}
