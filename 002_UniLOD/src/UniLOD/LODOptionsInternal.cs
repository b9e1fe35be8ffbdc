/*
 * Keeps the folder settings used by the LOD tools and shows them in an editor window where they
 * can be changed. The Resources folder is resolved on first read, from EditorPrefs or by searching
 * the Assets tree, and Assets/Resources is created when none is found. The mesh, prefab, material
 * and scene folders are static fields that a window's constructor loads from EditorPrefs. Each
 * Change button opens a folder panel and checks the choice against the Assets or Resources folder.
 * It then turns the absolute path into a project path, then into one relative to Resources, and
 * saves it to EditorPrefs. Static helpers let other tools test paths and warn about objects placed
 * outside Resources.
 */
using UnityEngine;
using UnityEditor;
using System.IO;
using System.Collections.Generic;

namespace UniLOD
{
    /// <summary>
    /// All settings are static, so every open window and every caller of the static members see and
    /// change the same values.
    /// </summary>
    public class LODOptionsInternal : EditorWindow
    {               
        /// <summary>
        /// Empty means not yet resolved, and the ResourcesFolder getter fills it. Values are
        /// project paths such as "Assets/Resources" with no trailing separator, which the "/" joins
        /// below rely on.
        /// </summary>
        private static string resourcesFolder = "";
        /// <summary>
        /// Sub-folders are stored relative to ResourcesFolder and joined with "/" by the matching
        /// properties; a folder outside it is stored as its "Assets/" path.
        /// </summary>
        private static string lODMeshFolder = "Static LOD/Meshes";
        private static string lODPrefabFolder = "Static LOD/Prefabs";
        private static string lODMaterialFolder = "Static LOD/Materials";
        private static string sceneFolder = "Scenes";
        
        /// <summary>
        /// Set by the Ignore forever choice in ResourceFolderCheck. It is read from EditorPrefs
        /// only in the constructor, so until a window is built it keeps its default of false.
        /// </summary>
        private static bool dontDisplayResourceFolderWarnings = false;

        public static string ResourcesFolder
        {
            get
            {
                // While the value is empty, a folder saved in an earlier session is taken, else
                // the project is searched.
                if (resourcesFolder == "")
                {
                    // Example: with no saved key and a project containing Assets/Art/Resources,
                    // the search yields "Assets/Art/Resources". With no Resources folder anywhere,
                    // Assets/Resources is created and returned.
                    resourcesFolder = EditorPrefs.HasKey("LANVOTRA_LODOptions_ResourcesFolder") ? EditorPrefs.GetString("LANVOTRA_LODOptions_ResourcesFolder") : FindOrCreateResourceFolder();
                    // Saving the value means later reads, in this or a later session, take the
                    // stored key instead of searching the project again.
                    EditorPrefs.SetString("LANVOTRA_LODOptions_ResourcesFolder", resourcesFolder);
                }

                return resourcesFolder;
            }
        }

        public static string LODMeshFolder
        {
            get
            {
                // Example: the default "Static LOD/Meshes" becomes "Assets/Resources/Static
                // LOD/Meshes" when ResourcesFolder is "Assets/Resources". Only the stored
                // sub-folder is relative, so changing ResourcesFolder moves every relative folder
                // along with it.
                return UnderResourcesFolder(lODMeshFolder);
            }            
        }

        public static string LODPrefabFolder
        {
            get { return UnderResourcesFolder(lODPrefabFolder); }
        }

        public static string LODMaterialFolder
        {
            get { return UnderResourcesFolder(lODMaterialFolder); }
        }

        public static string SceneFolder
        {
            // This joins directly, without the "Assets/" test the other folders use. The scene
            // folder can only be chosen inside ResourcesFolder, so it is stored relative to it.
            get { return ResourcesFolder + "/" + sceneFolder; }
        }

        public static bool DontDisplayResourceFolderWarnings
        {
            get { return dontDisplayResourceFolderWarnings; }
            // Writes through to EditorPrefs at once so the choice lasts beyond the session.
            // ResetWarnings and the Ignore forever choice both go through here.
            set
            {
                dontDisplayResourceFolderWarnings = value;
                EditorPrefs.SetBool("LANVOTRA_LODOptions_ResourceFolderWarnings", dontDisplayResourceFolderWarnings);
            }
        }

