// Stand-ins for Unity's renderers, MeshFilter, Material, Shader and textures. Nothing is drawn:
// they keep what is set on them (meshes, materials and their properties, texture sizes/pixels).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Component
	{
		Material[] materials_ = new Material[0];
		bool instanced_;

		public bool enabled { get; set; } = true;
		public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }
		public bool receiveShadows { get; set; } = true;
		public int sortingOrder { get; set; }
		public string sortingLayerName { get; set; } = "Default";
		public UnityEngine.Rendering.ShadowCastingMode shadowCastingMode { get; set; } = UnityEngine.Rendering.ShadowCastingMode.On;

		public Material sharedMaterial
		{
			get { return materials_.Length > 0 ? materials_[0] : null; }
			set { materials_ = new[] { value }; instanced_ = false; }
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])materials_.Clone(); }
			set { materials_ = value == null ? new Material[0] : (Material[])value.Clone(); instanced_ = false; }
		}

		/// The renderer's own copy of its first material (made on first use, as Unity does).
		public Material material
		{
			get { InstanceMaterials(); return sharedMaterial; }
			set { sharedMaterial = value; instanced_ = true; }
		}

		public Material[] materials
		{
			get { InstanceMaterials(); return sharedMaterials; }
			set { sharedMaterials = value; instanced_ = true; }
		}

		void InstanceMaterials()
		{
			if (instanced_)
			{
				return;
			}
			instanced_ = true;
			for (int i = 0; i < materials_.Length; i++)
			{
				if (materials_[i] != null)
				{
					materials_[i] = new Material(materials_[i]);
					materials_[i].name += " (Instance)";
				}
			}
		}

		/// World-space bounds of the mesh shown by this renderer.
		public virtual Bounds bounds
		{
			get
			{
				MeshFilter mf = gameObject.FindComponent(typeof(MeshFilter)) as MeshFilter;
				return Physics.WorldBounds(transform, mf != null && mf.sharedMesh != null ? mf.sharedMesh.bounds : new Bounds());
			}
		}
	}

	public sealed class MeshRenderer : Renderer
	{
	}

	public sealed class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh { get; set; }
		public Transform rootBone { get; set; }
		public Transform[] bones { get; set; } = new Transform[0];

		public override Bounds bounds
		{
			get { return Physics.WorldBounds(transform, sharedMesh != null ? sharedMesh.bounds : new Bounds()); }
		}
	}

	public sealed class MeshFilter : Component
	{
		Mesh mesh_;

		public Mesh sharedMesh
		{
			get { return mesh_; }
			set { mesh_ = value; }
		}

		/// The filter's mesh; made on first use when there is none.
		public Mesh mesh
		{
			get
			{
				if (mesh_ == null)
				{
					mesh_ = new Mesh();
				}
				return mesh_;
			}
			set { mesh_ = value; }
		}
	}

	public sealed class Shader : Object
	{
		static readonly Dictionary<string, int> ids_ = new Dictionary<string, int>();

		public static Shader Find(string name)
		{
			Shader s = new Shader();
			s.name = name;
			return s;
		}

		public static int PropertyToID(string name)
		{
			lock (ids_)
			{
				int id;
				if (!ids_.TryGetValue(name, out id))
				{
					id = ids_.Count + 1;
					ids_[name] = id;
				}
				return id;
			}
		}

		internal static string NameOf(int id)
		{
			lock (ids_)
			{
				foreach (KeyValuePair<string, int> pair in ids_)
				{
					if (pair.Value == id)
					{
						return pair.Key;
					}
				}
				return "#" + id;
			}
		}
	}

	/// Keeps its properties by name (color = "_Color", mainTexture = "_MainTex").
	public class Material : Object
	{
		Dictionary<string, object> properties_ = new Dictionary<string, object>();

		public Material(Shader shader)
		{
			this.shader = shader;
			name = shader != null ? shader.name : "";
		}

		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			renderQueue = source.renderQueue;
			properties_ = new Dictionary<string, object>(source.properties_);
		}

		public Shader shader { get; set; }
		public int renderQueue { get; set; } = 2000;
		public string[] shaderKeywords { get; set; } = new string[0];

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Vector2 mainTextureOffset { get { return Get("_MainTex_ST_offset", Vector2.zero); } set { properties_["_MainTex_ST_offset"] = value; } }
		public Vector2 mainTextureScale { get { return Get("_MainTex_ST_scale", Vector2.one); } set { properties_["_MainTex_ST_scale"] = value; } }

		T Get<T>(string name, T fallback)
		{
			object v;
			return properties_.TryGetValue(name, out v) && v is T ? (T)v : fallback;
		}

		public bool HasProperty(string name) { return true; }
		public bool HasProperty(int nameID) { return true; }
		public void SetFloat(string name, float value) { properties_[name] = value; }
		public void SetFloat(int nameID, float value) { SetFloat(Shader.NameOf(nameID), value); }
		public float GetFloat(string name) { return Get(name, 0f); }
		public float GetFloat(int nameID) { return GetFloat(Shader.NameOf(nameID)); }
		public void SetInt(string name, int value) { properties_[name] = (float)value; }
		public int GetInt(string name) { return (int)Get(name, 0f); }
		public void SetColor(string name, Color value) { properties_[name] = value; }
		public void SetColor(int nameID, Color value) { SetColor(Shader.NameOf(nameID), value); }
		public Color GetColor(string name) { return Get(name, Color.white); }
		public void SetVector(string name, Vector4 value) { properties_[name] = value; }
		public Vector4 GetVector(string name) { return Get(name, Vector4.zero); }
		public void SetTexture(string name, Texture value) { properties_[name] = value; }
		public void SetTexture(int nameID, Texture value) { SetTexture(Shader.NameOf(nameID), value); }
		public Texture GetTexture(string name) { return Get<Texture>(name, null); }
		public void EnableKeyword(string keyword) { }
		public void DisableKeyword(string keyword) { }
		public void CopyPropertiesFromMaterial(Material mat) { properties_ = new Dictionary<string, object>(mat.properties_); }

		internal override Object CloneAsset()
		{
			Material m = (Material)base.CloneAsset();
			m.properties_ = new Dictionary<string, object>(properties_);
			return m;
		}
	}

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
		public TextureWrapMode wrapMode { get; set; }
		public int anisoLevel { get; set; } = 1;
		public float mipMapBias { get; set; }
	}

	/// Keeps its size and pixels (white until set); LoadImage reads a PNG's size from its header.
	public sealed class Texture2D : Texture
	{
		Color32[] pixels_;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			this.width = width;
			this.height = height;
			this.format = format;
		}

		public Texture2D(int width, int height, TextureFormat format, bool mipmap, bool linear) : this(width, height, format, mipmap) { }

		public TextureFormat format { get; private set; }
		public int mipmapCount { get { return 1; } }

		public static Texture2D whiteTexture { get { return new Texture2D(4, 4); } }
		public static Texture2D blackTexture
		{
			get
			{
				Texture2D t = new Texture2D(4, 4);
				t.SetPixels32(new Color32[16]);
				return t;
			}
		}

		Color32[] Pixels
		{
			get
			{
				if (pixels_ == null || pixels_.Length != width * height)
				{
					pixels_ = new Color32[width * height];
					for (int i = 0; i < pixels_.Length; i++)
					{
						pixels_[i] = new Color32(255, 255, 255, 255);
					}
				}
				return pixels_;
			}
		}

		public Color GetPixel(int x, int y) { return Pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)]; }
		public void SetPixel(int x, int y, Color color) { if (x >= 0 && y >= 0 && x < width && y < height) Pixels[y * width + x] = color; }
		public Color[] GetPixels() { return Array.ConvertAll(Pixels, c => (Color)c); }
		public void SetPixels(Color[] colors) { pixels_ = Array.ConvertAll(colors, c => (Color32)c); }
		public Color32[] GetPixels32() { return (Color32[])Pixels.Clone(); }
		public void SetPixels32(Color32[] colors) { pixels_ = (Color32[])colors.Clone(); }
		public void Apply() { }
		public void Apply(bool updateMipmaps) { }
		public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }

		public bool Resize(int width, int height)
		{
			this.width = width;
			this.height = height;
			pixels_ = null;
			return true;
		}

		public bool LoadImage(byte[] data)
		{
			if (data == null || data.Length < 24 || data[0] != 0x89 || data[1] != (byte)'P')
			{
				return false;
			}
			width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
			height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
			pixels_ = null;
			return true;
		}

		public byte[] EncodeToPNG() { return new byte[0]; }

		internal override Object CloneAsset()
		{
			Texture2D t = (Texture2D)base.CloneAsset();
			t.pixels_ = pixels_ == null ? null : (Color32[])pixels_.Clone();
			return t;
		}
	}

	public sealed class RenderTexture : Texture
	{
		public RenderTexture(int width, int height, int depth)
		{
			this.width = width;
			this.height = height;
		}

		public static RenderTexture active { get; set; }
		public bool Create() { return true; }
		public void Release() { }
	}

	public sealed class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			return new Sprite { texture = texture, rect = rect };
		}
	}

	public class TextAsset : Object
	{
		string text_ = "";
		byte[] bytes_ = new byte[0];

		public TextAsset() { }

		public TextAsset(string text)
		{
			text_ = text ?? "";
			bytes_ = System.Text.Encoding.UTF8.GetBytes(text_);
		}

		internal TextAsset(string text, byte[] bytes)
		{
			text_ = text;
			bytes_ = bytes;
		}

		public string text { get { return text_; } }
		public byte[] bytes { get { return bytes_; } }

		public override string ToString() { return text_; }
	}

	public sealed class Font : Object
	{
		public Font() { }
		public Font(string name) { this.name = name; }

		public Material material { get; set; }
		public int fontSize { get { return 16; } }
		public bool dynamic { get { return true; } }
	}

	public enum FilterMode
	{
		Point = 0,
		Bilinear = 1,
		Trilinear = 2
	}

	public enum TextureWrapMode
	{
		Repeat = 0,
		Clamp = 1,
		Mirror = 2,
		MirrorOnce = 3
	}

	public enum TextureFormat
	{
		Alpha8 = 1,
		ARGB4444 = 2,
		RGB24 = 3,
		RGBA32 = 4,
		ARGB32 = 5,
		RGB565 = 7,
		DXT1 = 10,
		DXT5 = 12,
		BGRA32 = 14
	}
}

namespace UnityEngine.Rendering
{
	public enum ShadowCastingMode
	{
		Off = 0,
		On = 1,
		TwoSided = 2,
		ShadowsOnly = 3
	}
}
