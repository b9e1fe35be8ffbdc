/*
 * Merges the meshes of a set of LODModelInternal members at one quality level into a single mesh
 * on this GameObject. It also builds one generated material for that mesh and, at the
 * highest-quality level only, a combined MeshCollider. AddModels and RemoveModel replace the
 * Models array and then call CombineChildren, which reads each member's mesh and material for the
 * LOD stored by Init, so Init must run before the first combine. The MeshFilter and MeshRenderer
 * accessors add their components on demand. LODModelInternal.ChangeLOD drives EnableRendering and
 * DisableRendering to show only the group at the active level.
 */
using UnityEngine;

namespace UniLOD
{
	public class LODGroupingInternal : MonoBehaviour
	{
        public enum GroupTextureSource
        {
            Original,
            GroupReference,
            ModelReference
        }

		/// <summary>
		/// Members of the group in insertion order; GetCount treats a null array as empty, and
		/// AddModels and RemoveModel replace the whole array rather than resizing it.
		/// </summary>
		[HideInInspector]
		public LODModelInternal[] Models;
        [HideInInspector]
        public bool IsDirty = true;
        [HideInInspector]
        public int ID;
        /// <summary>
        /// Quality-level index that picks each member's mesh and material in CombineChildren and
        /// the slot this group takes in a model's LODGroups; only the level equal to
        /// LODQualityLevels.HighestQuality gets a collider.
        /// </summary>
        [HideInInspector]
        public int LOD;
        /// <summary>
        /// Size limits passed straight to ModelCombine.CombineStatic for the combined main and bump
        /// textures.
        /// </summary>
        [HideInInspector]
        public int CombinedMaxTextureSizeMain;
        [HideInInspector]
        public int CombinedMaxTextureSizeBump;
        /// <summary>
        /// Shader name looked up with Shader.Find each time CombineChildren builds the group's
        /// material.
        /// </summary>
        [HideInInspector]
        public string Shader;
        [HideInInspector]
        public int Layer;
        [HideInInspector]
        public bool IsIDSet;
        [HideInInspector]
        public string MeshAssetLocation = "";
        [HideInInspector]
        public string MaterialAssetLocation = "";
        [HideInInspector]
        public string MainTexAssetLocation = "";
        [HideInInspector]
        public string BumpMapAssetLocation = "";
        [HideInInspector]
        public GroupTextureSource MaterialSource;
        [HideInInspector]
        public Transform OldParent;

		private MeshFilter _MeshFilter;
		/// <summary>
		/// Fetched once and cached; if the GameObject has no MeshFilter one is added, so a freshly
		/// created group object needs no setup before CombineChildren assigns its mesh.
		/// </summary>
		public MeshFilter MeshFilter
		{
			get
			{
				if(_MeshFilter == null)
				{
					_MeshFilter = (MeshFilter)GetComponent(typeof(MeshFilter));
					if(_MeshFilter == null)
					{
						_MeshFilter = (MeshFilter)gameObject.AddComponent(typeof(MeshFilter));
					}
				}
				return _MeshFilter;
			}
		}

		private MeshRenderer _MeshRenderer;
		/// <summary>
		/// Same get-or-add caching as MeshFilter; EnableRendering and DisableRendering go through
		/// it.
		/// </summary>
		public MeshRenderer MeshRenderer
		{
			get
			{
				if(_MeshRenderer == null)
				{
					_MeshRenderer = (MeshRenderer)GetComponent(typeof(MeshRenderer));
					if(_MeshRenderer == null)
					{
						_MeshRenderer = (MeshRenderer)gameObject.AddComponent(typeof(MeshRenderer));
					}
				}
				return _MeshRenderer;
			}
		}

        public LODModelInternal.LODType Type;

        public float _FadeDistance = -1;
        public float FadeDistance
        {
            get
            {
                // The value -1 marks "not yet set", so assigning -1 makes the next read reset the
                // fade distance to the default.
                if (_FadeDistance == -1)
                {
                    _FadeDistance = LODQualityLevels.GetDefaultFadeDistance();
                }
                return _FadeDistance;
            }
            set
            {
                _FadeDistance = value;
            }
        }

        public bool OverrideDefaultDistances;

        public float[] _LODDistances;
        /// <summary>
        /// Built from LODQualityLevels defaults on first read, and again whenever the stored array
        /// is null or has length zero.
        /// </summary>
        public float[] LODDistances
        {
            get
            {
                if (_LODDistances == null || _LODDistances.Length == 0)
                {
                    InitDistances();
                }
                return _LODDistances;
            }
        }

