using System.IO;
using System.Linq;
using UniLOD;
using UnityEditor;
using UnityEngine;
using Xunit;

/// <summary>Each test opens a UniLOD window from its menu in a fresh project, in edit mode.</summary>
public class EditorTests : ProjectTest
{
	/// <summary>
	/// xUnit builds a new instance for each test, so the Scene initializer below increments this
	/// once per test, giving Demo1, Demo2 and so on. The folders under Assets/Resources/Scenes
	/// named after one test's scene are therefore never read by another.
	/// </summary>
	static int s_Scenes;

	/// <summary>Each test edits a scene of its own, as a newly opened one.</summary>
	readonly string Scene = "Demo" + ++s_Scenes;

	/// <summary>
	/// Tests start in edit mode. The scene path set here gives the name that the saving tests look
	/// for under Assets/Resources/Scenes.
	/// </summary>
	public EditorTests()
	{
		StandIn.Playing = false;
		EditorApplication.currentScene = "Assets/" + Scene + ".unity";
	}

	/// <summary>
	/// The assert fails if no menu item with that path ran. The frame after it lets the window draw
	/// once, filling StandIn.Drawn before any Contains check.
	/// </summary>
	static void Open(string window)
	{
		Assert.True(EditorApplication.ExecuteMenuItem("UniLOD/" + window));
		EditorStandIn.Frame();
	}

	/// <summary>
	/// Every dialog logged so far, in order; tests compare Last() for the newest message, or
	/// compare Length to see whether a click raised a new one.
	/// </summary>
	static string[] Dialogs()
	{
		return StandIn.Log.Where(l => l.StartsWith("Dialog: ")).ToArray();
	}

	static T Asset<T>(string path) where T : Object
	{
		return (T)AssetDatabase.LoadAssetAtPath(path, typeof(T));
	}

	/// <summary>Clicks the n-th button with that label, the folder panel answering the path.</summary>
	static void Choose(string button, int n, string path)
	{
		EditorStandIn.PanelPath = path;
		StandIn.Click(button, n);
		EditorStandIn.Frame();
	}

	[Fact]
	public void AboutShowsTheVersionAndCredits()
	{
		Open("About");
		// The About window draws its version line as one label, matched whole.
		Assert.Contains("Version 1.0 BETA 1", StandIn.Drawn);
		Assert.Contains("UniLOD developed by Alex \"Sample\" Doe", StandIn.Drawn);
	}

