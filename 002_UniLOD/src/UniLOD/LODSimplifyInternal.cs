/*
 * Takes a GameObject, picks one mesh from it and writes one mesh asset per LOD quality level. The
 * assets go into a folder named after the chosen name under LODOptionsInternal.LODMeshFolder.
 * OnGUI loads the object into the window's fields and shows one slider from 0 to 1 per level.
 * Pressing Create only sets a flag; the next Update calls CreateLODMeshes and then clears the
 * window. Levels below 1 go to MeshSimplify.Simplify with a target triangle count, while a level
 * at 1 is saved as a copy of the source mesh.
 */
using UnityEngine;
using UnityEditor;
using System.IO;

namespace UniLOD
{
    public class LODSimplifyInternal : EditorWindow
    {
        /// <summary>
        /// One fraction per quality level, indexed like LODQualityLevels. It multiplies the source
        /// triangle count in CreateLODMeshes.
        /// </summary>
        private float[] MeshQualityPercentages;

        private GameObject ObjectToSimplify;
        private Mesh MeshToSimplify;
        /// <summary>
        /// Index count divided by three, e.g. 3600 indices give 1200 triangles.
        /// </summary>
        private int MeshToSimplifyTriCount;
        /// <summary>
        /// Set only when the loaded object is a prefab instance. CreateLODMeshes then instantiates
        /// this prefab instead of using the object itself.
        /// </summary>
        private Object PrefabParent;
        /// <summary>
        /// Set by the Create button and consumed and reset by the next Update.
        /// </summary>
        private bool CreatePrefabOnNextFrame;
        /// <summary>
        /// True when LoadAllAssetsAtPath returned objects for the object's path. It decides how
        /// CreateLODMeshes instantiates the object and whether it destroys the instance afterwards.
        /// </summary>
        private bool IsAsset;
        /// <summary>
        /// Saved in EditorPrefs. When true, the level at LODQualityLevels.HighestQuality gets no
        /// mesh.
        /// </summary>
        private bool DontGenerateHighLOD = true;

        private string Name = "";        

        /// <summary>
        /// Sliders start at LODQualityLevels.GetPolyCount for each level. They are not saved, so
        /// each new window starts from those values again.
        /// </summary>
        public LODSimplifyInternal()
        {
            /* Add one slider for each quality level */
            MeshQualityPercentages = new float[LODQualityLevels.Count];
           
            for (int i = 0; i < MeshQualityPercentages.Length; i++)
            {            
                MeshQualityPercentages[i] = LODQualityLevels.GetPolyCount(i);
            }

            if (EditorPrefs.HasKey("LANVOTRA_LODSimplify_DontGenerateHighLOD"))
            {
                DontGenerateHighLOD = EditorPrefs.GetBool("LANVOTRA_LODSimplify_DontGenerateHighLOD");
            }           
        }

        /// <summary>
        /// Resets the loaded object and everything derived from it. The sliders, the toggle and the
        /// pending-create flag are kept.
        /// </summary>
        private void Clear ()
        {
            ObjectToSimplify = null;
            MeshToSimplify = null;
            MeshToSimplifyTriCount = 0;
            IsAsset = false;
            PrefabParent = null;
            Name = "";
        }

