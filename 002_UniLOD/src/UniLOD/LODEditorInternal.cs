/*
 * Editor window that keeps a static registry of the scene's LODModelInternal components and of
 * LODGroupingInternal groups per quality level, lets the user merge selected models into combined
 * groups, and exports the result as an XML scene description. RefreshScene reconciles that
 * registry with the objects actually in the scene, handing out IDs from the shared FirstFreeID
 * counter; it runs when the window is enabled, on every hierarchy change and before each save.
 * Grouping runs GroupModels, then RemoveFromGroup and DeleteGroup, then CreateGroup and
 * CreateGroupAssets, and reuses another group's textures when FindDuplicateGroup finds one built
 * from the same parent assets. The two save buttons only set flags; Update then refreshes and
 * calls SaveScene or SaveSceneAsAB, and both of these ask DetermineRelationships for each item's
 * parent IDs at the next level. All of the state is static, so every instance of this window reads
 * and writes the same registry.
 */
using UnityEngine;
using UnityEditor;
using System.Collections.Generic;
using System;
using System.IO;
using System.Xml;
using Object = UnityEngine.Object;

namespace UniLOD
{
	//This class must be in editor-accessible folder
	//If in it's own folder it must be named LODEditorInternal.cs or the Editor folder
	//should be compiled AFTER all other scripts.
	public class LODEditorInternal : EditorWindow
	{
		//variables
		private static int QualityLevelActive;//the quality level that is being actively edited

		/// <summary>
		/// Filled by RefreshScene in the order models are found, so a model's position in this list
		/// is not its ID. SaveScene, SaveSceneAsAB, DetermineRelationships and IsIDUnique all walk
		/// this list, so a model that is not registered here is left out of every export and ID
		/// check.
		/// </summary>
		private static List<LODModelInternal> Models;//LODModels indexed by their ID
		/// <summary>
		/// Clear always creates exactly three lists. A group sits in the list given by its own LOD,
		/// and FindDuplicateGroup, IsTextureShared and DeleteGroup index this array directly with
		/// that value.
		/// </summary>
		private static List<LODGroupingInternal>[] Groups;//LODGrouping indexed by their ID('s)

		/// <summary>
		/// Next ID to hand out. Model IDs for every level and group IDs all come from this one
		/// counter, and the code here only ever raises it; Clear does not reset it, so IDs keep
		/// growing across scene switches within one editor session.
		/// </summary>
		private static int FirstFreeID;

		/// <summary>
		/// Set by the AssetBundle button in OnGUI; the next Update clears it before doing any work,
		/// so one click asks for exactly one save dialog.
		/// </summary>
		private static bool RequestSaveSceneAsAB;
		/// <summary>
		/// Set by the Finalize button; Update clears it, refreshes the registry and then calls
		/// SaveScene with the current scene name.
		/// </summary>
		private static bool RequestSaveScene;

									//Example:
		private static string SceneFolderRelativeToAssets = "";		//Resources/SceneFolder/
		/// <summary>
		/// Scene file name without extension. It is set together with the folder paths below by
		/// SetSceneName, and it is also the default export name offered in the AssetBundle save
		/// dialog.
		/// </summary>
		private static string CurrentSceneName = "";//SaveScene		//_SaveScene
		/// <summary>
		/// Starts with the options' scene folder, so it is used directly with Directory calls,
		/// which resolve relative paths against the editor's project folder. CreateGroupAssets and
		/// SaveScene create it when it does not exist yet.
		/// </summary>
		private static string SceneAssetsFolder;						//Assets/Resources/SceneFolder/_SaveScene/Assets/
		/// <summary>
		/// Relative to Assets, so every use prefixes "Assets/". SaveScene wipes and recreates this
		/// folder on each export and puts the copied meshes, materials, textures and prefabs into
		/// it.
		/// </summary>
		private static string SceneDynamicAssetsFolder;				//Resources/SceneFolder/_SaveScene/DynamicAssets/
		/// <summary>
		/// Relative to Assets; every group's texture, material and mesh locations are built from it
		/// and stored on the group without the "Assets/" prefix, which is added back at each
		/// AssetDatabase call.
		/// </summary>
		private static string CurrentSceneFolder;						//Assets/Resources/SceneFolder/_SaveScene/Assets/

		/// <summary>
		/// Holds a pixel size, not a popup index. It is written to EditorPrefs when grouping so it
		/// survives editor restarts, and it is read by CreateGroup for new groups and by
		/// GetPercentTextureUsed.
		/// </summary>
		private static int SelectedGroupMainTextureSize = 1024;
		private static int SelectedGroupBumpTextureSize = 1024;
		/// <summary>
		/// Parallel to PossibleTextureNames: the popup shows the name at an index and yields the
		/// size stored at the same index.
		/// </summary>
		private static int[] PossibleTextureSizes;
		private static string[] PossibleTextureNames;
		/// <summary>
		/// Fractions, not percentages: 1 means the selection's distinct textures hold exactly as
		/// many pixels as one grouped texture of the chosen size.
		/// </summary>
		private static float CurrentSelectionMainTexturePercent;
		private static float CurrentSelectionBumpTexturePercent;

		/// <summary>
		/// Distinct shader names of the current selection. GroupModels indexes it with
		/// SelectedShader, so it must hold at least one entry before grouping; the refresh methods
		/// make sure of that, Clear does not.
		/// </summary>
		private static string[] SelectedShaders;
		private static int SelectedShader = 0;
		private static string[] SelectedLayers;
		/// <summary>
		/// Reset to 0 each time the layer list is rebuilt, so the first layer found in the
		/// selection is the default choice.
		/// </summary>
		private static int SelectedLayer = 0;

		/// <summary>
		/// 0 during normal editing. RefreshScene sets it to 1 while playing or paused and then
		/// steps it up, so the refreshes right after leaving play mode are skipped.
		/// </summary>
		private static int WasPlayingCounter = 0;

		//for knowing when the scene loaded changed or if we are in play mode/switching currentscene.
		private static bool InEditMode = true;
		/// <summary>
		/// Scene path that the registry was last synced with; RefreshScene clears the registry when
		/// the editor's current scene no longer matches it.
		/// </summary>
		private static string CurrentScene;

		public enum SceneSaveType {Resource, AssetBundle}
		/// <summary>
		/// Chooses which texture GetPercentTextureUsed measures: the material's main texture or its
		/// _BumpMap.
		/// </summary>
		public enum TextureType {Main, Bump}

		/// <summary>
		/// Runs once per script load, before any window instance exists, so the registry starts
		/// empty and is first filled by OnEnable's RefreshScene. Texture sizes stored in
		/// EditorPrefs override the 1024 defaults.
		/// </summary>
		static LODEditorInternal()
		{
			// Recorded first so the first RefreshScene does not mistake the already open scene for
			// a scene switch and clear the registry a second time.
			CurrentScene = EditorApplication.currentScene;

			Clear();

			PossibleTextureSizes = new int[7];
			PossibleTextureSizes[0] = 64;
			PossibleTextureSizes[1] = 128;
			PossibleTextureSizes[2] = 256;
			PossibleTextureSizes[3] = 512;
			PossibleTextureSizes[4] = 1024;
			PossibleTextureSizes[5] = 2048;
			PossibleTextureSizes[6] = 4096;

			PossibleTextureNames = new string[7];
			PossibleTextureNames[0] = "64";
			PossibleTextureNames[1] = "128";
			PossibleTextureNames[2] = "256";
			PossibleTextureNames[3] = "512";
			PossibleTextureNames[4] = "1024";
			PossibleTextureNames[5] = "2048";
			PossibleTextureNames[6] = "4096";

			CurrentSceneName = Path.GetFileNameWithoutExtension(EditorApplication.currentScene);
			// Builds every folder path from the scene name; the same call also reads InEditMode
			// from EditorPrefs.
			SetSceneName(CurrentSceneName);

			if (EditorPrefs.HasKey("LANVOTRA_LODEditor_GroupTextureSize")) {
				SelectedGroupMainTextureSize = EditorPrefs.GetInt("LANVOTRA_LODEditor_GroupTextureSize");
			}

			if (EditorPrefs.HasKey("LANVOTRA_LODEditor_GroupBumpTextureSize")) {
				SelectedGroupBumpTextureSize = EditorPrefs.GetInt("LANVOTRA_LODEditor_GroupBumpTextureSize");
			}
		}

		//clears/resets/reinits all references to internal groups/models, and the quality level too
		public static void Clear()
		{
			// Replaces the lists rather than emptying them, so components still in the scene are
			// found again by RefreshScene as new and get their IDs checked once more.
			Models = new List<LODModelInternal>();
			Groups = new List<LODGroupingInternal>[3];
			// Three fixed group lists, one for each quality index 0 to 2.
			for (int i = 0; i < 3; i++) {
				Groups[i] = new List<LODGroupingInternal>();
			}
			QualityLevelActive = 0; //0 = high quality, 1 = low quality, 2 = cullobject

			// Empty arrays mean GroupModels has no shader or layer to index until
			// OnSelectionChange or ChangeLOD refreshes them.
			SelectedShaders = new string[0];
			SelectedLayers = new string[0];
		}

		protected void OnEnable()
		{
			// Syncs the registry with the scene each time the window is opened or reloaded.
			RefreshScene();
		}

		protected void OnGUI()
		{
			//Editor window GUI - Mostly responsible for making grouping API calls
			EditorGUILayout.BeginVertical();

			EditorGUILayout.BeginHorizontal();
			GUILayout.FlexibleSpace();
			GUILayout.Label("Quality level");
			GUILayout.FlexibleSpace();
			EditorGUILayout.EndHorizontal();
			// Lays out one toggle per quality level, three to a row: a new horizontal row starts
			// at i = 0, 3, 6 and so on, and the previous row is closed first.
			for (int i = 0; i < LODQualityLevels.Count; i++) {
				if (i % 3 == 0) {
					if (i != 0) {
						EditorGUILayout.EndHorizontal();
					}
					EditorGUILayout.BeginHorizontal();
				}

				// A toggle drawn as a button acts like a radio group here: only clicking an
				// inactive level changes anything, and ChangeLOD then switches every model in the
				// scene to it.
				if (GUILayout.Toggle((QualityLevelActive == i), LODQualityLevels.GetLevelName(i), GUI.skin.button)) {
					if (QualityLevelActive != i) {
						QualityLevelActive = i;
						ChangeLOD(QualityLevelActive);
					}
				}
			}
			// Closes the last open row; when there are no levels no row was opened, so none is
			// closed.
			if (LODQualityLevels.Count != 0) {
				EditorGUILayout.EndHorizontal();
			}

			EditorGUILayout.Separator();

			EditorGUILayout.BeginHorizontal();
			GUILayout.FlexibleSpace();
			GUILayout.Label("Grouping");
			GUILayout.FlexibleSpace();
			EditorGUILayout.EndHorizontal();

			EditorGUILayout.Separator();

			EditorGUILayout.BeginVertical();

			// The choice popups appear only when the selection mixes shaders or layers; with a
			// single entry that entry is used without asking.
			if (SelectedShaders.Length > 1) {
				EditorGUILayout.BeginHorizontal();
				GUILayout.Label("Different shaders detected - Choose primary");
				GUILayout.FlexibleSpace();
				SelectedShader = EditorGUILayout.Popup(SelectedShader, SelectedShaders);
				EditorGUILayout.EndHorizontal();
			}

			if (SelectedLayers.Length > 1) {
				EditorGUILayout.BeginHorizontal();
				GUILayout.Label("Different layers detected - Choose primary");
				GUILayout.FlexibleSpace();
				SelectedLayer = EditorGUILayout.Popup(SelectedLayer, SelectedLayers);
				EditorGUILayout.EndHorizontal();
			}

			EditorGUILayout.BeginHorizontal();
			GUILayout.Label("Grouped main texture size");
			GUILayout.FlexibleSpace();
			// IntPopup returns the size value itself, so newIndex holds a pixel size such as 2048,
			// not a position in the arrays.
			int newIndex = EditorGUILayout.IntPopup(SelectedGroupMainTextureSize, PossibleTextureNames, PossibleTextureSizes, GUILayout.Width(50));
			if (SelectedGroupMainTextureSize != newIndex) {
				SelectedGroupMainTextureSize = newIndex;
				// The usage fractions depend on the chosen size, so they are recomputed whenever
				// it changes.
				RefreshSelectionTextureSize();
			}
			EditorGUILayout.EndHorizontal();

			EditorGUILayout.BeginHorizontal();
			GUILayout.Label("Grouped normal map size");
			GUILayout.FlexibleSpace();
			int newBumpIndex = EditorGUILayout.IntPopup(SelectedGroupBumpTextureSize, PossibleTextureNames, PossibleTextureSizes, GUILayout.Width(50));
			if (SelectedGroupBumpTextureSize != newBumpIndex) {
				SelectedGroupBumpTextureSize = newBumpIndex;
				RefreshSelectionTextureSize();
			}
			EditorGUILayout.EndHorizontal();

			EditorGUILayout.BeginHorizontal();
			GUILayout.Label("% main texture used");
			GUILayout.FlexibleSpace();
			// Example: a fraction of 0.5 is shown as "50 %".
			GUILayout.Label(CurrentSelectionMainTexturePercent*100f + " %");
			EditorGUILayout.EndHorizontal();

			EditorGUILayout.BeginHorizontal();
			GUILayout.Label("% normal map used");
			GUILayout.FlexibleSpace();
			GUILayout.Label(CurrentSelectionBumpTexturePercent*100f + " %");
			EditorGUILayout.EndHorizontal();

			EditorGUILayout.BeginHorizontal();
			GUILayout.FlexibleSpace();
			if (GUILayout.Button("Group selected", GUILayout.Width(150))) {
				// Sizes are stored only when a group is actually made, so the next editor session
				// starts from the sizes last used for grouping.
				EditorPrefs.SetInt("LANVOTRA_LODEditor_GroupTextureSize", SelectedGroupMainTextureSize);
				EditorPrefs.SetInt("LANVOTRA_LODEditor_GroupBumpTextureSize", SelectedGroupBumpTextureSize);
				// Grouping works on the live selection; models, groups or a mix of both may be
				// selected.
				GroupModels(Selection.transforms);
			}
			GUILayout.FlexibleSpace();
			EditorGUILayout.EndHorizontal();

			EditorGUILayout.BeginHorizontal();
			GUILayout.FlexibleSpace();
			// Only selected objects that carry a LODGroupingInternal are rebuilt; plain models in
			// the selection are ignored by this button.
			if (GUILayout.Button("Recreate selected groups assets", GUILayout.Width(200))) {
				Transform[] ObjectsToGroup = Selection.transforms;
				List<LODGroupingInternal> GroupsToRegen = new List<LODGroupingInternal>();
				foreach (Transform obj in ObjectsToGroup) {
					LODGroupingInternal Group = (LODGroupingInternal)obj.GetComponent(typeof(LODGroupingInternal));
					if (Group != null) {
						GroupsToRegen.Add(Group);
					}
				}
				// All groups are collected before any is rebuilt, so the selection is read
				// completely before assets start changing.
				foreach(LODGroupingInternal Group in GroupsToRegen) {
					RecreateGroupAssets(Group);
				}
			}
			GUILayout.FlexibleSpace();
			EditorGUILayout.EndHorizontal();

			EditorGUILayout.EndVertical();

			EditorGUILayout.Separator();

			EditorGUILayout.BeginHorizontal();
			GUILayout.FlexibleSpace();
			GUILayout.Label("File");
			GUILayout.FlexibleSpace();
			EditorGUILayout.EndHorizontal();

			EditorGUILayout.Separator();

			EditorGUILayout.BeginHorizontal();
			GUILayout.Label("Active scene");
			string SceneName = CurrentSceneName;
			// Shown for reference only: any typed value is discarded, because the name always
			// comes from the scene file.
			GUILayout.TextField(SceneName, GUILayout.Width(150));
			EditorGUILayout.EndHorizontal();
			EditorGUILayout.Space();
			EditorGUILayout.BeginHorizontal();
			GUILayout.FlexibleSpace();
			// No saving happens inside OnGUI; the flags set here are picked up by the next Update
			// call.
			if (GUILayout.Button("Finalize", GUILayout.Width(75))) {
				RequestSaveScene = true;
			}
			if (GUILayout.Button("Save as AssetBundles", GUILayout.Width(180))) {
				RequestSaveSceneAsAB = true;
			}
			GUILayout.FlexibleSpace();
			EditorGUILayout.EndHorizontal();

			GUILayout.FlexibleSpace();
			EditorGUILayout.BeginHorizontal();
			GUILayout.FlexibleSpace();
			EditorGUILayout.BeginVertical();
				EditorGUILayout.BeginHorizontal();
				GUILayout.FlexibleSpace();
				GUILayout.Label("This window must be open when making changes");
				GUILayout.FlexibleSpace();
				EditorGUILayout.EndHorizontal();
				EditorGUILayout.BeginHorizontal();
				GUILayout.FlexibleSpace();
				GUILayout.Label("on LODModelInternal or LODGroupingInternal in the editor.");
				GUILayout.FlexibleSpace();
				EditorGUILayout.EndHorizontal();
				EditorGUILayout.BeginHorizontal();
				GUILayout.FlexibleSpace();
				GUILayout.Label("Otherwise the changes wont register.");
				GUILayout.FlexibleSpace();
				EditorGUILayout.EndHorizontal();
				EditorGUILayout.BeginHorizontal();
				GUILayout.FlexibleSpace();
				if (GUILayout.Button("Update unregistered changes", GUILayout.Width(200))) {
					RefreshScene(); //to get rid of any mistakenly added models to the unregistered changes.
				}
				GUILayout.FlexibleSpace();
				EditorGUILayout.EndHorizontal();
			EditorGUILayout.EndVertical();
			GUILayout.FlexibleSpace();
			EditorGUILayout.EndHorizontal();
			GUILayout.FlexibleSpace();

			EditorGUILayout.EndVertical();
		}