	[Fact]
	public void OptionsChangeFoldersWithTheirChecks()
	{
		Open("Options");
		Assert.Contains("Resources folder: \t Assets/Resources", StandIn.Drawn);
		// The same refusal text is expected from both "Change" buttons and from each "Change
		// folder" button when the path is outside Application.dataPath.
		string outside = "Dialog: Error: Folder you have selected is not located within the project folder. No changes have been made";

		Choose("Change", 0, "/elsewhere");
		Assert.Equal(outside, Dialogs().Last());
		// The scene folder must lie under the Resources folder; Assets/Levels is inside the
		// project but not under Resources, so a second, different error is shown.
		Choose("Change", 1, Application.dataPath + "/Levels");
		Assert.Equal("Dialog: Error: Folder you have selected is not located within the Resources folder. No changes have been made", Dialogs().Last());
		Choose("Change", 1, Application.dataPath + "/Resources/terrain");
		// The stored value is project-relative: the dataPath prefix is replaced by "Assets".
		Assert.Equal("Assets/Resources/terrain", LODOptionsInternal.SceneFolder);
		EditorStandIn.Frame();
		Assert.Contains("Scene folder: \t Assets/Resources/terrain", StandIn.Drawn);
		// Puts the scene folder back under Resources/Scenes before the three level folders are
		// tried.
		Choose("Change", 1, Application.dataPath + "/Resources/Scenes");

		// Indexed like the "Change folder" buttons: 0 is the mesh folder, 1 the prefab folder and
		// 2 the material folder.
		System.Func<string>[] folders = { () => LODOptionsInternal.LODMeshFolder, () => LODOptionsInternal.LODPrefabFolder, () => LODOptionsInternal.LODMaterialFolder };
		for (int n = 0; n < 3; n++)
		{
			string before = folders[n]();
			Choose("Change folder", n, "/elsewhere");
			Assert.Equal(outside, Dialogs().Last());
			// With answer 1 set beforehand, the warning about a folder outside Resources leaves
			// the old folder in place. Choosing the same folder again without a set answer changes
			// it to Assets/Meshes.
			EditorStandIn.Answer(1);
			Choose("Change folder", n, Application.dataPath + "/Meshes");
			Assert.StartsWith("Dialog: Warning: Folder you have selected is not located within the Resources folder.", Dialogs().Last());
			Assert.Equal(before, folders[n]());
			Choose("Change folder", n, Application.dataPath + "/Meshes");
			Assert.Equal("Assets/Meshes", folders[n]());
			Choose("Change folder", n, Application.dataPath + "/Resources/rocks/Kept" + n);
			Assert.Equal("Assets/Resources/rocks/Kept" + n, folders[n]());
			EditorStandIn.Frame();
			Assert.Contains("Assets/Resources/rocks/Kept" + n, StandIn.Drawn);
			// Substring strips the leading "Assets", so a stored "Assets/X" becomes dataPath +
			// "/X". This restores the folder the iteration started with.
			Choose("Change folder", n, Application.dataPath + before.Substring("Assets".Length));
		}

		// Answer 1 to the warning makes the check fail. Answer 2 makes it pass and is remembered,
		// so the following call raises no dialog and the count stays at asked.
		EditorStandIn.Answer(1);
		Assert.False(LODOptionsInternal.ResourceFolderCheck("Assets/Models/rock.asset"));
		EditorStandIn.Answer(2);
		Assert.True(LODOptionsInternal.ResourceFolderCheck("Assets/Models/rock.asset"));
		int asked = Dialogs().Length;
		Assert.True(LODOptionsInternal.ResourceFolderCheck("Assets/Models/rock.asset"));
		Assert.Equal(asked, Dialogs().Length);
		// Clearing the remembered answers brings the question back, so the next check adds exactly
		// one dialog.
		StandIn.Click("Reset all warning messages");
		EditorStandIn.Frame();
		Assert.True(LODOptionsInternal.ResourceFolderCheck("Assets/Models/rock.asset"));
		Assert.Equal(asked + 1, Dialogs().Length);

		Choose("Change", 0, Application.dataPath + "/Data");
		// Emptying the private static field by reflection shows that ResourcesFolder still gives
		// Assets/Data: the getter does not rest on that field alone when it is empty.
		typeof(LODOptionsInternal).GetField("resourcesFolder", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, "");
		Assert.Equal("Assets/Data", LODOptionsInternal.ResourcesFolder);
		// Restores the default Resources folder at the end of the test.
		Choose("Change", 0, Application.dataPath + "/Resources");
	}

