/*
 * Checks UniLOD's loading: load requests (MeshDR, MaterialDR, TextureDR, GameObjectDR) filled over
 * frames from the Resources folder or from asset bundles, the load counter, assets shared between
 * requests, and SceneManagerInternal streaming a scene file and choosing each group's level by
 * camera distance. ProjectTest gives each test a fresh project folder as the current directory, so
 * relative paths such as Assets/Resources land inside it. Loads finish only as frames are stepped,
 * so each test issues requests, steps frames, then asserts.
 */
using System;
using System.IO;
using System.Linq;
using UniLOD;
using UnityEditor;
using UnityEngine;
using Xunit;

/// <summary>Tests that write a project's files work in a fresh project folder.</summary>
public abstract class ProjectTest : HostTest
{
	/// <summary>
	/// A new Guid for each test instance keeps each test's files apart.
	/// </summary>
	protected readonly string Project = Path.Combine(Path.GetTempPath(), "unityproject-" + Guid.NewGuid().ToString("N"));

	protected ProjectTest()
	{
		Directory.CreateDirectory(Path.Combine(Project, "Assets"));
		Directory.SetCurrentDirectory(Project);
		StandIn.Playing = true;
	}

	protected static GameObject Prefab(string path, Mesh mesh)
	{
		GameObject source = Make("rock", typeof(MeshFilter), typeof(MeshRenderer));
		source.GetComponent<MeshFilter>().sharedMesh = mesh;
		// The source object is destroyed once saved, so only the prefab asset holds the mesh.
		GameObject prefab = EditorUtility.ReplacePrefab(source, EditorUtility.CreateEmptyPrefab(path));
		UnityEngine.Object.DestroyImmediate(source);
		return prefab;
	}
}

public class ResourceTests : ProjectTest
{
	[Fact]
	public void ResourceFolderLoadsEachKindOverFramesAndCounts()
	{
		// Loading before any AssetResourceManager exists throws at once with this message.
		Assert.Equal("Trying to load a resource, but no AssetResourceManager component in the scene.",
			Assert.Throws<Exception>(() => ResourceManager.LoadFromResourceFolder("LOD/rock", new MeshDR())).Message);

		Mesh mesh = LODTests.Quad("rock");
		AssetDatabase.CreateAsset(mesh, "Assets/Resources/LOD/rock.asset");
		Material mat = LODTests.Textured("Diffuse", Color.red, 4);
		AssetDatabase.CreateAsset(mat, "Assets/Resources/LOD/rockmat.mat");
		Prefab("Assets/Resources/LOD/rockprefab.prefab", mesh);
		Texture2D tex = new Texture2D(3, 2);
		tex.SetPixels(Enumerable.Repeat(Color.blue, 6).ToArray());
		File.WriteAllBytes("Assets/Resources/LOD/rocktex.png", tex.EncodeToPNG());

		Make("AssetResourceManager").AddComponent("AssetResourceManager");
		// The counter is started before the requests, so GetLoadProgress covers these five: 0
		// before any frame and 1 once all are done.
		ResourceManager.StartLoadCounter();
		MeshDR meshDR = new MeshDR();
		MeshFilter filter = Make("target", typeof(MeshFilter)).GetComponent<MeshFilter>();
		// SetDest makes the loaded mesh go straight into this filter.
		meshDR.SetDest(filter);
		MaterialDR matDR = new MaterialDR();
		TextureDR texDR = new TextureDR();
		GameObjectDR first = new GameObjectDR(), second = new GameObjectDR();
		int completed = 0;
		foreach (DR dr in new DR[] { meshDR, matDR, texDR, first, second })
		{
			dr.OnLoadComplete += d => completed++;
		}
		ResourceManager.LoadFromResourceFolder("LOD/rock", meshDR);
		ResourceManager.LoadFromResourceFolder("LOD/rockmat", matDR);
		ResourceManager.LoadFromResourceFolder("LOD/rocktex", texDR);
		ResourceManager.LoadFromResourceFolder("LOD/rockprefab", first);
		ResourceManager.LoadFromResourceFolder("LOD/rockprefab", second);
		Assert.Equal(0f, ResourceManager.GetLoadProgress());
		Assert.False(meshDR.Loaded);

		// Two frames are enough to finish all five loads.
		StandIn.Frame();
		StandIn.Frame();
		Assert.Equal(5, completed);
		Assert.Equal(1f, ResourceManager.GetLoadProgress());
		Assert.Same(mesh, filter.sharedMesh);
		Assert.Same(mat, matDR.Source);
		Assert.Equal(new[] { 3, 2 }, new[] { texDR.Source.width, texDR.Source.height });
		Assert.Equal(Color.blue, ((Texture2D)texDR.Source).GetPixel(1, 1));
		// Two requests for one prefab each get their own active instance, both using the asset's
		// mesh.
		Assert.NotSame(first.Source, second.Source);
		Assert.Same(mesh, first.Source.GetComponent<MeshFilter>().sharedMesh);
		Assert.True(first.Source.activeInHierarchy);

		// Destroying one request unloads it after a frame and leaves the other request's instance
		// alive.
		first.Destroy();
		StandIn.Frame();
		Assert.False(first.Loaded);
		Assert.False(first.Data);
		Assert.True(second.Source);
	}