        protected void OnGUI ()
        {  
            EditorGUILayout.BeginVertical();

            GameObject CurrentObjectToSimplify = (GameObject)EditorGUILayout.ObjectField("Object", ObjectToSimplify, typeof(GameObject));
            // Loading runs only when the field changes, so the mesh search happens once per
            // selection rather than on every GUI pass. Choosing None clears the window.
            if (CurrentObjectToSimplify != ObjectToSimplify)
            {
                if (CurrentObjectToSimplify != null)
                {
                    /* Clear all values */
                    Clear();

                    /* Find the path of the new loaded object */
                    string path = AssetDatabase.GetAssetPath(CurrentObjectToSimplify);

                    /* Try to load it as an asset */
                    Object[] tempObjects = AssetDatabase.LoadAllAssetsAtPath(path);
                    IsAsset = true;
                    
                    /* If this does not work load it as a prefab or scene */
                    if (tempObjects.Length == 0)
                    {
                        // Falls back to the object's own components, where MeshFilter entries lead
                        // to the mesh.
                        tempObjects = CurrentObjectToSimplify.GetComponents(typeof(Component));
                        IsAsset = false;
                    }

                    /* Determine the type of prefab */
                    PrefabType pType = EditorUtility.GetPrefabType(CurrentObjectToSimplify);
                    if (pType == PrefabType.PrefabInstance)
                    {
                        PrefabParent = EditorUtility.GetPrefabParent(CurrentObjectToSimplify);
                    }                    

                    /* If multiple meshes exist set this to true */
                    bool multiMeshSituation = false;

                    /* If it is a prefab we use the GetType internal function to determine which type it is */
                    for (int i = 0; i < tempObjects.Length; i++)
                    {
                        /* Get the type of the object */
                        System.Type type = tempObjects[i].GetType();
                        // The first Mesh found, directly or through a MeshFilter's sharedMesh,
                        // becomes the source. A later, different mesh only raises the
                        // multiple-mesh notice.
                        if (type == typeof(Mesh))
                        {
                            Mesh mesh = (Mesh)tempObjects[i];

                            if (MeshToSimplify == null)
                            {
                                MeshToSimplify = mesh;
                                MeshToSimplifyTriCount = MeshToSimplify.triangles.Length / 3;
                            }
                            else if (mesh != MeshToSimplify)
                            {
                                multiMeshSituation = true;
                            }

                        }
                        else if (type == typeof(MeshFilter))
                        {
                            MeshFilter mesh = (MeshFilter)tempObjects[i];
                            Mesh _mesh = mesh.sharedMesh;
                            if (MeshToSimplify == null && _mesh != null)
                            {
                                MeshToSimplify = _mesh;
                                MeshToSimplifyTriCount = MeshToSimplify.triangles.Length / 3;
                            }
                            else if (_mesh != MeshToSimplify)
                            {
                                multiMeshSituation = true;
                            }
                        }
                    }

                    if (multiMeshSituation)
                    {
                        EditorUtility.DisplayDialog("Multiple meshes detected", "The provided object has multiple meshes. At this point simplifying multiple meshes is not supported. Only the first found mesh will be simplified.", "OK");
                    }

                    /* Create a local copy on which the simplification function is called */
                    ObjectToSimplify = CurrentObjectToSimplify;
                    // The object's name becomes the default output name, which the Name field can
                    // override.
                    Name = ObjectToSimplify.name;
                }
                else
                {
                    Clear();
                }
            }                       
                                                           
            string TempName = EditorGUILayout.TextField("Name", Name);
            // An empty entry is ignored, so clearing the text field leaves the previous name in
            // place.
            if (TempName != "")
            {
                Name = TempName;
            }

            for (int i = 0; i < LODQualityLevels.Count; i++)
            {
                // Each slider writes straight back into MeshQualityPercentages, limited to 0 to 1.
                MeshQualityPercentages[i] = EditorGUILayout.Slider("Mesh - " + LODQualityLevels.GetLevelName(i) + " %", MeshQualityPercentages[i], 0f, 1f);
            }
                        
            EditorGUILayout.Space();

            EditorGUILayout.BeginHorizontal();
            GUILayout.FlexibleSpace();
            bool tempDontGenerate = GUILayout.Toggle(DontGenerateHighLOD, "Don't generate mesh for highest quality level");
            if (tempDontGenerate != DontGenerateHighLOD)
            {
                DontGenerateHighLOD = tempDontGenerate;
                EditorPrefs.SetBool("LANVOTRA_LODSimplify_DontGenerateHighLOD", tempDontGenerate);
            }

            GUILayout.FlexibleSpace();
            EditorGUILayout.EndHorizontal();

            EditorGUILayout.Space();

            EditorGUILayout.BeginHorizontal();
            GUILayout.FlexibleSpace();
            if (GUILayout.Button("Create", GUILayout.Width(50), GUILayout.Height(15)))
            {
                // Both are set together only when a mesh was found, so an object with no mesh
                // cannot be created.
                if (ObjectToSimplify != null && MeshToSimplify != null)
                {
                    CreatePrefabOnNextFrame = true;                    
                }
                else
                {
                    EditorUtility.DisplayDialog("Error", "No object has been loaded.", "OK");
                }                
            }

            if (GUILayout.Button("Clear", GUILayout.Width(50), GUILayout.Height(15)))
            {
                Clear();
            }
                                       
            GUILayout.FlexibleSpace();
            EditorGUILayout.EndHorizontal();

            EditorGUILayout.EndVertical();
        }