	[Fact]
	public void SimplifySavesAMeshPerLevelAndAsksBeforeReplacing()
	{
		Open("Simplify");
		// Create with no object entered stops with an error and saves nothing.
		StandIn.Click("Create");
		EditorStandIn.Frame();
		Assert.Equal("Dialog: Error: No object has been loaded.", Dialogs().Last());

		GameObject rock = Make("rock", typeof(MeshFilter), typeof(MeshRenderer));
		rock.GetComponent<MeshFilter>().sharedMesh = LODTests.Sphere(16, 16);
		GameObject prefab = EditorUtility.ReplacePrefab(rock, EditorUtility.CreateEmptyPrefab("Assets/Models/rock.prefab"));
		StandIn.Enter("Object", prefab);
		StandIn.Enter("Name", "stone");
		// A Low percentage of 0.25 is checked below as a Low mesh of 100 to 128 triangles. Medium
		// is checked at 200 to 256 triangles. Both counts are triangles.Length / 3.
		StandIn.Enter("Mesh - Low %", 0.25f);
		EditorStandIn.Frame();
		StandIn.Click("Create");
		EditorStandIn.Frame();
		string folder = LODOptionsInternal.LODMeshFolder + "/stone/";
		// No High mesh asset is written in this first pass.
		Assert.Null(Asset<Mesh>(folder + "stone_High.asset"));
		Assert.InRange(Asset<Mesh>(folder + "stone_Medium.asset").triangles.Length / 3, 200, 256);
		Assert.InRange(Asset<Mesh>(folder + "stone_Low.asset").triangles.Length / 3, 100, 128);
		// Checks the file on disk as well as the asset loaded through AssetDatabase.
		Assert.True(File.Exists(folder + "stone_Low.asset"));

		StandIn.Enter("Object", prefab);
		StandIn.Enter("Name", "stone");
		StandIn.Click("Don't generate mesh for highest quality level");
		EditorStandIn.Frame();
		// The answer is set before Create, because the second run on the same name finds the stone
		// folder already there and asks.
		EditorStandIn.Answer(1);
		StandIn.Click("Create");
		EditorStandIn.Frame();
		Assert.StartsWith("Dialog: Mesh folder exists", Dialogs().Last());
		Assert.Null(Asset<Mesh>(folder + "stone_High.asset"));
	}

	/// <summary>A scene object showing the first of three level meshes, each saved as an asset under Resources.</summary>
	static GameObject Source(string name, string shader, out Mesh[] meshes)
	{
		// Index 0 is the High mesh and the one shown on the object. Each mesh is saved as name0 to
		// name2 so the Creator can refer to it as an asset.
		meshes = new[] { LODTests.Quad("high"), LODTests.Quad("medium"), LODTests.Quad("low") };
		for (int i = 0; i < 3; i++)
		{
			AssetDatabase.CreateAsset(meshes[i], "Assets/Resources/Meshes/" + name + i + ".asset");
		}
		GameObject go = Make(name, typeof(MeshFilter), typeof(MeshRenderer));
		go.GetComponent<MeshFilter>().sharedMesh = meshes[0];
		go.renderer.sharedMaterial = new Material(Shader.Find(shader));
		return go;
	}

	/// <summary>An image file under Resources, imported readable or not.</summary>
	static Texture2D Png(string name, bool readable)
	{
		string path = "Assets/Resources/Textures/" + name + ".png";
		Directory.CreateDirectory(Path.GetDirectoryName(path));
		// The PNG file is written first, so that AssetImporter.GetAtPath in the next line finds an
		// importer for it.
		File.WriteAllBytes(path, new Texture2D(2, 2).EncodeToPNG());
		((TextureImporter)AssetImporter.GetAtPath(path)).isReadable = readable;
		return Asset<Texture2D>(path);
	}

