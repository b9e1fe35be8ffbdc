/*
 * An editor window that builds level-of-detail prefabs from a selected model, an existing LOD
 * model or a prefab. OnGUI reads the selected object once, when it changes, filling per-level
 * arrays of meshes, textures, shader choices and layers, and lets the user edit them. The Create
 * button only validates and raises a flag; Update then calls CreateNewPrefab and clears the
 * window. CreateNewPrefab writes one material asset per level, attaches a fresh LODModelInternal
 * component and saves the result as a new or replaced prefab. Per-level shader and layer choices
 * persist in EditorPrefs between windows.
 */
using UnityEngine;
using System.IO;
using UnityEditor;

namespace UniLOD {
    /// <summary>
    /// Meshes, textures and settings are set only through SetMesh, SetDiffuseTexture and
    /// SetBumpTexture, so every stored asset has passed their checks.
    /// </summary>
    public class LODCreatorInternal : EditorWindow {

        #region Fields

        /// <summary>
        /// True builds a ChangeLOD model that needs a mesh for every level; false builds a
        /// FadeObject model that uses only the HighestQuality mesh slot.
        /// </summary>
        private bool IsLOD = true;

        /// <summary>
        /// OnGUI compares this with the object field's value each frame, and reloads everything
        /// only when they differ.
        /// </summary>
        private GameObject SelectedObject;
        /// <summary>
        /// Set from the plain model's components or from an existing LOD model; CreateNewPrefab
        /// reads it when handling the HighestQuality level.
        /// </summary>
        private MeshCollider MeshCollider;
        /// <summary>
        /// HasDiffuse and HasNormal are raised when the loaded material has that texture, and
        /// decide which texture columns are drawn and written. IsPrefab decides whether "Replace
        /// the prefab" is allowed.
        /// </summary>
        private bool HasDiffuse, HasNormal, IsPrefab;

        /// <summary>
        /// Set only when the selection is a prefab instance; CreateNewPrefab then instantiates this
        /// parent and destroys that copy at the end.
        /// </summary>
        private Object PrefabParent;
        /// <summary>
        /// Each per-level array holds LODQualityLevels.Count entries, one per quality level.
        /// </summary>
        private Mesh[] LODMeshes;
        private Texture2D[] DiffuseTextureQualities;
        private Texture2D[] NormalTextureQualities;
        private bool[] UseOriginalShader;
        private int[] SelectedLayers;

        /// <summary>
        /// Raised by the Create button in OnGUI and consumed by the next Update call.
        /// </summary>
        private bool CreatePrefabOnNextFrame;

        private bool GeneratePrefab = true;

        /// <summary>
        /// True when the selection was loaded from its asset path rather than from its scene
        /// components.
        /// </summary>
        private bool IsAsset;

        /// <summary>
        /// Recorded when loading an existing LOD model: whether its collider mesh is its own
        /// HighestQuality mesh.
        /// </summary>
        private bool ColliderIsHQMesh;
        private bool IsLODModelInternal;

        private string Name;

        #endregion

        #region Initialization

        /// <summary>
        /// Seeds missing EditorPrefs keys before reading them: the original shader is on for level
        /// 0 only, and every layer defaults to 0. Each key is the fixed prefix plus the level
        /// index.
        /// </summary>
        public LODCreatorInternal() {
            LODMeshes = new Mesh[LODQualityLevels.Count];
            DiffuseTextureQualities = new Texture2D[LODQualityLevels.Count];
            NormalTextureQualities = new Texture2D[LODQualityLevels.Count];
            UseOriginalShader = new bool[LODQualityLevels.Count];
            SelectedLayers = new int[LODQualityLevels.Count];

            for (int i = 0; i < LODQualityLevels.Count; i++) {
                if (!EditorPrefs.HasKey("TFO_LODCreator_UseOriginalShader" + i)) {
                    if (i == 0) {
                        EditorPrefs.SetBool("TFO_LODCreator_UseOriginalShader" + i, true);
                    } else {
                        EditorPrefs.SetBool("TFO_LODCreator_UseOriginalShader" + i, false);
                    }
                }

                UseOriginalShader[i] = EditorPrefs.GetBool("TFO_LODCreator_UseOriginalShader" + i);

                if (!EditorPrefs.HasKey("TFO_LODCreator_SelectedLayer" + i)) {
                    EditorPrefs.SetInt("TFO_LODCreator_SelectedLayer" + i, 0);
                }

                SelectedLayers[i] = EditorPrefs.GetInt("TFO_LODCreator_SelectedLayer" + i);
            }
        }

