// Stand-in for Unity's assets (textures, shaders, materials, text), the renderers, Resources, WWW and
// AssetBundle, over one store of assets keyed by project path ("Assets/...") that the editor stand-in
// shares.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine
{
	/// <summary>The asset store: project path to object, each bundle file's objects by name and each prefab instance's prefab; the editor stand-in shares it.</summary>
	internal static class Assets
	{
		internal static readonly Dictionary<string, Object> s_Store = new Dictionary<string, Object>();
		internal static readonly Dictionary<string, Dictionary<string, Object>> s_Bundles = new Dictionary<string, Dictionary<string, Object>>();
		internal static readonly Dictionary<Object, Object> s_Parents = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);

		internal static void Put(string path, Object o) { s_Store[path] = o; }
		internal static Object Get(string path) { Object o; return s_Store.TryGetValue(path, out o) && o ? o : null; }
		internal static bool Remove(string path) { return s_Store.Remove(path) | s_Store.Keys.Where(k => k.StartsWith(path + "/")).ToList().Count(k => s_Store.Remove(k)) > 0; }
		internal static string PathOf(Object o) { return s_Store.Where(p => ReferenceEquals(p.Value, o)).Select(p => p.Key).FirstOrDefault(); }
		internal static Object Load(string file) { return File.Exists(file) ? FromFile(file) : null; }
		internal static void MakeAsset(GameObject go) { Scene.Detach(go); }

		/// <summary>The prefab asset keeps its identity and takes the source's components and children.</summary>
		internal static void Replace(GameObject target, GameObject source)
		{
			foreach (Transform child in target.transform.m_Children.ToArray())
			{
				Scene.DestroyNow(child.gameObject);
			}
			target.m_Components.ForEach(c => c.m_Destroyed = true);
			target.m_Components.Clear();
			target.m_Components.AddRange(source.m_Components);
			target.m_Components.ForEach(c => c.gameObject = target);
			target.transform = source.transform;
			target.layer = source.layer;
			target.tag = source.tag;
			source.m_Components.Clear();
			source.m_Destroyed = true;
		}

		/// <summary>Copies of the objects taken now, each under its asset file name, else its name.</summary>
		internal static void PutBundle(string file, Object[] objects)
		{
			Dictionary<Object, Object> copies = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			Dictionary<string, Object> named = new Dictionary<string, Object>();
			foreach (Object o in objects)
			{
				string path = PathOf(o);
				named[path == null ? o.name : Path.GetFileNameWithoutExtension(path)] = CopyLinked(o, copies);
			}
			s_Bundles[file] = named;
		}

		internal static void Clear()
		{
			s_Store.Clear();
			s_Bundles.Clear();
		}

		/// <summary>A fresh copy of an asset, as loading it again from its file gives; a GameObject copy stays out of the scene.</summary>
		internal static Object Copy(Object o)
		{
			GameObject go = o as GameObject;
			if (go != null)
			{
				GameObject copy = Scene.CloneGameObject(go, null);
				copy.name = go.name;
				Scene.Detach(copy);
				return copy;
			}
			Object asset = o.CloneAsset();
			asset.ResetIdentity(asset);
			return asset;
		}

		internal static string FullPath(string projectPath)
		{
			return Path.GetFullPath(Path.Combine(Directory.GetCurrentDirectory(), projectPath));
		}

		/// <summary>A copy made once per map of copies; a material's textures are copied with it and linked to those copies.</summary>
		internal static Object CopyLinked(Object o, Dictionary<Object, Object> copies)
		{
			Object copy;
			if (!copies.TryGetValue(o, out copy))
			{
				copies[o] = copy = Copy(o);
				if (copy is Material)
				{
					((Material)copy).LinkTextures(t => (Texture)CopyLinked(t, copies));
				}
			}
			return copy;
		}

		/// <summary>An object for a file the code wrote: .txt as TextAsset, .png as Texture2D.</summary>
		internal static Object FromFile(string file)
		{
			string ext = Path.GetExtension(file).ToLowerInvariant();
			Object o = null;
			if (ext == ".txt" || ext == ".xml" || ext == ".bytes")
			{
				o = new TextAsset(File.ReadAllText(file));
			}
			else if (ext == ".png")
			{
				Texture2D t = new Texture2D(2, 2);
				t.LoadImage(File.ReadAllBytes(file));
				o = t;
			}
			if (o != null)
			{
				o.name = Path.GetFileNameWithoutExtension(file);
			}
			return o;
		}
	}

	public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, DXT1 = 10, DXT5 = 12 }

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	public class Texture2D : Texture
	{
		Color[] m_Pixels;
		public TextureFormat format { get; private set; }

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
		{
		}

		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			this.width = width;
			this.height = height;
			this.format = format;
			m_Pixels = Enumerable.Repeat(Color.white, width * height).ToArray();
		}

		public Color[] GetPixels() { return (Color[])m_Pixels.Clone(); }
		/// <summary>
		/// Out-of-range coordinates are always clamped here; Unity clamps or repeats them by the
		/// texture's wrapMode.
		/// </summary>
		public Color GetPixel(int x, int y) { return m_Pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)]; }

		public void SetPixels(Color[] colors)
		{
			if (colors.Length != m_Pixels.Length)
			{
				throw new ArgumentException("SetPixels needs one colour per pixel of the texture.");
			}
			m_Pixels = (Color[])colors.Clone();
		}

		public void Apply() { }
		public void Apply(bool updateMipmaps) { }

		/// <summary>Resizing keeps no content, as Unity's does.</summary>
		public bool Resize(int width, int height)
		{
			this.width = width;
			this.height = height;
			m_Pixels = new Color[width * height];
			return true;
		}

		public void Compress(bool highQuality)
		{
			format = format == TextureFormat.RGB24 ? TextureFormat.DXT1 : TextureFormat.DXT5;
		}

		/// <summary>Packs the textures into this one as an atlas no larger than maximumAtlasSize; each texture's rect in 0..1.</summary>
		public Rect[] PackTextures(Texture2D[] textures, int padding, int maximumAtlasSize)
		{
			int side = 1;
			Rect[] places = null;
			while (side <= 8192 && (places = Shelf(textures, padding, side)) == null)
			{
				side *= 2;
			}
			float scale = side > maximumAtlasSize ? (float)maximumAtlasSize / side : 1f;
			int size = Math.Min(side, maximumAtlasSize);
			int w = 1, h = 1;
			foreach (Rect r in places)
			{
				w = Math.Max(w, Mathf.CeilToInt(r.xMax * scale));
				h = Math.Max(h, Mathf.CeilToInt(r.yMax * scale));
			}
			w = Math.Min(Mathf.NextPowerOfTwo(w), size);
			h = Math.Min(Mathf.NextPowerOfTwo(h), size);
			Resize(w, h);
			Rect[] uv = new Rect[textures.Length];
			for (int i = 0; i < textures.Length; i++)
			{
				Rect p = places[i];
				int px = (int)(p.x * scale), py = (int)(p.y * scale), pw = Math.Max(1, (int)(p.width * scale)), ph = Math.Max(1, (int)(p.height * scale));
				for (int y = 0; y < ph && py + y < h; y++)
				{
					for (int x = 0; x < pw && px + x < w; x++)
					{
						m_Pixels[(py + y) * w + px + x] = textures[i].GetPixel(x * textures[i].width / pw, y * textures[i].height / ph);
					}
				}
				uv[i] = new Rect((float)px / w, (float)py / h, (float)pw / w, (float)ph / h);
			}
			return uv;
		}

		/// <summary>Shelf packing, tallest first, into a square of the given side; null where they don't fit.</summary>
		static Rect[] Shelf(Texture2D[] textures, int padding, int side)
		{
			Rect[] places = new Rect[textures.Length];
			int x = 0, y = 0, shelf = 0;
			foreach (int i in Enumerable.Range(0, textures.Length).OrderByDescending(i => textures[i].height))
			{
				int tw = textures[i].width, th = textures[i].height;
				if (x + tw > side)
				{
					x = 0;
					y += shelf + padding;
					shelf = 0;
				}
				if (tw > side || y + th > side)
				{
					return null;
				}
				places[i] = new Rect(x, y, tw, th);
				x += tw + padding;
				shelf = Math.Max(shelf, th);
			}
			return places;
		}

		/// <summary>A real PNG (8-bit RGBA).</summary>
		public byte[] EncodeToPNG()
		{
			MemoryStream raw = new MemoryStream();
			for (int y = height - 1; y >= 0; y--)
			{
				raw.WriteByte(0);
				for (int x = 0; x < width; x++)
				{
					Color c = m_Pixels[y * width + x];
					foreach (float f in new[] { c.r, c.g, c.b, c.a })
					{
						raw.WriteByte((byte)Mathf.RoundToInt(Mathf.Clamp01(f) * 255f));
					}
				}
			}
			MemoryStream z = new MemoryStream();
			using (ZLibStream zs = new ZLibStream(z, CompressionLevel.Optimal, true))
			{
				raw.Position = 0;
				raw.CopyTo(zs);
			}
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			Chunk(png, "IHDR", BigEndian(width).Concat(BigEndian(height)).Concat(new byte[] { 8, 6, 0, 0, 0 }).ToArray());
			Chunk(png, "IDAT", z.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		/// <summary>Reads an 8-bit RGB or RGBA PNG, as EncodeToPNG writes.</summary>
		public bool LoadImage(byte[] data)
		{
			int pos = 8, channels = 4;
			MemoryStream idat = new MemoryStream();
			while (pos + 8 <= data.Length)
			{
				int len = (data[pos] << 24) | (data[pos + 1] << 16) | (data[pos + 2] << 8) | data[pos + 3];
				string type = System.Text.Encoding.ASCII.GetString(data, pos + 4, 4);
				if (type == "IHDR")
				{
					width = (data[pos + 8] << 24) | (data[pos + 9] << 16) | (data[pos + 10] << 8) | data[pos + 11];
					height = (data[pos + 12] << 24) | (data[pos + 13] << 16) | (data[pos + 14] << 8) | data[pos + 15];
					channels = data[pos + 17] == 2 ? 3 : 4;
				}
				else if (type == "IDAT")
				{
					idat.Write(data, pos + 8, len);
				}
				pos += len + 12;
			}
			idat.Position = 0;
			MemoryStream raw = new MemoryStream();
			using (ZLibStream zs = new ZLibStream(idat, CompressionMode.Decompress))
			{
				zs.CopyTo(raw);
			}
			byte[] bytes = raw.ToArray();
			int stride = width * channels;
			byte[] prev = new byte[stride], line = new byte[stride];
			m_Pixels = new Color[width * height];
			for (int row = 0; row < height; row++)
			{
				int filter = bytes[row * (stride + 1)];
				Array.Copy(bytes, row * (stride + 1) + 1, line, 0, stride);
				for (int i = 0; i < stride; i++)
				{
					int a = i >= channels ? line[i - channels] : 0, b = prev[i], c = i >= channels ? prev[i - channels] : 0;
					int p = a + b - c, pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
					int add = filter == 1 ? a : filter == 2 ? b : filter == 3 ? (a + b) / 2 : filter == 4 ? (pa <= pb && pa <= pc ? a : pb <= pc ? b : c) : 0;
					line[i] = (byte)(line[i] + add);
				}
				for (int x = 0; x < width; x++)
				{
					int o = x * channels;
					m_Pixels[(height - 1 - row) * width + x] = new Color(line[o] / 255f, line[o + 1] / 255f, line[o + 2] / 255f, channels == 4 ? line[o + 3] / 255f : 1f);
				}
				byte[] t = prev;
				prev = line;
				line = t;
			}
			// Always returns true here, and any colour type other than RGB is read as four
			// channels. Unity's LoadImage also takes JPG data and returns false on data it cannot
			// read.
			return true;
		}

		static byte[] BigEndian(int v)
		{
			return new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v };
		}

		static void Chunk(Stream s, string type, byte[] data)
		{
			byte[] head = System.Text.Encoding.ASCII.GetBytes(type);
			s.Write(BigEndian(data.Length), 0, 4);
			s.Write(head, 0, 4);
			s.Write(data, 0, data.Length);
			uint crc = 0xFFFFFFFF;
			foreach (byte b in head.Concat(data))
			{
				crc ^= b;
				for (int k = 0; k < 8; k++)
				{
					crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
				}
			}
			s.Write(BigEndian((int)~crc), 0, 4);
		}

		internal override Object CloneAsset()
		{
			Texture2D t = (Texture2D)base.CloneAsset();
			t.m_Pixels = (Color[])m_Pixels.Clone();
			return t;
		}
	}

	public sealed class TextAsset : Object
	{
		public TextAsset(string text)
		{
			this.text = text;
		}

		public string text { get; private set; }
	}

	/// <summary>Unity's built-in shaders by name, each with the properties it has.</summary>
	public sealed class Shader : Object
	{
		static readonly string[] s_Families = { "Diffuse", "Bumped Diffuse", "Specular", "Bumped Specular", "VertexLit", "Parallax Diffuse", "Parallax Specular", "Decal", "Diffuse Detail" };
		static readonly string[] s_Prefixes = { "", "Transparent/", "Transparent/Cutout/", "Self-Illumin/", "Reflective/", "Legacy Shaders/" };
		static readonly Dictionary<string, Shader> s_Found = new Dictionary<string, Shader>();
		internal string[] m_Properties;

		/// <summary>The one shader of that name, as in Unity.</summary>
		public static Shader Find(string name)
		{
			Shader found;
			if (s_Found.TryGetValue(name, out found))
			{
				return found;
			}
			// Only a name built from one listed prefix and one listed family resolves; any other
			// name gives null here, where Unity also finds the project's own shaders.
			string family = s_Prefixes.Select(p => name.StartsWith(p) ? name.Substring(p.Length) : null).LastOrDefault(f => f != null && s_Families.Contains(f));
			if (family == null)
			{
				return null;
			}
			List<string> props = new List<string> { "_Color", "_MainTex" };
			if (family.Contains("Bumped") || family.Contains("Parallax"))
			{
				props.Add("_BumpMap");
			}
			if (family.Contains("Specular") || family == "VertexLit")
			{
				props.AddRange(new[] { "_SpecColor", "_Shininess" });
			}
			if (name.StartsWith("Reflective/"))
			{
				props.Add("_Cube");
			}
			return s_Found[name] = new Shader { name = name, m_Properties = props.ToArray() };
		}
	}

	public class Material : Object
	{
		Shader m_Shader;
		readonly Dictionary<string, object> m_Values = new Dictionary<string, object>();

		public Material(Shader shader)
		{
			this.shader = shader;
		}

		public Material(Material source)
		{
			m_Shader = source.m_Shader;
			m_Values = new Dictionary<string, object>(source.m_Values);
			name = source.name;
		}

		public Shader shader
		{
			get { return m_Shader; }
			set { m_Shader = value; }
		}

		public bool HasProperty(string propertyName)
		{
			return m_Shader != null && m_Shader.m_Properties.Contains(propertyName);
		}

		T Get<T>(string prop, T fallback)
		{
			object v;
			return m_Values.TryGetValue(prop, out v) ? (T)v : fallback;
		}

		void Put(string prop, object value)
		{
			if (HasProperty(prop))
			{
				m_Values[prop] = value;
			}
		}

		public Color GetColor(string prop) { return Get(prop, prop == "_Color" ? Color.white : Color.clear); }
		public void SetColor(string prop, Color c) { Put(prop, c); }
		public float GetFloat(string prop) { return Get(prop, 0f); }
		public void SetFloat(string prop, float f) { Put(prop, f); }
		public Texture GetTexture(string prop) { return Get<Texture>(prop, null); }
		public void SetTexture(string prop, Texture t) { Put(prop, t); }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

		internal override Object CloneAsset()
		{
			return new Material(this);
		}

		internal void LinkTextures(Func<Texture, Texture> link)
		{
			foreach (KeyValuePair<string, object> pair in m_Values.ToArray())
			{
				if (pair.Value is Texture && (Texture)pair.Value)
				{
					m_Values[pair.Key] = link((Texture)pair.Value);
				}
			}
		}
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public bool castShadows = true;
		public bool receiveShadows = true;
		Material[] m_Materials = new Material[0];

		public Material sharedMaterial
		{
			get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
			set { m_Materials = new Material[] { value }; }
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])m_Materials.Clone(); }
			set { m_Materials = (Material[])value.Clone(); }
		}

		/// <summary>
		/// Both getters return the shared materials; Unity's materials getter instead gives this
		/// renderer its own copies.
		/// </summary>
		public Material[] materials { get { return sharedMaterials; } set { sharedMaterials = value; } }
	}

	public class MeshRenderer : Renderer
	{
	}

	public static class Resources
	{
		/// <summary>An asset under any Resources folder, by its path there without extension: from the store, else from the file.</summary>
		public static Object Load(string path, Type systemTypeInstance)
		{
			foreach (KeyValuePair<string, Object> pair in Assets.s_Store)
			{
				int at = pair.Key.IndexOf("/Resources/" + path + ".", StringComparison.Ordinal);
				if (at >= 0 && pair.Key.IndexOf('/', at + 11 + path.Length) < 0 && pair.Value && systemTypeInstance.IsInstanceOfType(pair.Value))
				{
					return pair.Value;
				}
			}
			string assets = Application.dataPath;
			if (Directory.Exists(assets))
			{
				foreach (string dir in Directory.GetDirectories(assets, "Resources", SearchOption.AllDirectories))
				{
					string dirPart = Path.GetDirectoryName(Path.Combine(dir, path));
					if (!Directory.Exists(dirPart))
					{
						continue;
					}
					foreach (string file in Directory.GetFiles(dirPart, Path.GetFileName(path) + ".*"))
					{
						// Files on disk become objects only for .txt, .xml, .bytes and .png, so
						// other asset kinds in a Resources folder give null here; Unity loads any
						// kind.
						Object o = Assets.FromFile(file);
						if (o != null && systemTypeInstance.IsInstanceOfType(o))
						{
							return o;
						}
					}
				}
			}
			return null;
		}

		public static Object Load(string path) { return Load(path, typeof(Object)); }

		/// <summary>
		/// Does nothing here; Unity unloads assets that nothing references.
		/// </summary>
		public static void UnloadUnusedAssets() { }
	}

	/// <summary>A download of a file:// URL: its data is read at once, and the request is done from the next frame.</summary>
	public sealed class WWW : IAsyncWait, IDisposable
	{
		readonly int m_Frame = Time.frameCount;
		readonly string m_Path;
		readonly byte[] m_Bytes;

		public WWW(string url)
		{
			// Only the URL's local path is looked up on disk, all at once, so an http URL is never
			// fetched as Unity's WWW would.
			m_Path = new Uri(url).LocalPath;
			if (File.Exists(m_Path))
			{
				m_Bytes = File.ReadAllBytes(m_Path);
			}
		}

		public bool isDone { get { return Time.frameCount > m_Frame; } }
		/// <summary>
		/// Stays at 1 even before isDone; Unity's progress rises from 0 as data arrives.
		/// </summary>
		public float progress { get { return 1f; } }
		public int size { get { return m_Bytes == null ? 0 : m_Bytes.Length; } }

		public AssetBundle assetBundle
		{
			get
			{
				Dictionary<string, Object> objects;
				// The bundle is found by the file's full path among those BuildAssetBundle made in
				// this process, not read from the downloaded bytes as in Unity.
				return Assets.s_Bundles.TryGetValue(Path.GetFullPath(m_Path), out objects) ? new AssetBundle(objects) : null;
			}
		}

		public void Dispose() { }
	}

	/// <summary>A bundle file's objects, as the editor's BuildPipeline stored them; each bundle loaded hands out its own copies.</summary>
	public sealed class AssetBundle : Object
	{
		readonly Dictionary<string, Object> m_Objects;
		readonly Dictionary<Object, Object> m_Loaded = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);

		internal AssetBundle(Dictionary<string, Object> objects)
		{
			m_Objects = objects;
		}

		public Object Load(string name, Type type)
		{
			Object o;
			if (m_Destroyed || !m_Objects.TryGetValue(name, out o) || !type.IsInstanceOfType(o))
			{
				return null;
			}
			return Assets.CopyLinked(o, m_Loaded);
		}

		public AssetBundleRequest LoadAsync(string name, Type type)
		{
			// Loads at once, and the request's isDone is always true; Unity's request finishes
			// over later frames.
			return new AssetBundleRequest { asset = Load(name, type) };
		}

		public void Unload(bool unloadAllLoadedObjects)
		{
			// Only marks the bundle destroyed, so later Load calls give null. The argument is
			// ignored, whereas Unity, given true, also destroys the objects already loaded from
			// the bundle.
			m_Destroyed = true;
		}
	}

	public sealed class AssetBundleRequest : YieldInstruction, IAsyncWait
	{
		public Object asset { get; internal set; }
		public bool isDone { get { return true; } }
	}
}
