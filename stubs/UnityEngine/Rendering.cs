// Stand-ins for Unity's renderers, MeshFilter, Material, Shader and textures. Nothing is drawn:
// they keep what is set on them (meshes, materials and their properties, texture sizes).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Component
	{
		Material[] materials_ = new Material[0];

		public Material sharedMaterial
		{
			get { return materials_.Length > 0 ? materials_[0] : null; }
			set { materials_ = new[] { value }; }
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])materials_.Clone(); }
			set { materials_ = value == null ? new Material[0] : (Material[])value.Clone(); }
		}
	}

	public sealed class MeshRenderer : Renderer
	{
	}

	public sealed class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh { get; set; }
	}

	public sealed class MeshFilter : Component
	{
		Mesh mesh_;

		public Mesh sharedMesh
		{
			get { return mesh_; }
			set { mesh_ = value; }
		}
	}

	public sealed class Shader : Object
	{
		/// <summary>
		/// Any name gives a new shader, never null, unlike Unity, which returns null for a shader
		/// it cannot find.
		/// </summary>
		public static Shader Find(string name)
		{
			Shader s = new Shader();
			s.name = name;
			return s;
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

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Vector2 mainTextureOffset { get { return Get("_MainTex_ST_offset", Vector2.zero); } set { properties_["_MainTex_ST_offset"] = value; } }
		public Vector2 mainTextureScale { get { return Get("_MainTex_ST_scale", Vector2.one); } set { properties_["_MainTex_ST_scale"] = value; } }

		T Get<T>(string name, T fallback)
		{
			object v;
			return properties_.TryGetValue(name, out v) && v is T ? (T)v : fallback;
		}
		public void SetFloat(string name, float value) { properties_[name] = value; }
		public void SetColor(string name, Color value) { properties_[name] = value; }
		public Color GetColor(string name) { return Get(name, Color.white); }
		public void SetTexture(string name, Texture value) { properties_[name] = value; }
		public Texture GetTexture(string name) { return Get<Texture>(name, null); }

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
	}

	/// Keeps its size; LoadImage reads a PNG's size from its header.
	public sealed class Texture2D : Texture
	{
		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			this.width = width;
			this.height = height;
			this.format = format;
		}

		public TextureFormat format { get; private set; }

		public bool LoadImage(byte[] data)
		{
			// Only a PNG header is read and only its size is kept, no pixels; JPEG data gives
			// false here, while Unity decodes both formats.
			if (data == null || data.Length < 24 || data[0] != 0x89 || data[1] != (byte)'P')
			{
				return false;
			}
			width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
			height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
			return true;
		}
	}

	public sealed class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			// The pivot argument is ignored and the sprite keeps none, unlike Unity's
			// Sprite.pivot.
			return new Sprite { texture = texture, rect = rect };
		}
	}

	public class TextAsset : Object
	{
		string text_ = "";

		public TextAsset(string text)
		{
			text_ = text ?? "";
		}

		internal TextAsset(string text, byte[] bytes)
		{
			text_ = text;
		}

		public string text { get { return text_; } }
	}

	public sealed class Font : Object
	{
		public Font() { }
	}

	public enum TextureFormat
	{
		RGBA32 = 4
	}
}