        /// <summary>
        /// One default switch distance per quality level plus a trailing slot set to 0; with the
        /// levels High, Medium and Low this gives {100, 200, 1000, 0}.
        /// </summary>
        private void InitDistances()
        {
            _LODDistances = new float[LODQualityLevels.Count + 1];//better cull distance cast shadow distance
            for (int i = LODQualityLevels.Count - 1; i >= 0; i--)
            {
                _LODDistances[i] = LODQualityLevels.GetDefaultDistance(i);
            }
            _LODDistances[LODQualityLevels.Count] = 0;//shadow distance
        }

        /// <summary>
        /// Copies the current members first and appends NewModels in order, so 2 existing plus 3
        /// new yields 5 entries with the new ones at indices 2 to 4; duplicates are not filtered,
        /// and the group is recombined at once.
        /// </summary>
        public void AddModels(LODModelInternal[] NewModels)
		{
			int Num = GetCount();
			LODModelInternal[] NewModelArray = new LODModelInternal[Num + NewModels.Length];
			for(int i = 0; i < Num; i++)
			{
				NewModelArray[i] = Models[i];
			}
			for(int i = Num; i < NewModelArray.Length; i++)
			{
				NewModelArray[i] = NewModels[i-Num];
			}
			Models = NewModelArray;
            CombineChildren();
		}

		/// <summary>
		/// Copies every member except Model into an array one shorter than the current count, so
		/// Model is expected to appear exactly once; pass SkipCombine when removing several models
		/// so the group is recombined only once afterwards.
		/// </summary>
		public void RemoveModel(LODModelInternal Model, bool SkipCombine)
		{
            int Num = GetCount();
			LODModelInternal[] NewModelArray = new LODModelInternal[Num-1];
            int j = 0;
            for (int i = 0; i < Num; i++)
            {
                if (Models[i] != Model)
                {
                    NewModelArray[j] = Models[i];
                    j++;
                }
            }
            Models = NewModelArray;
            if (!SkipCombine)
            {
                CombineChildren();
            }
		}

        public LODModelInternal GetModel(int Index)
        {
            return Models[Index];
        }

        /// <summary>
        /// A group named Rocks with ID 3 yields Rocks_3.
        /// </summary>
        public string GetUniqueName()
		{
			return name + "_" + ID;
		}

		public int GetCount()
		{
			if(Models != null)
			{
				return Models.Length;
			}
			return 0;
		}

