using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Class for combining models.
/// </summary>
namespace UniLOD
{
	public static class ModelCombine
	{
		#region Static meshes
		/// <summary>
		/// Merges multiple material textures together into one texture atlas. Also fills out
		/// a dictionary of how each submesh's UV should be offset.
		/// </summary>
		/// <param name="Materials">Materials to merge.</param>
		/// <param name="MainAtlasTextureSize">Resolution of the main atlas.</param>
		/// <param name="BumpAtlasTextureSize">Resolution of the normal map atlas (can be 0 for none).</param>
		/// <param name="OutputDiffuseTexture">Texture atlas of main textures.</param>
		/// <param name="OutputBumpTexture">Texture atlas of bump textures.</param>
		/// <returns>Dictionary of each submesh's offset rectangle.</returns>
		private static Dictionary<int, Rect> MergeTextures(Material[] Materials, int MainAtlasTextureSize, int BumpAtlasTextureSize, out Texture2D OutputDiffuseTexture, out Texture2D OutputBumpTexture)
		{
            // Create the output textures.
            OutputDiffuseTexture = new Texture2D(2, 2);
			OutputBumpTexture = new Texture2D(2, 2);
			
			// Create a dictionary of offsets per each material/submesh.
			Dictionary<int, int> TextureOffsets = new Dictionary<int, int>();
			
			// Create an array of textures to merge.
			List<Texture2D> MainTextures = new List<Texture2D>();
			List<Texture2D> BumpTextures = new List<Texture2D>();
			
			// Whether we need to export a normal map atlas or not.
			float BumpMultiplier = (float)BumpAtlasTextureSize / (float)MainAtlasTextureSize;
			bool NeedBumpMaps = false;
			List<int> SubmeshesWithoutTexture = new List<int>();
			List<int> SubmeshesWithoutBump = new List<int>();
			
			// Null out any materials that don't have main or bump textures. We'll create
			// blank textures in place of them.
			if (Materials == null) Materials = new Material[0];
			for (int i = 0; i < Materials.Length; i++)
			{
				if (Materials[i] != null)
				{
					Texture MainTexture = null;
					if (Materials[i].HasProperty("_MainTex"))
					{
						MainTexture = Materials[i].GetTexture("_MainTex");
					}
					
					Texture BumpTexture = null;
					if (Materials[i].HasProperty("_BumpMap"))
					{
						BumpTexture = Materials[i].GetTexture("_BumpMap");
					}
					
					if (MainTexture == null)
					{
						SubmeshesWithoutTexture.Add(i);
					}
					else
					{
						if (BumpTexture == null)
						{
							// Placeholder normal map scaled by the atlas size ratio. For example,
							// a 512x256 main texture with a 1024 main atlas and a 512 bump atlas
							// gives a 256x128 blank. If the bump size is 0, this gives a 0x0
							// texture.
							BumpTexture = new Texture2D((int)(MainTexture.width * BumpMultiplier), (int)(MainTexture.height * BumpMultiplier));
							SubmeshesWithoutBump.Add(i);
						}
						else
						{
							NeedBumpMaps = true;
						}
						
						// Check to make sure a duplicate texture-normal tuple doesn't exist already.
						int D = -1;
						for (int j = 0; j < MainTextures.Count; j++)
						{
							if (MainTextures[j] == MainTexture)
							{
								// Two submeshes share an atlas slot only when the main textures
								// match and either both used a generated blank normal map or both
								// point at the same normal map. Each generated blank is a new
								// object, so a reference comparison alone would never match them.
								if ((SubmeshesWithoutBump.Contains(i) && SubmeshesWithoutBump.Exists(s => TextureOffsets.ContainsKey(s) && TextureOffsets[s] == j)) || BumpTextures[j] == BumpTexture)
								{
									D = j;
									break;
								}
							}
						}
						
						// Premade combination doesn't exist, so add one.
						if (D == -1)
						{
							// The casts to Texture2D throw if a material's texture is some other
							// Texture subtype, such as a render texture or cubemap.
							MainTextures.Add((Texture2D)MainTexture);
							BumpTextures.Add((Texture2D)BumpTexture);
							D = MainTextures.Count - 1;
						}
						
						TextureOffsets.Add(i, D);
					}
				}
				else
				{
					SubmeshesWithoutTexture.Add(i);
				}
			}
			
			// Pack the textures and save the offsets.
			Rect[] TextureUVOffsets = OutputDiffuseTexture.PackTextures(MainTextures.ToArray(), 0, MainAtlasTextureSize);
			// Only uncompressed 32- or 24-bit results are compressed. Compress(true) asks for
			// high-quality compression.
			if (OutputDiffuseTexture.format == TextureFormat.ARGB32 || OutputDiffuseTexture.format == TextureFormat.RGB24) OutputDiffuseTexture.Compress(true);
			
			// If the normal maps are needed, pack them too.
			if (NeedBumpMaps)
			{
				// The bump atlas is packed from the same list order with the same padding, so the
				// rectangles worked out from the main atlas are reused for normal map UVs. That
				// only lines up when both atlases end up with the same relative layout.
				OutputBumpTexture.PackTextures(BumpTextures.ToArray(), 0, BumpAtlasTextureSize);
				if (OutputBumpTexture.format == TextureFormat.ARGB32 || OutputBumpTexture.format == TextureFormat.RGB24) OutputBumpTexture.Compress(true);
			}
			else
			{
				// With no real normal maps anywhere, callers get null instead of an atlas made
				// only of blank placeholders.
				OutputBumpTexture = null;
			}
			
			// Convert the temporary dictionary into a dictionary of rectangles that'll be used
			// as UV offsets.
			Dictionary<int, Rect> TextureUVOffsetsDictionary = new Dictionary<int, Rect>();
			for (int i = 0; i < Materials.Length; i++)
			{
				if (!SubmeshesWithoutTexture.Contains(i))
				{
					// TextureOffsets[i] indexes the deduplicated MainTextures list, so several
					// submeshes that share one texture pair map to the same packed rectangle.
					// Submeshes with no main texture have no entry here, which is why they are
					// skipped first.
					TextureUVOffsetsDictionary.Add(i, TextureUVOffsets[TextureOffsets[i]]);
				}
			}
			
			return TextureUVOffsetsDictionary;
		}

