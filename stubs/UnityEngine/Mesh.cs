// Stand-in for Unity's mesh types (Matrix4x4, Mesh, BoneWeight, CombineInstance, MeshFilter,
// SkinnedMeshRenderer, MeshCollider), with the data and maths the callers rely on.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public struct Matrix4x4
	{
		public float m00, m10, m20, m30, m01, m11, m21, m31, m02, m12, m22, m32, m03, m13, m23, m33;

		public float this[int row, int column]
		{
			get { return this[row + column * 4]; }
			set { this[row + column * 4] = value; }
		}

		public float this[int index]
		{
			get
			{
				switch (index)
				{
					case 0: return m00; case 1: return m10; case 2: return m20; case 3: return m30;
					case 4: return m01; case 5: return m11; case 6: return m21; case 7: return m31;
					case 8: return m02; case 9: return m12; case 10: return m22; case 11: return m32;
					case 12: return m03; case 13: return m13; case 14: return m23; case 15: return m33;
					default: throw new IndexOutOfRangeException("A 4x4 matrix has no element " + index + ".");
				}
			}
			set
			{
				switch (index)
				{
					case 0: m00 = value; break; case 1: m10 = value; break; case 2: m20 = value; break; case 3: m30 = value; break;
					case 4: m01 = value; break; case 5: m11 = value; break; case 6: m21 = value; break; case 7: m31 = value; break;
					case 8: m02 = value; break; case 9: m12 = value; break; case 10: m22 = value; break; case 11: m32 = value; break;
					case 12: m03 = value; break; case 13: m13 = value; break; case 14: m23 = value; break; case 15: m33 = value; break;
					default: throw new IndexOutOfRangeException("A 4x4 matrix has no element " + index + ".");
				}
			}
		}

		public static Matrix4x4 zero { get { return new Matrix4x4(); } }
		public static Matrix4x4 identity { get { return new Matrix4x4 { m00 = 1f, m11 = 1f, m22 = 1f, m33 = 1f }; } }

		public Vector4 GetColumn(int i) { return new Vector4(this[0, i], this[1, i], this[2, i], this[3, i]); }
		public Vector4 GetRow(int i) { return new Vector4(this[i, 0], this[i, 1], this[i, 2], this[i, 3]); }

		public void SetColumn(int i, Vector4 v)
		{
			this[0, i] = v.x;
			this[1, i] = v.y;
			this[2, i] = v.z;
			this[3, i] = v.w;
		}

		public static Matrix4x4 operator *(Matrix4x4 a, Matrix4x4 b)
		{
			Matrix4x4 r = new Matrix4x4();
			for (int i = 0; i < 4; i++)
			{
				for (int j = 0; j < 4; j++)
				{
					r[i, j] = a[i, 0] * b[0, j] + a[i, 1] * b[1, j] + a[i, 2] * b[2, j] + a[i, 3] * b[3, j];
				}
			}
			return r;
		}

		public static Vector4 operator *(Matrix4x4 m, Vector4 v)
		{
			return new Vector4(Vector4Dot(m.GetRow(0), v), Vector4Dot(m.GetRow(1), v), Vector4Dot(m.GetRow(2), v), Vector4Dot(m.GetRow(3), v));
		}

		static float Vector4Dot(Vector4 a, Vector4 b) { return a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w; }

		public Vector3 MultiplyPoint(Vector3 p)
		{
			Vector4 r = this * new Vector4(p.x, p.y, p.z, 1f);
			// A zero w is replaced by 1 in this stub, so the point comes back undivided; Unity
			// divides by w as it is, giving infinite or NaN components.
			float w = r.w == 0f ? 1f : r.w;
			return new Vector3(r.x / w, r.y / w, r.z / w);
		}

		public Vector3 MultiplyPoint3x4(Vector3 p)
		{
			Vector4 r = this * new Vector4(p.x, p.y, p.z, 1f);
			return new Vector3(r.x, r.y, r.z);
		}

		public Vector3 MultiplyVector(Vector3 v)
		{
			Vector4 r = this * new Vector4(v.x, v.y, v.z, 0f);
			return new Vector3(r.x, r.y, r.z);
		}

		public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
		{
			Matrix4x4 m = identity;
			m.SetColumn(0, (Vector4)(q * new Vector3(s.x, 0f, 0f)));
			m.SetColumn(1, (Vector4)(q * new Vector3(0f, s.y, 0f)));
			m.SetColumn(2, (Vector4)(q * new Vector3(0f, 0f, s.z)));
			m.SetColumn(3, new Vector4(pos.x, pos.y, pos.z, 1f));
			return m;
		}

		public Matrix4x4 transpose
		{
			get
			{
				Matrix4x4 r = new Matrix4x4();
				for (int i = 0; i < 4; i++)
				{
					for (int j = 0; j < 4; j++)
					{
						r[i, j] = this[j, i];
					}
				}
				return r;
			}
		}

		/// <summary>Gauss-Jordan inverse; zero for a singular matrix, as Unity returns.</summary>
		public Matrix4x4 inverse
		{
			get
			{
				double[,] a = new double[4, 8];
				for (int i = 0; i < 4; i++)
				{
					for (int j = 0; j < 4; j++)
					{
						a[i, j] = this[i, j];
					}
					a[i, i + 4] = 1.0;
				}
				for (int c = 0; c < 4; c++)
				{
					int p = c;
					for (int r = c + 1; r < 4; r++)
					{
						if (Math.Abs(a[r, c]) > Math.Abs(a[p, c]))
						{
							p = r;
						}
					}
					if (Math.Abs(a[p, c]) < 1e-12)
					{
						return zero;
					}
					for (int j = 0; j < 8; j++)
					{
						double t = a[c, j];
						a[c, j] = a[p, j];
						a[p, j] = t;
					}
					double d = a[c, c];
					for (int j = 0; j < 8; j++)
					{
						a[c, j] /= d;
					}
					for (int r = 0; r < 4; r++)
					{
						if (r != c)
						{
							double f = a[r, c];
							for (int j = 0; j < 8; j++)
							{
								a[r, j] -= f * a[c, j];
							}
						}
					}
				}
				Matrix4x4 m = new Matrix4x4();
				for (int i = 0; i < 4; i++)
				{
					for (int j = 0; j < 4; j++)
					{
						m[i, j] = (float)a[i, j + 4];
					}
				}
				return m;
			}
		}
	}

	public struct BoneWeight
	{
		public int boneIndex0, boneIndex1, boneIndex2, boneIndex3;
		public float weight0, weight1, weight2, weight3;
	}

	public struct CombineInstance
	{
		public Mesh mesh { get; set; }
		public Matrix4x4 transform { get; set; }
	}

	public sealed class Mesh : Object
	{
		Vector3[] m_Vertices = new Vector3[0];
		Vector3[] m_Normals = new Vector3[0];
		Vector4[] m_Tangents = new Vector4[0];
		Vector2[] m_UV = new Vector2[0];
		BoneWeight[] m_BoneWeights = new BoneWeight[0];
		Matrix4x4[] m_Bindposes = new Matrix4x4[0];
		List<int[]> m_SubMeshes = new List<int[]> { new int[0] };

		public Bounds bounds { get; set; }

		/// <summary>Each getter hands out a copy, as Unity's does.</summary>
		public Vector3[] vertices { get { return (Vector3[])m_Vertices.Clone(); } set { m_Vertices = (Vector3[])value.Clone(); } }
		/// <summary>
		/// This setter, like the tangents and uv ones, keeps an array of any length in this stub;
		/// Unity logs an error and ignores an array whose length is not the vertex count.
		/// </summary>
		public Vector3[] normals { get { return (Vector3[])m_Normals.Clone(); } set { m_Normals = (Vector3[])value.Clone(); } }
		public Vector4[] tangents { get { return (Vector4[])m_Tangents.Clone(); } set { m_Tangents = (Vector4[])value.Clone(); } }
		public Vector2[] uv { get { return (Vector2[])m_UV.Clone(); } set { m_UV = (Vector2[])value.Clone(); } }
		public BoneWeight[] boneWeights { get { return (BoneWeight[])m_BoneWeights.Clone(); } set { m_BoneWeights = (BoneWeight[])value.Clone(); } }
		public Matrix4x4[] bindposes { get { return (Matrix4x4[])m_Bindposes.Clone(); } set { m_Bindposes = (Matrix4x4[])value.Clone(); } }
		public int vertexCount { get { return m_Vertices.Length; } }

		public int subMeshCount
		{
			get { return m_SubMeshes.Count; }
			set
			{
				while (m_SubMeshes.Count < value)
				{
					m_SubMeshes.Add(new int[0]);
				}
				if (value < m_SubMeshes.Count)
				{
					m_SubMeshes.RemoveRange(value, m_SubMeshes.Count - value);
				}
			}
		}

		/// <summary>All submeshes' triangles; setting it makes one submesh.</summary>
		public int[] triangles
		{
			get { return m_SubMeshes.SelectMany(s => s).ToArray(); }
			set
			{
				if (Check(value))
				{
					m_SubMeshes = new List<int[]> { (int[])value.Clone() };
				}
			}
		}

		bool Check(int[] indices)
		{
			if (indices.Length % 3 != 0 || indices.Any(i => i < 0 || i >= m_Vertices.Length))
			{
				Debug.LogError("Mesh.triangles is out of bounds or not a multiple of 3.");
				return false;
			}
			return true;
		}

		public void SetTriangles(int[] triangles, int submesh)
		{
			if (Check(triangles))
			{
				// A submesh index at or past subMeshCount grows the submesh list in this stub;
				// Unity logs an error and sets nothing unless subMeshCount was raised first.
				subMeshCount = Math.Max(subMeshCount, submesh + 1);
				m_SubMeshes[submesh] = (int[])triangles.Clone();
			}
		}

		public void Clear()
		{
			m_Vertices = new Vector3[0];
			m_Normals = new Vector3[0];
			m_Tangents = new Vector4[0];
			m_UV = new Vector2[0];
			m_BoneWeights = new BoneWeight[0];
			m_SubMeshes = new List<int[]> { new int[0] };
		}

		public void RecalculateBounds()
		{
			Bounds b = new Bounds(m_Vertices.Length > 0 ? m_Vertices[0] : Vector3.zero, Vector3.zero);
			foreach (Vector3 v in m_Vertices)
			{
				b.Encapsulate(v);
			}
			bounds = b;
		}

		/// <summary>Merges the first submesh of each instance's mesh through its matrix.</summary>
		public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices)
		{
			List<Vector3> v = new List<Vector3>(), n = new List<Vector3>();
			List<Vector4> t = new List<Vector4>();
			List<Vector2> uv = new List<Vector2>();
			List<int[]> subs = new List<int[]>();
			List<int> merged = new List<int>();
			foreach (CombineInstance ci in combine)
			{
				Mesh m = ci.mesh;
				if (m == null)
				{
					continue;
				}
				Matrix4x4 mat = useMatrices ? ci.transform : Matrix4x4.identity;
				int offset = v.Count;
				v.AddRange(m.m_Vertices.Select(p => mat.MultiplyPoint3x4(p)));
				n.AddRange(Fill(m.m_Normals, m.vertexCount).Select(p => mat.MultiplyVector(p).normalized));
				t.AddRange(Fill(m.m_Tangents, m.vertexCount).Select(p => { Vector3 d = mat.MultiplyVector(p).normalized; return new Vector4(d.x, d.y, d.z, p.w); }));
				uv.AddRange(Fill(m.m_UV, m.vertexCount));
				int[] tris = m.m_SubMeshes[0].Select(i => i + offset).ToArray();
				if (mergeSubMeshes)
				{
					merged.AddRange(tris);
				}
				else
				{
					subs.Add(tris);
				}
			}
			Clear();
			m_Vertices = v.ToArray();
			m_Normals = n.ToArray();
			m_Tangents = t.ToArray();
			m_UV = uv.ToArray();
			m_SubMeshes = mergeSubMeshes ? new List<int[]> { merged.ToArray() } : subs;
			if (m_SubMeshes.Count == 0)
			{
				m_SubMeshes.Add(new int[0]);
			}
			RecalculateBounds();
		}

		public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes) { CombineMeshes(combine, mergeSubMeshes, true); }

		static IEnumerable<T> Fill<T>(T[] values, int count)
		{
			return values.Length == count ? values : new T[count];
		}

		internal override Object CloneAsset()
		{
			Mesh m = (Mesh)base.CloneAsset();
			m.m_SubMeshes = m_SubMeshes.Select(s => (int[])s.Clone()).ToList();
			return m;
		}
	}

	public sealed class MeshFilter : Component
	{
		public Mesh sharedMesh;
	}

	public class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh;
		public Transform[] bones = new Transform[0];
	}

	public sealed class MeshCollider : Collider
	{
		public Mesh sharedMesh;

		internal override Bounds LocalBounds
		{
			get { return sharedMesh == null ? new Bounds() : sharedMesh.bounds; }
		}
	}
}