        /// <summary>
        /// Resets the loaded object and its assets; IsLOD, GeneratePrefab, UseOriginalShader and
        /// SelectedLayers are not touched, so those choices carry over to the next object.
        /// </summary>
        private void Clear() {
            SelectedObject = null;
            HasDiffuse     = false;
            HasNormal      = false;
            IsAsset        = false;
            IsPrefab       = false;
            PrefabParent   = null;
            ColliderIsHQMesh = false;
            IsLODModelInternal = false;
            Name = "";

            // Uses DiffuseTextureQualities.Length for all three arrays; the constructor gives them
            // the same length.
            for (int i = 0; i < DiffuseTextureQualities.Length; i++) {
                LODMeshes[i] = null;
                DiffuseTextureQualities[i] = null;
                NormalTextureQualities[i]  = null;
            }
        }

        #endregion

        #region GUI

        /// <summary>
        /// Runs for every editor GUI event; the heavy loading below runs only on the frame the
        /// selected object changes.
        /// </summary>
        protected void OnGUI() {
            EditorGUILayout.BeginVertical();

            GameObject CurrentlySelected = (GameObject)EditorGUILayout.ObjectField("Object", SelectedObject, typeof(GameObject));

            if (CurrentlySelected != SelectedObject) {
                if(CurrentlySelected != null) {
                    // Clears before loading, so no asset of the previous object stays in a slot
                    // that the new object leaves empty.
                    Clear();

                    // A scene object has no asset path, so the load finds nothing and the object's
                    // own components are read instead, with IsAsset reset to false.
                    Object[] Components = AssetDatabase.LoadAllAssetsAtPath(AssetDatabase.GetAssetPath(CurrentlySelected));
                    IsAsset = true;

                    if (Components.Length == 0) {
                        Components = CurrentlySelected.GetComponents(typeof(Component));
                        IsAsset = false;
                    }

                    // A prefab asset and a prefab instance both count as prefabs; only the
                    // instance records a parent to instantiate later.
                    PrefabType PrefabType = EditorUtility.GetPrefabType(CurrentlySelected);
                    if (PrefabType == PrefabType.Prefab) {
                        IsPrefab = true;
                    }
                    else if (PrefabType == PrefabType.PrefabInstance) {
                        PrefabParent = EditorUtility.GetPrefabParent(CurrentlySelected);
                        IsPrefab = true;
                    }
                    else {
                        IsPrefab = false;
                    }

                    // An object that already carries the LOD component is reloaded from its
                    // per-level assets instead of from its raw mesh components.
                    LODModelInternal LOD = (LODModelInternal)CurrentlySelected.GetComponent(typeof(LODModelInternal));
                    if (LOD != null) {
                        IsLODModelInternal = true;

                        int First, Length;

                        First = 0;
                        Length = LODQualityLevels.Count;
                        IsLOD = true;

                        // For a fade object the loop covers only the single index HighestQuality,
                        // since that is the only slot such a model uses.
                        if (LOD.Type == LODModelInternal.LODType.FadeObject) {
                            First = LODQualityLevels.HighestQuality;
                            Length = LODQualityLevels.HighestQuality + 1;
                            IsLOD = false;
                        }

                        for (int i = First; i < Length; i++) {
                            SetMesh(LOD.GetLODMeshAsset(i), i);

                            Material LODMaterial = LOD.GetLODMaterialAsset(i);

                            // Only materials that have the property and a non-null texture set the
                            // flag, so one level with a texture turns the column on for all
                            // levels.
                            if (LODMaterial.HasProperty("_MainTex")) {
                                Texture Current = LODMaterial.GetTexture("_MainTex");
                                if (Current != null) {
                                    SetDiffuseTexture((Texture2D)Current, i);
                                    HasDiffuse = true;
                                }
                            }
                            if (LODMaterial.HasProperty("_BumpMap")) {
                                Texture Current = LODMaterial.GetTexture("_BumpMap");
                                if (Current != null) {
                                    SetBumpTexture((Texture2D)Current, i);
                                    HasNormal = true;
                                }
                            }

                            // Mirrors CreateNewPrefab, which gives a level the built-in "Diffuse"
                            // shader when its original shader is off; any other shader reads back
                            // as original.
                            UseOriginalShader[i] = (LODMaterial.shader != Shader.Find("Diffuse"));
                            SelectedLayers[i] = LOD.GetLODLayer(i);

                            // Switches the model to its HighestQuality level, then compares that
                            // level's mesh with the stored collider mesh; the result is recomputed
                            // on every pass of the loop.
                            if (LOD.ColliderMesh != null) {
                                LOD.ChangeLOD(LODQualityLevels.HighestQuality);
                                MeshCollider = (MeshCollider)LOD.GetComponent(typeof(MeshCollider));
                                Mesh CurrentColliderMesh = LOD.GetLODMeshAsset(LODQualityLevels.HighestQuality);

                                if (CurrentColliderMesh == LOD.ColliderMesh) {
                                    ColliderIsHQMesh = true;
                                }
                                else {
                                    ColliderIsHQMesh = false;
                                }
                            }
                        }
                    } else {
                        // A plain model: CreateNewPrefab compares its collider with the chosen
                        // highest quality mesh.
                        IsLODModelInternal = false;
                        bool MultipleMeshes = false;

                        // Fills only the HighestQuality slot. The first mesh that SetMesh accepts
                        // wins; a later, different mesh just raises MultipleMeshes. If SetMesh
                        // rejects a mesh the slot stays null and the next mesh gets its chance.
                        for (int i = 0; i < Components.Length; i++) {
                            System.Type Type = Components[i].GetType();

                            if (Type == typeof(Mesh)) {
                                Mesh CurrentMesh = (Mesh)Components[i];

                                if (LODMeshes[LODQualityLevels.HighestQuality] == null) {
                                    SetMesh(CurrentMesh, LODQualityLevels.HighestQuality);
                                }
                                else if (CurrentMesh != LODMeshes[LODQualityLevels.HighestQuality]) {
                                    MultipleMeshes = true;
                                }
                            }
                            else if (Type == typeof(MeshFilter)) {
                                MeshFilter CurrentMeshFilter = (MeshFilter)Components[i];
                                Mesh CurrentMesh = CurrentMeshFilter.sharedMesh;

                                if (LODMeshes[LODQualityLevels.HighestQuality] == null) {
                                    SetMesh(CurrentMesh, LODQualityLevels.HighestQuality);
                                }
                                else if (CurrentMesh != LODMeshes[LODQualityLevels.HighestQuality]) {
                                    MultipleMeshes = true;
                                }
                            }
                            else if (Type == typeof(MeshRenderer)) {
                                // A renderer's textures go to the HighestQuality slot only; the
                                // other levels start empty and are filled by hand in the grid
                                // below.
                                MeshRenderer CurrentMeshRenderer = (MeshRenderer)Components[i];

                                if (CurrentMeshRenderer.sharedMaterial != null) {
                                    if (CurrentMeshRenderer.sharedMaterial.HasProperty("_MainTex")) {
                                        Texture Current = CurrentMeshRenderer.sharedMaterial.GetTexture("_MainTex");
                                        if (Current != null) {
                                            SetDiffuseTexture((Texture2D)Current, LODQualityLevels.HighestQuality);
                                            HasDiffuse = true;
                                        }
                                    }
                                    if (CurrentMeshRenderer.sharedMaterial.HasProperty("_BumpMap")) {
                                        Texture Current = CurrentMeshRenderer.sharedMaterial.GetTexture("_BumpMap");
                                        if (Current != null) {
                                            SetBumpTexture((Texture2D)Current, LODQualityLevels.HighestQuality);
                                            HasNormal = true;
                                        }
                                    }
                                }
                            }
                            else if (Type == typeof(MeshCollider)) {
                                // Remembered so CreateNewPrefab can check whether the collider
                                // uses the chosen HighestQuality mesh.
                                MeshCollider = (MeshCollider)Components[i];
                            }
                        }

                        // Shown once per selection, after all components are scanned.
                        if (MultipleMeshes) {
                            EditorUtility.DisplayDialog("Multiple meshes detected", "The provided object has multiple meshes. At this point simplifying multiple meshes is not supported. Only the first found mesh will be simplified.", "OK");
                        }
                    }

                    SelectedObject = CurrentlySelected;

                    // The object's name becomes the default name for the prefab, material folder
                    // and assets.
                    Name = SelectedObject.name;
                } else {
                    Clear();
                }
            }

            // An empty entry is ignored, so the name field keeps its last non-empty value and
            // cannot be blanked.
            string NewName = EditorGUILayout.TextField("Name", Name);
            if(NewName != "") {
                Name = NewName;
            }

            EditorGUILayout.BeginVertical();
            GUILayout.Label("With distance...");
            EditorGUILayout.BeginHorizontal();
            // A radio pair: each button sets IsLOD only when it reads as pressed, and the active
            // one stays pressed.
            if (GUILayout.Toggle(IsLOD, "Change LOD", GUI.skin.button)) {
                IsLOD = true;
            }
            if (GUILayout.Toggle(!IsLOD, "Fade out", GUI.skin.button)) {
                IsLOD = false;
            }
            EditorGUILayout.EndHorizontal();
            EditorGUILayout.EndVertical();

            EditorGUILayout.Space();

            // Per-level mesh and texture editing is offered only in ChangeLOD mode; fade mode uses
            // the HighestQuality mesh loaded from the object.
            if (IsLOD) {
                for (int i = 0; i < LODQualityLevels.Count; i++) {
                    // SetMesh ignores null and unchanged values, so clearing a field here leaves
                    // the stored mesh in place.
                    Mesh NewMesh = (Mesh)EditorGUILayout.ObjectField("Mesh - " + LODQualityLevels.GetLevelName(i), LODMeshes[i], typeof(Mesh));
                    SetMesh(NewMesh, i);
                }

                EditorGUILayout.BeginVertical();

                // The texture grid needs a loaded object, because HasDiffuse and HasNormal come
                // from its material.
                if (SelectedObject != null) {
                    EditorGUILayout.BeginHorizontal();
                    GUILayout.Label("", GUILayout.Width(200));

                    if (HasDiffuse) {
                        GUILayout.Label("Diffuse", GUILayout.Width(64));
                    }

                    if (HasNormal) {
                        GUILayout.Label("Normal", GUILayout.Width(64));
                    }
                    GUILayout.FlexibleSpace();
                    EditorGUILayout.EndHorizontal();

                    for (int j = 0; j < DiffuseTextureQualities.Length; j++) {
                        EditorGUILayout.BeginHorizontal();
                        EditorGUILayout.BeginVertical();
                        EditorGUILayout.BeginHorizontal();
                        GUILayout.Label("[" + LODQualityLevels.GetLevelName(j) + "]");
                        EditorGUILayout.EndHorizontal();

                        EditorGUILayout.BeginHorizontal();
                        GUILayout.Label("Shader");

                        // Writing the choice back to EditorPrefs makes it the default for the next
                        // window.
                        if (GUILayout.Toggle(UseOriginalShader[j], "Original", GUI.skin.button, GUILayout.Width(55), GUILayout.Height(15))) {
                            UseOriginalShader[j] = true;
                            EditorPrefs.SetBool("TFO_LODCreator_UseOriginalShader" + j, true);
                        }

                        if (GUILayout.Toggle(!UseOriginalShader[j], "Diffuse", GUI.skin.button, GUILayout.Width(55), GUILayout.Height(15))) {
                            UseOriginalShader[j] = false;
                            EditorPrefs.SetBool("TFO_LODCreator_UseOriginalShader" + j, false);
                        }
                        EditorGUILayout.EndHorizontal();

                        EditorGUILayout.BeginHorizontal();
                        GUILayout.Label("Layer");

                        // Only a changed layer is stored and saved.
                        int NewLerLayer = EditorGUILayout.LayerField(SelectedLayers[j]);
                        if (NewLerLayer != SelectedLayers[j]) {
                            SelectedLayers[j] = NewLerLayer;
                            EditorPrefs.SetInt("TFO_LODCreator_SelectedLayer" + j, NewLerLayer);
                        }
                        EditorGUILayout.EndHorizontal();

                        EditorGUILayout.EndVertical();

                        if (HasDiffuse) {
                            Texture2D NexDiffuseTexture = (Texture2D)EditorGUILayout.ObjectField(DiffuseTextureQualities[j], typeof(Texture2D), GUILayout.Width(64), GUILayout.Height(64));
                            SetDiffuseTexture(NexDiffuseTexture, j);
                        }

                        // The normal map cell appears only for levels using the original shader,
                        // matching CreateNewPrefab, which gives Diffuse-shader materials no bump
                        // map.
                        if (HasNormal && UseOriginalShader[j]) {
                            Texture2D NewNormalTexture = (Texture2D)EditorGUILayout.ObjectField(NormalTextureQualities[j], typeof(Texture2D), GUILayout.Width(64), GUILayout.Height(64));
                            SetBumpTexture(NewNormalTexture, j);
                        } else {
                            GUILayout.Label("", GUILayout.Width(64));
                        }
                        GUILayout.FlexibleSpace();
                        EditorGUILayout.EndHorizontal();
                    }
                }

                EditorGUILayout.EndVertical();
            }

            EditorGUILayout.Space();

            EditorGUILayout.BeginVertical();
            EditorGUILayout.BeginHorizontal();
            // The active button returns false when pressed, but the OR keeps true, so this toggle
            // can only switch GeneratePrefab on.
            GeneratePrefab = GUILayout.Toggle(GeneratePrefab, "Generate new prefab", GUI.skin.button) || GeneratePrefab;
            // Second toggle of the radio pair: pressing "Replace" sets GeneratePrefab to false,
            // and pressing "Generate" sets it back to true; pressing the active one keeps it.
            GeneratePrefab = !GUILayout.Toggle(!GeneratePrefab, "Replace the prefab", GUI.skin.button) && GeneratePrefab;

            // Replacing needs a prefab to overwrite, so for a non-prefab selection the choice is
            // forced back to generating a new prefab, with a notice.
            if (SelectedObject != null && GeneratePrefab == false && IsPrefab == false) {
                GeneratePrefab = true;
                EditorUtility.DisplayDialog("Notice", "The object you have selected in not a prefab, therefore it may not be replaced", "OK");
            }
            EditorGUILayout.EndHorizontal();
            EditorGUILayout.EndVertical();

            EditorGUILayout.Space();
            EditorGUILayout.BeginHorizontal();
            GUILayout.FlexibleSpace();
            // Nothing is created here; on success only CreatePrefabOnNextFrame is set, and Update
            // does the work.
            if (GUILayout.Button("Create", GUILayout.Width(50), GUILayout.Height(15))) {
                if (SelectedObject != null) {
                    if (IsLOD) {
                        int i;
                        // The break leaves i below LODQualityLevels.Count, so any empty slot
                        // blocks creation; i reaches the count only when all slots are filled.
                        for (i = 0; i < LODQualityLevels.Count; i++) {
                            if (LODMeshes[i] == null) {
                                EditorUtility.DisplayDialog("Error", "All LOD meshes must be set before creating the object.", "OK");
                                break;
                            }
                        }
                        if (i == LODQualityLevels.Count) {
                            CreatePrefabOnNextFrame = true;
                        }
                    }
                    else {
                        // Fade mode needs only the HighestQuality mesh.
                        if (LODMeshes[LODQualityLevels.HighestQuality] == null) {
                            EditorUtility.DisplayDialog("Error", "Mesh has not been loaded. Cannot continue.", "OK");
                        }
                        else {
                            CreatePrefabOnNextFrame = true;
                        }
                    }
                }
                else {
                    EditorUtility.DisplayDialog("Error", "No object has been loaded.", "OK");
                }
            }
            if (GUILayout.Button("Clear", GUILayout.Width(50), GUILayout.Height(15))) {
                Clear();
            }
            GUILayout.FlexibleSpace();
            EditorGUILayout.EndHorizontal();
            EditorGUILayout.EndVertical();
        }