		/// <summary>
		/// Merges given static mesh parts' geometry, and creates a new mesh.
		/// </summary>
		/// <param name="Meshes">Meshes to merge.</param>
		/// <param name="VertexCount">Vertex count of all the meshes combined.</param>
		/// <param name="IndexCount">Index count of all the meshes combined.</param>
		/// <param name="TextureUVOffsets">Offsets of textures if MergeTextures() was called.</param>
		/// <param name="OutputMesh">Output of the new mesh.</param>
		private static void MergeStaticMeshProperties(KeyValuePair<Mesh, Matrix4x4>[] Meshes, int VertexCount, int IndexCount, Dictionary<int, Rect> TextureUVOffsets, ref Mesh OutputMesh, out Vector3 NewCenter)
		{
			NewCenter = Vector3.zero;
			if (Meshes.Length == 0) return;
			// Calculate the new mesh pivot's position.
			for (int i = 0; i < Meshes.Length; i++)
			{
				// Column 3 of a TRS matrix is the translation, so the new pivot is the plain
				// average of the part positions. For example, parts at (0,0,0) and (4,0,2) give a
				// pivot at (2,0,1).
				NewCenter += (Vector3)Meshes[i].Value.GetColumn(3);
			}
			NewCenter /= Meshes.Length;
			
			// There's some overhead if we use Unity's built in mesh combiner to use TextureUVOffsets, so
			// we'll do the merging manually instead.
			if (TextureUVOffsets != null)
			{
				Vector3[] Verts = new Vector3[VertexCount];
				Vector3[] Normals = new Vector3[VertexCount];
				Vector4[] Tangents = new Vector4[VertexCount];
				Vector2[] UVs = new Vector2[VertexCount];
				int[] Indices = new int[IndexCount];
				
				int CurrentOffset = 0;
				int CurrentIndex = 0;
				
				for (int i = 0; i < Meshes.Length; i++)
				{
					// A null mesh (an object without a mesh) throws here. VertexCount and
					// IndexCount must equal the sums over these meshes, or the writes below
					// overrun the arrays.
					Mesh mesh = Meshes[i].Key;
					
					// Override the matrices 3rd vector with the modified center.
					Matrix4x4 Matrix = Meshes[i].Value;
					Vector3 CurrentPosition = Matrix.GetColumn(3);
					CurrentPosition -= NewCenter;
					Matrix.SetColumn(3, new Vector4(CurrentPosition.x, CurrentPosition.y, CurrentPosition.z, 1));
					// Normals and tangents are transformed by the inverse-transpose, so they stay
					// perpendicular to surfaces under non-uniform scale.
					Matrix4x4 MatrixForNormals = Matrix.inverse.transpose;
					
					Vector3[] MeshVerts = mesh.vertices;
					Vector4[] MeshTangents = mesh.tangents;
					Vector3[] MeshNormals = mesh.normals;
					Vector2[] MeshUV = mesh.uv;
					int[] MeshTriangles = mesh.triangles;
					
					// Insert vertices.
					for (int j = 0; j < mesh.vertices.Length; j++)
					{
						Verts[CurrentOffset + j] = Matrix.MultiplyPoint(MeshVerts[j]);
					}
					
					// Insert normals.
					for (int j = 0; j < MeshNormals.Length; j++)
					{
						Normals[CurrentOffset + j] = MatrixForNormals.MultiplyVector(MeshNormals[j]).normalized;
					}
					
					// Insert tangents.
					for (int j = 0; j < MeshTangents.Length; j++)
					{
						Vector3 TempTangent = new Vector3(MeshTangents[j].x, MeshTangents[j].y, MeshTangents[j].z);
						TempTangent = MatrixForNormals.MultiplyVector(TempTangent);
						// The w sign holds tangent handedness and is copied unchanged. Unlike the
						// normals, the tangent xyz is not renormalised.
						Tangents[CurrentOffset + j] = new Vector4(TempTangent.x, TempTangent.y, TempTangent.z, MeshTangents[j].w);
					}
					
					// Insert UVs.
					if (TextureUVOffsets.ContainsKey(i))
					{
						Rect UVRectangle = TextureUVOffsets[i];
						for (int j = 0; j < mesh.uv.Length; j++)
						{
							// Maps the source 0..1 UV into the packed rectangle. For example, with
							// rect (0.5,0,0.5,0.25), UV (1,1) becomes (1.0,0.25). UVs outside 0..1
							// spill into neighbouring regions, because packed atlases do not tile.
							Vector2 NewUVCoordinates = new Vector2(UVRectangle.x + MeshUV[j].x * UVRectangle.width, UVRectangle.y + MeshUV[j].y * UVRectangle.height);
							UVs[CurrentOffset + j] = NewUVCoordinates;
						}
					}
					
					// Insert triangle indices pointing to the vertices.
					for (int j = 0; j < mesh.triangles.Length; j++)
					{
						// Source indices are shifted by the number of vertices already written, so
						// each part keeps pointing at its own vertices in the shared arrays.
						Indices[CurrentIndex + j] = MeshTriangles[j] + CurrentOffset;
					}
					
					CurrentOffset += mesh.vertexCount;
					CurrentIndex += mesh.triangles.Length;
				}
				
				// Save data to output.
				OutputMesh.vertices = Verts;
				OutputMesh.normals = Normals;
				OutputMesh.tangents = Tangents;
				OutputMesh.uv = UVs;
				// Every part goes into submesh 0, so the output uses a single material with the
				// atlas. In the CombineMeshes path below, each part keeps its own submesh instead.
				OutputMesh.SetTriangles(Indices, 0);
			}
			
			// For meshes without custom UVs, use Unity's internal mesh merge. It's faster :)
			else
			{
				CombineInstance[] Combines = new CombineInstance[Meshes.Length];
				
				int Counter = 0;
				foreach (KeyValuePair<Mesh, Matrix4x4> Mesh in Meshes)
				{
					Combines[Counter].mesh = Mesh.Key;
					Matrix4x4 Matrix = Mesh.Value;
					Vector3 CurrentPosition = Matrix.GetColumn(3);
					CurrentPosition -= NewCenter;
					Matrix.SetColumn(3, new Vector4(CurrentPosition.x, CurrentPosition.y, CurrentPosition.z, 1));
					Combines[Counter].transform = Matrix;
					Counter++;
				}
				
				// mergeSubMeshes false gives one submesh per input, matching the per-object
				// material layout.
				OutputMesh.CombineMeshes(Combines, false);
			}
		}