	[Fact]
	public void CreatorBuildsALODPrefabWithItsMaterials()
	{
		// rock0 is imported unreadable, while rock1 and rock2 are readable (i > 0); rock0 is the
		// one placed on the source material.
		Texture2D[] textures = Enumerable.Range(0, 3).Select(i => Png("rock" + i, i > 0)).ToArray();
		Mesh[] meshes;
		GameObject rock = Source("rock", "Bumped Diffuse", out meshes);
		rock.renderer.sharedMaterial.SetTexture("_MainTex", textures[0]);
		GameObject prefab = EditorUtility.ReplacePrefab(rock, EditorUtility.CreateEmptyPrefab("Assets/Models/rock.prefab"));

		Open("Creator");
		StandIn.Enter("Object", prefab);
		EditorStandIn.Frame();
		// Entering the object alone is enough to raise the error, because its diffuse texture
		// rock0 cannot be read.
		Assert.StartsWith("Dialog: Error: Provided diffuse texture is not set as readable.", Dialogs().Last());
		((TextureImporter)AssetImporter.GetAtPath("Assets/Resources/Textures/rock0.png")).isReadable = true;
		// After rock0 is made readable, Clear empties the window so the object is read again with
		// the new import setting.
		StandIn.Click("Clear");
		EditorStandIn.Frame();
		StandIn.Enter("Object", prefab);
		StandIn.Enter("Name", "stone");
		StandIn.Enter("Mesh - Medium", meshes[1]);
		// Choosing Diffuse is why the High material is checked below to use the Diffuse shader,
		// although the source used Bumped Diffuse.
		StandIn.Click("Diffuse");
		StandIn.Click("Create");
		EditorStandIn.Frame();
		// Only the Medium mesh was set, so Create refuses; the High mesh comes from the object
		// itself.
		Assert.Equal("Dialog: Error: All LOD meshes must be set before creating the object.", Dialogs().Last());

		StandIn.Enter("Mesh - Low", meshes[2]);
		for (int i = 0; i < 3; i++)
		{
			// The third argument picks among fields of the same label: level i gets layer 4 + i
			// and texture i, checked below as 4, 5, 6 and rock0 to rock2.
			StandIn.Enter("Layer", 4 + i, i);
			StandIn.Enter("Layer", textures[i], i);
		}
		StandIn.Click("Create");
		EditorStandIn.Frame();
		Assert.StartsWith("Dialog: Done", Dialogs().Last());
		LODModelInternal model = Asset<GameObject>(LODOptionsInternal.LODPrefabFolder + "/stone.prefab").GetComponent<LODModelInternal>();
		Assert.Equal(LODModelInternal.LODType.ChangeLOD, model.Type);
		Assert.Equal(meshes, Enumerable.Range(0, 3).Select(model.GetLODMeshAsset));
		Material high = Asset<Material>(LODOptionsInternal.LODMaterialFolder + "/stone/stone_High.mat");
		Assert.Same(high, model.GetLODMaterialAsset(0));
		Assert.Equal(Shader.Find("Diffuse"), high.shader);
		Assert.Equal(textures, Enumerable.Range(0, 3).Select(i => model.GetLODMaterialAsset(i).mainTexture));
		Assert.Equal(new[] { 4, 5, 6 }, Enumerable.Range(0, 3).Select(model.GetLODLayer));

		StandIn.Enter("Object", model.gameObject);
		EditorStandIn.Frame();
		StandIn.Click("Fade out");
		// Both answers are set before Create. With 0 then 2, the run ends on the "Prefab already
		// exists" message. With 0 then 1 in the rerun, the prefab is rewritten as a FadeObject
		// model.
		EditorStandIn.Answer(0);
		EditorStandIn.Answer(2);
		StandIn.Click("Create");
		EditorStandIn.Frame();
		Assert.StartsWith("Dialog: Prefab already exists", Dialogs().Last());
		StandIn.Enter("Object", model.gameObject);
		EditorStandIn.Frame();
		StandIn.Click("Fade out");
		EditorStandIn.Answer(0);
		EditorStandIn.Answer(1);
		StandIn.Click("Create");
		EditorStandIn.Frame();
		Assert.Equal(LODModelInternal.LODType.FadeObject, Asset<GameObject>(LODOptionsInternal.LODPrefabFolder + "/stone.prefab").GetComponent<LODModelInternal>().Type);
	}

