/*
 * Holds one model's mesh, material, layer, ID and group for each quality level, and swaps them
 * onto its own MeshFilter, MeshRenderer and layer when ChangeLOD selects a level. When the chosen
 * level has a LODGroupingInternal registered through SetLODGroup, the model hides its own renderer
 * and that group draws instead; otherwise the model draws itself and every other group is hidden.
 * RecheckMeshCollider tracks which mesh a MeshCollider on this object should use and gives it that
 * mesh only at the highest quality level. SetLODAssets and RecheckMeshCollider set IsDirty when
 * stored assets or the collider mesh change.
 */
using UnityEngine;

namespace UniLOD
{
	public class LODModelInternal : MonoBehaviour 
	{
        public enum LODType
        {
            ChangeLOD,
            FadeObject
        }

        [HideInInspector]
        public string ParentAssetPath;
        [HideInInspector]
        public Mesh[] _LODMeshAssets;
        [HideInInspector]
        public Material[] _LODMaterialAssets;
        [HideInInspector]
        public int[] _Layers;
        /// <summary>
        /// Private and not marked SerializeField, so Unity does not serialize the IDs, unlike the
        /// public per-level arrays above.
        /// </summary>
        private int[] _IDs;

		/// <summary>
		/// Starts at -1, which matches no level, so EnableRendering and DisableRendering leave the
		/// renderer alone until ChangeLOD first sets a level.
		/// </summary>
		private int _ActiveLOD = -1;

        [HideInInspector]
        public LODGroupingInternal[] _LODGroups;

        [HideInInspector]
        public bool IsDirty = true;

		private MeshFilter _MeshFilter;
		/// <summary>
		/// Unlike the group's accessors, this and MeshRenderer only look up an existing component
		/// and never add one.
		/// </summary>
		public MeshFilter MeshFilter
		{
			get
			{
				if(_MeshFilter == null)
				{
					_MeshFilter = (MeshFilter)GetComponent(typeof(MeshFilter));
				}
				return _MeshFilter;
			}
		}
		
		private MeshRenderer _MeshRenderer;
		public MeshRenderer MeshRenderer
		{
			get
			{
				if(_MeshRenderer == null)
				{
					_MeshRenderer = (MeshRenderer)GetComponent(typeof(MeshRenderer));
				}
				return _MeshRenderer;
			}
		}

        public LODType Type;

        /// <summary>
        /// Each per-level array is created with LODQualityLevels.Count entries on first access or
        /// when empty, so it is indexed by quality level from 0 to Count - 1.
        /// </summary>
        public Mesh[] LODMeshAssets
        {
            get
            {
                if (_LODMeshAssets == null || _LODMeshAssets.Length == 0)
                {
                    _LODMeshAssets = new Mesh[LODQualityLevels.Count];
                }
                return _LODMeshAssets;
            }
        }
        public Material[] LODMaterialAssets
        {
            get
            {
                if (_LODMaterialAssets == null || _LODMaterialAssets.Length == 0)
                {
                    _LODMaterialAssets = new Material[LODQualityLevels.Count];
                }
                return _LODMaterialAssets;
            }
        }
        public int[] Layers
        {
            get
            {
                if (_Layers == null || _Layers.Length == 0)
                {
                    _Layers = new int[LODQualityLevels.Count];
                }
                return _Layers;
            }
        }
        public int[] IDs
        {
            get
            {
                if (_IDs == null || _IDs.Length == 0)
                {
                    _IDs = new int[LODQualityLevels.Count];
                }
                return _IDs;
            }
        }
        public LODGroupingInternal[] LODGroups
        {
            get
            {
                if (_LODGroups == null || _LODGroups.Length == 0)
                {
                    _LODGroups = new LODGroupingInternal[LODQualityLevels.Count];
                }
                return _LODGroups;
            }
        }

        /// <summary>
        /// A stored 0 is replaced by LODQualityLevels.HighestQuality on read; any other value,
        /// including the initial -1, is returned as stored.
        /// </summary>
        public int ActiveLOD
        {
            get
            {
                if (_ActiveLOD == 0)
                {
                    _ActiveLOD = LODQualityLevels.HighestQuality;
                }
                return _ActiveLOD;
            }
            set
            {
                _ActiveLOD = value;
            }
        }