		/// <summary>
		/// Combines static meshes.
		/// </summary>
		/// <param name="Meshes">Meshes to combine.</param>
		/// <param name="TransformMatrices">Transform matrices of the above meshes.</param>
		/// <param name="Materials">Materials of the above meshes.</param>
		/// <param name="MainAtlasTextureSize">Resolution of the main texture atlas.</param>
		/// <param name="BumpAtlasTextureSize">Resolution of the bump texture atlas (0 if none).</param>
		/// <param name="OutputMesh">Output of the combined mesh.</param>
		/// <param name="OutputDiffuseTexture">Output of the main texture atlas.</param>
		/// <param name="OutputBumpTexture">Output of the bump texture atlas.</param>
		public static void CombineStatic(Mesh[] Meshes, Matrix4x4[] TransformMatrices, Material[] Materials, int MainAtlasTextureSize, int BumpAtlasTextureSize, out Mesh OutputMesh, out Texture2D OutputDiffuseTexture, out Texture2D OutputBumpTexture, out Vector3 NewCenter)
		{
			// Convert the mesh array into a KeyValuePair-based list.
			List<KeyValuePair<Mesh, Matrix4x4>> MeshTransformList = new List<KeyValuePair<Mesh, Matrix4x4>>();
			int VertexCount = 0;
			int IndexCount = 0;
			for (int i = 0; i < Meshes.Length; i++)
			{
				MeshTransformList.Add(new KeyValuePair<Mesh, Matrix4x4>(Meshes[i], TransformMatrices[i]));
				
				// Nulls are still added to the pair list so that indices line up with Materials,
				// but they add nothing to the counts.
				if (Meshes[i] != null)
				{
					VertexCount += Meshes[i].vertexCount;
					IndexCount += Meshes[i].triangles.Length;
				}
			}

			Dictionary<int, Rect> TextureUVOffsets = MergeTextures(Materials, MainAtlasTextureSize, BumpAtlasTextureSize, out OutputDiffuseTexture, out OutputBumpTexture);
			
			OutputMesh = new Mesh();
			OutputMesh.name = "Combined mesh";
			
			MergeStaticMeshProperties(MeshTransformList.ToArray(), VertexCount, IndexCount, TextureUVOffsets, ref OutputMesh, out NewCenter);
		}
		
		/// <summary>
		/// Static mesh combine overload that takes in an array of objects, instead of just model parts.
		/// </summary>
		/// <param name="Objects">Array of objects to combine.</param>
		/// <param name="MainAtlasTextureSize">Resolution of the main texture atlas.</param>
		/// <param name="BumpAtlasTextureSize">Resolution of the bump texture atlas (0 if none).</param>
		/// <param name="OutputMesh">Output of the combined mesh.</param>
		/// <param name="OutputDiffuseTexture">Output of the main texture atlas.</param>
		/// <param name="OutputBumpTexture">Output of the bump texture atlas.</param>
		public static void CombineStatic(GameObject[] Objects, int MainAtlasTextureSize, int BumpAtlasTextureSize, out Mesh OutputMesh, out Texture2D OutputDiffuseTexture, out Texture2D OutputBumpTexture, out Vector3 NewCenter)
		{
			// Extract meshes and matrices from objects.
			List<Mesh> Meshes = new List<Mesh>();
			List<Matrix4x4> Matrices = new List<Matrix4x4>();
			
			int VertexCount = 0;
			int IndexCount = 0;
			
			for (int i = 0; i < Objects.Length; i++)
			{
				MeshFilter mf = (MeshFilter)Objects[i].GetComponent(typeof(MeshFilter));
				if (mf != null)
				{
					Meshes.Add(mf.sharedMesh);
					VertexCount += mf.sharedMesh.vertexCount;
					IndexCount += mf.sharedMesh.triangles.Length;
				}
				else
				{
					Meshes.Add(null);
				}

				Matrices.Add(Objects[i].transform.localToWorldMatrix);
			}
			
			List<Material> Materials = new List<Material>();
			for (int i = 0; i < Objects.Length; i++)
			{
				// Every object needs a MeshRenderer; otherwise the cast result is null and the
				// property access throws.
				Materials.Add(((MeshRenderer)Objects[i].GetComponent(typeof(MeshRenderer))).sharedMaterial);
			}
			
			CombineStatic(Meshes.ToArray(), Matrices.ToArray(), Materials.ToArray(), MainAtlasTextureSize, BumpAtlasTextureSize, out OutputMesh, out OutputDiffuseTexture, out OutputBumpTexture, out NewCenter);
		}
		#endregion

		#region Skinned mesh renderers

		/// <summary>
		/// An overload of the skinned mesh combine that doesn't combine textures.
		/// </summary>
		public static void CombineSkinned(GameObject[] Objects, Transform[] NewBones, Matrix4x4[] NewBindPoses, bool IgnoreTransforms, out Mesh OutputMesh, out Vector3 NewCenter)
		{
			CombineSkinned(Objects, 0, 0, NewBones, NewBindPoses, IgnoreTransforms, out OutputMesh, out _, out _, out NewCenter);
		}
		