	[Fact]
	public void CreatorKeepsThePrefabMadeFromAPrefabInstance()
	{
		Mesh[] meshes;
		GameObject crate = Source("crate", "Diffuse", out meshes);
		Object prefab = EditorUtility.CreateEmptyPrefab("Assets/Models/crate.prefab");
		EditorUtility.ReplacePrefab(crate, prefab);
		// The source is destroyed and the prefab is instantiated, so the "crate" found by name is
		// a prefab instance rather than the object the prefab was made from.
		Object.DestroyImmediate(crate);
		EditorUtility.InstantiatePrefab(prefab);
		int objects = Object.FindObjectsOfType(typeof(GameObject)).Length;

		Open("Creator");
		StandIn.Enter("Object", GameObject.Find("crate"));
		StandIn.Enter("Name", "box");
		StandIn.Enter("Mesh - Medium", meshes[1]);
		StandIn.Enter("Mesh - Low", meshes[2]);
		StandIn.Click("Create");
		EditorStandIn.Frame();
		Assert.StartsWith("Dialog: Done", Dialogs().Last());
		LODModelInternal model = Asset<GameObject>(LODOptionsInternal.LODPrefabFolder + "/box.prefab").GetComponent<LODModelInternal>();
		Assert.Equal(meshes, Enumerable.Range(0, 3).Select(model.GetLODMeshAsset));
		// Creating from the instance adds no GameObject to the scene.
		Assert.Equal(objects, Object.FindObjectsOfType(typeof(GameObject)).Length);
	}

	/// <summary>Play mode in a scene of its own: a camera 50 units in front of the group and a scene manager.</summary>
	static SceneManagerInternal Play(out Camera camera)
	{
		// Every edit-mode object is removed first, so Shown and FindObjectsOfType see only what
		// the streamed scene creates.
		foreach (Object o in Object.FindObjectsOfType(typeof(GameObject)))
		{
			Object.DestroyImmediate(o);
		}
		StandIn.Playing = true;
		camera = Make("camera", typeof(Camera)).GetComponent<Camera>();
		// x = 2 is midway between the models that Grouped places at x 0 and x 4; only z changes in
		// the tests that follow.
		camera.transform.position = new Vector3(2f, 0f, 50f);
		return Make("scene", typeof(SceneManagerInternal)).GetComponent<SceneManagerInternal>();
	}

	/// <summary>The meshes of the streamed objects shown, in name order.</summary>
	static string Shown()
	{
		// Gives an empty string when no renderer is enabled, which is what the far-camera check
		// expects.
		return string.Join(" ", Object.FindObjectsOfType(typeof(MeshRenderer)).Cast<MeshRenderer>().Where(r => r.enabled).Select(r => r.GetComponent<MeshFilter>().sharedMesh.name).OrderBy(n => n));
	}

	static LODGroupingInternal[] Groups()
	{
		// Ordered by LOD, so index 0 is the High group, then Medium, then Low, as the name check
		// in GroupSelected asserts.
		return Object.FindObjectsOfType(typeof(LODGroupingInternal)).Cast<LODGroupingInternal>().OrderBy(g => g.LOD).ToArray();
	}

	/// <summary>Two LOD models selected and grouped from the High level down.</summary>
	static LODModelInternal[] Grouped()
	{
		LODModelInternal[] models = { LODTests.Model("a", Vector3.zero, LODModelInternal.LODType.ChangeLOD), LODTests.Model("b", new Vector3(4f, 0f, 0f), LODModelInternal.LODType.ChangeLOD) };
		// Models that are grouped or saved need a source prefab path.
		models[0].ParentAssetPath = "Assets/a.prefab";
		models[1].ParentAssetPath = "Assets/b.prefab";
		Open("Editor");
		Selection.transforms = models.Select(m => m.transform).ToArray();
		// The frame after setting the selection lets the window take it in before "Group selected"
		// is clicked.
		EditorStandIn.Frame();
		StandIn.Click("Group selected");
		EditorStandIn.Frame();
		return models;
	}