        /// <summary>
        /// Stored sub-folders and the warning flag replace the static defaults here. A key that was
        /// never saved leaves its default in place. The Resources folder is not read here but on
        /// first use of ResourcesFolder.
        /// </summary>
        public LODOptionsInternal ()
        {                        
            if (EditorPrefs.HasKey("LANVOTRA_LODEditor_SceneFolder"))
            {
                sceneFolder = EditorPrefs.GetString("LANVOTRA_LODEditor_SceneFolder");
            }

            if (EditorPrefs.HasKey("LANVOTRA_LODSimplify_LODMeshFolder"))
            {
                lODMeshFolder = EditorPrefs.GetString("LANVOTRA_LODSimplify_LODMeshFolder");
            }

            if (EditorPrefs.HasKey("LANVOTRA_LODCreator_LODMaterialFolder"))
            {
                lODMaterialFolder = EditorPrefs.GetString("LANVOTRA_LODCreator_LODMaterialFolder");
            }

            if (EditorPrefs.HasKey("LANVOTRA_LODCreator_LODPrefabFolder"))
            {
                lODPrefabFolder = EditorPrefs.GetString("LANVOTRA_LODCreator_LODPrefabFolder");
            }

            if (EditorPrefs.HasKey("LANVOTRA_LODOptions_ResourceFolderWarnings"))
            {
                dontDisplayResourceFolderWarnings = EditorPrefs.GetBool("LANVOTRA_LODOptions_ResourceFolderWarnings");
            }            
        }

        public static void ResetWarnings()
        {
            // Goes through the property so the cleared flag is also saved to EditorPrefs.
            DontDisplayResourceFolderWarnings = false;
        }