	[Fact]
	public void AssetBundlesShareOneOriginalUntilTheLastReferenceGoes()
	{
		Assert.Equal("Trying to load an asset bundle, but no AssetBundleManager component in the scene.",
			Assert.Throws<Exception>(() => ResourceManager.LoadAssetBundleResource("file:///nowhere", "x", new MeshDR())).Message);
		Mesh mesh = LODTests.Quad("rockmesh");
		BuildPipeline.BuildAssetBundle(mesh, null, Path.Combine(Project, "bundles", "rock_Mesh.unity3d"));
		Material mat = LODTests.Textured("Bumped Diffuse", Color.green, 4);
		mat.name = "rockmat";
		mat.SetTexture("_BumpMap", new Texture2D(4, 4) { name = "bump" });
		BuildPipeline.BuildAssetBundle(mat, null, Path.Combine(Project, "bundles", "rock_Mat.unity3d"));
		string url = "file://" + Path.Combine(Project, "bundles") + "/";

		Make("AssetBundleManager").AddComponent("AssetBundleManager");
		ResourceManager.StartLoadCounter();
		MeshDR a = new MeshDR(), b = new MeshDR(), noBundle = new MeshDR();
		GameObjectDR notInBundle = new GameObjectDR();
		MaterialDR m = new MaterialDR();
		// Two requests are set up to fail: a name absent from a real bundle, and a file that is
		// not a bundle. Neither ends Loaded, yet progress still reaches 1, so failed loads count
		// as finished.
		ResourceManager.LoadAssetBundleResource(url + "rock_Mesh.unity3d", "nosuchmesh", notInBundle);
		File.WriteAllText(Path.Combine(Project, "bundles", "junk_Mesh.unity3d"), "not a bundle");
		ResourceManager.LoadAssetBundleResource(url + "junk_Mesh.unity3d", "rockmesh", noBundle);
		ResourceManager.LoadAssetBundleResource(url + "rock_Mesh.unity3d", "rockmesh", a);
		ResourceManager.LoadAssetBundleResource(url + "rock_Mesh.unity3d", "rockmesh", b);
		ResourceManager.LoadAssetBundleResource(url + "rock_Mat.unity3d", "rockmat", m);
		Assert.Equal(0f, ResourceManager.GetLoadProgress());
		Frames(9);
		Assert.True(a.Loaded && b.Loaded && m.Loaded);
		Assert.False(notInBundle.Loaded || noBundle.Loaded);
		// Both requests for the same bundle asset receive one shared mesh.
		Assert.Same(a.Source, b.Source);
		Assert.Equal(4, a.Source.vertexCount);
		Assert.Equal(1f, ResourceManager.GetLoadProgress());
		Assert.Equal(Color.green, m.Source.color);
		// GetTextureDR hands out requests for the material's textures by property name.
		TextureDR main = m.GetTextureDR("_MainTex"), bump = m.GetTextureDR("_BumpMap");
		Assert.Same(m.Source.GetTexture("_MainTex"), main.Source);
		Assert.Equal("bump", bump.Source.name);

		Mesh original = a.Source;
		// The shared mesh survives a's release and is destroyed only when b, the last holder, lets
		// go.
		a.Destroy();
		StandIn.Frame();
		Assert.True(original);
		b.Destroy();
		StandIn.Frame();
		Assert.False(original);
	}
	static string Model(int id, string parent, int type, float z, string mesh, bool collider)
	{
		// Concatenation formats z and collider with the current culture, so StreamedScene must run
		// before CommaDecimals to write -40.5 with a point; collider is written as True or False.
		return "<Model><Name>rock</Name><ID>" + id + "</ID><Parents>" + parent + "</Parents><Type>" + type + "</Type><Position>0;0;" + z
			+ "</Position><Rotation>0;0;0</Rotation><Scale>1;1;1</Scale><Prefab>LOD/rock</Prefab><Mesh>LOD/" + mesh
			+ "</Mesh><Material>LOD/rockmat</Material><MainTexture></MainTexture><BumpMap></BumpMap><Layer>0</Layer><ColliderRemoved>" + collider + "</ColliderRemoved></Model>";
	}