        public float _FadeDistance = -1;
		public float FadeDistance
		{
			get
			{
				if(_FadeDistance == -1)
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
        /// Same layout as the group's distances: one default per level, then a trailing 0.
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

        //Assets
		public void SetLODAssets(int BundleLODType, Mesh LODMeshAsset, Material LODMaterialAsset, int Layer)
		{
			LODMeshAssets[BundleLODType] = LODMeshAsset;
			LODMaterialAssets[BundleLODType] = LODMaterialAsset;
            Layers[BundleLODType] = Layer;
            IsDirty = true;
		}

		public Mesh GetLODMeshAsset(int BundleLODType)
		{
			return LODMeshAssets[BundleLODType];
		}
		public Material GetLODMaterialAsset(int BundleLODType)
		{
			return LODMaterialAssets[BundleLODType];
		}
        public int GetLODLayer(int LODType)
        {
            return Layers[LODType];
        }

        //LOD Switching
		public void ChangeLOD(int NewLOD)
		{
            // A FadeObject model always uses LODQualityLevels.FadeLevel whatever level is
            // requested.
            if (Type == LODType.FadeObject)
            {
                NewLOD = LODQualityLevels.FadeLevel;
            }

			// ActiveLOD is set first so that EnableRendering and DisableRendering, which act only
			// on the active level, and RecheckMeshCollider all see the new level.
			ActiveLOD = NewLOD;
			MeshFilter.sharedMesh = LODMeshAssets[NewLOD];
			MeshRenderer.sharedMaterial = LODMaterialAssets[NewLOD];
            gameObject.layer = Layers[NewLOD];

            RecheckMeshCollider();

            // Switching to level 1 with a group at 1 hides this renderer, shows group 1 and hides
            // every other group; switching to level 2 with no group there shows this renderer and
            // hides the groups at 0 and 1.
            if (LODGroups[NewLOD] != null)
			{
				DisableRendering(NewLOD);
                for (int i = 0; i < LODGroups.Length; i++)
                {
                    if (LODGroups[i] != null)
                    {
                        if (i != NewLOD)
                        {
                            LODGroups[i].DisableRendering();
                        }
                        else
                        {
                            LODGroups[i].EnableRendering();
                        }
                    }
                }
			}
			else
			{
				EnableRendering(NewLOD);
                for (int i = 0; i < LODGroups.Length; i++)
                {
                    if (LODGroups[i] != null && i != NewLOD)
                    {
                        LODGroups[i].DisableRendering();
                    }
                }
			}
		}

        //Combining
		public void SetLODGroup(LODGroupingInternal Group)
		{
			// Registers the group in the slot for its own LOD, replacing any earlier one, and
			// hides this renderer only if that level is active.
			LODGroups[Group.LOD] = Group;
			DisableRendering(Group.LOD);
		}

        public void RemoveFromGroup(int LOD)
        {
            LODGroups[LOD] = null;

            // The this != null test uses Unity's overloaded equality, so a destroyed model only
            // drops the reference and leaves rendering alone.
            if (this != null)
            {
                EnableRendering(LOD);
            }
        }

		public LODGroupingInternal GetLODGroup(int LOD)
		{
			return LODGroups[LOD];
		}

        //IDs
        public int GetID(int LOD)
        {
            return IDs[LOD];
        }
        public void SetID(int LOD, int ID)
        {
            IDs[LOD] = ID;
        }
		
        //Render Control
		private void DisableRendering(int LOD)
		{
			// Acts only when LOD is the active level, so grouping or ungrouping at another level
			// does not change what is drawn now.
			if(ActiveLOD == LOD)
			{
				MeshRenderer.enabled = false;
			}
		}
		
		private void EnableRendering(int LOD)
		{
			if(ActiveLOD == LOD)
			{
				MeshRenderer.enabled = true;
			}
		}

        //Collider
        [HideInInspector]
		public Mesh ColliderMesh;

        [HideInInspector]
        public bool IDsSet;

        [HideInInspector]
        public bool ForceColliderChange;

        /// <summary>
        /// Keeps ColliderMesh in step with a MeshCollider on this object and gives the collider a
        /// mesh only at the highest quality level.
        /// </summary>
        public void RecheckMeshCollider()
        {
            MeshCollider CurrentCollider = (MeshCollider)GetComponent(typeof(MeshCollider));
            if (CurrentCollider != null)
            {
                // A null collider mesh skips this branch, which lets ColliderMesh survive the null
                // assigned below at lower levels and be put back on return to the highest level.
                if (CurrentCollider.sharedMesh != null && CurrentCollider.sharedMesh != ColliderMesh)
                {
                    // Puts the stored ColliderMesh back on the collider once, then clears the
                    // request.
                    if (ForceColliderChange)
                    {
                        CurrentCollider.sharedMesh = ColliderMesh;
                        ForceColliderChange = false;
                    }
                    bool IsMesh = false;
                    for (int i = 0; i < LODQualityLevels.Count; i++)
                    {
                        if (CurrentCollider.sharedMesh == LODMeshAssets[i])
                        {
                            IsMesh = true;
                            break;
                        }
                    }
                    // A collider holding any of this model's LOD meshes is normalised to the
                    // highest-quality mesh; any other mesh is adopted as the model's own collider
                    // mesh.
                    if (IsMesh)
                    {
                        ColliderMesh = LODMeshAssets[LODQualityLevels.HighestQuality];
                    }
                    else
                    {
                        ColliderMesh = CurrentCollider.sharedMesh;
                    }
                    IsDirty = true;
                }

                if (ActiveLOD == LODQualityLevels.HighestQuality && ColliderMesh != null)
                {
                    CurrentCollider.sharedMesh = ColliderMesh;
                }
                else
                {
                    CurrentCollider.sharedMesh = null;
                }
            }
            else
            {
                // Without a MeshCollider the model has no collider mesh, so a stored one is
                // cleared and the change flagged.
                if (ColliderMesh != null)
                {
                    ColliderMesh = null;
                    IsDirty = true;
                }
            }
        }

        [HideInInspector]
        public Transform OldParent;
    }
}