	[Fact]
	public void QualityButtonsSwitchEveryModel()
	{
		LODModelInternal a = LODTests.Model("a", Vector3.zero, LODModelInternal.LODType.ChangeLOD), b = LODTests.Model("b", Vector3.one, LODModelInternal.LODType.ChangeLOD);
		Open("Editor");
		// One click sets every LOD model in the scene to level 2, both its mesh and its material.
		StandIn.Click("Low");
		EditorStandIn.Frame();
		Assert.Same(a.GetLODMeshAsset(2), a.MeshFilter.sharedMesh);
		Assert.Same(b.GetLODMaterialAsset(2), b.MeshRenderer.sharedMaterial);
		StandIn.Click("High");
		EditorStandIn.Frame();
		Assert.Same(b.GetLODMeshAsset(0), b.MeshFilter.sharedMesh);

		// Low is left chosen through entering and leaving play mode. The model c, made afterwards,
		// still shows its level 2 mesh, so the choice outlives play mode and reaches new models.
		StandIn.Click("Low");
		EditorStandIn.Frame();
		StandIn.Playing = true;
		Make("played");
		EditorStandIn.Frame();
		StandIn.Playing = false;
		Make("reloaded");
		EditorStandIn.Frame();
		LODModelInternal c = LODTests.Model("c", Vector3.zero, LODModelInternal.LODType.ChangeLOD);
		EditorStandIn.Frame();
		Assert.Same(c.GetLODMeshAsset(2), c.MeshFilter.sharedMesh);
	}

	[Fact]
	public void ADuplicateGroupSharesTheAtlasWhichOutlivesIt()
	{
		LODModelInternal[] first = Grouped();
		LODGroupingInternal[] ours = Groups();
		LODModelInternal c = LODTests.Model("c", new Vector3(0f, 0f, 10f), LODModelInternal.LODType.ChangeLOD), d = LODTests.Model("d", new Vector3(4f, 0f, 10f), LODModelInternal.LODType.ChangeLOD);
		// Sharing the first pair's prefab paths makes c and d a duplicate of that group; they are
		// selected in reverse order and lie 10 units further along z.
		c.ParentAssetPath = first[0].ParentAssetPath;
		d.ParentAssetPath = first[1].ParentAssetPath;
		EditorStandIn.Frame();
		Selection.transforms = new[] { d.transform, c.transform };
		StandIn.Click("Group selected");
		EditorStandIn.Frame();
		LODGroupingInternal[] twins = Groups().Except(ours).ToArray();
		Assert.Same(ours[0].GetMaterial().mainTexture, twins[0].GetMaterial().mainTexture);
		// The twin group's mesh is local to the group: its first vertex has z 0, although its
		// models lie at z 10.
		Assert.Equal(new Vector3(-2f, 0f, 0f), twins[0].GetMesh().vertices[0]);

		// Removing the twin's Medium group and updating also removes its High group. The atlas
		// named after the first group stays on disk.
		Object.DestroyImmediate(twins[1].gameObject);
		StandIn.Click("Update unregistered changes");
		EditorStandIn.Frame();
		Assert.False(twins[0]);
		Assert.True(File.Exists("Assets/Resources/Scenes/" + Scene + "/Assets/" + ours[0].GetUniqueName() + "_Main.png"));
	}