		/// <summary>
		/// Derives every scene-specific path from LODOptionsInternal.SceneFolder and the given
		/// name. It is called from the static constructor and from RefreshScene after a scene
		/// switch, so the paths are only meaningful after one of those has run.
		/// </summary>
		static void SetSceneName(string Name)
		{
			CurrentSceneName = Name;
			SceneFolderRelativeToAssets = LODOptionsInternal.SceneFolder.TrimStart("Assets/".ToCharArray()) + "/";
			SceneAssetsFolder = LODOptionsInternal.SceneFolder + "/" + Name + "/Assets/";
			SceneDynamicAssetsFolder = SceneFolderRelativeToAssets + Name + "/DynamicAssets/";
			CurrentSceneFolder = SceneFolderRelativeToAssets + Name + "/Assets/";

			// InEditMode keeps its previous value when the preference key does not exist.
			if (EditorPrefs.HasKey("LANVOTRA_LODEditor_InEditMode_CurrentSceneName")) {
				InEditMode = EditorPrefs.GetBool("LANVOTRA_LODEditor_InEditMode_CurrentSceneName");
			}
		}

		//the main method for attempting to group LODModelInternal/LODGroupingInternal's together. This is also
		//responsible for removing objects from any groups they are currently in, so that a grouping of a combination
		//of objects that have already been grouped will still work.
		//
		//also responsible for deciding if a new group is necessary, or if the material/meshes/textures can be reused from a previous group.
		public void GroupModels(Transform[] ModelsToGroups)
		{
			//store changes made to the selection in variables for use later on, since we do remove all the objects from their groups first.
			//this all also means that anything selected before a group operation is performed will be the new selection afterwards.
			string[] SelectedLayersCopy = new string[SelectedLayers.Length];
			// The copies keep the user's shader and layer choice fixed for the whole operation,
			// even if the live selection arrays are rebuilt while groups are being torn down and
			// made.
			Array.Copy(SelectedLayers, SelectedLayersCopy, SelectedLayers.Length);
			int SelectedLayerCopy = SelectedLayer;

			string[] SelectedShadersCopy = new string[SelectedShaders.Length];
			Array.Copy(SelectedShaders, SelectedShadersCopy, SelectedShaders.Length);
			int SelectedShaderCopy = SelectedShader;

			List<LODModelInternal> ModelsToGroupList = new List<LODModelInternal>();
			List<LODGroupingInternal> GroupsToGroupList = new List<LODGroupingInternal>();
			// A transform counts as a model if it has LODModelInternal; only when it has none is
			// it checked for a group, so an object carrying both counts as a model.
			for (int i = 0; i < ModelsToGroups.Length; i++) {
				LODModelInternal Model = (LODModelInternal)ModelsToGroups[i].GetComponent(typeof(LODModelInternal));
				if (Model != null) {
					ModelsToGroupList.Add(Model);
				} else {
					LODGroupingInternal Group = (LODGroupingInternal)ModelsToGroups[i].GetComponent(typeof(LODGroupingInternal));
					if (Group != null) {
						GroupsToGroupList.Add(Group);
					}
				}
			}
			// Nothing happens when the selection holds neither component.
			if (ModelsToGroupList.Count > 0 || GroupsToGroupList.Count > 0) {
				bool DontDoIt = false;

				LODModelInternal.LODType ObjectType;

				// The reference type comes from the first model, or from the first group when no
				// model was selected; every other model and group must match it, or an error
				// dialog stops the operation.
				if (ModelsToGroupList.Count > 0) {
					ObjectType = ModelsToGroupList[0].Type;
				} else {
					ObjectType = GroupsToGroupList[0].Type;
				}
				
				for (int i = 0; i < ModelsToGroupList.Count; i++) {
					if (ModelsToGroupList[i].Type != ObjectType) {
						EditorUtility.DisplayDialog("Error", "You cannot group different LOD type objects.", "OK");
						DontDoIt = true;
						break;
					}
				}

				if (!DontDoIt) {
					for (int i = 0; i < GroupsToGroupList.Count; i++) {
						if (GroupsToGroupList[i].Type != ObjectType) {
							EditorUtility.DisplayDialog("Error","You cannot group different LOD type objects.","OK");
							DontDoIt = true;
							break;
						}
					}
				}

				if (!DontDoIt) {
					//narrow them down to only LODModelInternal's
					int LastUnselectedLODModelIndex = ModelsToGroupList.Count - 1;//if is the lodmodel is above this index, don't preform the group operation, still call the remove method though.
					int GroupIter,ModelIter;
					LODModelInternal Model;
					// Models inside the selected groups are appended after the directly selected
					// ones; the Contains check keeps a model that is both selected and inside a
					// selected group at its earlier index.
					for (GroupIter = 0; GroupIter < GroupsToGroupList.Count; GroupIter++) {
						for (ModelIter = 0; ModelIter < GroupsToGroupList[GroupIter].GetCount(); ModelIter++) {
							Model = GroupsToGroupList[GroupIter].GetModel(ModelIter);
							if (!ModelsToGroupList.Contains(Model)) {
								ModelsToGroupList.Add(Model);
							}
						}
					}

					//remove all of the models from their groups
					for (int i = QualityLevelActive; i < LODQualityLevels.Count; i++) {//removes the models from the old groups, even if they aren't currently in selection.
						for (int j = 0; j < ModelsToGroupList.Count; j++) {
							// Directly selected models (index up to LastUnselectedLODModelIndex)
							// are removed with recombining, so the groups they leave are rebuilt
							// for the models that stay behind; models that came in through a
							// selected group skip it, since that group is being replaced anyway.
							// Example: selecting model A and group G with B and C gives the list
							// A, B, C with the index at 0, so only A's old group is recombined.
							if (j > LastUnselectedLODModelIndex) {
								RemoveFromGroup(i, ModelsToGroupList[j], true);
							} else {
								RemoveFromGroup(i, ModelsToGroupList[j], false);
							}
						}
					}

					// Taken after the collection loop, so it includes the models pulled in from
					// the selected groups.
					LODModelInternal[] SelectedModelsArray = ModelsToGroupList.ToArray();

					// ChangeLOD models get one new group per level, from the active level through
					// the last one; levels before the active one are left as they are.
					if (ObjectType == LODModelInternal.LODType.ChangeLOD) {
						for (int i = QualityLevelActive; i < LODQualityLevels.Count; i++) {

							int GroupLayerValue;
							string GroupShaderValue;
							// At the active level the user's choice wins; at every other level a
							// layer or shader shared by all the models at that level is kept, and
							// the user's choice is used only when they differ.
							if (i == QualityLevelActive) {
								GroupLayerValue = LayerMask.NameToLayer(SelectedLayersCopy[SelectedLayerCopy]);
								GroupShaderValue = SelectedShadersCopy[SelectedShaderCopy];
							} else {
								int[] LayerTypesOfSelection = GetLayerTypes(SelectedModelsArray, i);
								if (LayerTypesOfSelection.Length == 1) {
									GroupLayerValue = LayerTypesOfSelection[0];
								} else {
									GroupLayerValue = LayerMask.NameToLayer(SelectedLayersCopy[SelectedLayerCopy]);
								}

								string[] ShaderTypesOfSelection = GetShaderTypes(SelectedModelsArray, i);
								if (ShaderTypesOfSelection.Length == 1) {
									GroupShaderValue = ShaderTypesOfSelection[0];
								} else {
									GroupShaderValue = SelectedShadersCopy[SelectedShaderCopy];
								}
							}
							

							// Every level gets the same array; CreateGroup may reorder it in place
							// to match a duplicate group, and later levels then see that new
							// order.
							LODGroupingInternal Group = CreateGroup(i, ObjectType, GroupLayerValue, GroupShaderValue, SelectedModelsArray);


							// Only the group of the level being edited stays visible; the groups
							// made for the other levels have their rendering turned off.
							if (i != QualityLevelActive) {
								Group.DisableRendering();
							}
						}
					} else {
						// Non-ChangeLOD objects are grouped once, at the fade level only.
						LODGroupingInternal Group = CreateGroup(LODQualityLevels.FadeLevel, ObjectType, LayerMask.NameToLayer(SelectedLayersCopy[SelectedLayerCopy]), SelectedShadersCopy[SelectedShaderCopy], ModelsToGroupList.ToArray());
					}
				}
			}
		}

		//removes a LODModelInternal object from it's current group (if it exists).
		//this method is responsible for destroying empty groups, or combining the mesh
		//of a group with missing parts back into one.
		//
		//also responsible for deciding if a new group is necessary, or if the material/meshes/textures can be reused from a previous group.
		//
		//SkipCombine - used when you are removing the model for the purpose of also deleting it or adding it/creating a new group.
		//- performing the combine is slow so when you know you are going to be putting it somewhere else it's nice not to do it but you also
		//need to skip re-creating assets. One way or another the group is being destroyed/re-created or changed so we shouldn't bother.
		private void RemoveFromGroup(int LOD, LODModelInternal Model, bool SkipCombine)
		{
			LODGroupingInternal Group;
			// ChangeLOD models can have a group at each level; other types only ever have one, at
			// the fade level, whatever LOD is passed in.
			if (Model.Type == LODModelInternal.LODType.ChangeLOD) {
				Group = Model.GetLODGroup(LOD);
			} else {
				Group = Model.GetLODGroup(LODQualityLevels.FadeLevel);
			}
			if (Group != null) {
				// The model is taken out first, so the recombining below and the count checks only
				// see the models that remain.
				Group.RemoveModel(Model,true);
				if (!SkipCombine) {
					// With models left, the old assets are deleted and rebuilt from what remains,
					// choosing in order: the shared model material when all remaining models come
					// from one parent asset, then a duplicate group's textures, then fresh PNG
					// copies.
					if (Group.GetCount() != 0) {
						DeleteGroupAssets(Group);//delete the assets that relate to the old group mesh
						//check the rest of the groups models and see if all their parents match.
						if (AreModelsEqual(Group.Models)) {
							Group.CombineChildren();
							// With a single parent asset the group reuses that model's own
							// material for this level, so no texture copies are written.
							CreateGroupAssets(Group, Group.Models[0].GetLODMaterialAsset(LOD), LODGroupingInternal.GroupTextureSource.ModelReference);
						} else {
							//if the group can't be combined with any others, we will eventually recycle materials/textures if they are not found individually.
							LODGroupingInternal DuplicateGroup = FindDuplicateGroup(Group.Models, Group.CombinedMaxTextureSizeMain, Group.CombinedMaxTextureSizeBump, Group.Shader, LOD, Group);
							if (DuplicateGroup != null) {
								ReorderModelsToMatch(Group.Models, DuplicateGroup);
							}

							Group.CombineChildren();

							if (DuplicateGroup != null) {
								CreateGroupAssets(Group, DuplicateGroup.GetMaterial(), LODGroupingInternal.GroupTextureSource.GroupReference);
							} else {
								CreateGroupAssets(Group, null, LODGroupingInternal.GroupTextureSource.Original);
							}
						}
					} else {
						// An empty group is still recombined here, and DeleteGroup below then
						// removes it.
						Group.CombineChildren();
					}
				}

				if (Group.GetCount() == 0) {//this group was destroyed by a previous step - then nuke that too!
					DeleteGroup(Group);
				}
			}
			// Called whether or not a group was found for this level.
			Model.RemoveFromGroup(LOD);
		}

		//creates a new LODGrouping
		private LODGroupingInternal CreateGroup(int LOD, LODModelInternal.LODType Type, int Layer, string Shader, LODModelInternal[] Models)
		{
			GameObject GroupObject = new GameObject();
			// Named after its level only; asset file names come from GetUniqueName instead, not
			// from this object name.
			GroupObject.name = "LOD_Group_" + LODQualityLevels.GetLevelName(LOD);
			// Added by the string name "LODGrouping" and then cast to LODGroupingInternal, so the
			// component with that name must derive from LODGroupingInternal.
			LODGroupingInternal Group = (LODGroupingInternal)GroupObject.AddComponent("LODGrouping");
			// Takes the current FirstFreeID and advances it, so each new group gets an unused ID.
			// The texture sizes are the window's current settings, also when DeleteGroup regroups
			// models.
			Group.Init(FirstFreeID, LOD, Type, Shader, Layer, SelectedGroupMainTextureSize, SelectedGroupBumpTextureSize);
			FirstFreeID++;
			// The new group is already in Groups[LOD] when FindDuplicateGroup runs below, but it
			// holds no models yet, so it can only match an empty parent set.
			Groups[LOD].Add(Group);

			for (int i = 0; i < Models.Length; i++) {
				// Each model points at the new group before the group receives it, so GetLODGroup
				// for this level returns the new group from here on.
				Models[i].SetLODGroup(Group);
			}

			//Add the models to the group, if possible, find an existing group that has the same materials/textures
			//if all the textures aren't shared then generate unique textures for the object.
			if (AreModelsEqual(Models)) {
				Group.AddModels(Models);
				CreateGroupAssets(Group, Models[0].GetLODMaterialAsset(LOD), LODGroupingInternal.GroupTextureSource.ModelReference);
			} else {
				LODGroupingInternal DuplicateGroup = FindDuplicateGroup(Models, SelectedGroupMainTextureSize, SelectedGroupBumpTextureSize, Shader, LOD, null);
				if (DuplicateGroup != null) {
					// Reordered before AddModels, so the models are added in the same parent order
					// as the group whose textures are borrowed.
					ReorderModelsToMatch(Models, DuplicateGroup);
				}

				Group.AddModels(Models);
				if (DuplicateGroup != null) {
					CreateGroupAssets(Group, DuplicateGroup.GetMaterial(), LODGroupingInternal.GroupTextureSource.GroupReference);
				} else {
					CreateGroupAssets(Group, null, LODGroupingInternal.GroupTextureSource.Original);
				}
			}
			return Group;
		}

		/// <summary>
		/// Dissolves a group: its models leave it, its assets and GameObject are removed, and the
		/// groups at the level above (LOD - 1) that its models belong to are handled too. If all
		/// those models came from one group there, that group is dissolved as well, recursively
		/// toward level 0; if they came from several, each subset is regrouped on its own at this
		/// level. Example: a level-1 group of A and B from parent P1 plus C from P2 becomes two
		/// level-1 groups, {A, B} and {C}. Models with no group at LOD - 1 are simply left
		/// ungrouped.
		/// </summary>
		private void DeleteGroup(LODGroupingInternal Group)
		{
			Dictionary<LODGroupingInternal, List<LODModelInternal>> Parents = new Dictionary<LODGroupingInternal, List<LODModelInternal>>();
			List<LODModelInternal> Models = new List<LODModelInternal>();

			LODModelInternal.LODType Type = Group.Type;
			int LOD = Group.LOD;

			int ParentLOD = LOD-1; //GetLODGroup is very inefficient. just do this manually. the quality level IS the index of the parents.
			for (int i = 0; i < Group.GetCount(); i++) {
				Models.Add(Group.GetModel(i));
				// Level 0 has no level above it, so no parents are collected there.
				if (ParentLOD != -1) {
					LODGroupingInternal ParentGroup = Models[i].GetLODGroup(ParentLOD);
					if (ParentGroup != null) {
						if (!Parents.ContainsKey(ParentGroup)) {
							Parents.Add(ParentGroup, new List<LODModelInternal>());
						}
						Parents[ParentGroup].Add(Models[i]);
					}
				}
			}

			// The models were copied out first because every removal changes the group's own list.
			for (int i = 0; i < Models.Count; i++) {
				// SkipCombine is true, so nothing is recombined; removing the last model makes
				// RemoveFromGroup call DeleteGroup on the now empty group, which deletes its
				// assets and destroys it before this loop ends.
				RemoveFromGroup(LOD, Models[i], true);
			}

			// Removing the last model deletes the group already; its assets are not deleted twice,
			// the second time without it counting as a user of a shared texture.
			if (Groups[Group.LOD].Contains(Group)) {
				DeleteGroupAssets(Group);
				Groups[Group.LOD].Remove(Group);
				Group.Destroy();
			}

			//if only one group contains all the models in the group I destroyed, we should be able to break the parent group apart too.
			//I have this check because I dont want to break up the parent group if it has stuff besides what this group has.
			if (Parents.Count == 1) {
				// With exactly one entry, a single MoveNext reaches it.
				var enumerator = Parents.GetEnumerator();
				enumerator.MoveNext();
				DeleteGroup(enumerator.Current.Key);
			} else if (Parents.Count > 1) {
				// Each parent's subset is grouped again at this group's level, keeping this
				// group's type, layer and shader.
				foreach (KeyValuePair<LODGroupingInternal, List<LODModelInternal>> Parent in Parents) {
					CreateGroup(LOD, Type, Group.Layer, Group.Shader, Parent.Value.ToArray());
				}
			}
		}

		//called whenever the quality level changes
		public void ChangeLOD(int NewLOD)
		{
			QualityLevelActive = NewLOD;
			// Every LODModelInternal in the scene switches, including any the registry does not
			// hold yet.
			LODModelInternal[] AllLODModels = (LODModelInternal[])FindObjectsOfType(typeof(LODModelInternal));
			foreach (LODModelInternal Model in AllLODModels) {
				Model.ChangeLOD(NewLOD);
			}
			// The selection's usage, layers and shaders depend on the level shown, so they are
			// recomputed.
			RefreshSelectionTextureSize();
			RefreshSelectedLayerTypes();
			RefreshSelectedShaderTypes();
		}

