// Stand-in for Unity's assets (textures, materials, renderers) and the one store of assets keyed by
// project path that the editor stand-in and Resources share.
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>The asset store: project path ("Assets/...") to the object kept there.</summary>
	internal static class Assets
	{
		internal static readonly Dictionary<string, Object> s_Store = new Dictionary<string, Object>();

		internal static void Clear()
		{
			s_Store.Clear();
		}
	}

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}
	}

	public class Material : Object
	{
		public Color color = Color.white;
		public Texture mainTexture;

		public Material(Material source)
		{
			color = source.color;
			mainTexture = source.mainTexture;
			name = source.name;
		}

		public Material()
		{
		}
	}

	public class Renderer : Component
	{
		public bool enabled = true;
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

		public Material material { get { return sharedMaterial; } set { sharedMaterial = value; } }
		public Material[] materials { get { return sharedMaterials; } set { sharedMaterials = value; } }
	}

	public class MeshRenderer : Renderer
	{
	}
}