	[Fact]
	public void GroupSelectedMakesAGroupPerLevelWithSavedAssets()
	{
		// Set before Grouped opens the window; each atlas is then checked to be at most 64 pixels
		// wide.
		StandIn.Enter("Grouped main texture size", 64);
		LODModelInternal[] models = Grouped();
		LODGroupingInternal[] groups = Groups();
		Assert.Equal(new[] { "LOD_Group_High", "LOD_Group_Medium", "LOD_Group_Low" }, groups.Select(g => g.name));
		string folder = "Assets/Resources/Scenes/" + Scene + "/Assets/";
		foreach (LODGroupingInternal group in groups)
		{
			// Eight vertices are two models' meshes; after one model is deleted below, the High
			// group has 4.
			Assert.Equal(8, Asset<Mesh>(folder + group.GetUniqueName() + "_Mesh.asset").vertexCount);
			Material mat = Asset<Material>(folder + group.GetUniqueName() + "_Mat.mat");
			Assert.Same(Asset<Texture2D>(folder + group.GetUniqueName() + "_Main.png"), mat.mainTexture);
			Assert.True(mat.mainTexture.width <= 64);
		}
		// The High group draws in place of its models, and the Medium group stays hidden in edit
		// mode.
		Assert.True(groups[0].MeshRenderer.enabled && !models[0].MeshRenderer.enabled);
		Assert.False(groups[1].MeshRenderer.enabled);

		// Recreating the selected group writes its deleted mesh asset again under the same unique
		// name.
		File.Delete(folder + groups[1].GetUniqueName() + "_Mesh.asset");
		Selection.transforms = new[] { groups[1].transform };
		StandIn.Click("Recreate selected groups assets");
		EditorStandIn.Frame();
		Assert.True(File.Exists(folder + groups[1].GetUniqueName() + "_Mesh.asset"));

		Object.DestroyImmediate(models[1].gameObject);
		StandIn.Click("Update unregistered changes");
		EditorStandIn.Frame();
		Assert.Equal(4, Groups()[0].GetMesh().vertexCount);

		LODModelInternal fading = LODTests.Model("fading", Vector3.zero, LODModelInternal.LODType.FadeObject);
		EditorStandIn.Frame();
		Selection.transforms = new[] { models[0].transform, fading.transform };
		StandIn.Click("Group selected");
		EditorStandIn.Frame();
		// A FadeObject model cannot join a ChangeLOD one, so grouping stops with an error.
		Assert.Equal("Dialog: Error: You cannot group different LOD type objects.", Dialogs().Last());
	}

	[Fact]
	public void FinalizeWritesASceneThatStreamsInPlayMode()
	{
		Grouped();
		Camera camera;
		StandIn.Click("Finalize");
		EditorStandIn.Frame();
		// Finalize writes the scene as a text file named after the edited scene under
		// Resources/Scenes.
		Assert.True(File.Exists("Assets/Resources/Scenes/" + Scene + ".txt"));

		SceneManagerInternal streamed = Play(out camera);
		// The path is relative to Resources and has no extension; a few frames are enough to
		// stream the groups in.
		streamed.LoadScene("Scenes/" + Scene, camera, false);
		Frames(4);
		Assert.StartsWith("LOD_Group_High", Shown());
		// At 100 units further away, the Medium group is shown instead of the High group.
		camera.transform.position = new Vector3(2f, 0f, 150f);
		Frames(4);
		Assert.StartsWith("LOD_Group_Medium", Shown());
	}