		/// <summary>
		/// Rebuilds the group's mesh, material and, at the highest quality level, its collider from
		/// the members' assets at this group's LOD; nothing happens when there are no members.
		/// </summary>
		public void CombineChildren()
		{
			if(Models.Length > 0)
			{
				Mesh[] MeshArray = new Mesh[Models.Length];
				Material[] MatArray = new Material[Models.Length];
				Matrix4x4[] MatrixArray = new Matrix4x4[Models.Length];
				for(int i = 0; i < Models.Length; i++)
				{
					MeshArray[i] = Models[i].GetLODMeshAsset(LOD);
					MatrixArray[i] = Models[i].transform.localToWorldMatrix;
					MatArray[i] = Models[i].GetLODMaterialAsset(LOD);
					// Refreshes the member's ColliderMesh so the collider pass below reads its
					// current value.
					Models[i].RecheckMeshCollider();
				}

                //Collider
                int ColliderCombineType = 0;//0-none, 1-instance, 2-combine
                System.Collections.Generic.List<Mesh> ColliderMeshes = new System.Collections.Generic.List<Mesh>();
                System.Collections.Generic.List<Matrix4x4> ColliderMatrixs = new System.Collections.Generic.List<Matrix4x4>();
                if (LOD == LODQualityLevels.HighestQuality)
                {
                    for (int i = 0; i < Models.Length; i++)
                    {
                        if (Models[i].ColliderMesh != null)
                        {
                            // Max keeps an earlier 2 from being lowered back to 1 by a later
                            // member.
                            ColliderCombineType = Mathf.Max(ColliderCombineType, 1);
                            if (Models[i].ColliderMesh != MeshArray[i])
                            {
                                ColliderCombineType = 2;
                            }
                            ColliderMeshes.Add(Models[i].ColliderMesh);
                            // Collider meshes reuse the render matrices, so each is placed with
                            // its model's transform.
                            ColliderMatrixs.Add(MatrixArray[i]);
                        }
                    }
                    // Models without a collider must not collide through the combined render mesh.
                    if (ColliderCombineType == 1 && ColliderMeshes.Count != Models.Length)
                    {
                        ColliderCombineType = 2;
                    }
                }

                //Combine
                Mesh CombinedMesh, ColliderMesh = null;
                Texture2D CombinedMainTex, CombinedBumpMap;
                Vector3 Center;
                ModelCombine.CombineStatic(MeshArray, MatrixArray, MatArray, CombinedMaxTextureSizeMain, CombinedMaxTextureSizeBump, out CombinedMesh, out CombinedMainTex, out CombinedBumpMap, out Center);
                // The group object is moved to the centre reported by the combine; the collider
                // offset below is measured against this same point.
                transform.position = Center;

				MeshFilter.sharedMesh = CombinedMesh;
				// A new Material is created on every combine rather than updating the previous
				// one.
				Material mat = new Material(UnityEngine.Shader.Find(Shader));
				if(mat.HasProperty("_MainTex"))
				{
					mat.SetTexture("_MainTex", CombinedMainTex);
				}
				if(mat.HasProperty("_BumpMap"))
				{
					mat.SetTexture("_BumpMap", CombinedBumpMap);
				}
				// Tint, specular, emission, reflection and shininess come from the first member's
				// material only, each copied only when the new shader declares that property.
				if(MatArray.Length > 0)
				{
					if(mat.HasProperty("_Color"))
					{
						mat.SetColor("_Color", MatArray[0].GetColor("_Color"));
					}
					if(mat.HasProperty("_SpecColor"))
					{
						mat.SetColor("_SpecColor", MatArray[0].GetColor("_SpecColor"));
					}
					if(mat.HasProperty("_Emission"))
					{
						mat.SetColor("_Emission", MatArray[0].GetColor("_Emission"));
					}
					if(mat.HasProperty("_ReflectColor"))
					{
						mat.SetColor("_ReflectColor", MatArray[0].GetColor("_ReflectColor"));
					}
					if(mat.HasProperty("_Shininess"))
					{
						mat.SetFloat("_Shininess", MatArray[0].GetFloat("_Shininess"));
					}
				}
				MeshRenderer.sharedMaterial = mat;

                //Collider
                if (ColliderCombineType != 0)
                {
                    if (ColliderCombineType == 1)//Collider meshes match the render meshes so use same mesh
                    {
                        ColliderMesh = CombinedMesh;
                    }
                    else//Collider meshes differ so combine them separately
                    {
                        Vector3 ColliderCenter;
                        // No materials and zero texture sizes are passed because only geometry is
                        // needed; the texture outputs are discarded.
                        ModelCombine.CombineStatic(ColliderMeshes.ToArray(), ColliderMatrixs.ToArray(), null, 0, 0, out ColliderMesh, out _, out _, out ColliderCenter);
                        // Its vertices are relative to its own centre, ColliderCenter; the group sits at Center.
                        Vector3[] ColliderVertices = ColliderMesh.vertices;
                        // For example, with ColliderCenter at (0, 0, 5) and Center at (0, 0, 2),
                        // every vertex moves by (0, 0, 3) so the collider lines up with the render
                        // mesh.
                        for (int i = 0; i < ColliderVertices.Length; i++)
                        {
                            ColliderVertices[i] += ColliderCenter - Center;
                        }
                        ColliderMesh.vertices = ColliderVertices;
                    }

                    // An existing MeshCollider is reused; when no member has a collider this block
                    // is skipped and any collider already on the group keeps its mesh.
                    MeshCollider CombinedCollider = (MeshCollider)gameObject.GetComponent(typeof(MeshCollider));
                    if (CombinedCollider == null)
                    {
                        CombinedCollider = (MeshCollider)gameObject.AddComponent(typeof(MeshCollider));
                    }
                    CombinedCollider.sharedMesh = ColliderMesh;
                }
			}
		}

		/// <summary>
		/// Stores the settings later combines use and applies Layer to the GameObject at once; it
		/// does not combine anything itself.
		/// </summary>
		public void Init(int ID, int LOD, LODModelInternal.LODType Type, string Shader, int Layer, int CombinedMaxTextureSizeMain, int CombinedMaxTextureSizeBump)
		{
			this.LOD = LOD;
			this.ID = ID;
            this.Type = Type;

            this.CombinedMaxTextureSizeMain = CombinedMaxTextureSizeMain;
            this.CombinedMaxTextureSizeBump = CombinedMaxTextureSizeBump;
			this.Shader = Shader;
			this.Layer = Layer;
			gameObject.layer = Layer;
		}

		/// <summary>
		/// The this != null test uses Unity's overloaded equality, so calling this on an already
		/// destroyed component does nothing; DestroyImmediate is allowed to destroy assets as well.
		/// </summary>
		public void Destroy()
		{
			if(this != null)
			{
                DestroyImmediate(gameObject, true);
			}
		}

		public void EnableRendering()
		{
			MeshRenderer.enabled = true;
		}
		
		public void DisableRendering()
		{
			MeshRenderer.enabled = false;
		}

		public Mesh GetMesh()
		{
			return MeshFilter.sharedMesh;
		}
		
		public Material GetMaterial()
		{
			return MeshRenderer.sharedMaterial;
		}
	}
}