        /// <summary>
        /// Clear runs after every attempt, including one that CreateNewPrefab cancels through a
        /// dialog, so the object must be reselected to try again.
        /// </summary>
        public void Update() {
            if(CreatePrefabOnNextFrame) {
                CreateNewPrefab(Name);
                CreatePrefabOnNextFrame = false;
                Clear();
            }
        }

        /// <summary>
        /// Works in a fixed order: folders and dialogs first, since a refusal there returns before
        /// anything is changed; then the working object, component, materials and level assets;
        /// then the prefab write, and finally removal of any temporary instance.
        /// </summary>
        public void CreateNewPrefab(string Name) {
            Name = Name.Trim();

            string PrefabPath = LODOptionsInternal.LODPrefabFolder + "/";
			// Each prefab gets its own material subfolder named after it, for example "Rock" gives
			// a folder ending in "/Rock/".
			string MaterialPath = LODOptionsInternal.LODMaterialFolder + "/" + Name + "/";
			string ParentAssetPath = PrefabPath + Name + ".prefab";


            // Refreshing after creating a folder lets the AssetDatabase see it before assets are
            // written into it.
            if (!Directory.Exists(PrefabPath)) {
                Directory.CreateDirectory(PrefabPath);
                AssetDatabase.Refresh();
            }


            // Choosing "No" aborts with no assets changed; choosing "Yes" lets CreateAsset
            // overwrite materials with the same names.
            if (Directory.Exists(MaterialPath)) {
                if(!EditorUtility.DisplayDialog("Material folder exists", "Folder with the specified name already exists. If you continue, all materials with the same name in the folder will be replaced. Do you want to continue?", "Yes", "No")) {
                    return;
                }
			} else {
                Directory.CreateDirectory(MaterialPath);
                AssetDatabase.Refresh();
			}


            UnityEngine.Object PrefabAsset = null;
            bool PrefabExists = false;
            // Stays -1 when no dialog was shown. Otherwise DisplayDialogComplex returns 0 for
            // "Yes", 1 for "No" and 2 for "Cancel".
            int Result = -1;

            if (GeneratePrefab) {
                PrefabAsset = AssetDatabase.LoadAssetAtPath(ParentAssetPath, typeof(UnityEngine.Object));
                if (PrefabAsset == null) {
                    PrefabExists = false;
                }
                else {
                    PrefabExists = true;
                }

                if (PrefabExists) {
                    Result = EditorUtility.DisplayDialogComplex("Prefab already exists", "Prefab with the same name already detected. If you decide to continue that prefab will be replaced with this one. Would you like that all the instances of the prefab you're about to replace, point to the new prefab?", "Yes", "No", "Cancel");
                }

                if (Result == 2) {
                    return;
                }

                // A missing prefab or a "No" answer makes a fresh empty prefab at the path; "Yes"
                // keeps the existing asset for a name-based replace below.
                if(!PrefabExists || Result == 1) {
                    PrefabAsset = EditorUtility.CreateEmptyPrefab(ParentAssetPath);
                }
            }



            GameObject Object;
            // Assets and prefab instances are worked on through a new instance; a plain scene
            // object is changed in place and stays in the scene.
            if (IsAsset) {
                Object = (GameObject)EditorUtility.InstantiatePrefab(SelectedObject);
            } else if (PrefabParent != null) {
                Object = (GameObject)EditorUtility.InstantiatePrefab(PrefabParent);
            } else {
                Object = SelectedObject;
            }
            Object.name = Name;


            // Any existing LOD component is removed first so the new one starts without old level
            // assets.
            LODModelInternal Internal = (LODModelInternal)Object.GetComponent(typeof(LODModelInternal));
            if (Internal != null) {
                DestroyImmediate(Internal);
            }

            LODModelInternal NewInternal = (LODModelInternal)Object.AddComponent("LODModel");
            NewInternal.Type = (IsLOD ? LODModelInternal.LODType.ChangeLOD : LODModelInternal.LODType.FadeObject);

            MeshRenderer Renderer = (MeshRenderer)Object.GetComponent(typeof(MeshRenderer));
            // Levels that keep the original shader copy this clone, so the source material is
            // never edited.
            Material BaseMaterial = (Material)Material.Instantiate(Renderer.sharedMaterial);

            if (IsLOD) {
                for (int i = 0; i < LODQualityLevels.Count; i++) {
                    Mesh jMesh = LODMeshes[i];
                    // Renames the mesh object itself, the asset chosen for this level, to the
                    // prefab name plus the level name.
                    jMesh.name = Name + "_" + LODQualityLevels.GetLevelName(i);

                    if(i == LODQualityLevels.HighestQuality) {
                         if(MeshCollider != null) {
                            // A plain model moves its collider to the new HighestQuality mesh only
                            // if the collider used that same mesh; an existing LOD model uses the
                            // flag recorded when it was loaded.
                            if ((!IsLODModelInternal && jMesh == MeshCollider.sharedMesh) || (IsLODModelInternal && ColliderIsHQMesh)) {
                                MeshCollider JMC = (MeshCollider)Object.GetComponent(typeof(MeshCollider));
                                JMC.sharedMesh = jMesh;

                                if(IsLODModelInternal) {
                                    NewInternal.ColliderMesh = jMesh;
                                    NewInternal.ForceColliderChange = true;
                                }
                            }
                         }
                    }

                    Material jMaterial;
                    if (UseOriginalShader[i]) {
                        // Each level gets its own material, so the textures set below do not leak
                        // between levels.
                        jMaterial = new Material(BaseMaterial);
                    }
                    else {
                        jMaterial = new Material(Shader.Find("Diffuse"));
                    }
                    jMaterial.name = Name + "_" + LODQualityLevels.GetLevelName(i);

                    if (HasDiffuse) {
                        jMaterial.SetTexture("_MainTex", DiffuseTextureQualities[i]);
                    }

                    if (HasNormal) {
                        if(UseOriginalShader[i]) {
                            jMaterial.SetTexture("_BumpMap", NormalTextureQualities[i]);
                        }
                    }


                    // For example, name "Rock" and a level named "High" give "Rock_High.mat" in
                    // the material folder. The level's mesh, material and layer are then
                    // registered on the component.
                    AssetDatabase.CreateAsset(jMaterial, MaterialPath + jMaterial.name + ".mat");
                    NewInternal.SetLODAssets(i, jMesh, jMaterial, SelectedLayers[i]);
                }

                // Called only after every level has its assets registered.
                NewInternal.ChangeLOD(LODQualityLevels.HighestQuality);
            }
            else {
                // Fade mode writes no material assets: the FadeLevel slot gets the HighestQuality
                // mesh, the renderer's original material and layer 0.
                NewInternal.SetLODAssets(LODQualityLevels.FadeLevel, LODMeshes[LODQualityLevels.HighestQuality], Renderer.sharedMaterial, 0);
            }


            NewInternal.ParentAssetPath = ParentAssetPath;


            if (GeneratePrefab) {
                // "Yes" on an existing prefab replaces it by name. An asset source writes without
                // connecting, and a scene object is connected to the new prefab.
                if (PrefabExists && Result == 0) {
                    EditorUtility.ReplacePrefab(Object, PrefabAsset, ReplacePrefabOptions.ReplaceNameBased);
                } else if (IsAsset) {
                    EditorUtility.ReplacePrefab(Object, PrefabAsset);
                } else {
                    EditorUtility.ReplacePrefab(Object, PrefabAsset, ReplacePrefabOptions.ConnectToPrefab);
                }
            } else {
                // Replace mode overwrites the instance's parent prefab, or the selected prefab
                // asset itself; nothing is written when the selection is not a prefab.
                UnityEngine.Object ReplacePrefab = null;
                if (IsPrefab) {
                    if (PrefabParent != null) {
                        ReplacePrefab = PrefabParent;
                    } else {
                        ReplacePrefab = SelectedObject;
                    }

                    EditorUtility.ReplacePrefab(Object, ReplacePrefab);
                }
            }

            // Removes the temporary instance made above; a plain scene object is left in place.
            if(IsAsset || PrefabParent != null) {
                GameObject.DestroyImmediate(Object, true);
            }

            EditorUtility.DisplayDialog("Done", "LOD prefab and necessary materials created at the specified locations.", "OK");
        }