		/// <summary>
		/// Combines skinned meshes. If new bone and bindpose information is given, the meshes 
		/// will be given the new skeleton instead. Any targetted models will be reindexed. This
		/// functions is costly on the GC due to the dynamic arrays.
		/// </summary>
		public static void CombineSkinned(GameObject[] Objects, int MainAtlasTextureSize, int BumpAtlasTextureSize, Transform[] NewBones, Matrix4x4[] NewBindPoses, bool IgnoreTransforms, out Mesh OutputMesh, out Texture2D OutputDiffuseTexture, out Texture2D OutputBumpTexture, out Vector3 NewCenter)
		{
			// Extract meshes and matrices from objects.
			List<KeyValuePair<Mesh, Matrix4x4>> MeshMatrixCombinedList = new List<KeyValuePair<Mesh, Matrix4x4>>();
			List<SkinnedMeshRenderer> SkinnedRenderers = new List<SkinnedMeshRenderer>();
			int VertexCount = 0;
			int IndexCount = 0;
			
			for (int i = 0; i < Objects.Length; i++)
			{
				SkinnedMeshRenderer smr = (SkinnedMeshRenderer)Objects[i].GetComponent(typeof(SkinnedMeshRenderer));
				SkinnedRenderers.Add(smr);

				if (smr != null && smr.sharedMesh != null)
				{
					if (!IgnoreTransforms)
					{
						Matrix4x4 Matrix = Objects[i].transform.localToWorldMatrix;
						// Every part is moved to the first object's position, so only rotation and
						// scale differ between parts. The skinned parts then share one origin
						// before the pivot averaging.
						Matrix.SetColumn(3, Objects[0].transform.position);
						MeshMatrixCombinedList.Add(new KeyValuePair<Mesh, Matrix4x4>(smr.sharedMesh, Matrix));
					}
					else
					{
						MeshMatrixCombinedList.Add(new KeyValuePair<Mesh, Matrix4x4>(smr.sharedMesh, Matrix4x4.identity));
					}
					VertexCount += smr.sharedMesh.vertexCount;
					IndexCount += smr.sharedMesh.triangles.Length;
				}
				else
				{
					// Objects without a skinned mesh get a null mesh here. The merge and weight
					// steps below read this key, so every object is expected to have one.
					MeshMatrixCombinedList.Add(new KeyValuePair<Mesh, Matrix4x4>(null, new Matrix4x4()));
				}
			}

			OutputMesh = new Mesh();
			OutputMesh.name = "Combined mesh";
			// Atlas sizes of 0 and 0 mean texture merging is off. This is how the short overload
			// calls through.
			if (MainAtlasTextureSize != 0 || BumpAtlasTextureSize != 0)
			{
				List<Material> Materials = new List<Material>();
				for (int i = 0; i < Objects.Length; i++)
				{
					Materials.Add(SkinnedRenderers[i].sharedMaterial);
				}
				
				Dictionary<int, Rect> TextureUVOffsets = MergeTextures(Materials.ToArray(), MainAtlasTextureSize, BumpAtlasTextureSize, out OutputDiffuseTexture, out OutputBumpTexture);
				MergeStaticMeshProperties(MeshMatrixCombinedList.ToArray(), VertexCount, IndexCount, TextureUVOffsets, ref OutputMesh, out NewCenter);
			}
			else
			{
				MergeStaticMeshProperties(MeshMatrixCombinedList.ToArray(), VertexCount, IndexCount, null, ref OutputMesh, out NewCenter);
				OutputDiffuseTexture = null;
				OutputBumpTexture = null;
			}

			// Merge bone weights.
			BoneWeight[] CombinedBoneWeights = new BoneWeight[VertexCount];
			Matrix4x4[] CombinedBindPoses;
			int NewBonesCount = 0;
			Dictionary<Mesh, BoneWeight[]> MeshReindexing = new Dictionary<Mesh, BoneWeight[]>();

			// A sharedSkeleton was passed to this function.
			if (NewBones != null)
			{
				NewBonesCount = NewBones.Length;
				CombinedBindPoses = new Matrix4x4[NewBonesCount];
				
				for (int i = 0; i < NewBindPoses.Length; i++)
				{
					CombinedBindPoses[i] = NewBindPoses[i];
				}
				
				// Separate out the meshes by the bones they use.
				Dictionary<int, List<Mesh>> BoneMeshes = new Dictionary<int, List<Mesh>>();
				for (int i = 0; i < MeshMatrixCombinedList.Count; i++)
				{
					Transform[] bones = SkinnedRenderers[i].bones;
					int SelectedDictionaryKey = -1;
					
					// Find a matching key with the same skeleton.
					foreach (int KeyIndex in BoneMeshes.Keys)
					{
						// Keys are the index of the first renderer seen with a given skeleton.
						// Every later renderer is compared against these representatives.
						Transform[] ComparedBones = SkinnedRenderers[KeyIndex].bones;
						if (ComparedBones.Length == bones.Length)
						{
							// Same reference.
							if (ComparedBones == bones)
							{
								SelectedDictionaryKey = KeyIndex;
								break;
							}
							
							// Or exact same bone names.
							bool IncompatibleSkeletons = false;
							// Names are compared position by position, so the same bones in a
							// different order count as a different skeleton.
							for (int j = 0; j < bones.Length; j++)
							{
								// Compared by names.
								if (bones[j].name != ComparedBones[j].name)
								{
									IncompatibleSkeletons = true;
									break;
								}
							}
							if (!IncompatibleSkeletons)
							{
								// There is no break here, so if several groups match by name, the
								// last one checked wins.
								SelectedDictionaryKey = KeyIndex;
							}
						}
					}

					if (SelectedDictionaryKey == -1)
					{
						BoneMeshes.Add(i, new List<Mesh>());
						BoneMeshes[i].Add(MeshMatrixCombinedList[i].Key);
					}
					else
					{
						BoneMeshes[SelectedDictionaryKey].Add(MeshMatrixCombinedList[i].Key);
					}
				}

				foreach (int KeyIndex in BoneMeshes.Keys)
				{
					Mesh[] Meshes = BoneMeshes[KeyIndex].ToArray();
					BoneWeight[][] Reindexing = ReindexWeights(Meshes, SkinnedRenderers[KeyIndex].bones, NewBones);
					for (int i = 0; i < Reindexing.Length; i++)
					{
						// A mesh asset shared by two objects is reindexed the same way each time.
						MeshReindexing[Meshes[i]] = Reindexing[i];
					}
				}
			}
			// A sharedSkeleton given to this function is null, simply merge the weights in the same
			// format as though they were unskinned to boost performance.
			else
			{
				// This is inefficient and just retains the same skeleton. It's for the user to
				// handle this case.
				NewBonesCount = SkinnedRenderers[0].bones.Length;
				CombinedBindPoses = new Matrix4x4[NewBonesCount];
				// The first mesh's bind poses are copied into an array sized by the first
				// renderer's bone count. More bind poses than bones would overrun it.
				for (int i = 0; i < MeshMatrixCombinedList[0].Key.bindposes.Length; i++)
				{
					CombinedBindPoses[i] = MeshMatrixCombinedList[0].Key.bindposes[i];
				}
				
				for (int i = 0; i < MeshMatrixCombinedList.Count; i++)
				{
					KeyValuePair<Mesh, Matrix4x4> CurrentKeyPair = MeshMatrixCombinedList[i];
					Mesh CurrentMesh = CurrentKeyPair.Key;
					BoneWeight[] MeshBoneWeights = CurrentMesh.boneWeights;
					BoneWeight[] RelocatedBoneWeights = new BoneWeight[MeshBoneWeights.Length];
					for (int j = 0; j < MeshBoneWeights.Length; j++)
					{
						RelocatedBoneWeights[j] = MeshBoneWeights[j];
					}
					MeshReindexing.Add(CurrentMesh, RelocatedBoneWeights);
				}
			}
			
			int Counter = 0;
			for (int i = 0; i < MeshMatrixCombinedList.Count; i++)
			{
				Mesh CurrentMesh = MeshMatrixCombinedList[i].Key;
				
				// Weights are looked up by mesh, so two objects sharing one mesh asset reuse the
				// same weight array.
				BoneWeight[] bws = MeshReindexing[CurrentMesh];
				
				for (int j = 0; j < bws.Length; j++)
				{
					CombinedBoneWeights[Counter + j] = bws[j];
				}
				
				// The offset advances by vertex count, matching how vertices were placed in
				// MergeStaticMeshProperties, so each weight stays with its vertex.
				Counter += CurrentMesh.vertexCount;
			}
				
			// Bind poses and weights are set after the geometry, and the bindpose count has to
			// equal the bone count of the renderer that gets this mesh.
			OutputMesh.bindposes = CombinedBindPoses;
			OutputMesh.boneWeights = CombinedBoneWeights;
			OutputMesh.RecalculateBounds();
		}
		
