using System.IO;
using System.Linq;
using UniLOD;
using UnityEditor;
using UnityEngine;
using Xunit;

/// <summary>Each test opens a UniLOD window from its menu in a fresh project, in edit mode.</summary>
public class EditorTests : ProjectTest
{
	public EditorTests()
	{
		StandIn.Playing = false;
		EditorApplication.currentScene = "Assets/Demo.unity";
	}

	static void Open(string window)
	{
		Assert.True(EditorApplication.ExecuteMenuItem("UniLOD/" + window));
		EditorStandIn.Frame();
	}

	static string[] Dialogs()
	{
		return StandIn.Log.Where(l => l.StartsWith("Dialog: ")).ToArray();
	}

	static T Asset<T>(string path) where T : Object
	{
		return (T)AssetDatabase.LoadAssetAtPath(path, typeof(T));
	}

	[Fact]
	public void AboutShowsTheVersionAndCredits()
	{
		Open("About");
		Assert.Contains("Version 1.0 BETA 1", StandIn.Drawn);
		Assert.Contains("UniLOD developed by Alex \"Sample\" Doe", StandIn.Drawn);
	}

	[Fact]
	public void OptionsChangeFoldersWithTheirChecks()
	{
		Open("Options");
		Assert.Contains("Resources folder: \t Assets/Resources", StandIn.Drawn);

		EditorStandIn.PanelPath = "/elsewhere";
		StandIn.Click("Change");
		EditorStandIn.Frame();
		Assert.Equal("Dialog: Error: Folder you have selected is not located within the project folder. No changes have been made", Dialogs().Last());

		string meshes = LODOptionsInternal.LODMeshFolder;
		EditorStandIn.PanelPath = Application.dataPath + "/Meshes";
		EditorStandIn.Answer(1);
		StandIn.Click("Change folder");
		EditorStandIn.Frame();
		Assert.StartsWith("Dialog: Warning: Folder you have selected is not located within the Resources folder.", Dialogs().Last());
		Assert.Equal(meshes, LODOptionsInternal.LODMeshFolder);

		EditorStandIn.PanelPath = Application.dataPath + "/Resources/Static LOD/Meshes";
		StandIn.Click("Change folder");
		EditorStandIn.Frame();
		Assert.Equal("Assets/Resources/Static LOD/Meshes", LODOptionsInternal.LODMeshFolder);
		Assert.Contains("Assets/Resources/Static LOD/Meshes", StandIn.Drawn);

		EditorStandIn.Answer(1);
		Assert.False(LODOptionsInternal.ResourceFolderCheck("Assets/Models/rock.asset"));
		EditorStandIn.Answer(2);
		Assert.True(LODOptionsInternal.ResourceFolderCheck("Assets/Models/rock.asset"));
		int asked = Dialogs().Length;
		Assert.True(LODOptionsInternal.ResourceFolderCheck("Assets/Models/rock.asset"));
		Assert.Equal(asked, Dialogs().Length);
		StandIn.Click("Reset all warning messages");
		EditorStandIn.Frame();
		Assert.True(LODOptionsInternal.ResourceFolderCheck("Assets/Models/rock.asset"));
		Assert.Equal(asked + 1, Dialogs().Length);
	}

