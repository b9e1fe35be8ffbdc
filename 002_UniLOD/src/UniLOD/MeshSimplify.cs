/*
 * Reduces a Unity mesh toward a target triangle count through the native SimplifyMesh export of
 * DXMeshCombine. Positions, UVs, normals, tangents and derived binormals are flattened into float
 * arrays and passed in. A new Mesh is then rebuilt from the buffers returned through the ref
 * pointers, and those buffers are freed. On native failure an error is logged, false is returned
 * and OutputMesh stays null.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;

namespace UniLOD
{
	public class MeshSimplify
	{
		/// <summary>
		/// The reads below treat the returned pointers as 3 floats per vertex for positions,
		/// normals and tangents, 2 floats per vertex for UVs, and 3 ints per triangle.
		/// </summary>
		[DllImport ("DXMeshCombine")]
		private static extern bool SimplifyMesh(float[] InVertices, float[] InNormals, float[] InTangents, float[] InBinormals, int InNumVertices,
		                                        int[] InTriangles, int InNumTriangles, float[] InUVCoordinates,
		                                        int WantedTriangleCount,
		                                        ref IntPtr OutVertices, ref IntPtr OutNormals, ref IntPtr OutTangents, ref int OutNumVertices,
		                                        ref IntPtr OutTriangles, ref int OutNumTriangles, ref IntPtr OutUVCoordinates);

        /// <summary>
        /// The source mesh needs uv, normals and tangents with one entry per vertex, since each is
        /// indexed up to vertexCount.
        /// </summary>
        public static bool Simplify(Mesh Mesh, int WantedTriangleCount, out Mesh OutputMesh)
        {
            OutputMesh = null;

            //Organize Vertices
            float[] vertices = new float[Mesh.vertexCount * 3];
            for (int i = 0; i < Mesh.vertexCount; i++)
            {
                vertices[i * 3] = Mesh.vertices[i].x;
                vertices[i * 3 + 1] = Mesh.vertices[i].y;
                vertices[i * 3 + 2] = Mesh.vertices[i].z;
            }

            float[] UVs = new float[Mesh.vertexCount * 2];
            for (int i = 0; i < Mesh.vertexCount; i++)
            {
                UVs[i * 2] = Mesh.uv[i].x;
                UVs[i * 2 + 1] = Mesh.uv[i].y;
            }

            float[] Normals = new float[Mesh.vertexCount * 3];
            for (int i = 0; i < Mesh.vertexCount; i++)
            {
                Normals[i * 3] = Mesh.normals[i].x;
                Normals[i * 3 + 1] = Mesh.normals[i].y;
                Normals[i * 3 + 2] = Mesh.normals[i].z;
            }

            // Only the tangent's xyz is passed; the sign in its w is carried by the binormals
            // instead.
            float[] Tangents = new float[Mesh.vertexCount * 3];
            for (int i = 0; i < Mesh.vertexCount; i++)
            {
                Tangents[i * 3] = Mesh.tangents[i].x;
                Tangents[i * 3 + 1] = Mesh.tangents[i].y;
                Tangents[i * 3 + 2] = Mesh.tangents[i].z;
            }

            float[] Binormals = new float[Mesh.vertexCount * 3];
            for (int i = 0; i < Mesh.vertexCount; i++)
            {
                // For normal (0, 0, 1) and tangent (1, 0, 0, -1) the cross product is (0, 1, 0),
                // flipped by w to (0, -1, 0).
                Vector3 Binormal = Vector3.Cross(Mesh.normals[i], Mesh.tangents[i]) * Mesh.tangents[i].w;
                Binormals[i * 3] = Binormal.x;
                Binormals[i * 3 + 1] = Binormal.y;
                Binormals[i * 3 + 2] = Binormal.z;
            }

            IntPtr OutVertices = IntPtr.Zero;
            IntPtr OutNormals = IntPtr.Zero;
            IntPtr OutTangents = IntPtr.Zero;
            IntPtr OutTriangles = IntPtr.Zero;
            IntPtr OutUVCoordinates = IntPtr.Zero;
            int OutNumVertices = 0;
            int OutNumTriangles = 0;

            // The triangle count is the length of Mesh.triangles, which spans all submeshes,
            // divided by 3.
            bool Success = SimplifyMesh(vertices, Normals, Tangents, Binormals, Mesh.vertexCount, Mesh.triangles, Mesh.triangles.Length / 3, UVs,
                            WantedTriangleCount,
                            ref OutVertices, ref OutNormals, ref OutTangents, ref OutNumVertices,
                            ref OutTriangles, ref OutNumTriangles, ref OutUVCoordinates);
            
            if (!Success)
            {
                Debug.LogError("Simplify mesh failed");
                return false;
            }

            OutputMesh = new Mesh();
            OutputMesh.name = Mesh.name;

            Vector3[] PointOutVertices = new Vector3[OutNumVertices];
            for (int i = 0; i < OutNumVertices; i++)
            {
                // Each element is read at a byte offset of i times the 12-byte size of Vector3, so
                // vertex 2 starts 24 bytes in.
                PointOutVertices[i] = (Vector3)Marshal.PtrToStructure(new IntPtr(OutVertices.ToInt64() + (i * Marshal.SizeOf(typeof(Vector3)))), typeof(Vector3));
            }

            Vector3[] PointOutNormals = new Vector3[OutNumVertices];
            for (int i = 0; i < OutNumVertices; i++)
            {
                PointOutNormals[i] = (Vector3)Marshal.PtrToStructure(new IntPtr(OutNormals.ToInt64() + (i * Marshal.SizeOf(typeof(Vector3)))), typeof(Vector3));
            }

            Vector4[] PointOutTangents = new Vector4[OutNumVertices];
            for (int i = 0; i < OutNumVertices; i++)
            {
                Vector3 OutTangent = (Vector3)Marshal.PtrToStructure(new IntPtr(OutTangents.ToInt64() + (i * Marshal.SizeOf(typeof(Vector3)))), typeof(Vector3));
                // No handedness comes back from the native call, so every output tangent gets w =
                // 1.
                PointOutTangents[i] = new Vector4(OutTangent.x, OutTangent.y, OutTangent.z, 1);
            }

            Vector2[] PointOutUVCoordinates = new Vector2[OutNumVertices];
            for (int i = 0; i < OutNumVertices; i++)
            {
                PointOutUVCoordinates[i] = (Vector2)Marshal.PtrToStructure(new IntPtr(OutUVCoordinates.ToInt64() + (i * Marshal.SizeOf(typeof(Vector2)))), typeof(Vector2));
            }
                                                  
            int[] PointOutTriangles = new int[OutNumTriangles * 3];
            // Triangle indices are copied in one block of 3 ints per triangle.
            Marshal.Copy(OutTriangles, PointOutTriangles, 0, 3 * OutNumTriangles);

            // The library's output buffers are released once copied.
            Marshal.FreeCoTaskMem(OutVertices);
            Marshal.FreeCoTaskMem(OutNormals);
            Marshal.FreeCoTaskMem(OutTangents);
            Marshal.FreeCoTaskMem(OutTriangles);
            Marshal.FreeCoTaskMem(OutUVCoordinates);

            // Vertices are assigned before triangles because Unity checks triangle indices against
            // the current vertex count when triangles are set.
            OutputMesh.vertices = PointOutVertices;
            OutputMesh.uv = PointOutUVCoordinates;
            OutputMesh.normals = PointOutNormals;
            OutputMesh.tangents = PointOutTangents;
            OutputMesh.triangles = PointOutTriangles;

            return true;
        }
	}
}