		/// <summary>
		/// Reindexes weights in a skinned mesh that uses one skeleton to another 
		/// </summary>
		/// <param name="Objects">Read/Write enabled meshes.</param>
		/// <param name="OriginalBones">Original skeleton.</param>
		/// <param name="NewBones">New skeleton.</param>
		/// <returns>Reindexed boneweights for all the given meshes.</returns>
		public static BoneWeight[][] ReindexWeights(Mesh[] Objects, Transform[] OriginalBones, Transform[] NewBones)
		{
			// Create a dictionary representation of new bone indices.
			Dictionary<string, int> NewBonesDictionary = new Dictionary<string, int>();
			for (int i = 0; i < NewBones.Length; i++)
			{
				// Bone names must be unique in the new skeleton, or Add throws.
				NewBonesDictionary.Add(NewBones[i].name, i);
			}
			
			// Create a list of bone indice conversions, from the original indices to another.
			int[] BoneConversions = new int[OriginalBones.Length];
			for (int i = 0; i < OriginalBones.Length; i++)
			{
				// Every original bone name must exist in the new skeleton, or the lookup throws
				// KeyNotFoundException.
				BoneConversions[i] = NewBonesDictionary[OriginalBones[i].name];
			}
			
			List<BoneWeight[]> Result = new List<BoneWeight[]>();
			
			// Apply the bone index conversion.
			for (int i = 0; i < Objects.Length; i++)
			{
				BoneWeight[] OriginalBoneWeights = Objects[i].boneWeights;
				BoneWeight[] BoneWeights = new BoneWeight[OriginalBoneWeights.Length];
				
				for (int j = 0; j < OriginalBoneWeights.Length; j++)
				{
					BoneWeights[j].weight0 = OriginalBoneWeights[j].weight0;
					BoneWeights[j].weight1 = OriginalBoneWeights[j].weight1;
					BoneWeights[j].weight2 = OriginalBoneWeights[j].weight2;
					BoneWeights[j].weight3 = OriginalBoneWeights[j].weight3;
					
					// Only indices are remapped. Weights are kept exactly, so their sum per vertex
					// does not change.
					BoneWeights[j].boneIndex0 = BoneConversions[OriginalBoneWeights[j].boneIndex0];
					BoneWeights[j].boneIndex1 = BoneConversions[OriginalBoneWeights[j].boneIndex1];
					BoneWeights[j].boneIndex2 = BoneConversions[OriginalBoneWeights[j].boneIndex2];
					BoneWeights[j].boneIndex3 = BoneConversions[OriginalBoneWeights[j].boneIndex3];
				}

				Result.Add(BoneWeights);
			}
			
			return Result.ToArray();
		}
		