	/// <summary>A Resources scene as SaveScene lays it out: the Low level first; two High rocks under one Medium group under one Low group, and a fading bush.</summary>
	static Camera StreamedScene()
	{
		// Each level's mesh is a quad named after that level, so Shown can report levels by mesh
		// name; the prefab is an empty object.
		foreach (string level in new[] { "Low", "Medium", "High", "bush", "solo" })
		{
			AssetDatabase.CreateAsset(LODTests.Quad(level), "Assets/Resources/LOD/" + level + ".asset");
		}
		AssetDatabase.CreateAsset(LODTests.Textured("Diffuse", Color.red, 4), "Assets/Resources/LOD/rockmat.mat");
		GameObject empty = Make("rock");
		EditorUtility.ReplacePrefab(empty, EditorUtility.CreateEmptyPrefab("Assets/Resources/LOD/rock.prefab"));
		UnityEngine.Object.DestroyImmediate(empty);
		Directory.CreateDirectory("Assets/Resources/Scenes");
		File.WriteAllText("Assets/Resources/Scenes/streamed.txt", "<Scene><SceneType>Resources</SceneType><DefaultLocation></DefaultLocation><Low>" + Model(1, "", 0, 0f, "Low", false)
			+ "</Low><Medium>" + Model(2, "1", 0, 0f, "Medium", false) + "</Medium><High>" + Model(3, "2", 0, 0f, "High", true) + Model(4, "2", 0, -90f, "High", true)
			+ Model(5, "", 0, -40.5f, "solo", false) + Model(9, "", 1, 0f, "bush", false) + "</High></Scene>");
		// twolevels holds only Low and High, a level count the scene loader refuses.
		File.WriteAllText("Assets/Resources/Scenes/twolevels.txt", "<Scene><SceneType>Resources</SceneType><DefaultLocation></DefaultLocation><Low></Low><High></High></Scene>");
		return Make("camera", typeof(Camera)).GetComponent<Camera>();
	}

	static string[] Shown()
	{
		// One sorted entry per enabled MeshRenderer, so repeated names show how many copies of a
		// level are visible.
		return UnityEngine.Object.FindObjectsOfType(typeof(MeshRenderer)).Cast<MeshRenderer>().Where(r => r.enabled)
			.Select(r => r.GetComponent<MeshFilter>().sharedMesh.name).OrderBy(n => n, StringComparer.Ordinal).ToArray();
	}

	[Fact]
	public void SceneStreamsTheLevelOfEachGroupAndFadesObjectsAsTheCameraMoves()
	{
		Camera camera = StreamedScene();
		// A comma locale is in force while the file is parsed, so reading -40.5 must not depend on
		// the culture.
		CommaDecimals();
		SceneManagerInternal scene = Make("scene", typeof(SceneManagerInternal)).GetComponent<SceneManagerInternal>();
		// From camera z 50 to 1500: both High rocks plus bush and solo, then the Medium group and
		// bush, then Low alone, then nothing.
		string[][] expected = { new[] { "High", "High", "bush", "solo" }, new[] { "Medium", "bush" }, new[] { "Low" }, new string[0] };
		float[] distances = { 50f, 150f, 600f, 1500f };
		for (int i = 0; i < distances.Length; i++)
		{
			camera.transform.position = new Vector3(0f, 0f, distances[i]);
			if (i == 0)
			{
				// The scene loads once, after the camera is first placed; later steps only move
				// the camera and step four frames.
				scene.LoadScene("Scenes/streamed", camera, false);
			}
			Frames(4);
			Assert.Equal(expected[i], Shown());
		}
		// No rock(Clone) instances are left in the scene after rendered streaming.
		Assert.Equal(0, Count("rock(Clone)"));
	}

	[Fact]
	public void ColliderOnlySceneBuildsTheHighLevelsCollidersAndAWrongLevelCountIsRefused()
	{
		Camera camera = StreamedScene();
		SceneManagerInternal scene = Make("scene", typeof(SceneManagerInternal)).GetComponent<SceneManagerInternal>();
		// The true argument loads colliders only, so no MeshRenderer exists. Only the two High
		// rocks, whose records set ColliderRemoved to True, get MeshColliders, and all four High
		// records create a rock(Clone).
		scene.LoadScene("Scenes/streamed", camera, true);
		Frames(4);
		Assert.Empty(UnityEngine.Object.FindObjectsOfType(typeof(MeshRenderer)));
		Assert.Equal(new[] { "High", "High" }, UnityEngine.Object.FindObjectsOfType(typeof(MeshCollider)).Cast<MeshCollider>().Select(c => c.sharedMesh.name));
		Assert.Equal(4, Count("rock(Clone)"));

		// The level-count mismatch surfaces as an Exception with this message.
		Assert.Equal("Error loading scene: Number of LOD levels in the scene file doesn't match with the current number.",
			Assert.Throws<Exception>(() => scene.LoadScene("Scenes/twolevels", camera, false)).Message);
	}
}