	[Fact]
	public void SaveAsAssetBundlesWritesBundlesThatStreamInPlayMode()
	{
		Texture2D texture = Png("barrel", true);
		Mesh[] meshes;
		GameObject barrel = Source("barrel", "Diffuse", out meshes);
		barrel.transform.position = new Vector3(2f, 0f, 0f);
		barrel.renderer.sharedMaterial.mainTexture = texture;
		Open("Creator");
		StandIn.Enter("Object", barrel);
		StandIn.Enter("Name", "Barrel");
		StandIn.Enter("Mesh - Medium", meshes[1]);
		StandIn.Enter("Mesh - Low", meshes[2]);
		StandIn.Click("Create");
		EditorStandIn.Frame();
		Material high = Asset<Material>(LODOptionsInternal.LODMaterialFolder + "/Barrel/Barrel_High.mat");

		Grouped();
		EditorStandIn.PanelPath = Application.dataPath + "/Resources/Bundles/level.xml";
		StandIn.Click("Save as AssetBundles");
		EditorStandIn.Frame();
		Assert.True(File.Exists("Assets/Resources/Bundles/level.txt"));
		Assert.NotEmpty(Directory.GetFiles("Assets/Resources/Bundles/level", "*.unity3d"));
		// Emptying the source mesh after saving shows that the 4-vertex Barrel_High seen in play
		// mode comes from the bundles, not from this mesh.
		meshes[0].Clear();

		Camera camera;
		Play(out camera).LoadScene("Bundles/level", camera, false);
		// More frames are stepped than with Finalize, so that the bundle loads can finish.
		Frames(60);
		Assert.Matches("^Barrel_High LOD_Group_High_[0-9]+_Mesh$", Shown());
		Assert.Equal(4, Object.FindObjectsOfType(typeof(MeshFilter)).Cast<MeshFilter>().Single(f => f.sharedMesh.name == "Barrel_High").sharedMesh.vertexCount);
		camera.transform.position = new Vector3(2f, 0f, 150f);
		Frames(30);
		Assert.Matches("^Barrel_Medium LOD_Group_Medium_[0-9]+_Mesh$", Shown());
		// At z 5000 every level has dropped out, so nothing is shown.
		camera.transform.position = new Vector3(2f, 0f, 5000f);
		Frames(30);
		Assert.Equal("", Shown());
		// Play mode must leave the source mesh, material and texture alive, and the texture still
		// on the material.
		Assert.True(meshes[0] && high && texture);
		Assert.Same(texture, high.mainTexture);

		StandIn.Playing = false;
		// The bundles can also be saved outside Assets, here into a Builds folder of the project.
		EditorStandIn.PanelPath = Project + "/Builds/level.xml";
		StandIn.Click("Save as AssetBundles");
		EditorStandIn.Frame();
		Assert.True(File.Exists(Project + "/Builds/level.txt"));
	}

	[Fact]
	public void SavedSceneParentsEachEntryOnTheNextLevelsEntry()
	{
		// With this set, the saved position must still read 0.5;0;0.
		CommaDecimals();
		LODModelInternal model = LODTests.Model("a", new Vector3(0.5f, 0f, 0f), LODModelInternal.LODType.ChangeLOD);
		// An empty tangent array on the Medium mesh must not stop Finalize.
		model.GetLODMeshAsset(1).tangents = new Vector4[0];
		model.ParentAssetPath = "Assets/a.prefab";
		// The group is built by hand with one model instead of through "Group selected".
		LODGroupingInternal group = (LODGroupingInternal)Make("LOD_Group_High", typeof(MeshFilter), typeof(MeshRenderer)).AddComponent("LODGrouping");
		group.Init(0, 0, LODModelInternal.LODType.ChangeLOD, "Diffuse", 0, 64, 64);
		group.AddModels(new[] { model });
		model.SetLODGroup(group);
		Open("Editor");
		StandIn.Click("Finalize");
		EditorStandIn.Frame();
		System.Xml.XmlDocument scene = new System.Xml.XmlDocument();
		scene.Load("Assets/Resources/Scenes/" + Scene + ".txt");
		// Low is written before Medium and Medium before High, after SceneType and
		// DefaultLocation.
		Assert.Equal(new[] { "SceneType", "DefaultLocation", "Low", "Medium", "High" }, scene.DocumentElement.ChildNodes.Cast<System.Xml.XmlNode>().Select(n => n.Name));
		// Each entry's Parents holds the ID of the entry one level lower: High points to Medium,
		// and Medium points to Low.
		Assert.Equal(scene.SelectSingleNode("/Scene/Medium/Model/ID").InnerText, scene.SelectSingleNode("/Scene/High/Model/Parents").InnerText);
		Assert.Equal(scene.SelectSingleNode("/Scene/Low/Model/ID").InnerText, scene.SelectSingleNode("/Scene/Medium/Model/Parents").InnerText);
		Assert.Equal("LOD_Group_High_" + group.ID, scene.SelectSingleNode("/Scene/High/Model/Name").InnerText);
		Assert.Equal("0.5;0;0", scene.SelectSingleNode("/Scene/Medium/Model/Position").InnerText);
	}
}