		/// <summary>
		/// Given two skeletons that are very similar (have the same names), replace one skeleton
		/// completely with another.
		/// </summary>
		/// <param name="Objects">Skinned mesh meshes to change the skeletons of.</param>
		/// <param name="OriginalBones">Original skeleton.</param>
		/// <param name="NewBones">New skeleton to replace old with.</param>
		public static void ReplaceSkeleton(Mesh[] Objects, Transform[] OriginalBones, Transform[] NewBones, Matrix4x4[] NewBindPoses)
		{
			BoneWeight[][] Remappings = ReindexWeights(Objects, OriginalBones, NewBones);
			
			for (int i = 0; i < Objects.Length; i++)
			{
				// Each mesh is replaced by a copy in the caller's array, and the source asset is
				// left untouched. Bind poses must line up one to one with NewBones.
				Mesh NewMesh = (Mesh)Object.Instantiate(Objects[i]);
				NewMesh.name = Objects[i].name;
				NewMesh.bindposes = NewBindPoses;
				NewMesh.boneWeights = Remappings[i];
				Objects[i] = NewMesh;
			}
		}

		/// <summary>
		/// Given a skinned mesh, move its bones to another skeleton (but don't replace it; this adds any
		/// missing bones to the new skeleton from the original one).
		/// </summary>
		/// <param name="Objects">Skinned mesh meshes to change the skeletons of.</param>
		/// <param name="OriginalBones">Original skeleton.</param>
		/// <param name="NewBones">New skeleton to replace old with.</param>
		public static Transform[] MoveBonesToSkeleton(Mesh[] Objects, Transform[] OriginalBones, Transform[] NewBones, Matrix4x4[] OriginalBindPoses, Matrix4x4[] NewBindPoses)
		{
			if (OriginalBones.Length == 0 || NewBones.Length == 0)
			{
				throw new System.Exception("No bones to append from/to.");
			}
			// Matching starts from the roots, so both skeletons must share a root name for the
			// walk below to pair the nodes.
			if (OriginalBones[0].name != NewBones[0].name)
			{
				throw new System.Exception("Root of the original and new skeleton don't match.");
			}

			// The original mesh will be used. So forge all the original transforms into the new the new 
			// skeleton. This is so any meshes still attached to the original skeleton move with any newly
			// created bones.
			Stack<Transform> DepthFirstOriginalStack = new Stack<Transform>();
			DepthFirstOriginalStack.Push(OriginalBones[0]);
			Stack<Transform> DepthFirstNewStack = new Stack<Transform>();
			DepthFirstNewStack.Push(NewBones[0]);
			
			while (DepthFirstOriginalStack.Count > 0)
			{
				Transform O = DepthFirstOriginalStack.Pop();
				Transform N = DepthFirstNewStack.Pop();
				
				// Matched children are pushed in pairs, so the two stacks always pop matching
				// nodes.
				for (int i = 0; i < N.childCount; i++)
				{
					Transform NChild = N.GetChild(i);
					
					// Look for a matching transform.
					bool FoundMatch = false;
					for (int j = 0; j < O.childCount; j++)
					{
						Transform OChild = O.GetChild(j);
						
						// Found a match.
						if (NChild.name == OChild.name)
						{
							DepthFirstOriginalStack.Push(OChild);
							DepthFirstNewStack.Push(NChild);
							FoundMatch = true;
							break;
						}
					}
					
					// Move new child under old parent.
					if (!FoundMatch)
					{
						// Reparenting removes NChild from N, so the following children shift down
						// one index; step back so the next one is not skipped.
						NChild.parent = O;
						i--;
					}
				}
			}
			
			List<Transform> CombinedBonesList = new List<Transform>();
			// The combined bone order is a depth-first walk from the original root. It does not
			// keep the input bone order.
			GetBoneListFromHierarchy(OriginalBones[0], CombinedBonesList);
			
			Matrix4x4[] CombinedBindPoses = new Matrix4x4[CombinedBonesList.Count];
                        
			// Put the original and new bindpose in a dictionary.
			Dictionary<string, Matrix4x4> OriginalBindPosesDictionary = new Dictionary<string, Matrix4x4>();
			for (int i = 0; i < OriginalBones.Length; i++)
			{
				OriginalBindPosesDictionary.Add(OriginalBones[i].name, OriginalBindPoses[i]);
			}
			Dictionary<string, Matrix4x4> NewBindPosesDictionary = new Dictionary<string, Matrix4x4>();
			for (int i = 0; i < NewBones.Length; i++)
			{
				NewBindPosesDictionary.Add(NewBones[i].name, NewBindPoses[i]);
			}
			
			// Generate a new bind pose for the combined skeleton.
			for (int i = 0; i < CombinedBonesList.Count; i++)
			{
				Matrix4x4 ResultingMatrix;
				// Original bind poses take priority. Bones found in neither skeleton get an
				// all-zero matrix from TryGetValue.
				if (!OriginalBindPosesDictionary.TryGetValue(CombinedBonesList[i].name, out ResultingMatrix))
				{
					NewBindPosesDictionary.TryGetValue(CombinedBonesList[i].name, out ResultingMatrix);
				}
				CombinedBindPoses[i] = ResultingMatrix;
			}

			Transform[] FinalSkeleton = CombinedBonesList.ToArray();
			ReplaceSkeleton(Objects, OriginalBones, FinalSkeleton, CombinedBindPoses);
            return FinalSkeleton;
		}
		