		//destroys the group's material/texture/mesh, tries to combine it again if still possible
		//and recreates the asset(s).
		private void RecreateGroupAssets(LODGroupingInternal Group)
		{
			// Rebuilds a group's assets in place, with the same three-way texture choice as
			// CreateGroup but using the sizes and shader stored on the group instead of the
			// window's current settings.
			DeleteGroupAssets(Group);
			if (AreModelsEqual(Group.Models)) {
				Group.CombineChildren();
				CreateGroupAssets(Group, Group.Models[0].GetLODMaterialAsset(Group.LOD), LODGroupingInternal.GroupTextureSource.ModelReference);
				return;
			} else {
				LODGroupingInternal DuplicateGroup = FindDuplicateGroup(Group.Models, Group.CombinedMaxTextureSizeMain, Group.CombinedMaxTextureSizeBump, Group.Shader, Group.LOD, null);
				if (DuplicateGroup != null) {
					ReorderModelsToMatch(Group.Models, DuplicateGroup);
				}

				Group.CombineChildren();

				if (DuplicateGroup != null) {
					CreateGroupAssets(Group, DuplicateGroup.GetMaterial(), LODGroupingInternal.GroupTextureSource.GroupReference);
				} else {
					CreateGroupAssets(Group, null, LODGroupingInternal.GroupTextureSource.Original);
				}
			}
		}

		/// <summary>
		/// Writes the group's material and mesh as assets under CurrentSceneFolder and records
		/// their locations on the group. With Original, each main and bump texture on the group's
		/// material is encoded to a new PNG named after the group, imported, and assigned back to
		/// the material; with the other sources the textures of DuplicateGroupMaterial are assigned
		/// instead and their existing asset paths recorded, so no image file is written. Every
		/// caller passes a material for sources other than Original.
		/// </summary>
		private void CreateGroupAssets(LODGroupingInternal Group, Material DuplicateGroupMaterial, LODGroupingInternal.GroupTextureSource MaterialSource)
		{
			// Created on first use so the PNG writes and AssetDatabase.CreateAsset below have a
			// folder to write into.
			if (!Directory.Exists(SceneAssetsFolder)) {
				Directory.CreateDirectory(SceneAssetsFolder);
			}

			
			// The group's own material, edited here and then saved as the group's material asset.
			Material Mat = Group.GetMaterial();

			if (MaterialSource == LODGroupingInternal.GroupTextureSource.Original) {
				if (Mat != null) {
					Texture2D Main = null;
					Texture2D Bump = null;
					// Set before the texture check, so a location is recorded whether or not a
					// main texture is actually written.
					Group.MainTexAssetLocation = CurrentSceneFolder + Group.GetUniqueName() + "_Main.png";
					if (Mat.HasProperty("_MainTex")) {
						Texture Tex = Mat.GetTexture("_MainTex");
						if (Tex != null) {
							EditorUtility.DisplayProgressBar("Please wait...", "Generating and importing new texture. This might take a while.", 1);
							Main = (Texture2D)Tex;
							// The PNG is written under Assets/ and imported before loading, so
							// LoadAssetAtPath returns the newly imported texture.
							ConvertTextureAssetToPNG(Main, "Assets/" + Group.MainTexAssetLocation);

							// The material now points at the group's own copy instead of the
							// source texture.
							Mat.SetTexture("_MainTex", (Texture)AssetDatabase.LoadAssetAtPath("Assets/" + Group.MainTexAssetLocation, typeof(Texture)));
							EditorUtility.ClearProgressBar();
						}
					}

					Group.BumpMapAssetLocation = CurrentSceneFolder + Group.GetUniqueName() + "_Bump.png";
					if (Mat.HasProperty("_BumpMap")) {
						Texture Tex = Mat.GetTexture("_BumpMap");
						if (Tex != null) {
							EditorUtility.DisplayProgressBar("Please wait...", "Generating and importing new texture. This might take a while.", 1);
							Bump = (Texture2D)Tex;
							ConvertTextureAssetToPNG(Bump, "Assets/" + Group.BumpMapAssetLocation);

							Mat.SetTexture("_BumpMap", (Texture)AssetDatabase.LoadAssetAtPath("Assets/" + Group.BumpMapAssetLocation, typeof(Texture)));
							EditorUtility.ClearProgressBar();
						}
					}
				}

			} else { //use the existing group's textures - duplicate assets aren't needed.
				//get mat changes from SelectedGroup
				if (Mat.HasProperty("_MainTex")) {
					// Only the texture references are taken from the other material; the group's
					// material keeps all its other properties.
					Texture Tex = DuplicateGroupMaterial.GetTexture("_MainTex");
					if(Tex != null) {
						Texture2D Main = (Texture2D)Tex;
						Mat.SetTexture("_MainTex",Main);
						Group.MainTexAssetLocation = AssetDatabase.GetAssetPath(Main).TrimStart("Assets/".ToCharArray());
					}
				}
				if (Mat.HasProperty("_BumpMap")) {
					Texture Tex = DuplicateGroupMaterial.GetTexture("_BumpMap");
					if(Tex != null) {
						Texture2D Bump = (Texture2D)Tex;
						Mat.SetTexture("_BumpMap",Bump);
						Group.BumpMapAssetLocation = AssetDatabase.GetAssetPath(Bump).TrimStart("Assets/".ToCharArray());
					}
				}
			}
			// Stored before the assets are written; DeleteGroupAssets reads it later to decide
			// whether texture files may be deleted.
			Group.MaterialSource = MaterialSource;
			Group.MaterialAssetLocation = CurrentSceneFolder + Group.GetUniqueName() + "_Mat.mat";
			// The material and mesh files share GetUniqueName with _Mat and _Mesh suffixes, so
			// they sit beside the group's texture PNGs in the same folder.
			AssetDatabase.CreateAsset(Mat, "Assets/" + Group.MaterialAssetLocation);
			
			// The combined mesh is saved too; DeleteGroupAssets removes it through the location
			// stored here.
			Mesh Mesh = Group.GetMesh();
			Group.MeshAssetLocation = CurrentSceneFolder + Group.GetUniqueName() + "_Mesh.asset";
			AssetDatabase.CreateAsset(Mesh, "Assets/" + Group.MeshAssetLocation);
		}

		/// <summary>
		/// Deletes the group's mesh and material assets, and also its texture files when the
		/// textures came from PNG copies or from another group and no other group at the same level
		/// still uses that file. Textures of a ModelReference group are left alone. IsTextureShared
		/// counts the group itself, so the threshold of two means one other user only while this
		/// group is still registered in Groups[LOD]; empty locations are skipped.
		/// </summary>
		private void DeleteGroupAssets(LODGroupingInternal Group)
		{
			AssetDatabase.DeleteAsset("Assets/" + Group.MeshAssetLocation);
			AssetDatabase.DeleteAsset("Assets/" + Group.MaterialAssetLocation);

			if (Group.MaterialSource == LODGroupingInternal.GroupTextureSource.Original || Group.MaterialSource == LODGroupingInternal.GroupTextureSource.GroupReference) {
				if (Group.MainTexAssetLocation != "" && !IsTextureShared(Group.MainTexAssetLocation, Group.LOD)) {
					AssetDatabase.DeleteAsset("Assets/" + Group.MainTexAssetLocation);
				}
				if (Group.BumpMapAssetLocation != "" && !IsTextureShared(Group.BumpMapAssetLocation, Group.LOD)) {
					AssetDatabase.DeleteAsset("Assets/" + Group.BumpMapAssetLocation);
				}
			}
		}

		/// <summary>
		/// Reconciles the static registry with the scene: newly found models and groups are
		/// registered and given IDs that do not clash, and registered ones that are gone are
		/// removed from their groups or deleted. It does nothing while playing or paused, for the
		/// refreshes right after that and whenever InEditMode is false, and clears everything first
		/// after a scene switch. Models are handled before groups, so group clean-up sees the
		/// current model set. After deleting a vanished group it runs again from the top, because
		/// DeleteGroup edits the lists being walked.
		/// </summary>
		public void RefreshScene()
		{
			// Paused counts as playing here as well.
			if (Application.isPlaying || EditorApplication.isPaused) {
				WasPlayingCounter = 1;
				return;
			}
			// Once the counter is set, the first refresh after play mode (the scene reload) is
			// skipped and raises it to 2; the next one syncs again.
			if (WasPlayingCounter != 0 && WasPlayingCounter < 2) {
				WasPlayingCounter++;
				return;
			}
			WasPlayingCounter = 0;

			if (!InEditMode) {
				//if we are in play mode, that means we just left edit mode so don't do a refresh. This means the scene reload was called by someone else
				//most likely.
				return;
			}

			// A scene switch drops all registered data; everything in the new scene is then found
			// below as new.
			if (CurrentScene != EditorApplication.currentScene) {
				Clear();
				CurrentScene = EditorApplication.currentScene;
				CurrentSceneName = Path.GetFileNameWithoutExtension(EditorApplication.currentScene);
				SetSceneName(CurrentSceneName);
			}

			// Snapshot of the scene's models; both the add pass and the remove pass compare
			// against it.
			LODModelInternal[] Objects = (LODModelInternal[])FindObjectsOfType(typeof(LODModelInternal));
			bool DoUpdate = false;

			//look for conflicting Object ID's
			for (int i = 0; i < Objects.Length; i++) {
				// Two adjacent levels of one model sharing an ID mark the registry as stale.
				// Example: IDs 7, 7, 9 trigger an update at the first pair.
				for (int q = 0; q < LODQualityLevels.Count-1; q++) {
					if (Objects[i].GetID(q) == Objects[i].GetID(q+1)) {
						DoUpdate = true;
						break;
					}
				}
				if (DoUpdate) {
					break;
				}
			}


			// More models in the scene than registered means new ones appeared.
			if (Models.Count < Objects.Length ) {
				DoUpdate = true;
			}

			// Removal is checked when the scene has fewer models, or the same count while an
			// update was flagged, since equal counts can hide one model added and another one
			// removed.
			bool DoRemove = Models.Count > Objects.Length || (Models.Count == Objects.Length && DoUpdate == true);

			if (DoUpdate) {//new models found, add any new ones.
				for (int i = 0; i < Objects.Length; i++) {
					bool Same = false;
					for (int j = 0; j < Models.Count; j++) {
						// Reference comparison, so a model made by duplicating a scene object
						// counts as new.
						if (object.ReferenceEquals(Objects[i],Models[j])) {
							Same = true;//set if the object was already in the Models list and hence we don't want to add a dupe
						}
					}
					if (!Same) {
						// New models are switched to the level being edited before their IDs are
						// handled.
						Objects[i].ChangeLOD(QualityLevelActive);// set it to match the level we are editing.
						// A model that has never had IDs gets a fresh run from FirstFreeID, one ID
						// per level, and is marked dirty.
						if (!Objects[i].IDsSet) {
							for (int q = 0; q < LODQualityLevels.Count; q++) {
								Objects[i].IDs[q] = FirstFreeID++;
							}
							Objects[i].IDsSet = true;
							Objects[i].IsDirty = true;
						} else {
							for (int q = 0; q < LODQualityLevels.Count; q++) {
								// For a model that already has IDs, each one is checked against
								// the registered models and groups: a unique ID at or above
								// FirstFreeID is kept and moves the counter past it, a unique
								// lower ID is replaced, and a clashing ID is replaced and marks
								// the model dirty. Example: with FirstFreeID 10, IDs 14, 5
								// (unique) and 3 (clashing) become 14, 15 and 16, and the counter
								// ends at 17.
								if (IsIDUnique(Objects[i].IDs[q])) {
									if (Objects[i].IDs[q] >= FirstFreeID) {
										FirstFreeID = Objects[i].IDs[q]+1;
									} else {
										Objects[i].IDs[q] = FirstFreeID++;
									}
								} else {
									Objects[i].IDs[q] = FirstFreeID++;
									Objects[i].IsDirty = true;
								}
							}
						}
						
						// Registered only after its IDs are settled, so IsIDUnique above never
						// compared the model with itself.
						Models.Add(Objects[i]);
					}
				}
			}

			if (DoRemove) {
				List<LODModelInternal> ToDelete = new List<LODModelInternal>();

				for (int i = 0; i < Models.Count; i++) {
					// A registered model no longer in the scene is removed from its group at every
					// level with recombining, so the groups it leaves are rebuilt for the rest.
					bool Found = false;
					for (int j = 0; j < Objects.Length; j++) {
						if (object.ReferenceEquals(Models[i],Objects[j])) {
							Found = true;
						}
					}
					if (!Found) {
						for (int q = 0; q < LODQualityLevels.Count; q++) {//true - delete all quality levels
							LODModelInternal Model = Models[i];
							ToDelete.Add(Model);//wait till after the foreach to remove it from the array (as recommended by documentation)
							RemoveFromGroup(q,Model,false);
						}
					}
				}
				foreach (LODModelInternal Model in ToDelete) {
					Models.Remove(Model);
				}
			}
			/* End of Model refreshing */


			//now do the groups
			LODGroupingInternal[] FoundGroups = (LODGroupingInternal[])FindObjectsOfType(typeof(LODGroupingInternal));
			// Groups live in three lists, so their sizes are added to compare against the single
			// array found in the scene.
			int GroupCount = 0;//keep track of the combined group count of all quality levels so we can check for changes easier
			foreach (List<LODGroupingInternal> GroupArray in Groups){
				GroupCount += GroupArray.Count;
			}
			bool GroupDoUpdate = false;

			// A registered group whose ID is still 0 also forces the group update pass.
			foreach (List<LODGroupingInternal> GroupArray in Groups){
				foreach (LODGroupingInternal Group in GroupArray) {
					//look for groups without a set ID
					if (Group.ID == 0) {
						GroupDoUpdate = true;
						break;
					}
				}
				if (GroupDoUpdate) {
					break;
				}
			}

			// More groups in the scene than registered means new ones appeared.
			if (GroupCount < FoundGroups.Length) {
				GroupDoUpdate = true;
			}

			// Same rule as for models: equal counts still get a removal check when something else
			// flagged an update.
			bool GroupDoRemove = GroupCount > FoundGroups.Length || (GroupCount == FoundGroups.Length && GroupDoUpdate == true);

			if (GroupDoUpdate) {
				for (int i = 0; i < FoundGroups.Length; i++) {
					bool Same = false;
					foreach (List<LODGroupingInternal> GroupArray in Groups){
						for (int j = 0; j < GroupArray.Count; j++) {
							if (object.ReferenceEquals(FoundGroups[i],GroupArray[j])) {
								Same = true;
							}
						}
					}
					if (!Same) {
						bool IsModelMissing = false;
						// An unregistered group that refers to a model that no longer exists is
						// deleted instead of being registered; the null test uses Unity's
						// comparison, so destroyed models count as null.
						for (int j = 0; j < FoundGroups[i].GetCount(); j++) {
							if (FoundGroups[i].GetModel(j) == null) {
								IsModelMissing = true;
								break;
							}
						}
						if (IsModelMissing) {
							DeleteGroup(FoundGroups[i]);
						} else {
							Groups[FoundGroups[i].LOD].Add(FoundGroups[i]);
							// A group without an ID gets the next free one and is marked dirty.
							if (!FoundGroups[i].IsIDSet) {
								FoundGroups[i].ID = FirstFreeID++;
								FoundGroups[i].IsDirty = true;
								FoundGroups[i].IsIDSet = true;
							} else if (IsIDUnique(FoundGroups[i].ID)) {
								if (FoundGroups[i].ID >= FirstFreeID) {
									FirstFreeID = FoundGroups[i].ID+1;
								}
							} else {
								FoundGroups[i].ID = FirstFreeID++;// new id assigned
								FoundGroups[i].IsDirty = true;
							}
						}
					}
				}
			}

			if (GroupDoRemove) {
				bool IDsRemoved = false; //I use this check to see if I should try to delete any group after I find one that was deleted.
										 //can't remove in foreach loop so instead we will query again and clear the loop right away.
				foreach (List<LODGroupingInternal> GroupArray in Groups){
					for (int i = 0; i < GroupArray.Count; i++) {
						bool Found = false;
						for (int j = 0; j < FoundGroups.Length; j++) {
							if (object.ReferenceEquals(GroupArray[i],FoundGroups[j])) {
								Found = true;
							}
						}
						if (!Found) {
							// DeleteGroup changes these lists, so the scan stops at the first
							// vanished group and RefreshScene runs again to look for the next one.
							DeleteGroup(GroupArray[i]);
							IDsRemoved = true;
							break;// this part is VERY important, it stops the loops.
						}
					}
					if (IDsRemoved) {
						break;
					}
				}
				if (IDsRemoved) {
					// Repeats until a pass removes nothing; each pass deletes at most one group.
					RefreshScene();
				}
			}
		}

		//update our internal data and check for and handle any changes.
		protected void Update()
		{
			// Nothing is saved from play mode; a pending request flag stays set and is handled
			// once editing resumes.
			if (Application.isPlaying) {
				return;
			}

			/*
			 * CALLED WHEN SAVING FROM A WINDOW IS REQUESTED
			 * THIS IS EXTERNAL WINDOWS ENTRY POINT FOR SAVING
			 */
			if(RequestSaveSceneAsAB) {
				//save scene using ab's - respect whatever user chooses
				RequestSaveSceneAsAB = false;

				//variables for my persistent config to remember last places used

				string DefaultName = CurrentSceneName;
				// The last bundle name and folder are kept in EditorPrefs and offered as defaults
				// next time.
				if (EditorPrefs.HasKey("LANVOTRA_LODEditor_AssetBundleLastName")) {
					DefaultName = EditorPrefs.GetString("LANVOTRA_LODEditor_AssetBundleLastName");
				}
				// Default folder is the scene folder inside the project's Assets folder.
				string DefaultPath = Application.dataPath + "/" + SceneFolderRelativeToAssets;
				if (EditorPrefs.HasKey("LANVOTRA_LODEditor_AssetBundleLastPath")) {
					DefaultPath = EditorPrefs.GetString("LANVOTRA_LODEditor_AssetBundleLastPath");
				}

				//Ask user where to save AB
				string SavePath = EditorUtility.SaveFilePanel("Choose scene location",DefaultPath,DefaultName,"xml");

				//Process results - get directory and filename
				if (SavePath != "") {
					// Example: with Application.dataPath /P/Assets and a chosen file
					// /P/Assets/Scenes/Level1.xml, the directory is /P/Assets/Scenes, the stored
					// path Scenes, the save folder Assets/Scenes and the name Level1. A folder
					// outside the project is used as its absolute path.
					FileInfo FileInfoObject = new FileInfo(SavePath);
					// Backslashes become forward slashes so the prefix test against
					// Application.dataPath, which uses forward slashes, also works on Windows
					// paths.
					string DirectoryPath = FileInfoObject.DirectoryName.Replace("\\","/");
					string PathRelativeToUnityProject = DirectoryPath.StartsWith(Application.dataPath) ? DirectoryPath.Substring(Application.dataPath.Length).TrimStart('/') : DirectoryPath;
					string SavedPathRelativeToProjectFolder = DirectoryPath.StartsWith(Application.dataPath) ? "Assets/" + PathRelativeToUnityProject : DirectoryPath;

					string Filename = Path.GetFileNameWithoutExtension(FileInfoObject.Name);
					// Remembered only once the user has confirmed a file.
					EditorPrefs.SetString("LANVOTRA_LODEditor_AssetBundleLastName", Filename);
					EditorPrefs.SetString("LANVOTRA_LODEditor_AssetBundleLastPath", PathRelativeToUnityProject);

					//We dont save incomplete changes (doing so would create assets).
					RefreshScene();
					SaveSceneAsAB(SavedPathRelativeToProjectFolder,Filename);
				}
			}


			if(RequestSaveScene) {
				//save scene using resources - find the correct location
				RequestSaveScene = false;
				// Refreshed first so objects added or removed since the last sync are reflected in
				// the export.
				RefreshScene();
				SaveScene(CurrentSceneName);
			}
		}