        #endregion

        #region SetMethods
        /// <summary>
        /// A texture without an importer, or imported by something other than a TextureImporter,
        /// counts as readable; otherwise the importer's readable flag decides.
        /// </summary>
        private bool IsTextureReadable(Texture2D Texture) {
            AssetImporter Importer = AssetImporter.GetAtPath(AssetDatabase.GetAssetPath(Texture));
            if (Importer == null || Importer.GetType() != typeof(TextureImporter)) {
                return true;
            }

            TextureImporter TI = (TextureImporter)Importer;
            return TI.isReadable;
        }

        /// <summary>
        /// Ignores null and unchanged textures, so calling this every frame from OnGUI is a no-op
        /// until the user picks a new texture. An unreadable texture is refused with a dialog; a
        /// failed folder check leaves the slot unchanged.
        /// </summary>
        private void SetDiffuseTexture(Texture2D Texture, int LOD) {
            if (Texture != DiffuseTextureQualities[LOD] && Texture != null) {
                if(!IsTextureReadable(Texture)) {
                    EditorUtility.DisplayDialog("Error", "Provided diffuse texture is not set as readable. In order to work with LOD Editor all textures must be set as readable. Change the Is Readable propery in Texture Importer.", "OK");
                    return;
                }

                if(!LODOptionsInternal.ResourceFolderCheck(AssetDatabase.GetAssetPath(Texture))) {
                    return;
                }

                DiffuseTextureQualities[LOD] = Texture;
            }
        }

        /// <summary>
        /// Same rules as SetDiffuseTexture, applied to the normal map slots.
        /// </summary>
        private void SetBumpTexture(Texture2D Texture, int LOD) {
            if (Texture != NormalTextureQualities[LOD] && Texture != null) {
                if (!IsTextureReadable(Texture)) {
                    EditorUtility.DisplayDialog("Error", "Provided normal map is not set as readable. In order to work with LOD Editor all textures must be set as readable. Change the Is Readable propery in Texture Importer.", "OK");
                    return;
                }

                if (!LODOptionsInternal.ResourceFolderCheck(AssetDatabase.GetAssetPath(Texture))) {
                    return;
                }

                NormalTextureQualities[LOD] = Texture;
            }
        }

        /// <summary>
        /// Ignores null and unchanged meshes, and keeps the old slot value when the folder check
        /// fails.
        /// </summary>
        private void SetMesh(Mesh Mesh, int LOD) {
            if (Mesh != LODMeshes[LOD] && Mesh != null) {
                if(!LODOptionsInternal.ResourceFolderCheck(AssetDatabase.GetAssetPath(Mesh))) {
                    return;
                }

                LODMeshes[LOD] = Mesh;
            }
        }

        #endregion
    }
}