		/// <summary>
		/// Combines different skeletons together into one.
		/// </summary>
		/// <param name="Skeletons">Skeletons to combine.</param>
		/// <param name="BindPoses">Their bind poses in respect to their transforms.</param>
		/// <param name="CombinedSkeleton">Final output of the combined skeleton.</param>
		/// <param name="CombinedBindPoses">Final output of the combined bind poses.</param>
		public static void CombineSkeletons(Transform[][] Skeletons, Matrix4x4[][] BindPoses, out Transform[] CombinedSkeleton, out Matrix4x4[] CombinedBindPoses)
		{
			// Every skeleton's element 0 is taken as its root.
			if (Skeletons.Length <= 1) throw new System.Exception("At least two skeletons have to be provided.");
			
			// Check if they all have the same root node.
			for (int i = 0; i < Skeletons.Length - 1; i++)
			{
				if (Skeletons[i][0].name != Skeletons[i + 1][0].name)
				{
					throw new System.Exception("Root elements of skeleton with index " + i + " and " + (i + 1) + " are not equal");
				}
			}
			
			// Start with the 0th skeleton as application base.
			Transform Base = InstantiateHierarchyWithoutRenaming(Skeletons[0][0]);

			// Create a list to traverse the hierarchy.
			List<Transform> WalkableBase = new List<Transform>();
			GetBoneListFromHierarchy(Base, WalkableBase);
			
			// Start combining the 1st+ skeletons.
			for (int i = 1; i < Skeletons.Length; i++)
			{
				// The one that'll be source (source children will be moved under the base).
				Stack<Transform> RecursionStackBase = new Stack<Transform>();
				RecursionStackBase.Push(WalkableBase[0]);
				Stack<Transform> RecursionStackSource = new Stack<Transform>();
				RecursionStackSource.Push(Skeletons[i][0]);
				
				while (RecursionStackBase.Count > 0)
				{
					Transform CurrentBase = RecursionStackBase.Pop();
					Transform CurrentSource = RecursionStackSource.Pop();
					
					// Iterate over all the children of the source's current node.
					for (int j = 0; j < CurrentSource.childCount; j++)
					{
						Transform ChildSource = CurrentSource.GetChild(j);
						bool FoundMatch = false;
						
						// Iterate over the children of current base tree node - seeing if any have the same name as
						// the one in the source.
						for (int k = 0; k < CurrentBase.childCount; k++)
						{
							Transform ChildBase = CurrentBase.GetChild(k);
							
							// Found a one that the child should attach to.
							if (ChildSource.name == ChildBase.name)
							{
								RecursionStackBase.Push(ChildBase);
								RecursionStackSource.Push(ChildSource);
								FoundMatch = true;
								break;
							}
						}

						// Didn't find a node in the base that matches source children, so insert that node.
						if (!FoundMatch)
						{
							// Unmatched subtrees are copied instead of moved, so the source
							// skeletons stay whole. The world position and rotation are then set
							// as local values under the new parent.
							Transform NewChild = InstantiateHierarchyWithoutRenaming(ChildSource);
							Vector3 Position = NewChild.position;
							Quaternion Rotation = NewChild.rotation;
							NewChild.parent = CurrentBase;
							NewChild.localPosition = Position;
							NewChild.localRotation = Rotation;
						}
					}
				}
			}
			
			List<Transform> ResultSkeleton = new List<Transform>();
			GetBoneListFromHierarchy(Base, ResultSkeleton);
			
			// Convert the result skeleton to an array.
			CombinedSkeleton = ResultSkeleton.ToArray();
			
			// Sight the bindposes based on names.
			CombinedBindPoses = new Matrix4x4[ResultSkeleton.Count];
			Dictionary<string, Matrix4x4> FirstSkeletonBindPoses = new Dictionary<string, Matrix4x4>();
			for (int j = 0; j < Skeletons[0].Length; j++)
			{
				FirstSkeletonBindPoses.Add(Skeletons[0][j].name, BindPoses[0][j]);
			}
			
			Dictionary<string, Matrix4x4> OtherSkeletonsBindPoses = new Dictionary<string, Matrix4x4>();
			for (int i = 1; i < Skeletons.Length; i++)
			{
				for (int j = 0; j < Skeletons[i].Length; j++)
				{
					// If the same bone name appears in two of the later skeletons, Add throws.
					OtherSkeletonsBindPoses.Add(Skeletons[i][j].name, BindPoses[i][j]);
				}
			}
				
			for (int i = 0; i < ResultSkeleton.Count; i++)
			{
				Matrix4x4 ResultingMatrix;
				if (!FirstSkeletonBindPoses.TryGetValue(ResultSkeleton[i].name, out ResultingMatrix))
				{
					OtherSkeletonsBindPoses.TryGetValue(ResultSkeleton[i].name, out ResultingMatrix);
				}
				CombinedBindPoses[i] = ResultingMatrix;
			}
		}
		#endregion

		#region Bone init
		/// <summary>
		/// Adds bones to a skeleton.
		/// </summary>
		/// <param name="To">Skinned mesh renderer to attach bones to.</param>
		/// <param name="From">Skinned mesh renderer to get bone transforms from.</param>
		/// <param name="BonesToAdd">Bones to add from source skeleton.</param>
		/// <param name="BonesToAddParents">Bone location paths to attach the above bones to.</param>
		/// <returns>Any new skeleton and bind pose. These should be substituted in the old skinned mesh renderer's skeleton and mesh.</returns>
		public static void AddBonesToSkeleton(SkinnedMeshRenderer To, SkinnedMeshRenderer From, Transform[] BonesToAdd, string[] BonesToAddParents, out Transform[] NewBones, out Matrix4x4[] NewBindPoses)
		{
			// Initial setup.
			Transform[] BonesTo = To.bones;
			Transform[] BonesFrom = From.bones;
			Matrix4x4[] BindPoseTo = To.sharedMesh.bindposes;
			Matrix4x4[] BindPoseFrom = From.sharedMesh.bindposes;

			// Attach all the new bones to the parent bone.
			List<Transform> NewBonesNotIncludingTheOriginalSkeleton = new List<Transform>();
			for (int i = 0; i < BonesToAdd.Length; i++)
			{
				// FindChild takes a slash-separated path relative to the root bone. A path that is
				// not found gives a null parent, and the bone is detached to the scene root.
				Transform BonesToAddParent = BonesTo[0].FindChild(BonesToAddParents[i]);
				BonesToAdd[i].parent = BonesToAddParent;
				
				List<Transform> FoundBones = new List<Transform>();
				GetBoneListFromHierarchy(BonesToAdd[i], FoundBones);
				for (int j = 0; j < FoundBones.Count; j++)
				{
					NewBonesNotIncludingTheOriginalSkeleton.Add(FoundBones[j]);
				}
			}
			
			// Combine the bone lists into one array.
			NewBones = new Transform[BonesTo.Length + NewBonesNotIncludingTheOriginalSkeleton.Count];
			for (int i = 0; i < BonesTo.Length; i++)
			{
				NewBones[i] = BonesTo[i];
			}
			for (int i = 0; i < NewBonesNotIncludingTheOriginalSkeleton.Count; i++)
			{
				NewBones[BonesTo.Length + i] = NewBonesNotIncludingTheOriginalSkeleton[i];
			}
			
			// Add bind poses to a dictionary by name, so we don't have to use
			// an O(n^2) loop to find matching bones.
			Dictionary<string, Matrix4x4> BindPosesDictionary1 = new Dictionary<string, Matrix4x4>();
			Dictionary<string, Matrix4x4> BindPosesDictionary2 = new Dictionary<string, Matrix4x4>();
			for (int i = 0; i < BonesTo.Length; i++)
			{
				// Bone names within each skeleton must be unique, or Add throws.
				BindPosesDictionary1.Add(BonesTo[i].name, BindPoseTo[i]);
			}
			for (int i = 0; i < BonesFrom.Length; i++)
			{
				BindPosesDictionary2.Add(BonesFrom[i].name, BindPoseFrom[i]);
			}
			
			NewBindPoses = new Matrix4x4[NewBones.Length];
			for (int i = 0; i < NewBones.Length; i++)
			{
				Matrix4x4 Result;
				if (!BindPosesDictionary1.TryGetValue(NewBones[i].name, out Result))
				{
					// If the name is in neither renderer, the bone gets a zero matrix.
					BindPosesDictionary2.TryGetValue(NewBones[i].name, out Result);
				}
				NewBindPoses[i] = Result;
			}
		}
		