	[Fact]
	public void SimplifySavesAMeshPerLevelAndAsksBeforeReplacing()
	{
		Open("Simplify");
		StandIn.Click("Create");
		EditorStandIn.Frame();
		Assert.Equal("Dialog: Error: No object has been loaded.", Dialogs().Last());

		GameObject rock = Make("rock", typeof(MeshFilter), typeof(MeshRenderer));
		rock.GetComponent<MeshFilter>().sharedMesh = LODTests.Sphere(16, 16);
		StandIn.Enter("Object", rock);
		StandIn.Enter("Name", "stone");
		EditorStandIn.Frame();
		StandIn.Click("Create");
		EditorStandIn.Frame();
		string folder = LODOptionsInternal.LODMeshFolder + "/stone/";
		Assert.Null(Asset<Mesh>(folder + "stone_High.asset"));
		Assert.InRange(Asset<Mesh>(folder + "stone_Medium.asset").triangles.Length / 3, 200, 256);
		Assert.InRange(Asset<Mesh>(folder + "stone_Low.asset").triangles.Length / 3, 20, 52);
		Assert.True(File.Exists(folder + "stone_Low.asset"));

		StandIn.Enter("Object", rock);
		StandIn.Click("Don't generate mesh for highest quality level");
		EditorStandIn.Frame();
		EditorStandIn.Answer(1);
		StandIn.Click("Create");
		EditorStandIn.Frame();
		Assert.StartsWith("Dialog: Mesh folder exists", Dialogs().Last());
		Assert.Null(Asset<Mesh>(folder + "stone_High.asset"));
	}

	[Fact]
	public void CreatorBuildsALODPrefabWithItsMaterials()
	{
		Directory.CreateDirectory("Assets/Resources/Textures");
		Texture2D pixels = new Texture2D(2, 2);
		File.WriteAllBytes("Assets/Resources/Textures/rock.png", pixels.EncodeToPNG());
		AssetDatabase.ImportAsset("Assets/Resources/Textures/rock.png");
		Texture2D texture = Asset<Texture2D>("Assets/Resources/Textures/rock.png");
		Mesh[] meshes = { LODTests.Quad("high"), LODTests.Quad("medium"), LODTests.Quad("low") };
		for (int i = 0; i < 3; i++)
		{
			AssetDatabase.CreateAsset(meshes[i], "Assets/Resources/Meshes/rock" + i + ".asset");
		}
		GameObject rock = Make("rock", typeof(MeshFilter), typeof(MeshRenderer));
		rock.GetComponent<MeshFilter>().sharedMesh = meshes[0];
		rock.renderer.sharedMaterial = new Material(Shader.Find("Bumped Diffuse"));
		rock.renderer.sharedMaterial.SetTexture("_MainTex", texture);

		Open("Creator");
		StandIn.Enter("Object", rock);
		EditorStandIn.Frame();
		Assert.StartsWith("Dialog: Error: Provided diffuse texture is not set as readable.", Dialogs().Last());
		((TextureImporter)AssetImporter.GetAtPath("Assets/Resources/Textures/rock.png")).isReadable = true;
		StandIn.Click("Clear");
		EditorStandIn.Frame();
		StandIn.Enter("Object", rock);
		StandIn.Enter("Name", "stone");
		StandIn.Enter("Mesh - Medium", meshes[1]);
		StandIn.Click("Diffuse");
		StandIn.Click("Create");
		EditorStandIn.Frame();
		Assert.Equal("Dialog: Error: All LOD meshes must be set before creating the object.", Dialogs().Last());

		StandIn.Enter("Mesh - Low", meshes[2]);
		StandIn.Enter("Layer", 4);
		StandIn.Click("Create");
		EditorStandIn.Frame();
		Assert.StartsWith("Dialog: Done", Dialogs().Last());
		LODModelInternal model = Asset<GameObject>(LODOptionsInternal.LODPrefabFolder + "/stone.prefab").GetComponent<LODModelInternal>();
		Assert.Equal(LODModelInternal.LODType.ChangeLOD, model.Type);
		Assert.Equal(meshes, Enumerable.Range(0, 3).Select(model.GetLODMeshAsset));
		Material high = Asset<Material>(LODOptionsInternal.LODMaterialFolder + "/stone/stone_High.mat");
		Assert.Same(high, model.GetLODMaterialAsset(0));
		Assert.Equal(Shader.Find("Diffuse"), high.shader);
		Assert.Same(texture, high.mainTexture);
		Assert.Equal(4, model.GetLODLayer(0));

		StandIn.Enter("Object", model.gameObject);
		EditorStandIn.Frame();
		StandIn.Click("Fade out");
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
}