        /// <summary>
        /// Draws one centred row per setting. The folder panel returns an empty string when
        /// cancelled, and that result leaves the setting unchanged.
        /// </summary>
        protected void OnGUI()
        {
            EditorGUILayout.BeginHorizontal();
            GUILayout.FlexibleSpace();
            GUILayout.Label("Resources folder: \t " + ResourcesFolder);
            GUILayout.FlexibleSpace();
            if (GUILayout.Button("Change", GUILayout.Width(60f), GUILayout.Height(15f)))
            {
                string selectedPath = EditorUtility.SaveFolderPanel("Choose folder", Application.dataPath, "");                                                       
                if (selectedPath != "")
                {
                    if (IsInAssetsFolder(selectedPath) == false)
                    {
                        EditorUtility.DisplayDialog("Error", "Folder you have selected is not located within the project folder. No changes have been made", "OK");
                    }
                    else
                    {                         
                        string folder = selectedPath;
                        // The panel gives an absolute path. Removing the Application.dataPath
                        // prefix and adding "Assets" gives the project path:
                        // "C:/Proj/Assets/Data/Resources" becomes "/Data/Resources" and then
                        // "Assets/Data/Resources".
                        folder = folder.Remove(0, Application.dataPath.Length);
                        resourcesFolder = "Assets" + folder;

                        // Saved through the property, which now returns the new non-empty value.
                        // Sub-folders stored relative to the old folder are not rewritten, so they
                        // follow the new one.
                        EditorPrefs.SetString("LANVOTRA_LODOptions_ResourcesFolder", ResourcesFolder);
                    }
                }
            }
            
            GUILayout.FlexibleSpace();
            EditorGUILayout.EndHorizontal();
            
            EditorGUILayout.BeginHorizontal();
            GUILayout.FlexibleSpace();
            GUILayout.Label("Scene folder: \t " + SceneFolder);
            GUILayout.FlexibleSpace();
            if (GUILayout.Button("Change", GUILayout.Width(60f), GUILayout.Height(15f)))
            {
                string selectedPath = EditorUtility.SaveFolderPanel("Choose folder", Application.dataPath, "");
                if (selectedPath != "")
                {
                    // Scenes must lie under the Resources folder. Unlike the other folders, there
                    // is no option to continue outside it.
                    if (IsInResurceFolderAbsolute(selectedPath) == false)
                    {
                        EditorUtility.DisplayDialog("Error", "Folder you have selected is not located within the Resources folder. No changes have been made", "OK");
                    }
                    else
                    {                        
                        string folder = selectedPath;
                        folder = folder.Remove(0, Application.dataPath.Length);
                        // Example: with ResourcesFolder "Assets/Resources", choosing
                        // "C:/Proj/Assets/Resources/Scenes/LOD" gives
                        // "Assets/Resources/Scenes/LOD" and stores "Scenes/LOD".
                        sceneFolder = RelativeToResourcesFolder("Assets" + folder);

                        EditorPrefs.SetString("LANVOTRA_LODEditor_SceneFolder", sceneFolder);
                    }
                }
            }
            GUILayout.FlexibleSpace();
            EditorGUILayout.EndHorizontal();

            EditorGUILayout.BeginHorizontal();
            GUILayout.FlexibleSpace();
            GUILayout.Label("Newly created meshes are stored in");
            GUILayout.FlexibleSpace();
            EditorGUILayout.EndHorizontal();

            EditorGUILayout.BeginHorizontal();
            GUILayout.FlexibleSpace();
            GUILayout.Label(LODMeshFolder);
            GUILayout.FlexibleSpace();
            EditorGUILayout.EndHorizontal();

            EditorGUILayout.BeginHorizontal();
            GUILayout.FlexibleSpace();
            if (GUILayout.Button("Change folder", GUILayout.Width(90f), GUILayout.Height(15f)))
            {
                // The panel opens at the current folder. Trimming the characters of "Assets" from
                // the end of Application.dataPath stops at the "/" before it, so "C:/Proj/Assets"
                // becomes "C:/Proj/". Adding "Assets/Resources/Static LOD/Meshes" then gives the
                // absolute folder.
                string selectedPath = EditorUtility.SaveFolderPanel("Choose folder", Application.dataPath.TrimEnd("Assets".ToCharArray()) + LODMeshFolder, "");
                if (selectedPath != "")
                {
                    // A folder outside Assets is refused outright, while a folder outside
                    // Resources only needs confirmation.
                    if (IsInAssetsFolder(selectedPath) == false)
                    {
                        EditorUtility.DisplayDialog("Error", "Folder you have selected is not located within the project folder. No changes have been made", "OK");
                    }
                    else
                    {
                        bool acceptFolder = true;
                        if (IsInResurceFolderAbsolute(selectedPath) == false)
                        {
                            if (EditorUtility.DisplayDialog("Warning", "Folder you have selected is not located within the Resources folder. It is highly suggested that you place the folder in the Resources folder. Continue?", "Yes", "No") == false)
                            {
                                acceptFolder = false;
                            }
                        }

                        if (acceptFolder)
                        {
                            lODMeshFolder = selectedPath;
                            lODMeshFolder = lODMeshFolder.Remove(0, Application.dataPath.Length);
                            // Example: choosing "C:/Proj/Assets/Resources/LOD/Meshes" stores
                            // "LOD/Meshes". Choosing "C:/Proj/Assets/Generated" stores
                            // "Assets/Generated", which UnderResourcesFolder later returns
                            // unchanged.
                            lODMeshFolder = RelativeToResourcesFolder("Assets" + lODMeshFolder);

                            EditorPrefs.SetString("LANVOTRA_LODSimplify_LODMeshFolder", lODMeshFolder);
                        }
                    }
                }
            }
            GUILayout.FlexibleSpace();
            EditorGUILayout.EndHorizontal();

            EditorGUILayout.Space();
           
            EditorGUILayout.BeginHorizontal();
            GUILayout.FlexibleSpace();
            GUILayout.Label("Newly created prefabs are stored in");
            GUILayout.FlexibleSpace();
            EditorGUILayout.EndHorizontal();

            EditorGUILayout.BeginHorizontal();
            GUILayout.FlexibleSpace();
            GUILayout.Label(LODPrefabFolder);
            GUILayout.FlexibleSpace();
            EditorGUILayout.EndHorizontal();

            EditorGUILayout.BeginHorizontal();
            GUILayout.FlexibleSpace();            
            if (GUILayout.Button("Change folder", GUILayout.Width(90f), GUILayout.Height(15f)))
            {
                // The same path handling as the mesh folder row, applied to the prefab folder and
                // its own EditorPrefs key.
                string selectedPath = EditorUtility.SaveFolderPanel("Choose folder", Application.dataPath.TrimEnd("Assets".ToCharArray()) + LODPrefabFolder, "");
                if (selectedPath != "")
                {
                    if (IsInAssetsFolder(selectedPath) == false)
                    {
                        EditorUtility.DisplayDialog("Error", "Folder you have selected is not located within the project folder. No changes have been made", "OK");
                    }
                    else
                    {
                        bool acceptFolder = true;
                        if (IsInResurceFolderAbsolute(selectedPath) == false)
                        {
                            if (EditorUtility.DisplayDialog("Warning", "Folder you have selected is not located within the Resources folder. It is highly suggested that you place the folder in the Resources folder. Continue?", "Yes", "No") == false)
                            {
                                acceptFolder = false;
                            }
                        }

                        if (acceptFolder)
                        {
                            lODPrefabFolder = selectedPath;
                            lODPrefabFolder = lODPrefabFolder.Remove(0, Application.dataPath.Length);
                            lODPrefabFolder = RelativeToResourcesFolder("Assets" + lODPrefabFolder);

                            EditorPrefs.SetString("LANVOTRA_LODCreator_LODPrefabFolder", lODPrefabFolder);
                        }
                    }
                }
            }
            GUILayout.FlexibleSpace();
            EditorGUILayout.EndHorizontal();

            EditorGUILayout.Space();

            EditorGUILayout.BeginHorizontal();
            GUILayout.FlexibleSpace();
            GUILayout.Label("Newly created materials are stored in");
            GUILayout.FlexibleSpace();
            EditorGUILayout.EndHorizontal();

            EditorGUILayout.BeginHorizontal();
            GUILayout.FlexibleSpace();
            GUILayout.Label(LODMaterialFolder);
            GUILayout.FlexibleSpace();
            EditorGUILayout.EndHorizontal();

            EditorGUILayout.BeginHorizontal();
            GUILayout.FlexibleSpace();
            if (GUILayout.Button("Change folder", GUILayout.Width(90f), GUILayout.Height(15f)))
            {
                // The same path handling as the mesh folder row, applied to the material folder
                // and its own EditorPrefs key.
                string selectedPath = EditorUtility.SaveFolderPanel("Choose folder", Application.dataPath.TrimEnd("Assets".ToCharArray()) + LODMaterialFolder, "");
                if (selectedPath != "")
                {
                    if (IsInAssetsFolder(selectedPath) == false)
                    {
                        EditorUtility.DisplayDialog("Error", "Folder you have selected is not located within the project folder. No changes have been made", "OK");
                    }
                    else
                    {
                        bool acceptFolder = true;
                        if (IsInResurceFolderAbsolute(selectedPath) == false)
                        {
                            if (EditorUtility.DisplayDialog("Warning", "Folder you have selected is not located within the Resources folder. It is highly suggested that you place the folder in the Resources folder. Continue?", "Yes", "No") == false)
                            {
                                acceptFolder = false;
                            }
                        }

                        if (acceptFolder)
                        {
                            lODMaterialFolder = selectedPath;
                            lODMaterialFolder = lODMaterialFolder.Remove(0, Application.dataPath.Length);
                            lODMaterialFolder = RelativeToResourcesFolder("Assets" + lODMaterialFolder);

                            EditorPrefs.SetString("LANVOTRA_LODCreator_LODMaterialFolder", lODMaterialFolder);
                        }
                    }
                }
            }
            GUILayout.FlexibleSpace();
            EditorGUILayout.EndHorizontal();

            EditorGUILayout.Space();

            EditorGUILayout.BeginHorizontal();
            GUILayout.FlexibleSpace();                        
            // Clears only the Resources-folder warning flag that ResourceFolderCheck consults.
            if (GUILayout.Button("Reset all warning messages", GUILayout.Width(170f), GUILayout.Height(15f)))
            {
                ResetWarnings();
            }
            GUILayout.FlexibleSpace();
            EditorGUILayout.EndHorizontal();            
        }
        