		/// <summary>
		/// Removes bones from skinned mesh renderer.
		/// </summary>
		/// <param name="Skeleton">Skinned mesh renderer to remove bones from.</param>
		/// <param name="BonesToRemove">Bones to remove.</param>
		public static void RemoveBonesFromSkeleton(SkinnedMeshRenderer Skeleton, Transform[] BonesToRemove, string[] BonesToRemoveLocations, out Transform[] NewBones, out Matrix4x4[] NewBindPoses)
		{
			// Initial setup.
			Transform[] BonesOld = Skeleton.bones;
			Matrix4x4[] BindPoseOld = Skeleton.sharedMesh.bindposes;
			
			// Detach bones.
			for (int i = 0; i < BonesToRemove.Length; i++)
			{
				Transform BoneToRemove = BonesOld[0].FindChild(BonesToRemoveLocations[i] + "/" + BonesToRemove[i].name);
				// Destroy is deferred to the end of the frame, and in edit mode Unity refuses it.
				// A bone is removed with its GameObject; nothing is found when the path is not.
				Object.Destroy(BoneToRemove ? BoneToRemove.gameObject : null);
			}
			
			// Create new bone list.
			NewBones = new Transform[BonesOld.Length - BonesToRemove.Length];
			int Counter = 0;
			for (int i = 0; i < BonesOld.Length; i++)
			{
				bool Match = false;
				
				// Check if this element is in the bones to remove list.
				for (int j = 0; j < BonesToRemove.Length; j++)
				{
					if (BonesOld[i].name == BonesToRemove[j].name)
					{
						Match = true;
						break;
					}
				}
				
				if (!Match)
				{
					NewBones[Counter] = BonesOld[i];
					Counter++;
				}
			}

			// Add bind poses to a dictionary by name, so we don't have to use
			// an O(n^2) loop to find matching bones.
			Dictionary<string, Matrix4x4> BindPosesDictionary = new Dictionary<string, Matrix4x4>();
			for (int i = 0; i < BonesOld.Length; i++)
			{
				BindPosesDictionary.Add(BonesOld[i].name, BindPoseOld[i]);
			}

			// Find matching bind poses.
			NewBindPoses = new Matrix4x4[NewBones.Length];
			for (int i = 0; i < NewBones.Length; i++)
			{
				Matrix4x4 Result;
				BindPosesDictionary.TryGetValue(NewBones[i].name, out Result);
				NewBindPoses[i] = Result;
			}
		}
		#endregion
		
		#region Utility
		/// <summary>
		/// Deep-clones a bone hierarchy while keeping the names the same.
		/// </summary>
		/// <param name="Original">Hierarchy to clone.</param>
		/// <returns>Cloned node.</returns>
		private static Transform InstantiateHierarchyWithoutRenaming(Transform Original)
		{
			// Instantiate gives a "(Clone)" name to the root only. The walk below copies every
			// name back from the original, relying on the clone keeping the same child order.
			Transform NewTransform = (Transform)Object.Instantiate(Original);
			NewTransform.parent = null;
			
			Stack<Transform[]> RecursionStack = new Stack<Transform[]>();
			RecursionStack.Push(new Transform[] { NewTransform, Original });
			
			while (RecursionStack.Count > 0)
			{
				Transform[] O = RecursionStack.Pop();
				
				// Restore the name.
				O[0].name = O[1].name;
				
				for (int j = 0; j < O[0].childCount; j++)
				{
					RecursionStack.Push(new Transform[] { O[0].GetChild(j), O[1].GetChild(j) });
				}
			}
			
			return NewTransform;
		}

		/// <summary>
		/// Recursively creates a bone list starting from the root.
		/// </summary>
		/// <param name="CurrentBone">Root node.</param>
		/// <param name="BoneList">Currently found bones.</param>
		public static void GetBoneListFromHierarchy(Transform CurrentBone, List<Transform> BoneList)
		{
			// Pre-order depth-first traversal: a parent always comes before its children, and the
			// list is appended to, not cleared.
			BoneList.Add(CurrentBone);
			for (int i = 0; i < CurrentBone.childCount; i++)
			{
				GetBoneListFromHierarchy(CurrentBone.GetChild(i), BoneList);
			}
		}
		#endregion
	}
}