		protected void OnSelectionChange()
		{
			// Recomputes everything the window shows about the selection, then repaints it so the
			// new values appear.
			RefreshSelectionTextureSize();
			RefreshSelectedShaderTypes();
			RefreshSelectedLayerTypes();
			Repaint();
		}

		/// <summary>
		/// Splits the selected transforms into models and groups the same way GroupModels does: a
		/// transform with a LODModelInternal is a model, otherwise it is a group if it has a
		/// LODGroupingInternal, and it is skipped if it has neither. Both output arrays are empty
		/// when nothing relevant is selected.
		/// </summary>
		public void GetSelectedModelsAndGroups(out LODModelInternal[] Models, out LODGroupingInternal[] Groups)
		{
			List<LODModelInternal> ModelsList = new List<LODModelInternal>();
			List<LODGroupingInternal> GroupsList = new List<LODGroupingInternal>();
			Transform[] Selected = Selection.transforms;
			for (int i = 0; i < Selected.Length; i++) {
				Component Model = (LODModelInternal)Selected[i].GetComponent(typeof(LODModelInternal));
				if (Model != null) {
					ModelsList.Add((LODModelInternal)Model);
				} else {
					Model = (LODGroupingInternal)Selected[i].GetComponent(typeof(LODGroupingInternal));
					if (Model != null) {
						GroupsList.Add((LODGroupingInternal)Model);
					}
				}
			}
			Models = ModelsList.ToArray();
			Groups = GroupsList.ToArray();
		}

		/// <summary>
		/// Lists the distinct shader names of the selection's current materials in first-seen
		/// order, models before groups, and resets the choice to the first entry. With nothing
		/// usable selected the list becomes just "Diffuse", so it is never empty after this runs.
		/// </summary>
		public void RefreshSelectedShaderTypes()
		{
			LODModelInternal[] Models;
			LODGroupingInternal[] Groups;
			GetSelectedModelsAndGroups(out Models, out Groups);
			List<string> Shaders = new List<string>();
			foreach (LODModelInternal Model in Models) {
				// Uses the renderer's current shared material, which is whatever the model is
				// showing for the active level.
				Material Mat = Model.MeshRenderer.sharedMaterial;
				if (Mat != null && !Shaders.Contains(Mat.shader.name)) {
					Shaders.Add(Mat.shader.name);
				}
			}
			foreach (LODGroupingInternal Group in Groups) {
				Material Mat = Group.MeshRenderer.sharedMaterial;
				if (Mat != null && !Shaders.Contains(Mat.shader.name)) {
					Shaders.Add(Mat.shader.name);
				}
			}

			if (Shaders.Count != 0) {
				SelectedShaders = Shaders.ToArray();
			} else {
				SelectedShaders = new string[1] {"Diffuse"};
			}
			SelectedShader = 0;
		}

		/// <summary>
		/// Collects distinct layers in first-seen order: each model's layer at the active level,
		/// then each selected group's own layer, and turns them into names for the popup. With
		/// nothing selected the list becomes just "Default", so GroupModels always has a layer to
		/// index afterwards.
		/// </summary>
		public void RefreshSelectedLayerTypes()
		{
			LODModelInternal[] Models;
			LODGroupingInternal[] Groups;
			GetSelectedModelsAndGroups(out Models, out Groups);
			List<int> Layers = new List<int>();
			foreach (LODModelInternal Model in Models) {
				int Layer = Model.GetLODLayer(QualityLevelActive);
				if (!Layers.Contains(Layer)) {
					Layers.Add(Layer);
				}
			}
			foreach (LODGroupingInternal Group in Groups) {
				int Layer = Group.Layer;
				if (!Layers.Contains(Layer)) {
					Layers.Add(Layer);
				}
			}

			if (Layers.Count != 0) {
				SelectedLayers = new string[Layers.Count];
				for (int i = 0; i < Layers.Count; i++) {
					SelectedLayers[i] = LayerMask.LayerToName(Layers[i]);
				}
			} else {
				SelectedLayers = new string[1] {"Default"};//default layer
			}

			SelectedLayer = 0;
		}

		/// <summary>
		/// Distinct layers of the models at one level, in first-seen order; GroupModels uses a
		/// single result as the group's layer. An empty model array gives an empty result.
		/// </summary>
		private int[] GetLayerTypes(LODModelInternal[] Models, int QualityLevel)
		{
			List<int> Layers = new List<int>();
			foreach (LODModelInternal Model in Models) {
				int Layer = Model.GetLODLayer(QualityLevel);
				if (!Layers.Contains(Layer)) {
					Layers.Add(Layer);
				}
			}

			return Layers.ToArray();
		}

		/// <summary>
		/// Distinct shader names of each model's material asset for the given level, in first-seen
		/// order; GroupModels keeps a single result as the group's shader and falls back to the
		/// user's choice otherwise.
		/// </summary>
		private string[] GetShaderTypes(LODModelInternal[] Models, int QualityLevel)
		{
			List<string> Shaders = new List<string>();
			foreach (LODModelInternal Model in Models) {
				Material Mat = Model.GetLODMaterialAsset(QualityLevel);
				if (!Shaders.Contains(Mat.shader.name)) {
					Shaders.Add(Mat.shader.name);
				}
			}

			if (Shaders.Count != 0) {
				return Shaders.ToArray();
			} else {
				return new string[0];
			}
		}

		/// <summary>
		/// Updates both usage fractions shown in the window for the current selection and the
		/// current size settings.
		/// </summary>
		public void RefreshSelectionTextureSize()
		{
			LODModelInternal[] Models;
			LODGroupingInternal[] Groups;
			GetSelectedModelsAndGroups(out Models, out Groups);
			CurrentSelectionMainTexturePercent = GetPercentTextureUsed(Models, Groups, LODEditorInternal.TextureType.Main);
			CurrentSelectionBumpTexturePercent = GetPercentTextureUsed(Models, Groups, LODEditorInternal.TextureType.Bump);
		}

		/// <summary>
		/// Any add, delete or reparent in the hierarchy triggers a full sync of the registry.
		/// </summary>
		protected void OnHierarchyChange()
		{
			RefreshScene();
		}

		/// <summary>
		/// Estimates how much of one grouped texture the selection would fill: it sums the pixel
		/// areas of the textures behind each distinct parent asset and divides by the area of the
		/// chosen group size. Selected groups contribute their member models, and models with the
		/// same ParentAssetPath are measured once. Example: two parent assets with 512×512 main
		/// textures and a 1024 group size give 2 × 262144 / 1048576 = 0.5. A result above 1 means
		/// there are more source pixels than the group texture holds.
		/// </summary>
		public float GetPercentTextureUsed(LODModelInternal[] Models, LODGroupingInternal[] Groups, LODEditorInternal.TextureType Type)
		{
			int NewSize;
			if (Type == TextureType.Main) {
				NewSize = SelectedGroupMainTextureSize;
			} else {
				NewSize = SelectedGroupBumpTextureSize;
			}
			//get selection properties
			List<LODModelInternal> ModelsList = new List<LODModelInternal>();
			foreach (LODModelInternal Model in Models) {
				ModelsList.Add(Model);

			}
			foreach (LODGroupingInternal Group in Groups) {
				for (int i = 0; i < Group.GetCount(); i++) {
					ModelsList.Add(Group.GetModel(i));
				}
			}

			List<string> AlreadyAdded = new List<string>();
			int OldSizeTotal = 0;
			foreach (LODModelInternal Model in ModelsList) {
				// Only the first model of each parent asset is measured, through the material its
				// renderer is showing now.
				if (!AlreadyAdded.Contains(Model.ParentAssetPath)) {
					AlreadyAdded.Add(Model.ParentAssetPath);
					Material Mat = Model.MeshRenderer.sharedMaterial;
					if (Mat != null) {
						if (Type == TextureType.Main) {
							Texture Main = Mat.mainTexture;
							if (Main != null) {
								OldSizeTotal += Main.width*Main.height;
							}
						} else {
							if (Mat.HasProperty("_BumpMap")) {
								Texture Bump = Mat.GetTexture("_BumpMap");
								if (Bump != null) {
									OldSizeTotal += Bump.width*Bump.height;
								}
							}
						}
					}
				}
			}

			// Pixel areas are summed as integers and only converted to float for the division.
			return (float)OldSizeTotal/(float)(NewSize*NewSize);
		}