        /// <summary>
        /// The Assets folder itself or a folder below it.
        /// </summary>
        public static bool IsInAssetsFolder (string Folder)
        {
            // The "/" suffix keeps a sibling such as "C:/Proj/AssetsOld" from matching
            // "C:/Proj/Assets".
            if (Folder == Application.dataPath || Folder.StartsWith(Application.dataPath + "/"))
            {
                return true;
            }
           
            return false;
        }

        public static bool IsInResurceFolder (string Folder)
        {            
            // Compares project paths, so Folder is expected in the "Assets/..." form. For example,
            // "Assets/Resources/Rock.prefab" matches "Assets/Resources".
            return Folder.StartsWith(ResourcesFolder);
        }

        /// <summary>
        /// A folder inside ResourcesFolder gives its path below it; any other folder keeps its
        /// project path.
        /// </summary>
        private static string RelativeToResourcesFolder(string Folder)
        {
            // Adding "/" before the test means ResourcesFolder itself is returned unshortened, and
            // the + 1 skips that separator. Example: for "Assets/Resources/LOD/Meshes" with
            // ResourcesFolder "Assets/Resources" (16 characters), the substring from index 17 is
            // "LOD/Meshes".
            if (Folder.StartsWith(ResourcesFolder + "/"))
            {
                return Folder.Substring(ResourcesFolder.Length + 1);
            }
            return Folder;
        }