        public void Update()
        {
            // Creation runs here rather than inside the Create button handler, which keeps its
            // dialogs and asset writes out of OnGUI. The flag is reset and the window cleared even
            // when CreateLODMeshes returns early.
            if(CreatePrefabOnNextFrame)
            {
                CreateLODMeshes(Name);
                
                CreatePrefabOnNextFrame = false;
                Clear();
            }
        }

        public void CreateLODMeshes (string Name)
        {
            // Removes surrounding spaces so the folder and asset names match the trimmed text.
            Name = Name.Trim();

            /* Check if directory exists and if not create it */            
            string folderName = LODOptionsInternal.LODMeshFolder + "/" + Name + "/";

            // The path is project-relative, e.g. "Assets/Resources/Static LOD/Meshes/Rock/". A new
            // folder is followed by AssetDatabase.Refresh before any asset is created in it.
            if (!Directory.Exists(folderName))
            {
                Directory.CreateDirectory(folderName);
                AssetDatabase.Refresh();
            }
            else
            {
                // Choosing No stops before anything is instantiated or renamed. Choosing Yes lets
                // the loop below write meshes under existing names.
                if (EditorUtility.DisplayDialog("Mesh folder exists", "Folder with the specified name already exists. If you continue, all meshes with the same name in the folder will be replaced. Do you want to continue?", "Yes", "No") == false)
                {
                    return;
                }
            }

            /* Create the new mesh and place the instanted object at origin */
            GameObject CurrentObjectToSimplify;
            // Project assets and prefab instances become a fresh prefab instance that is destroyed
            // at the end. A plain scene object is used, and renamed, in place.
            if (IsAsset)
            {
                CurrentObjectToSimplify = (GameObject)EditorUtility.InstantiatePrefab(ObjectToSimplify);
            }
            else if(PrefabParent != null)
            {
                CurrentObjectToSimplify =  (GameObject)EditorUtility.InstantiatePrefab(PrefabParent);
            }
            else
            {
                CurrentObjectToSimplify = ObjectToSimplify;
            }

            /* Set the name to the name of the prefab */
            CurrentObjectToSimplify.name = Name;

            /* Create each QualityLevel */
            for (int i = 0; i < LODQualityLevels.Count; i++)
            {
                // Example: with DontGenerateHighLOD true, the level at HighestQuality is skipped
                // and only the other levels produce assets.
                if (!(DontGenerateHighLOD && i == LODQualityLevels.HighestQuality))
                {
                    Mesh newMesh;

                    if (MeshQualityPercentages[i] < 1.0f)
                    {
                        // Example: 1200 triangles at 0.25 ask for 300. The cast truncates, so
                        // 0.333 asks for 399 rather than 400.
                        MeshSimplify.Simplify(MeshToSimplify, (int)(MeshToSimplifyTriCount * MeshQualityPercentages[i]), out newMesh);
                        newMesh.name = Name + "_" + LODQualityLevels.GetLevelName(i);
                    }
                    else
                    {
                        // Just save the mesh without changed and count that it is at least as good as the quality level promises
                        newMesh = (Mesh)Instantiate(MeshToSimplify);
                        // Example: the name "Rock" and a level named "Low" give a mesh named
                        // "Rock_Low", saved as "Rock_Low.asset".
                        newMesh.name = Name + "_" + LODQualityLevels.GetLevelName(i);
                    }

                    /* Save the mesh on the asset folder */
                    AssetDatabase.CreateAsset(newMesh, folderName + newMesh.name + ".asset");
                }
            }

            /* Destory the mesh that was instanted for the prefab creation */
            if (IsAsset || PrefabParent != null)
            {
                // Only the temporary instances are destroyed. A scene object used in place keeps
                // its new name.
                DestroyImmediate(CurrentObjectToSimplify, true);
            }

            /* Notify that simlification has finished */
            EditorUtility.DisplayDialog("Done", "LOD meshes created and saved to the specified folder.", "OK");
        }
    }
}