		/// <summary>
		/// Searches the groups registered at one level for a group built from exactly the same set
		/// of parent assets as the given models, so its textures can be reused. IgnoreGroup is
		/// skipped, so a group can look for a match other than itself. The first group with the
		/// same parent set decides the result: it is returned when its texture sizes and shader
		/// also match, and otherwise null is returned without checking further groups. Only the
		/// distinct set counts: models from parents A, A, B match a group whose models come from B
		/// and A.
		/// </summary>
		private LODGroupingInternal FindDuplicateGroup(LODModelInternal[] ModelsToGroup, int CombinedMaxTextureSizeMain, int CombinedMaxTextureSizeBump, string Shader, int LOD, LODGroupingInternal IgnoreGroup)
		{
			List<string> ParentsForModelsToGroup = new List<string>();
			for (int i = 0; i < ModelsToGroup.Length; i++) {
				if (!ParentsForModelsToGroup.Contains(ModelsToGroup[i].ParentAssetPath)) {
					ParentsForModelsToGroup.Add(ModelsToGroup[i].ParentAssetPath);
				}
			}

			// Only groups at the same level are candidates.
			for (int i = 0; i < Groups[LOD].Count; i++) {
				if (Groups[LOD][i] != IgnoreGroup) {
					List<string> ParentsOfOtherGroup = new List<string>();
					for (int j = 0; j < Groups[LOD][i].GetCount(); j++) {
						if (!ParentsOfOtherGroup.Contains(Groups[LOD][i].GetModel(j).ParentAssetPath)) {
							ParentsOfOtherGroup.Add(Groups[LOD][i].GetModel(j).ParentAssetPath);
						}
					}

					// Sets of different sizes can never be equal, so only equal counts are
					// compared.
					if (ParentsForModelsToGroup.Count == ParentsOfOtherGroup.Count) {
						int SimilarChildrenCount = 0;//count the number of children that are in both groups
						for (int j = 0; j < ParentsOfOtherGroup.Count; j++) {
							//check the first parent group children and then check to see if the second parent group has the same children, and so on.
							//that concludes that the group has the same number of children as this parent group.
							bool FoundChild = false;
							for (int k = 0; k < ParentsForModelsToGroup.Count; k++) {
								if (ParentsOfOtherGroup[j] == ParentsForModelsToGroup[k]) {
									SimilarChildrenCount++;
									FoundChild = true;
									break;
								}
							}

							// A parent missing from the selection: this group is not a duplicate.
							if (!FoundChild) {
								break;
							}
						}
						// Equal counts plus every parent of the other group found in the selection
						// means the two sets are identical.
						if (SimilarChildrenCount == ParentsForModelsToGroup.Count) {
							//the groups are the same size and have the same parents, make sure the texture size max are equal and that it's actually equal
							if (Groups[LOD][i].CombinedMaxTextureSizeMain != CombinedMaxTextureSizeMain) {
								return null;
							}
							if (Groups[LOD][i].CombinedMaxTextureSizeBump != CombinedMaxTextureSizeBump) {
								return null;
							}
							if (Groups[LOD][i].Shader != Shader) {
								return null;
							}
							return Groups[LOD][i];
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Rearranges the array in place so models follow the order in which their parent assets
		/// first appear in the given group, while models of one parent keep their relative order.
		/// Example: a group whose parents appear as B then A turns A1, B1, A2 into B1, A1, A2. The
		/// length never changes, and after a FindDuplicateGroup match every model's parent is among
		/// the group's parents.
		/// </summary>
		private void ReorderModelsToMatch(LODModelInternal[] ModelsToReorder, LODGroupingInternal GroupToMatch)
		{
			List<string> ParentsOfGroup = new List<string>();
			for (int i = 0; i < GroupToMatch.GetCount(); i++) {
				if (!ParentsOfGroup.Contains(GroupToMatch.GetModel(i).ParentAssetPath)) {
					ParentsOfGroup.Add(GroupToMatch.GetModel(i).ParentAssetPath);
				}
			}

			// Slots are filled in group-parent order; a model whose parent is not among the
			// group's would not be placed, leaving a trailing empty slot.
			LODModelInternal[] NewArray = new LODModelInternal[ModelsToReorder.Length];
			int k = 0;
			for (int i = 0; i < ParentsOfGroup.Count; i++) {
				for (int j = 0; j < ModelsToReorder.Length; j++) {
					if (ParentsOfGroup[i] == ModelsToReorder[j].ParentAssetPath) {
						NewArray[k++] = ModelsToReorder[j];
					}
				}
			}
			// Copying back into the caller's array is what makes the new order visible to the
			// caller.
			NewArray.CopyTo(ModelsToReorder, 0);
		}

		/// <summary>
		/// True when all the models share one ParentAssetPath; an empty or single-model array is
		/// true, and the check returns at the first differing pair.
		/// </summary>
		private bool AreModelsEqual(LODModelInternal[] Models)
		{
			for (int i = 0; i < Models.Length; i++) {
				for (int j = i + 1; j < Models.Length; j++) {
					if (Models[i].ParentAssetPath != Models[j].ParentAssetPath) {
						return false;
					}
				}
			}

			return true;
		}

		/// <summary>
		/// Counts the groups at one level whose main or bump location equals the path and answers
		/// true as soon as two are found; a group using the path in both slots counts once.
		/// </summary>
		private bool IsTextureShared(string TextureAssetPath, int LOD)
		{
			int Iter = 0;
			for (int i = 0; i < Groups[LOD].Count; i++) {
				if (Groups[LOD][i].MainTexAssetLocation == TextureAssetPath || Groups[LOD][i].BumpMapAssetLocation == TextureAssetPath) {
					Iter++;
				}
				if (Iter == 2) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Exports the registered scene as AssetBundles plus an XML description. Each level gets an
		/// element under the Scene root, written from the last level down to level 0, holding one
		/// Model entry per group, per ungrouped ChangeLOD model, and per FadeObject at the fade
		/// level. Every entry gets separate bundles for its mesh, a stripped prefab, main texture,
		/// bump map and a texture-less material, with paths written relative to the scene directory
		/// and the asset names needed to load them. A group's bundles are built once per level; an
		/// ungrouped model's bundles are built once per parent asset and level and reused by its
		/// siblings. The target folder is wiped first.
		/// </summary>
		public void SaveSceneAsAB(string PathRelativeToProjectFolder,string Name)
		{
			// Example: folder Assets/Scenes and name Level1 give Assets/Scenes/Level1/ for the
			// bundles, while the XML sits beside that folder as Assets/Scenes/Level1.txt.
			string SceneDirectory = PathRelativeToProjectFolder + "/" + Name + "/";
			if (Directory.Exists(SceneDirectory)) {
				// Deleted recursively, so bundles from an earlier export never mix with this one.
				Directory.Delete(SceneDirectory,true);
			}
			// The asset database is refreshed after the delete, so it forgets the removed files
			// before new ones are written.
			AssetDatabase.Refresh();
			Directory.CreateDirectory(SceneDirectory);

			//setup xml
			Dictionary<LODGroupingInternal, Node> NodeGroupLookup;
			Dictionary<KeyValuePair<int,LODModelInternal>, Node> NodeModelLookup;
			// Parent links are worked out once before anything is written, from the registered
			// groups and their model lists.
			DetermineRelationships(out NodeModelLookup, out NodeGroupLookup);

			string XMLPath = PathRelativeToProjectFolder + "/" + Name + ".txt";
			if (File.Exists(XMLPath)) {
				File.Delete(XMLPath);
			}
			// A minimal document with an empty Scene root is written to disk and loaded back,
			// giving XmlDocument a root element to append to.
			XmlTextWriter xmlDoc = new XmlTextWriter(XMLPath,null);
			xmlDoc.WriteStartDocument();
			xmlDoc.WriteStartElement("Scene");
			xmlDoc.WriteEndElement();
			xmlDoc.WriteEndDocument();
			xmlDoc.Close();



			//input
			XmlDocument XMLDoc = new XmlDocument();
			XMLDoc.Load(XMLPath);
			// Selects the root element, Scene.
			XmlNode Base = XMLDoc.SelectSingleNode("/*");

			XmlNode SceneType = XMLDoc.CreateElement("SceneType");
			SceneType.AppendChild(XMLDoc.CreateTextNode("AssetBundle"));
			Base.AppendChild(SceneType);

			XmlNode DefaultLocation = XMLDoc.CreateElement("DefaultLocation");
			DefaultLocation.AppendChild(XMLDoc.CreateTextNode(SceneDirectory));
			Base.AppendChild(DefaultLocation);

			// Levels are written from the last index down to 0, so the level elements appear in
			// that order in the XML.
			for (int i = LODQualityLevels.Count-1; i >=0; i--) {
				//seperate objects by LOD level
				List<LODGroupingInternal> AlreadyBuilt = new List<LODGroupingInternal>();
				// Keyed by parent asset path plus level name; holds the bundle paths, asset names
				// and collider flag in a fixed order that is read back by index below.
				Dictionary<string,object[]> CopiedAssets = new Dictionary<string,object[]>(); //bundle paths and asset names already built for a model

				// One element per level, named with the level's name, directly under the Scene
				// root.
				XmlNode XMLQuality = XMLDoc.CreateElement(LODQualityLevels.GetLevelName(i));
				Base.AppendChild(XMLQuality);
				for (int j = 0; j < Models.Count; j++) {
					// A model whose group at this level was already written is skipped, since the
					// group's entry covers all of its members.
					LODGroupingInternal Group = Models[j].GetLODGroup(i);

					if (Group != null) {
						if (!AlreadyBuilt.Contains(Group)) {
							string MeshUnityRelativeAssetPath = SceneDirectory + Group.GetUniqueName()+"_Mesh.unity3d";
							Mesh MeshAssetToSave = Group.GetMesh();
							string MeshAssetName = Path.GetFileNameWithoutExtension(AssetDatabase.GetAssetPath(MeshAssetToSave));
							// Each asset goes into its own bundle; the name stored in the XML is
							// the asset's file name without extension.
							BuildPipeline.BuildAssetBundle(MeshAssetToSave,null,MeshUnityRelativeAssetPath);

							// A temporary prefab at the Assets root holds a stripped copy of the
							// group object; it is deleted right after its bundle is built.
							Object PrefabAssetToSave = EditorUtility.CreateEmptyPrefab("Assets/" + Group.GetUniqueName() + ".prefab");
							GameObject NewPrefabGameObject = (GameObject)GameObject.Instantiate(Group.gameObject);
							MeshCollider NewPrefabGameObjectCollider = (MeshCollider)NewPrefabGameObject.GetComponent(typeof(MeshCollider));
							bool DidRemoveCollider = false;
							// The collider is dropped only when it uses the group's own combined
							// mesh, and the XML records whether that happened.
							if (NewPrefabGameObjectCollider != null && NewPrefabGameObjectCollider.sharedMesh == Group.MeshFilter.sharedMesh) {
								DestroyImmediate(NewPrefabGameObjectCollider);
								DidRemoveCollider = true;
							}
							// The grouping component, mesh filter and renderer are removed, so the
							// prefab keeps the transform and any other components; the mesh and
							// material travel in their own bundles.
							LODGroupingInternal GroupingComponent = (LODGroupingInternal)NewPrefabGameObject.GetComponent(typeof(LODGroupingInternal));
							DestroyImmediate(GroupingComponent);
							MeshFilter MeshFilterComponent = (MeshFilter)NewPrefabGameObject.GetComponent(typeof(MeshFilter));
							DestroyImmediate(MeshFilterComponent);
							MeshRenderer MeshRendererComponent  = (MeshRenderer)NewPrefabGameObject.GetComponent(typeof(MeshRenderer));
							DestroyImmediate(MeshRendererComponent);

							EditorUtility.ReplacePrefab(NewPrefabGameObject,PrefabAssetToSave);

							string PrefabAssetBundlePath = SceneDirectory + Group.GetUniqueName() +"_Prefab.unity3d";
							BuildPipeline.BuildAssetBundle(AssetDatabase.LoadAssetAtPath(AssetDatabase.GetAssetPath(PrefabAssetToSave), typeof(GameObject)),null,PrefabAssetBundlePath);
							string PrefabAssetName = Path.GetFileNameWithoutExtension(AssetDatabase.GetAssetPath(PrefabAssetToSave));
							AssetDatabase.DeleteAsset("Assets/" + Group.GetUniqueName() + ".prefab");
							DestroyImmediate(NewPrefabGameObject);

							Material MaterialAssetToSave = Group.GetMaterial();
							string MainTexUnityRelativeAssetPath = "";
							string MainTexAssetName = "";
							if (MaterialAssetToSave.HasProperty("_MainTex")) {
								Texture Tex = MaterialAssetToSave.GetTexture("_MainTex");
								if (Tex != null) {
									MainTexUnityRelativeAssetPath = SceneDirectory + Group.GetUniqueName() + "_Main.unity3d";
									Texture2D MainTex = (Texture2D)Tex;
									MainTexAssetName = Path.GetFileNameWithoutExtension(AssetDatabase.GetAssetPath(MainTex));
									BuildPipeline.BuildAssetBundle(MainTex,null,MainTexUnityRelativeAssetPath);
								}
							}

							string BumpMapUnityRelativeAssetPath = "";
							string BumpMapAssetName = "";
							if (MaterialAssetToSave.HasProperty("_BumpMap")) {
								Texture Tex = MaterialAssetToSave.GetTexture("_BumpMap");
								if (Tex != null) {
									BumpMapUnityRelativeAssetPath = SceneDirectory + Group.GetUniqueName() + "_Bump.unity3d";
									Texture2D BumpTex = (Texture2D)Tex;
									BumpMapAssetName = Path.GetFileNameWithoutExtension(AssetDatabase.GetAssetPath(BumpTex));
									BuildPipeline.BuildAssetBundle(BumpTex,null,BumpMapUnityRelativeAssetPath);
								}
							}

							string MaterialAssetBundlePath = SceneDirectory + Group.GetUniqueName() + "_Mat.unity3d";
							// The bundled material is a copy with its textures cleared; the
							// textures are bundled separately and named in the XML.
							Material NewMat = new Material(MaterialAssetToSave);
							NewMat.name = MaterialAssetToSave.name;
							if (NewMat.HasProperty("_MainTex")) {
								NewMat.SetTexture("_MainTex", null);
							}
							if (NewMat.HasProperty("_BumpMap")) {
								NewMat.SetTexture("_BumpMap", null);
							}
							// Saved as a temporary asset because the bundle is built from an
							// asset, then deleted again once the bundle exists.
							AssetDatabase.CreateAsset(NewMat, "Assets/" + Group.GetUniqueName() + "_Mat.mat");
							string MaterialAssetName = Path.GetFileNameWithoutExtension(AssetDatabase.GetAssetPath(NewMat));

							BuildPipeline.BuildAssetBundle(NewMat, null, MaterialAssetBundlePath);
							AssetDatabase.DeleteAsset("Assets/" + Group.GetUniqueName() + "_Mat.mat");


							AlreadyBuilt.Add(Group);//added after saving so we can track unused assets (so we can exclude or include them).

							// Child element order is fixed: name, ID, parents, type, transform,
							// bundle paths, asset names, layer and collider flag; the ungrouped
							// branch writes the same order.
							XmlNode XMLModel = XMLDoc.CreateElement("Model");

							XmlNode XMLName = XMLDoc.CreateElement("Name");
							XMLName.AppendChild(XMLDoc.CreateTextNode(Group.GetUniqueName()));

							XmlNode XMLID = XMLDoc.CreateElement("ID");
							XMLID.AppendChild(XMLDoc.CreateTextNode(Group.ID.ToString()));

							XmlNode XMLParents = XMLDoc.CreateElement("Parents");
							// The group's node lists the items at the next level; their IDs are
							// joined with semicolons, for example "12;15".
							Node ParentNode = NodeGroupLookup[Group];
							string ParentIDList = "";
							foreach (Node ParentNodeChild in ParentNode.Parents) {
								if (ParentNodeChild.IsGroup) {
									ParentIDList += ParentNodeChild.GetGroup().ID + ";";
								} else if (ParentNodeChild.IsModel) {
									// A model parent uses the model's ID for that node's level,
									// which matches how model IDs are written in their own
									// entries.
									ParentIDList += ParentNodeChild.GetModel().GetID(ParentNodeChild.GetLOD()) + ";";
								}
							}
							ParentIDList = ParentIDList.TrimEnd(';');
							XMLParents.AppendChild(XMLDoc.CreateTextNode(ParentIDList));

							XmlNode XMLType = XMLDoc.CreateElement("Type");
							// Type is written as the enum's integer value.
							XMLType.AppendChild(XMLDoc.CreateTextNode(((int)Group.Type).ToString()));

							XmlNode Position = XMLDoc.CreateElement("Position");
							// Position and rotation are world values, while scale is the local
							// scale.
							Position.AppendChild(XMLDoc.CreateTextNode(EncodeVector(Group.transform.position)));

							XmlNode Rotation = XMLDoc.CreateElement("Rotation");
							Rotation.AppendChild(XMLDoc.CreateTextNode(EncodeVector(Group.transform.rotation.eulerAngles)));

							XmlNode Scale = XMLDoc.CreateElement("Scale");
							Scale.AppendChild(XMLDoc.CreateTextNode(EncodeVector(Group.transform.localScale)));
							

							XmlNode Prefab = XMLDoc.CreateElement("Prefab");
							// Paths in the XML drop the scene directory prefix, so they are
							// relative to the DefaultLocation written above.
							Prefab.AppendChild(XMLDoc.CreateTextNode(PrefabAssetBundlePath.Replace(SceneDirectory, "")));

							XmlNode XMLMesh = XMLDoc.CreateElement("Mesh");
							XMLMesh.AppendChild(XMLDoc.CreateTextNode(MeshUnityRelativeAssetPath.Replace(SceneDirectory, "")));

							XmlNode XMLMaterial = XMLDoc.CreateElement("Material");
							XMLMaterial.AppendChild(XMLDoc.CreateTextNode(MaterialAssetBundlePath.Replace(SceneDirectory, "")));

							XmlNode MainTexture = XMLDoc.CreateElement("MainTexture");
							MainTexture.AppendChild(XMLDoc.CreateTextNode(MainTexUnityRelativeAssetPath.Replace(SceneDirectory, "")));

							XmlNode BumpMap = XMLDoc.CreateElement("BumpMap");
							BumpMap.AppendChild(XMLDoc.CreateTextNode(BumpMapUnityRelativeAssetPath.Replace(SceneDirectory, "")));

							XmlNode XMLPrefabAssetName = XMLDoc.CreateElement("PrefabAssetName");
							XMLPrefabAssetName.AppendChild(XMLDoc.CreateTextNode(PrefabAssetName));
							XmlNode XMLMeshAssetName = XMLDoc.CreateElement("MeshAssetName");
							XMLMeshAssetName.AppendChild(XMLDoc.CreateTextNode(MeshAssetName));
							XmlNode XMLMaterialAssetName = XMLDoc.CreateElement("MaterialAssetName");
							XMLMaterialAssetName.AppendChild(XMLDoc.CreateTextNode(MaterialAssetName));
							XmlNode XMLMainTexureAssetName = XMLDoc.CreateElement("MainTextureAssetName");
							XMLMainTexureAssetName.AppendChild(XMLDoc.CreateTextNode(MainTexAssetName));
							XmlNode XMLBumpMapAssetName = XMLDoc.CreateElement("BumpMapAssetName");
							XMLBumpMapAssetName.AppendChild(XMLDoc.CreateTextNode(BumpMapAssetName));

							XmlNode Layer = XMLDoc.CreateElement("Layer");
							Layer.AppendChild(XMLDoc.CreateTextNode(Group.Layer.ToString()));

							XmlNode ColliderRemoved = XMLDoc.CreateElement("ColliderRemoved");
							ColliderRemoved.AppendChild(XMLDoc.CreateTextNode(DidRemoveCollider.ToString()));

							XMLModel.AppendChild(XMLName);
							XMLModel.AppendChild(XMLID);
							XMLModel.AppendChild(XMLParents);
							XMLModel.AppendChild(XMLType);
							XMLModel.AppendChild(Position);
							XMLModel.AppendChild(Rotation);
							XMLModel.AppendChild(Scale);
							XMLModel.AppendChild(Prefab);
							XMLModel.AppendChild(XMLMesh);
							XMLModel.AppendChild(XMLMaterial);
							XMLModel.AppendChild(MainTexture);
							XMLModel.AppendChild(BumpMap);
							XMLModel.AppendChild(XMLPrefabAssetName);
							XMLModel.AppendChild(XMLMeshAssetName);
							XMLModel.AppendChild(XMLMaterialAssetName);
							XMLModel.AppendChild(XMLMainTexureAssetName);
							XMLModel.AppendChild(XMLBumpMapAssetName);
							XMLModel.AppendChild(Layer);
							XMLModel.AppendChild(ColliderRemoved);

							XMLQuality.AppendChild(XMLModel);
						}
					} else if (Models[j].Type == LODModelInternal.LODType.ChangeLOD || (Models[j].Type == LODModelInternal.LODType.FadeObject && i == LODQualityLevels.FadeLevel)) {
						//build the model's assets into bundles placed relative to the bundle being built.
						string CopiedAssetNameKey = Models[j].ParentAssetPath + "_" + LODQualityLevels.GetLevelName(i);
						string UpdatedMeshAssetPath = "";
						string UpdatedMaterialAssetPath = "";
						string UpdatedMainTexAssetPath = "";
						string UpdatedBumpMapAssetPath = "";
						string UpdatedPrefabAssetPath = "";
						string MeshAssetName = "";
						string MaterialAssetName = "";
						string PrefabAssetName = "";
						string MainTexAssetName = "";
						string BumpMapAssetName = "";
						bool DidRemoveCollider;
						if (!CopiedAssets.ContainsKey(CopiedAssetNameKey)) {
							//read through all useable filenames till you find one that doesn't exist
							int IncrimentIterationName = 0;
							// Each file name takes the first free counter value in the scene
							// directory. The prefab counter is stepped back after its loop to the
							// value actually used, because it also names the temporary prefab
							// below. Example: if _0_Prefab exists and _1 does not, the loop ends
							// with the counter at 2 and the decrement gives 1.
							do {
								UpdatedPrefabAssetPath = SceneDirectory + Models[j].name + "_" + LODQualityLevels.GetLevelName(i) + "_" + IncrimentIterationName + "_Prefab.unity3d";
								IncrimentIterationName++;
							} while (File.Exists(UpdatedPrefabAssetPath));
							IncrimentIterationName--;

							int CopiedMeshObjects = 0;
							do {
								UpdatedMeshAssetPath = SceneDirectory + Models[j].name + "_" + LODQualityLevels.GetLevelName(i) + "_" + CopiedMeshObjects + "_Mesh.unity3d";
								CopiedMeshObjects++;
							} while (File.Exists(UpdatedMeshAssetPath));

							int CopiedMaterialObjects = 0;
							do {
								UpdatedMaterialAssetPath = SceneDirectory + Models[j].name + "_" + LODQualityLevels.GetLevelName(i) + "_" + CopiedMaterialObjects + "_Mat.unity3d";
								CopiedMaterialObjects++;
							} while (File.Exists(UpdatedMaterialAssetPath));

							int IncrimentIterationMainTex = 0;
							do {
								UpdatedMainTexAssetPath = SceneDirectory + Models[j].name + "_" + LODQualityLevels.GetLevelName(i) + "_" + IncrimentIterationMainTex + "_Main.unity3d";
								IncrimentIterationMainTex++;
							} while (File.Exists(UpdatedMainTexAssetPath));

							int IncrimentIterationBumpMap = 0;
							do {
								UpdatedBumpMapAssetPath = SceneDirectory + Models[j].name + "_" + LODQualityLevels.GetLevelName(i) + "_" + IncrimentIterationBumpMap + "_Bump.unity3d";
								IncrimentIterationBumpMap++;
							} while (File.Exists(UpdatedBumpMapAssetPath));

							//mesh
							Mesh OriginalLODMeshAsset = Models[j].GetLODMeshAsset(i);
							// The stored name comes from the source mesh's own asset file.
							MeshAssetName = Path.GetFileNameWithoutExtension(AssetDatabase.GetAssetPath(OriginalLODMeshAsset));
							BuildPipeline.BuildAssetBundle(OriginalLODMeshAsset,null,UpdatedMeshAssetPath);

							//textures
							Material OriginalLODMaterialAsset = Models[j].GetLODMaterialAsset(i);
							if (OriginalLODMaterialAsset.HasProperty("_MainTex")) {
								Texture OriginalLODMainTex = OriginalLODMaterialAsset.GetTexture("_MainTex");
								if (OriginalLODMainTex != null) {
									Texture2D MainTex = (Texture2D)OriginalLODMainTex;
									MainTexAssetName = Path.GetFileNameWithoutExtension(AssetDatabase.GetAssetPath(MainTex));
									BuildPipeline.BuildAssetBundle(MainTex,null,UpdatedMainTexAssetPath);
								} else {
									// An empty path is written to the XML when the material has no
									// such texture.
									UpdatedMainTexAssetPath = "";
								}
							} else {
								UpdatedMainTexAssetPath = "";
							}

							if (OriginalLODMaterialAsset.HasProperty("_BumpMap")) {
								Texture OriginalLODBumpMap = OriginalLODMaterialAsset.GetTexture("_BumpMap");
								if (OriginalLODBumpMap != null) {
									Texture2D BumpTex = (Texture2D)OriginalLODBumpMap;
									BumpMapAssetName = Path.GetFileNameWithoutExtension(AssetDatabase.GetAssetPath(BumpTex));
									BuildPipeline.BuildAssetBundle(BumpTex,null,UpdatedBumpMapAssetPath);
								} else {
									UpdatedBumpMapAssetPath = "";
								}
							} else {
								UpdatedBumpMapAssetPath = "";
							}

							//material, without its textures
							Material NewMaterial = new Material(OriginalLODMaterialAsset);
							NewMaterial.name = OriginalLODMaterialAsset.name;
							if (NewMaterial.HasProperty("_MainTex")) {
								NewMaterial.SetTexture("_MainTex", null);
							}
							if (NewMaterial.HasProperty("_BumpMap")) {
								NewMaterial.SetTexture("_BumpMap", null);
							}
							AssetDatabase.CreateAsset(NewMaterial, "Assets/" + Models[j].name + "_" + LODQualityLevels.GetLevelName(i) + "_Mat.mat"); //create the asset because we can't build from file.
							MaterialAssetName = Path.GetFileNameWithoutExtension(AssetDatabase.GetAssetPath(NewMaterial));
							BuildPipeline.BuildAssetBundle(NewMaterial,null,UpdatedMaterialAssetPath);
							AssetDatabase.DeleteAsset("Assets/" + Models[j].name + "_" + LODQualityLevels.GetLevelName(i) + "_Mat.mat");

							//prefab
							string PrefabAssetBaseName = Models[j].name + "_" + LODQualityLevels.GetLevelName(i) + "_" + IncrimentIterationName;
							// The temporary prefab takes the same counter as the prefab bundle
							// name.
							Object PrefabAssetToSave = EditorUtility.CreateEmptyPrefab("Assets/" + PrefabAssetBaseName + ".prefab");
							GameObject NewPrefabGameObject = (GameObject)GameObject.Instantiate(Models[j].gameObject);

							DidRemoveCollider = false;
							// At the highest quality level the clone's MeshCollider is dropped
							// only when the model's collider mesh is that level's mesh, and the
							// XML says so; at other levels it is always dropped while the flag
							// stays false. Nothing is touched when the model has no collider mesh.
							if (Models[j].ColliderMesh != null) {
								MeshCollider NewPrefabGameObjectCollider = (MeshCollider)NewPrefabGameObject.GetComponent(typeof(MeshCollider));
								if (i == LODQualityLevels.HighestQuality) {
									if (Models[j].ColliderMesh == Models[j].GetLODMeshAsset(i)) {
										DestroyImmediate(NewPrefabGameObjectCollider);
										DidRemoveCollider = true;
									}
								} else {
									DestroyImmediate(NewPrefabGameObjectCollider);
								}
							}

							// The clone loses its LODModelInternal, MeshFilter and MeshRenderer;
							// the mesh and material come from their own bundles.
							LODModelInternal GroupingComponent = (LODModelInternal)NewPrefabGameObject.GetComponent(typeof(LODModelInternal));
							DestroyImmediate(GroupingComponent);
							MeshFilter MeshFilterComponent = (MeshFilter)NewPrefabGameObject.GetComponent(typeof(MeshFilter));
							DestroyImmediate(MeshFilterComponent);
							MeshRenderer MeshRendererComponent  = (MeshRenderer)NewPrefabGameObject.GetComponent(typeof(MeshRenderer));
							DestroyImmediate(MeshRendererComponent);

							EditorUtility.ReplacePrefab(NewPrefabGameObject,PrefabAssetToSave);
							BuildPipeline.BuildAssetBundle(AssetDatabase.LoadAssetAtPath(AssetDatabase.GetAssetPath(PrefabAssetToSave), typeof(GameObject)),null,UpdatedPrefabAssetPath);
							PrefabAssetName = Path.GetFileNameWithoutExtension(AssetDatabase.GetAssetPath(PrefabAssetToSave));
							AssetDatabase.DeleteAsset("Assets/" + PrefabAssetBaseName + ".prefab");
							DestroyImmediate(NewPrefabGameObject);

							// Stored in this fixed order; the else branch reads the same indexes
							// back for the next model with the same parent asset.
							CopiedAssets.Add(CopiedAssetNameKey,new object[] {UpdatedMeshAssetPath, UpdatedMaterialAssetPath, UpdatedMainTexAssetPath, UpdatedBumpMapAssetPath, UpdatedPrefabAssetPath, MeshAssetName, MaterialAssetName, MainTexAssetName, BumpMapAssetName, PrefabAssetName, DidRemoveCollider});
						} else {
							UpdatedMeshAssetPath = 		(string)CopiedAssets[CopiedAssetNameKey][0];
							UpdatedMaterialAssetPath = 	(string)CopiedAssets[CopiedAssetNameKey][1];
							UpdatedMainTexAssetPath = 	(string)CopiedAssets[CopiedAssetNameKey][2];
							UpdatedBumpMapAssetPath = 	(string)CopiedAssets[CopiedAssetNameKey][3];
							UpdatedPrefabAssetPath = 	(string)CopiedAssets[CopiedAssetNameKey][4];
							MeshAssetName = 			(string)CopiedAssets[CopiedAssetNameKey][5];
							MaterialAssetName = 		(string)CopiedAssets[CopiedAssetNameKey][6];
							MainTexAssetName = 			(string)CopiedAssets[CopiedAssetNameKey][7];
							BumpMapAssetName = 			(string)CopiedAssets[CopiedAssetNameKey][8];
							PrefabAssetName = 			(string)CopiedAssets[CopiedAssetNameKey][9];
							DidRemoveCollider = 		(bool)CopiedAssets[CopiedAssetNameKey][10];
						}

						XmlNode XMLModel = XMLDoc.CreateElement("Model");

						XmlNode XMLName = XMLDoc.CreateElement("Name");
						// Ungrouped entries use the scene object's name, while group entries use
						// GetUniqueName.
						XMLName.AppendChild(XMLDoc.CreateTextNode(Models[j].name));

						XmlNode XMLID = XMLDoc.CreateElement("ID");
						// Model IDs are stored by node level, so quality index i maps to Count - 1
						// - i. Example: with three levels, the entry written for quality index 0
						// uses GetID(2).
						XMLID.AppendChild(XMLDoc.CreateTextNode(Models[j].GetID(LODQualityLevels.Count-1-i).ToString()));

						XmlNode XMLParents = XMLDoc.CreateElement("Parents");
						string ParentIDList = "";
						// Only ChangeLOD models take part in the level chain. Other model types
						// always export an empty Parents value.
						if (Models[j].Type == LODModelInternal.LODType.ChangeLOD) {
							// Looked up with the same node level as the ID; DetermineRelationships
							// made a node for every registered model at every level, so the key
							// exists.
							Node ParentNode = NodeModelLookup[new KeyValuePair<int, LODModelInternal>(LODQualityLevels.Count-1-i,Models[j])];
							foreach (Node ParentNodeChild in ParentNode.Parents) {
								if (ParentNodeChild.IsGroup) {
									ParentIDList += ParentNodeChild.GetGroup().ID + ";";
								} else if (ParentNodeChild.IsModel) {
									ParentIDList += ParentNodeChild.GetModel().GetID(ParentNodeChild.GetLOD()) + ";";
								}
							}
							ParentIDList = ParentIDList.TrimEnd(';');
						}

						XMLParents.AppendChild(XMLDoc.CreateTextNode(ParentIDList));
							

						XmlNode XMLType = XMLDoc.CreateElement("Type");
						XMLType.AppendChild(XMLDoc.CreateTextNode(((int)Models[j].Type).ToString()));

						XmlNode Position = XMLDoc.CreateElement("Position");
						Position.AppendChild(XMLDoc.CreateTextNode(EncodeVector(Models[j].transform.position)));

						XmlNode Rotation = XMLDoc.CreateElement("Rotation");
						Rotation.AppendChild(XMLDoc.CreateTextNode(EncodeVector(Models[j].transform.rotation.eulerAngles)));

						XmlNode Scale = XMLDoc.CreateElement("Scale");
						Scale.AppendChild(XMLDoc.CreateTextNode(EncodeVector(Models[j].transform.localScale)));

						XmlNode Prefab = XMLDoc.CreateElement("Prefab");
						Prefab.AppendChild(XMLDoc.CreateTextNode(UpdatedPrefabAssetPath.Replace(SceneDirectory, "")));

						XmlNode XMLMesh = XMLDoc.CreateElement("Mesh");
						XMLMesh.AppendChild(XMLDoc.CreateTextNode(UpdatedMeshAssetPath.Replace(SceneDirectory, "")));

						XmlNode XMLMaterial = XMLDoc.CreateElement("Material");
						XMLMaterial.AppendChild(XMLDoc.CreateTextNode(UpdatedMaterialAssetPath.Replace(SceneDirectory, "")));

						XmlNode MainTexture = XMLDoc.CreateElement("MainTexture");
						MainTexture.AppendChild(XMLDoc.CreateTextNode(UpdatedMainTexAssetPath.Replace(SceneDirectory, "")));

						XmlNode BumpMap = XMLDoc.CreateElement("BumpMap");
						BumpMap.AppendChild(XMLDoc.CreateTextNode(UpdatedBumpMapAssetPath.Replace(SceneDirectory, "")));

						XmlNode XMLPrefabAssetName = XMLDoc.CreateElement("PrefabAssetName");
						XMLPrefabAssetName.AppendChild(XMLDoc.CreateTextNode(PrefabAssetName));
						XmlNode XMLMeshAssetName = XMLDoc.CreateElement("MeshAssetName");
						XMLMeshAssetName.AppendChild(XMLDoc.CreateTextNode(MeshAssetName));
						XmlNode XMLMaterialAssetName = XMLDoc.CreateElement("MaterialAssetName");
						XMLMaterialAssetName.AppendChild(XMLDoc.CreateTextNode(MaterialAssetName));
						XmlNode XMLMainTexureAssetName = XMLDoc.CreateElement("MainTextureAssetName");
						XMLMainTexureAssetName.AppendChild(XMLDoc.CreateTextNode(MainTexAssetName));
						XmlNode XMLBumpMapAssetName = XMLDoc.CreateElement("BumpMapAssetName");
						XMLBumpMapAssetName.AppendChild(XMLDoc.CreateTextNode(BumpMapAssetName));

						XmlNode Layer = XMLDoc.CreateElement("Layer");
						// The layer comes from the model's settings for this level, while a group
						// entry uses the group's single layer.
						Layer.AppendChild(XMLDoc.CreateTextNode(Models[j].GetLODLayer(i).ToString()));

						XmlNode ColliderRemoved = XMLDoc.CreateElement("ColliderRemoved");
						ColliderRemoved.AppendChild(XMLDoc.CreateTextNode(DidRemoveCollider.ToString()));

						XMLModel.AppendChild(XMLName);
						XMLModel.AppendChild(XMLID);
						XMLModel.AppendChild(XMLParents);
						XMLModel.AppendChild(XMLType);
						XMLModel.AppendChild(Position);
						XMLModel.AppendChild(Rotation);
						XMLModel.AppendChild(Scale);
						XMLModel.AppendChild(Prefab);
						XMLModel.AppendChild(XMLMesh);
						XMLModel.AppendChild(XMLMaterial);
						XMLModel.AppendChild(MainTexture);
						XMLModel.AppendChild(BumpMap);
						XMLModel.AppendChild(XMLPrefabAssetName);
						XMLModel.AppendChild(XMLMeshAssetName);
						XMLModel.AppendChild(XMLMaterialAssetName);
						XMLModel.AppendChild(XMLMainTexureAssetName);
						XMLModel.AppendChild(XMLBumpMapAssetName);
						XMLModel.AppendChild(Layer);
						XMLModel.AppendChild(ColliderRemoved);

						XMLQuality.AppendChild(XMLModel);
					}
				}
			}
			AssetDatabase.Refresh();
			XMLDoc.Save(XMLPath);
		}

		/// <summary>
		/// Exports the registered scene for loading through Resources: writes an XML description
		/// into the options' scene folder and copies whatever the entries need into the scene's
		/// DynamicAssets folder. The layout matches SaveSceneAsAB, but entries hold
		/// Resources-relative paths without extensions, and a group's mesh and material are
		/// referenced where CreateGroupAssets put them. Source meshes and textures already under a
		/// Resources folder are referenced in place while others are duplicated, and a dialog
		/// reports duplication once at the end.
		/// </summary>
		public void SaveScene(string Name)
		{
			//make sure it exists
			if (!Directory.Exists(SceneAssetsFolder)) {
				Directory.CreateDirectory(SceneAssetsFolder);
			}
			//delete any old non-asset copies of assets
			if (Directory.Exists("Assets/" + SceneDynamicAssetsFolder)) {
				// The previous export's copies are removed through the asset database before the
				// folder itself is deleted and recreated empty.
				DeleteDirectory("Assets/" + SceneDynamicAssetsFolder);
			}
			Directory.CreateDirectory("Assets/" + SceneDynamicAssetsFolder);
			AssetDatabase.Refresh();

			//setup xml
			Dictionary<LODGroupingInternal, Node> NodeGroupLookup;
			Dictionary<KeyValuePair<int,LODModelInternal>, Node> NodeModelLookup;
			DetermineRelationships(out NodeModelLookup, out NodeGroupLookup);

			// Example: a scene folder Assets/Resources/Scenes and the name Level1 give
			// Assets/Resources/Scenes/Level1.txt.
			string FullAssetSavePath = LODOptionsInternal.SceneFolder + "/" + Name + ".txt";
			if (File.Exists(FullAssetSavePath)) {
				File.Delete(FullAssetSavePath);
			}
			XmlTextWriter xmlDoc = new XmlTextWriter(FullAssetSavePath,null);
			xmlDoc.WriteStartDocument();
			xmlDoc.WriteStartElement("Scene");
			xmlDoc.WriteEndElement();
			xmlDoc.WriteEndDocument();
			xmlDoc.Close();



			//input
			XmlDocument XMLDoc = new XmlDocument();
			XMLDoc.Load(FullAssetSavePath);
			XmlNode Base = XMLDoc.SelectSingleNode("/*");

			XmlNode SceneType = XMLDoc.CreateElement("SceneType");
			// Resources exports leave DefaultLocation empty, since every path is already relative
			// to a Resources folder.
			SceneType.AppendChild(XMLDoc.CreateTextNode("Resources"));
			Base.AppendChild(SceneType);

			XmlNode DefaultLocation = XMLDoc.CreateElement("DefaultLocation");
			DefaultLocation.AppendChild(XMLDoc.CreateTextNode(""));
			Base.AppendChild(DefaultLocation);

			bool AddedExtraAssets = false;

			// Only scales the progress bar, which advances one step per model per level.
			int TotalMeshesSaved = Models.Count * 3;//max number of meshes are group objects are excluded
			int TotalMeshesSavedIncriment = 0;
			for (int i = LODQualityLevels.Count-1; i >=0; i--) {
				//seperate objects by LOD level
				List<LODGroupingInternal> AlreadyBuilt = new List<LODGroupingInternal>();
				// Recreated for each level, so a texture used at two levels is copied once for
				// each of them.
				Dictionary<string, string> CopiedAssets = new Dictionary<string, string>(); //only for main textures
				Dictionary<string, string> CopiedBumpMapAssets = new Dictionary<string, string>(); //only for bump map textures
				Dictionary<string, object[]> CopiedObjects = new Dictionary<string, object[]>();//for meshes, materials and prefabs

				XmlNode XMLQuality = XMLDoc.CreateElement(LODQualityLevels.GetLevelName(i));
				Base.AppendChild(XMLQuality);
				for (int j = 0; j < Models.Count; j++) {
					EditorUtility.DisplayProgressBar("Progress", "Generating XML and copying necessary assets", TotalMeshesSavedIncriment/(float)TotalMeshesSaved);
					TotalMeshesSavedIncriment++;
					LODGroupingInternal Group = Models[j].GetLODGroup(i);

					if (Group != null) {
						if (!AlreadyBuilt.Contains(Group)) {
							// Group prefabs go to DynamicAssets under the group's unique name; the
							// group's mesh and material stay where CreateGroupAssets created them.
							string UnityRelativePrefabAssetPath = SceneDynamicAssetsFolder + Group.GetUniqueName() + "_Prefab.prefab";
							Object PrefabAssetToSave = EditorUtility.CreateEmptyPrefab("Assets/" + UnityRelativePrefabAssetPath);
							GameObject NewPrefabGameObject = (GameObject)GameObject.Instantiate(Group.gameObject);
							MeshCollider NewPrefabGameObjectCollider = (MeshCollider)NewPrefabGameObject.GetComponent(typeof(MeshCollider));
							bool DidRemoveCollider = false;
							if (NewPrefabGameObjectCollider != null && NewPrefabGameObjectCollider.sharedMesh == Group.MeshFilter.sharedMesh) {
								DestroyImmediate(NewPrefabGameObjectCollider);
								DidRemoveCollider = true;
							}
							LODGroupingInternal GroupingComponent = (LODGroupingInternal)NewPrefabGameObject.GetComponent(typeof(LODGroupingInternal));
							DestroyImmediate(GroupingComponent);
							MeshFilter MeshFilterComponent = (MeshFilter)NewPrefabGameObject.GetComponent(typeof(MeshFilter));
							DestroyImmediate(MeshFilterComponent);
							MeshRenderer MeshRendererComponent  = (MeshRenderer)NewPrefabGameObject.GetComponent(typeof(MeshRenderer));
							DestroyImmediate(MeshRendererComponent);

							EditorUtility.ReplacePrefab(NewPrefabGameObject,PrefabAssetToSave);
							DestroyImmediate(NewPrefabGameObject);

							// Group textures default to the locations recorded by
							// CreateGroupAssets; only groups that use a model's own material may
							// need copies.
							string MainTexAssetName = Group.MainTexAssetLocation;
							string BumpMapAssetName = Group.BumpMapAssetLocation;

							if (Group.MaterialSource == LODGroupingInternal.GroupTextureSource.ModelReference) {
								Material AssetMat = Group.GetMaterial();
								if (AssetMat.HasProperty("_MainTex")) {
									Texture Tex = AssetMat.GetTexture("_MainTex");

									if (Tex != null) {
										string PathRelativeToProject = AssetDatabase.GetAssetPath(Tex);

										//We need to copy any textures that aren't in a resources folder and put them in a resources folder:
										//check to see if the asset is in a resource folder, if so, we are okay
										if (!LODOptionsInternal.IsInResurceFolder(PathRelativeToProject)) {
											//if its in the list of already copied assets, replace it with what it was called once copied - no incrimenting needed.
											//otherwise, decide a new name for the asset (using the copy method of incrimenting to find an unused one), and replace the old name
											string PathKey = PathRelativeToProject;
											// A source texture outside Resources is copied once
											// per level and the copy's path is reused by later
											// groups and models at that level. The copy is named
											// after the current model and level with the first
											// free counter, for example
											// <model>_<level>_0_Main.asset.
											if (!CopiedAssets.ContainsKey(PathKey)) {
												int TexturesCopied = 0;
												do {
													PathRelativeToProject = SceneDynamicAssetsFolder + Models[j].name + "_" + LODQualityLevels.GetLevelName(i) + "_" + TexturesCopied + "_Main.asset";
													TexturesCopied++;
												} while (File.Exists("Assets/" + PathRelativeToProject));
												TexturesCopied--;
												PathRelativeToProject = SceneDynamicAssetsFolder + Models[j].name + "_" + LODQualityLevels.GetLevelName(i) + "_" + TexturesCopied + "_Main.asset";
												CopiedAssets.Add(PathKey,PathRelativeToProject);//store incrimentation results for future quicker asset copying

												//We have to duplicate this texture and compress it beforehand.
												Texture2D OldTexture = (Texture2D)Tex;
												// The copy is built from the pixels into a new
												// texture, mipmaps are updated and it is compressed
												// before being saved as an .asset; reading the
												// pixels requires the source texture to be readable.
												Texture2D NewTexture = new Texture2D(OldTexture.width,OldTexture.height);
												NewTexture.SetPixels(OldTexture.GetPixels());
												NewTexture.Apply(true);
												NewTexture.Compress(true);

												AssetDatabase.CreateAsset(NewTexture,"Assets/" + PathRelativeToProject);
												AddedExtraAssets = true;
											}
											// Either way the entry now points at the copy made for
											// this level.
											MainTexAssetName = CopiedAssets[PathKey];
										}
									}
								}

								if (AssetMat.HasProperty("_BumpMap")) {
									Texture Tex = AssetMat.GetTexture("_BumpMap");

									if (Tex != null) {
										string PathRelativeToProject = AssetDatabase.GetAssetPath(Tex);

										//We need to copy any textures that aren't in a resources folder and put them in a resources folder:
										//check to see if the asset is in a resource folder, if so, we are okay
										if (!LODOptionsInternal.IsInResurceFolder(PathRelativeToProject)) {
											string PathKey = PathRelativeToProject;
											if (!CopiedBumpMapAssets.ContainsKey(PathKey)) {
												int TexturesCopied = 0;
												do {
													PathRelativeToProject = SceneDynamicAssetsFolder + Models[j].name + "_" + LODQualityLevels.GetLevelName(i) + "_" + TexturesCopied + "_Bump.asset";
													TexturesCopied++;
												} while (File.Exists("Assets/" + PathRelativeToProject));
												TexturesCopied--;
												PathRelativeToProject = SceneDynamicAssetsFolder + Models[j].name + "_" + LODQualityLevels.GetLevelName(i) + "_" + TexturesCopied + "_Bump.asset";
												CopiedBumpMapAssets.Add(PathKey,PathRelativeToProject);//store incrimentation results for future quicker asset copying

												//We have to duplicate this texture and compress it beforehand.
												Texture2D OldTexture = (Texture2D)Tex;
												Texture2D NewTexture = new Texture2D(OldTexture.width,OldTexture.height);
												NewTexture.SetPixels(OldTexture.GetPixels());
												NewTexture.Apply(true);
												NewTexture.Compress(true);

												AssetDatabase.CreateAsset(NewTexture,"Assets/" + PathRelativeToProject);
												AddedExtraAssets = true;
											}
											BumpMapAssetName = CopiedBumpMapAssets[PathKey];
										}
									}
								}
							}

							AlreadyBuilt.Add(Group);//added after saving so we can track unused assets (so we can exclude or include them).

							XmlNode XMLModel = XMLDoc.CreateElement("Model");

							XmlNode XMLName = XMLDoc.CreateElement("Name");
							XMLName.AppendChild(XMLDoc.CreateTextNode(Group.GetUniqueName()));

							XmlNode XMLID = XMLDoc.CreateElement("ID");
							XMLID.AppendChild(XMLDoc.CreateTextNode(Group.ID.ToString()));

							XmlNode XMLParents = XMLDoc.CreateElement("Parents");
							Node ParentNode = NodeGroupLookup[Group];
							string ParentIDList = "";
							foreach (Node ParentNodeChild in ParentNode.Parents) {
								if (ParentNodeChild.IsGroup) {
									ParentIDList += ParentNodeChild.GetGroup().ID + ";";
								} else if (ParentNodeChild.IsModel) {
									ParentIDList += ParentNodeChild.GetModel().GetID(ParentNodeChild.GetLOD()) + ";";
								}
							}
							ParentIDList = ParentIDList.TrimEnd(';');
							XMLParents.AppendChild(XMLDoc.CreateTextNode(ParentIDList));

							XmlNode XMLType = XMLDoc.CreateElement("Type");
							XMLType.AppendChild(XMLDoc.CreateTextNode(((int)Group.Type).ToString()));

							XmlNode Position = XMLDoc.CreateElement("Position");
							Position.AppendChild(XMLDoc.CreateTextNode(EncodeVector(Group.transform.position)));

							XmlNode Rotation = XMLDoc.CreateElement("Rotation");
							Rotation.AppendChild(XMLDoc.CreateTextNode(EncodeVector(Group.transform.rotation.eulerAngles)));

							XmlNode Scale = XMLDoc.CreateElement("Scale");
							Scale.AppendChild(XMLDoc.CreateTextNode(EncodeVector(Group.transform.localScale)));
							
							XmlNode Prefab = XMLDoc.CreateElement("Prefab");
							// GetFilenameRelativeToResource turns each asset path into the name
							// Resources.Load expects: the part after the last Resources/ folder,
							// without extension.
							Prefab.AppendChild(XMLDoc.CreateTextNode(GetFilenameRelativeToResource(UnityRelativePrefabAssetPath)));

							XmlNode XMLMesh = XMLDoc.CreateElement("Mesh");
							XMLMesh.AppendChild(XMLDoc.CreateTextNode(GetFilenameRelativeToResource(Group.MeshAssetLocation)));

							XmlNode XMLMaterial = XMLDoc.CreateElement("Material");
							XMLMaterial.AppendChild(XMLDoc.CreateTextNode(GetFilenameRelativeToResource(Group.MaterialAssetLocation)));

							XmlNode MainTexture = XMLDoc.CreateElement("MainTexture");
							MainTexture.AppendChild(XMLDoc.CreateTextNode(GetFilenameRelativeToResource(MainTexAssetName)));

							XmlNode BumpMap = XMLDoc.CreateElement("BumpMap");
							BumpMap.AppendChild(XMLDoc.CreateTextNode(GetFilenameRelativeToResource(BumpMapAssetName)));

							XmlNode Layer = XMLDoc.CreateElement("Layer");
							Layer.AppendChild(XMLDoc.CreateTextNode(Group.Layer.ToString()));

							XmlNode ColliderRemoved = XMLDoc.CreateElement("ColliderRemoved");
							ColliderRemoved.AppendChild(XMLDoc.CreateTextNode(DidRemoveCollider.ToString()));

							XMLModel.AppendChild(XMLName);
							XMLModel.AppendChild(XMLID);
							XMLModel.AppendChild(XMLParents);
							XMLModel.AppendChild(XMLType);
							XMLModel.AppendChild(Position);
							XMLModel.AppendChild(Rotation);
							XMLModel.AppendChild(Scale);
							XMLModel.AppendChild(Prefab);
							XMLModel.AppendChild(XMLMesh);
							XMLModel.AppendChild(XMLMaterial);
							XMLModel.AppendChild(MainTexture);
							XMLModel.AppendChild(BumpMap);
							XMLModel.AppendChild(Layer);
							XMLModel.AppendChild(ColliderRemoved);

							XMLQuality.AppendChild(XMLModel);
						}
					} else if (Models[j].Type == LODModelInternal.LODType.ChangeLOD || (Models[j].Type == LODModelInternal.LODType.FadeObject && i == LODQualityLevels.FadeLevel)) {
						//copy assets - check to make sure there's not dependencies on their location.
						string CopiedAssetNameKey = Models[j].ParentAssetPath + "_" + LODQualityLevels.GetLevelName(i);
						string MeshAssetName = "";
						string UpdatedMaterialAssetPath = "";
						string UpdatedPrefabAssetPath = "";
						string MainTexAssetName = "";
						string BumpMapAssetName = "";
						bool DidRemoveCollider;
						// Copies for an ungrouped model are made once per parent asset and level;
						// later models with the same key reuse the stored paths.
						if (!CopiedObjects.ContainsKey(CopiedAssetNameKey)) {
							//copy prefab - read through all useable filenames till you find one that doesn't exist
							int IncrimentIterationName = 0;
							do {
								UpdatedPrefabAssetPath = SceneDynamicAssetsFolder + Models[j].name + "_" + LODQualityLevels.GetLevelName(i) + "_" + IncrimentIterationName + "_Prefab.prefab";
								IncrimentIterationName++;
							} while (File.Exists("Assets/" + UpdatedPrefabAssetPath));
							// Stepped back to the value in the prefab name; the mesh, material and
							// texture copies below reuse it, so all copies made for one model
							// share a number.
							IncrimentIterationName--;

							//copy mesh
							Mesh OriginalLODMeshAsset = Models[j].GetLODMeshAsset(i);
							MeshAssetName = AssetDatabase.GetAssetPath(OriginalLODMeshAsset);
							// A mesh already under Resources is referenced by its own asset path;
							// otherwise a new mesh with the vertices, UVs, normals, tangents and
							// triangles copied over is saved into DynamicAssets.
							if (!LODOptionsInternal.IsInResurceFolder(MeshAssetName)) {
								MeshAssetName = SceneDynamicAssetsFolder + Models[j].name + "_" + LODQualityLevels.GetLevelName(i) + "_" + IncrimentIterationName + "_Mesh.asset";
								Mesh NewMesh = new Mesh();
								NewMesh.name = OriginalLODMeshAsset.name;

								Vector3[] NewMeshVertices = new Vector3[OriginalLODMeshAsset.vertexCount];
								Array.Copy(OriginalLODMeshAsset.vertices, NewMeshVertices, NewMeshVertices.Length);
								Vector2[] NewMeshUVs = new Vector2[OriginalLODMeshAsset.uv.Length];
								Array.Copy(OriginalLODMeshAsset.uv, NewMeshUVs, NewMeshUVs.Length);
								Vector3[] NewMeshNormals = new Vector3[OriginalLODMeshAsset.normals.Length];
								Array.Copy(OriginalLODMeshAsset.normals, NewMeshNormals, NewMeshNormals.Length);
								Vector4[] NewMeshTangents = new Vector4[OriginalLODMeshAsset.tangents.Length];
								Array.Copy(OriginalLODMeshAsset.tangents, NewMeshTangents, NewMeshTangents.Length);
								int[] NewMeshTriangles = new int[OriginalLODMeshAsset.triangles.Length];
								Array.Copy(OriginalLODMeshAsset.triangles, NewMeshTriangles, NewMeshTriangles.Length);

								NewMesh.vertices = NewMeshVertices;
								NewMesh.uv = NewMeshUVs;
								NewMesh.normals = NewMeshNormals;
								NewMesh.tangents = NewMeshTangents;
								NewMesh.triangles = NewMeshTriangles;

								AssetDatabase.CreateAsset(NewMesh, "Assets/" + MeshAssetName);
								AddedExtraAssets = true;
							}

							//copy material
							Material OriginalLODMaterialAsset = Models[j].GetLODMaterialAsset(i);
							UpdatedMaterialAssetPath = AssetDatabase.GetAssetPath(OriginalLODMaterialAsset);
							string NewMaterialAssetPath = SceneDynamicAssetsFolder + Models[j].name + "_" + LODQualityLevels.GetLevelName(i) + "_" + IncrimentIterationName + "_Mat.mat";
							
							// The material is always copied, even when its source sits under
							// Resources; the copy keeps the source's texture references, while the
							// XML names the texture paths separately.
							Material NewMaterial = new Material(OriginalLODMaterialAsset);
							NewMaterial.name = OriginalLODMaterialAsset.name;
							AssetDatabase.CreateAsset(NewMaterial, "Assets/" + NewMaterialAssetPath);
							UpdatedMaterialAssetPath = NewMaterialAssetPath;
							if (OriginalLODMaterialAsset.HasProperty("_MainTex")) {
								Texture OriginalLODMainTex = OriginalLODMaterialAsset.GetTexture("_MainTex");
								if (OriginalLODMainTex != null) {
									MainTexAssetName = AssetDatabase.GetAssetPath(OriginalLODMainTex);

									if (!LODOptionsInternal.IsInResurceFolder(MainTexAssetName)) {
										//need to convert main tex & bump map back into a resources folder.
										string IsCopiedPathKey = MainTexAssetName;

										// CopiedAssets is shared with the group branch, so a
										// texture already copied for a group at this level is not
										// copied again here.
										if (!CopiedAssets.ContainsKey(IsCopiedPathKey)) {
											MainTexAssetName = SceneDynamicAssetsFolder + Models[j].name + "_" + LODQualityLevels.GetLevelName(i) + "_" + IncrimentIterationName + "_Main.asset";

											//We have to duplicate this texture and compress it beforehand.
											Texture2D OldTexture = (Texture2D)OriginalLODMainTex;
											Texture2D NewTexture = new Texture2D(OldTexture.width,OldTexture.height);
											NewTexture.SetPixels(OldTexture.GetPixels());
											NewTexture.Apply(true);
											NewTexture.Compress(true);

											AssetDatabase.CreateAsset(NewTexture,"Assets/" + MainTexAssetName);
											AddedExtraAssets = true;
											CopiedAssets.Add(IsCopiedPathKey,MainTexAssetName);
										}
										MainTexAssetName = CopiedAssets[IsCopiedPathKey];
									}
								}
							}

							if (OriginalLODMaterialAsset.HasProperty("_BumpMap")) {
								Texture OriginalLODBumpMap = OriginalLODMaterialAsset.GetTexture("_BumpMap");
								if (OriginalLODBumpMap != null) {
									BumpMapAssetName = AssetDatabase.GetAssetPath(OriginalLODBumpMap);

									if (!LODOptionsInternal.IsInResurceFolder(BumpMapAssetName)) {
										//need to convert main tex & bump map back into a resources folder.
										string IsCopiedPathKey = BumpMapAssetName;

										if (!CopiedBumpMapAssets.ContainsKey(IsCopiedPathKey)) {
											BumpMapAssetName = SceneDynamicAssetsFolder + Models[j].name + "_" + LODQualityLevels.GetLevelName(i) + "_" + IncrimentIterationName + "_Bump.asset";

											//We have to duplicate this texture and compress it beforehand.
											Texture2D OldTexture = (Texture2D)OriginalLODBumpMap;
											Texture2D NewTexture = new Texture2D(OldTexture.width,OldTexture.height);
											NewTexture.SetPixels(OldTexture.GetPixels());
											NewTexture.Apply(true);
											NewTexture.Compress(true);

											AssetDatabase.CreateAsset(NewTexture,"Assets/" + BumpMapAssetName);
											AddedExtraAssets = true;
											CopiedBumpMapAssets.Add(IsCopiedPathKey,BumpMapAssetName);
										}
										BumpMapAssetName = CopiedBumpMapAssets[IsCopiedPathKey];
									}
								}
							}

							// The prefab is created at the counter-numbered path found above.
							Object PrefabAssetToSave = EditorUtility.CreateEmptyPrefab("Assets/" + UpdatedPrefabAssetPath);
							GameObject NewPrefabGameObject = (GameObject)GameObject.Instantiate(Models[j].gameObject);

							DidRemoveCollider = false;
							// Same collider rule as in the AssetBundle export.
							if (Models[j].ColliderMesh != null) {
								MeshCollider NewPrefabGameObjectCollider = (MeshCollider)NewPrefabGameObject.GetComponent(typeof(MeshCollider));
								if (i == LODQualityLevels.HighestQuality) {
									if (Models[j].ColliderMesh == Models[j].GetLODMeshAsset(i)) {
										DestroyImmediate(NewPrefabGameObjectCollider);
										DidRemoveCollider = true;
									}
								} else {
									DestroyImmediate(NewPrefabGameObjectCollider);
								}
							}

							LODModelInternal GroupingComponent = (LODModelInternal)NewPrefabGameObject.GetComponent(typeof(LODModelInternal));
							DestroyImmediate(GroupingComponent);
							MeshFilter MeshFilterComponent = (MeshFilter)NewPrefabGameObject.GetComponent(typeof(MeshFilter));
							DestroyImmediate(MeshFilterComponent);
							MeshRenderer MeshRendererComponent  = (MeshRenderer)NewPrefabGameObject.GetComponent(typeof(MeshRenderer));
							DestroyImmediate(MeshRendererComponent);

							EditorUtility.ReplacePrefab(NewPrefabGameObject,PrefabAssetToSave);
							DestroyImmediate(NewPrefabGameObject);

							// Fixed order, read back by index in the else branch.
							CopiedObjects.Add(CopiedAssetNameKey,new object[] {MeshAssetName, UpdatedMaterialAssetPath, MainTexAssetName, BumpMapAssetName, UpdatedPrefabAssetPath, DidRemoveCollider});
						} else {
							MeshAssetName = 			(string)CopiedObjects[CopiedAssetNameKey][0];
							UpdatedMaterialAssetPath = 	(string)CopiedObjects[CopiedAssetNameKey][1];
							MainTexAssetName = 			(string)CopiedObjects[CopiedAssetNameKey][2];
							BumpMapAssetName = 			(string)CopiedObjects[CopiedAssetNameKey][3];
							UpdatedPrefabAssetPath = 	(string)CopiedObjects[CopiedAssetNameKey][4];
							DidRemoveCollider = 		(bool)CopiedObjects[CopiedAssetNameKey][5];
						}

						XmlNode XMLModel = XMLDoc.CreateElement("Model");

						XmlNode XMLName = XMLDoc.CreateElement("Name");
						XMLName.AppendChild(XMLDoc.CreateTextNode(Models[j].name));

						XmlNode XMLID = XMLDoc.CreateElement("ID");
						// Same quality-to-node-level mapping for IDs as in the AssetBundle export.
						XMLID.AppendChild(XMLDoc.CreateTextNode(Models[j].GetID(LODQualityLevels.Count-1-i).ToString()));

						XmlNode XMLParents = XMLDoc.CreateElement("Parents");
						string ParentIDList = "";
						if (Models[j].Type == LODModelInternal.LODType.ChangeLOD) {
							Node ParentNode = NodeModelLookup[new KeyValuePair<int, LODModelInternal>(LODQualityLevels.Count-1-i,Models[j])];
							foreach (Node ParentNodeChild in ParentNode.Parents) {
								if (ParentNodeChild.IsGroup) {
									ParentIDList += ParentNodeChild.GetGroup().ID + ";";
								} else if (ParentNodeChild.IsModel) {
									ParentIDList += ParentNodeChild.GetModel().GetID(ParentNodeChild.GetLOD()) + ";";
								}
							}
							ParentIDList = ParentIDList.TrimEnd(';');
						}
						
						XMLParents.AppendChild(XMLDoc.CreateTextNode(ParentIDList));

						XmlNode XMLType = XMLDoc.CreateElement("Type");
						XMLType.AppendChild(XMLDoc.CreateTextNode(((int)Models[j].Type).ToString()));

						XmlNode Position = XMLDoc.CreateElement("Position");
						Position.AppendChild(XMLDoc.CreateTextNode(EncodeVector(Models[j].transform.position)));

						XmlNode Rotation = XMLDoc.CreateElement("Rotation");
						Rotation.AppendChild(XMLDoc.CreateTextNode(EncodeVector(Models[j].transform.rotation.eulerAngles)));

						XmlNode Scale = XMLDoc.CreateElement("Scale");
						Scale.AppendChild(XMLDoc.CreateTextNode(EncodeVector(Models[j].transform.localScale)));
						
						XmlNode Prefab = XMLDoc.CreateElement("Prefab");
						Prefab.AppendChild(XMLDoc.CreateTextNode(GetFilenameRelativeToResource(UpdatedPrefabAssetPath)));

						XmlNode XMLMesh = XMLDoc.CreateElement("Mesh");
						XMLMesh.AppendChild(XMLDoc.CreateTextNode(GetFilenameRelativeToResource(MeshAssetName)));

						XmlNode XMLMaterial = XMLDoc.CreateElement("Material");
						XMLMaterial.AppendChild(XMLDoc.CreateTextNode(GetFilenameRelativeToResource(UpdatedMaterialAssetPath)));

						XmlNode MainTexture = XMLDoc.CreateElement("MainTexture");
						MainTexture.AppendChild(XMLDoc.CreateTextNode(GetFilenameRelativeToResource(MainTexAssetName)));

						XmlNode BumpMap = XMLDoc.CreateElement("BumpMap");
						BumpMap.AppendChild(XMLDoc.CreateTextNode(GetFilenameRelativeToResource(BumpMapAssetName)));

						XmlNode Layer = XMLDoc.CreateElement("Layer");
						Layer.AppendChild(XMLDoc.CreateTextNode(Models[j].GetLODLayer(i).ToString()));

						XmlNode ColliderRemoved = XMLDoc.CreateElement("ColliderRemoved");
						ColliderRemoved.AppendChild(XMLDoc.CreateTextNode(DidRemoveCollider.ToString()));

						XMLModel.AppendChild(XMLName);
						XMLModel.AppendChild(XMLID);
						XMLModel.AppendChild(XMLParents);
						XMLModel.AppendChild(XMLType);
						XMLModel.AppendChild(Position);
						XMLModel.AppendChild(Rotation);
						XMLModel.AppendChild(Scale);
						XMLModel.AppendChild(Prefab);
						XMLModel.AppendChild(XMLMesh);
						XMLModel.AppendChild(XMLMaterial);
						XMLModel.AppendChild(MainTexture);
						XMLModel.AppendChild(BumpMap);
						XMLModel.AppendChild(Layer);
						XMLModel.AppendChild(ColliderRemoved);

						XMLQuality.AppendChild(XMLModel);
					}
				}
			}
			XMLDoc.Save(FullAssetSavePath);
			EditorUtility.ClearProgressBar();

			// Shown once per export, and only if something had to be duplicated.
			if (AddedExtraAssets) {
				EditorUtility.DisplayDialog("Notice", "Some of the assets used for creation weren't in the Resource folder. They were duplicated and placed in the Resource folder."+
					" To avoid this, place all assets in the Resource folder before generating LOD objects.", "OK");
			}
			AssetDatabase.Refresh();
		}

		/// <summary>
		/// Builds a node for every registered model at every level and for every registered group,
		/// then links each node to its parents at the next quality index. Node levels run opposite
		/// to quality indexes: node level n stands for Groups[Count - 1 - n], so with three levels
		/// node level 2 is quality index 0, and node level 0, the last quality index, has no
		/// parents. A model's parent is the group it belongs to at the parent level, or else its
		/// own node there; a group's parents are the distinct parents of all its models. The two
		/// dictionaries let the save methods find the node for a group or for a (node level, model)
		/// pair.
		/// </summary>
		private void DetermineRelationships(out Dictionary<KeyValuePair<int,LODModelInternal>, Node> NodeModelLookup, out Dictionary<LODGroupingInternal, Node> NodeGroupLookup)
		{
			Dictionary<int, List<Node>> LevelLookup = new Dictionary<int, List<Node>>();

			NodeModelLookup = new Dictionary<KeyValuePair<int, LODModelInternal>, Node>();
			NodeGroupLookup = new Dictionary<LODGroupingInternal, Node>();
			for (int i = LODQualityLevels.Count-1; i >=0; i--) { // for each level
				List<LODGroupingInternal> GroupsForLevel = Groups[LODQualityLevels.Count - 1 - i];//redundent but makes the code below much more readable
				List<Node> NewLevel = new List<Node>();
				LevelLookup.Add(i, NewLevel);

				//makenodes code
				for (int j = 0; j < Models.Count; j++) {
					Node ModelNode = new Node(Models[j],i); //assign i because that's the models level, despite what the group level is.
					NewLevel.Add(ModelNode);
					NodeModelLookup.Add(new KeyValuePair<int, LODModelInternal>(i, Models[j]),ModelNode);
				}
				for (int j = 0; j < GroupsForLevel.Count; j++) {
					Node GroupNode = new Node(GroupsForLevel[j]);
					NewLevel.Add(GroupNode);
					NodeGroupLookup.Add(GroupsForLevel[j], GroupNode);
				}
			}

			for (int i = LODQualityLevels.Count-1; i > 0; i--) {//don't need to do the bottom level, they won't have any parents
				//now determine relationships via GetLODGroup
				//has a list of models and groups for a level, now for each item, lets find their parents
				int ParentIter = i-1;
				List<Node> CurrentLevel = LevelLookup[i];
				for (int j = 0; j < CurrentLevel.Count; j++) {
					if (CurrentLevel[j].IsModel) {
						LODModelInternal Model = CurrentLevel[j].GetModel();
						LODGroupingInternal ParentGroup = Model.GetLODGroup(LODQualityLevels.Count-1-ParentIter);
						// Unity's object-to-bool conversion, so a destroyed group counts as no
						// group.
						if (ParentGroup) {
							//Model is in a group
							CurrentLevel[j].Parents.Add(NodeGroupLookup[ParentGroup]);
						} else {
							//Model is not in a group
							CurrentLevel[j].Parents.Add(NodeModelLookup[new KeyValuePair<int, LODModelInternal>(ParentIter, Model)]);
						}
					} else if (CurrentLevel[j].IsGroup) {
						LODGroupingInternal Group = CurrentLevel[j].GetGroup();
						for (int k = 0; k < Group.GetCount(); k++) {
							LODModelInternal Model = Group.GetModel(k);
							LODGroupingInternal ParentGroup = Model.GetLODGroup(LODQualityLevels.Count-1-ParentIter);
							if (ParentGroup) {
								//Model is in a group
								Node NewNodeGroup = NodeGroupLookup[ParentGroup];
								// Contains keeps each parent once even when several of the group's
								// models share it.
								if (!CurrentLevel[j].Parents.Contains(NewNodeGroup)) {
									CurrentLevel[j].Parents.Add(NewNodeGroup);
								}
							} else {
								//Model is not in a group
								Node NewNodeModel = NodeModelLookup[new KeyValuePair<int, LODModelInternal>(ParentIter, Model)];
								if (!CurrentLevel[j].Parents.Contains(NewNodeModel)) {
									CurrentLevel[j].Parents.Add(NewNodeModel);
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Checks the ID against every registered model's ID at each level and against every
		/// registered group; objects not yet registered are not compared.
		/// </summary>
		private bool IsIDUnique(int ID)
		{
			for (int i = 0; i < LODQualityLevels.Count; i++) {
				foreach (LODModelInternal Model in Models) {
					if (Model.IDs[i] == ID) {
						return false;
					}
				}
				foreach (LODGroupingInternal Group in Groups[i]) {
					if (Group.ID == ID) {
						return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Deletes the top-level files through the asset database, then the folder and anything
		/// left in it from disk; the path must be project-relative for DeleteAsset to recognise the
		/// files.
		/// </summary>
		private void DeleteDirectory(string Path)
		{
			string[] CurrentFiles = Directory.GetFiles(Path);
			foreach(string File in CurrentFiles){
				AssetDatabase.DeleteAsset(File);
			}
			Directory.Delete(Path, true);
		}

		/// <summary>
		/// Writes x, y and z with the invariant culture joined by semicolons, so the XML reads the
		/// same on every locale. Example: (1.5, 0, -2) gives "1.5;0;-2".
		/// </summary>
		private string EncodeVector(Vector3 Vector)
		{
			string VectorString = "";

			for (int i = 0; i < 3; i++) {
				VectorString += Vector[i].ToString(System.Globalization.CultureInfo.InvariantCulture) + ";";
			}

			VectorString = VectorString.TrimEnd(';');
			return VectorString;
		}

		/// <summary>
		/// Cuts a path down to what follows the last "Resources/" (10 characters) up to the last
		/// dot. Example: Assets/Resources/Scenes/Level1/Assets/G5_Mesh.asset gives
		/// Scenes/Level1/Assets/G5_Mesh. An empty path stays empty, so absent textures are written
		/// as empty values.
		/// </summary>
		private string GetFilenameRelativeToResource(string Path)
		{
			if (Path == "") {
				return "";
			}
			string NewPath = Path;
			int Starter = NewPath.LastIndexOf("Resources/") + 10;
			int Ender = NewPath.LastIndexOf('.');
			NewPath = NewPath.Substring(Starter,Ender-Starter);
			return NewPath;
		}

		/// <summary>
		/// Moves every model and group in the scene under a new SceneParent/SceneParent2 pair,
		/// remembering each old parent, stores that hierarchy as SceneParent.prefab in the scene's
		/// asset folder, empties the registry and destroys the hierarchy in the scene.
		/// RestoreSceneFromPrefab reverses it.
		/// </summary>
		private void SaveLODSceneToPrefab()
		{
			if (!Directory.Exists(SceneAssetsFolder)) {
				Directory.CreateDirectory(SceneAssetsFolder);
			}

			GameObject ParentObject = new GameObject("SceneParent");
			ParentObject.transform.position = Vector3.zero;
			ParentObject.transform.rotation = Quaternion.identity;

			GameObject ChildObject = new GameObject("SceneParent2");
			ParentObject.transform.position = Vector3.zero;
			ParentObject.transform.rotation = Quaternion.identity;
			ChildObject.transform.parent = ParentObject.transform;

			LODModelInternal[] AllModels = (LODModelInternal[])FindObjectsOfType(typeof(LODModelInternal));
			LODGroupingInternal[] AllGroups = (LODGroupingInternal[])FindObjectsOfType(typeof(LODGroupingInternal));

			//move the objects themselves but don't delete the OldParent references.
			for (int i = 0; i < AllModels.Length; i++) {
				// The old parent is stored on the component, so it is saved with the prefab and
				// can be restored later.
				AllModels[i].OldParent = AllModels[i].transform.parent;
				AllModels[i].transform.parent = ChildObject.transform;
			}
			for (int i = 0; i < AllGroups.Length; i++) {
				AllGroups[i].OldParent = AllGroups[i].transform.parent;
				AllGroups[i].transform.parent = ChildObject.transform;
			}

			Object Pref = EditorUtility.CreateEmptyPrefab("Assets/" + CurrentSceneFolder + "SceneParent.prefab");
			EditorUtility.ReplacePrefab(ParentObject,Pref);

			// The registry is emptied because the objects it points to are destroyed with the
			// hierarchy below.
			Models.Clear();
			for (int i = 0; i < Groups.Length; i++) {
				Groups[i].Clear();
			}

			DestroyImmediate(ParentObject);
		}

		/// <summary>
		/// Reverses SaveLODSceneToPrefab: instantiates the stored prefab, moves each model and
		/// group back under its remembered parent and registers it again, then destroys the
		/// leftover hierarchy and deletes the prefab asset. Nothing happens when the prefab does
		/// not exist.
		/// </summary>
		private void RestoreSceneFromPrefab()
		{
			Object Pref = AssetDatabase.LoadAssetAtPath("Assets/" + CurrentSceneFolder + "SceneParent.prefab",typeof(GameObject));
			if (Pref == null) {
				return;
			}

			GameObject ParentObject = (GameObject)GameObject.Instantiate(Pref);
			Transform ChildTrans = ParentObject.transform.GetChild(0);
			int i = 0;
			// Reparenting takes the child out of ChildTrans, so the next child slides into the
			// same index; the index only advances past children that are neither model nor group.
			while (i < ChildTrans.childCount) {
				Transform T = ChildTrans.GetChild(i);
				LODModelInternal Model = T.GetComponent<LODModelInternal>();
				if (Model != null) {
					T.parent = Model.OldParent;
					Models.Add(Model);
				} else {
					LODGroupingInternal Group = T.GetComponent<LODGroupingInternal>();
					if (Group != null) {
						T.parent = Group.OldParent;
						// Groups go back into the list for their own LOD.
						Groups[Group.LOD].Add(Group);
					} else {
						i++;
					}
				}
			}
			DestroyImmediate(ParentObject);
			AssetDatabase.DeleteAsset("Assets/" + CurrentSceneFolder + "SceneParent.prefab");
		}

		/// <summary>
		/// Copies the pixels of a readable texture into a new texture, encodes it as PNG, writes it
		/// to the given path and imports it, so the asset database can load it right away; callers
		/// pass a path beginning with Assets/.
		/// </summary>
		public void ConvertTextureAssetToPNG(Texture2D Texture, string OutputFilename)
		{
			Color[] Colors = Texture.GetPixels();

			// Create a copy of the texture that is readable by C#
			Texture2D NonReadableTexture;
			NonReadableTexture = new Texture2D(Texture.width, Texture.height);
			NonReadableTexture.SetPixels(Colors);
			NonReadableTexture.Apply();

			// Encode texture into PNG
			FileStream stream = new FileStream(OutputFilename, FileMode.OpenOrCreate);
			byte[] bytes = NonReadableTexture.EncodeToPNG();
			stream.Write(bytes, 0, bytes.Length);
			stream.Close();
			AssetDatabase.ImportAsset(OutputFilename);
		}

		/*
		 * private classes used for data storage and logic efficiency
		 */
		protected class Node
		{
			/// <summary>
			/// Filled by DetermineRelationships with the nodes one node level lower, which is the
			/// next quality index.
			/// </summary>
			public List<Node> Parents;

			private LODGroupingInternal Group;
			private LODModelInternal Model;
			/// <summary>
			/// Node level, not quality index; it is passed to GetID so parent IDs match the IDs
			/// written for the models themselves.
			/// </summary>
			private int ModelLOD;//needed for saving/finding IDs

			/// <summary>
			/// Exactly one flag is set by each constructor; the getters use them to reject the
			/// wrong kind of node.
			/// </summary>
			public bool IsGroup = false;
			public bool IsModel = false;

			public Node(LODGroupingInternal Group)
			{
				Parents = new List<Node>();
				SetGroup(Group);
			}
			
			public Node(LODModelInternal Model, int ModelLOD)
			{
				Parents = new List<Node>();
				SetModel(Model,ModelLOD);
			}

			public void SetGroup(LODGroupingInternal Group)
			{
				this.Group = Group;
				IsGroup = true;
				IsModel = false;
			}

			public void SetModel(LODModelInternal Model, int ModelLOD)
			{
				this.Model = Model;
				this.ModelLOD = ModelLOD;
				IsGroup = false;
				IsModel = true;
			}

			/// <summary>
			/// Returns the group's quality index for a group node but the node level for a model
			/// node; the save methods call it only on model nodes.
			/// </summary>
			public int GetLOD()
			{
				if (IsGroup) {
					return Group.LOD;
				} else if (IsModel) {
					return ModelLOD;
				} else {
					throw new System.Exception("Node not initialized");
				}
			}

			/// <summary>
			/// Throws for a model node; GetModel does the reverse for group nodes.
			/// </summary>
			public LODGroupingInternal GetGroup()
			{
				if (IsModel) {
					throw new System.Exception("Invalid Node type");
				}
				return Group;
			}

			public LODModelInternal GetModel()
			{
				if (IsGroup) {
					throw new System.Exception("Invalid Node type");
				}
				return Model;
			}
		}
	}

}