        /// <summary>
        /// The project path of a stored folder: one kept as an "Assets/" path is used as it is.
        /// </summary>
        private static string UnderResourcesFolder(string Folder)
        {
            // A stored value in the "Assets/" form is already a project path. Anything else is
            // taken as relative to ResourcesFolder.
            return Folder.StartsWith("Assets/") ? Folder : ResourcesFolder + "/" + Folder;
        }

        public static bool IsInResurceFolderAbsolute(string Folder)
        {            
            // Builds the absolute Resources path from the project root, e.g. "C:/Proj/" +
            // "Assets/Resources". It then compares it with an absolute path such as the one the
            // folder panel returns.
            return Folder.StartsWith(Application.dataPath.TrimEnd("Assets".ToCharArray()) + ResourcesFolder);
        }

        public static bool ResourceFolderCheck (string Path)
        {                        
            // The dialog appears only when the path is outside Resources and warnings are still
            // on. In every other case the check answers true.
            if (IsInResurceFolder(Path) == false && DontDisplayResourceFolderWarnings == false)
            {                
                int selection = EditorUtility.DisplayDialogComplex("Warning", "Object you have added is not stored the the Resources folder. It is highly recommended to store all relevant objects in the Resources folder when working with LOD manager. Continue?", "Yes", "No", "Ignore forever");

                // DisplayDialogComplex returns 0, 1 or 2 for the first, second and third button.
                // No (1) rejects the object, Ignore forever (2) saves the flag and accepts, and
                // Yes (0) falls through to accept.
                switch(selection)
                {
                    case 1:
                        {
                            return false;
                        }
                    case 2:
                        {
                            DontDisplayResourceFolderWarnings = true;
                            break;
                        }
                }
            }


            return true;
        }

        private static string FindOrCreateResourceFolder ()
        {
            // get all directories under the project folder
            DirectoryInfo assets = new DirectoryInfo(Application.dataPath);

            // push current folder onto stack and start the loop
            Stack<DirectoryInfo> stack = new Stack<DirectoryInfo>();
            // Depth-first search with an explicit stack, starting with Assets itself. Children are
            // pushed in the order GetDirectories returns them, so the last child is explored
            // first. The first popped folder named "Resources" ends the search, so with several
            // such folders the one chosen depends on that order.
            stack.Push(assets);

            string foundPath = "";
            while (stack.Count != 0)
            {
                DirectoryInfo directory = stack.Pop();
                // Name is the last path segment, and the string comparison is exact and
                // case-sensitive.
                if (directory.Name == "Resources")
                {                    
                    foundPath = directory.FullName;

                    break;
                }
                else
                {
                    // add subdirectories to stack
                    DirectoryInfo[] subDirectories = directory.GetDirectories();
                    foreach(DirectoryInfo subDirectory in subDirectories)
                    {
                        stack.Push(subDirectory);
                    }
                }                            
            }

            // see if resource folder exists, if not create one            
            if(foundPath != "")
            {
                // removes the start of the path, whichever separator FullName uses
                foundPath = "Assets" + foundPath.Substring(Application.dataPath.Length);
                // This converts the result to Unity's "/" form.
                foundPath = foundPath.Replace('\\', '/');
            }
            else
            {
                // When no Resources folder exists anywhere below Assets, one is created directly
                // inside it. Its project path is written out directly because there is no found
                // path to convert.
                assets.CreateSubdirectory("Resources");

                foundPath = "Assets/Resources";
            }            

            return foundPath;
        }
    }
}
