/*
 * Checks the UniLOD level-of-detail code: an LODModel that swaps mesh, material, layer and
 * collider for each level, an LODGrouping that merges models into one mesh with a texture atlas,
 * MeshSimplify, and ModelCombine's static, skinned and skeleton merges. The builders at the top
 * make meshes and bone trees with known numbers, so assertions can name exact vertices, bone
 * indices and bind poses. Poses puts a skeleton tag in each pose's x and the bone index in its y.
 * Weighted tags its poses with the bone count.
 */
using System.Linq;
using UniLOD;
using UnityEngine;
using Xunit;

public class LODTests : HostTest
{
	/// <summary>A UV sphere with normals, tangents and UVs: rings x segments quads.</summary>
	internal static Mesh Sphere(int rings, int segments)
	{
		// Each ring repeats its first vertex at s = segments so that u can reach 1 at the seam; 12
		// rings by 16 segments give 13 * 17 = 221 vertices.
		int n = (rings + 1) * (segments + 1);
		Vector3[] v = new Vector3[n];
		Vector2[] uv = new Vector2[n];
		Vector4[] t = new Vector4[n];
		for (int r = 0, i = 0; r <= rings; r++)
		{
			for (int s = 0; s <= segments; s++, i++)
			{
				// th runs from 0 to PI, pole to pole, and ph from 0 to 2PI around the axis, so
				// every position lies on the unit sphere.
				float th = Mathf.PI * r / rings, ph = 2f * Mathf.PI * s / segments;
				v[i] = new Vector3(Mathf.Sin(th) * Mathf.Cos(ph), Mathf.Cos(th), Mathf.Sin(th) * Mathf.Sin(ph));
				uv[i] = new Vector2((float)s / segments, (float)r / rings);
				// The tangent points the way ph grows, stays horizontal, and has handedness w = 1.
				t[i] = new Vector4(-Mathf.Sin(ph), 0f, Mathf.Cos(ph), 1f);
			}
		}
		// Two triangles per quad at three indices each, so 12 x 16 quads make the 384 triangles
		// the simplify test checks first.
		int[] tris = new int[rings * segments * 6];
		for (int r = 0, k = 0; r < rings; r++)
		{
			for (int s = 0; s < segments; s++)
			{
				// a is column s on ring r and b is the same column one ring down; with 16
				// segments, r = 0 and s = 0 give a = 0 and b = 17.
				int a = r * (segments + 1) + s, b = a + segments + 1;
				tris[k++] = a; tris[k++] = b; tris[k++] = a + 1;
				tris[k++] = a + 1; tris[k++] = b; tris[k++] = b + 1;
			}
		}
		Mesh m = new Mesh { name = "sphere" };
		m.vertices = v;
		// On a unit sphere each position is also the outward normal, so the vertex array serves as
		// the normals too.
		m.normals = v;
		m.tangents = t;
		m.uv = uv;
		m.triangles = tris;
		m.RecalculateBounds();
		return m;
	}

	internal static Mesh Quad(string name)
	{
		Mesh m = new Mesh { name = name };
		// A unit square in the XY plane with its corner at the origin, facing -Z; vertex 1 is
		// (1,0,0) and vertex 3 is (1,1,0), which the offset checks below trace.
		m.vertices = new[] { new Vector3(0f, 0f, 0f), new Vector3(1f, 0f, 0f), new Vector3(0f, 1f, 0f), new Vector3(1f, 1f, 0f) };
		m.normals = Enumerable.Repeat(Vector3.back, 4).ToArray();
		m.tangents = Enumerable.Repeat(new Vector4(1f, 0f, 0f, 1f), 4).ToArray();
		m.uv = new[] { new Vector2(0f, 0f), new Vector2(1f, 0f), new Vector2(0f, 1f), new Vector2(1f, 1f) };
		m.triangles = new[] { 0, 2, 1, 1, 2, 3 };
		m.RecalculateBounds();
		return m;
	}

	internal static Material Textured(string shader, Color color, int size)
	{
		Material m = new Material(Shader.Find(shader)) { name = "mat" };
		m.color = color;
		Texture2D tex = new Texture2D(size, size);
		// Every pixel is the material colour, so any UV inside the texture samples that colour
		// back.
		tex.SetPixels(Enumerable.Repeat(color, size * size).ToArray());
		m.mainTexture = tex;
		return m;
	}

	internal static LODModelInternal Model(string name, Vector3 position, LODModelInternal.LODType type)
	{
		GameObject go = Make(name, typeof(MeshFilter), typeof(MeshRenderer), typeof(MeshCollider));
		go.transform.position = position;
		LODModelInternal model = (LODModelInternal)go.AddComponent("LODModel");
		model.Type = type;
		for (int i = 0; i < LODQualityLevels.Count; i++)
		{
			// Level i gets its own quad named name + i and a material whose green channel is 0.1 *
			// i, so the levels' colours differ. The last argument, i + 1, comes back as the layer
			// in the ChangeLOD test: level 1 puts the object on layer 2.
			model.SetLODAssets(i, Quad(name + i), Textured("Diffuse", new Color(1f, 0.1f * i, 0f, 1f), 16), i + 1);
		}
		// The collider starts on the level-0 mesh, the same state that ChangeLOD(0) restores.
		go.GetComponent<MeshCollider>().sharedMesh = model.GetLODMeshAsset(0);
		return model;
	}

	[Fact]
	public void ChangeLODShowsLevelMeshMaterialLayerGroupAndCollider()
	{
		LODModelInternal model = Model("model", Vector3.zero, LODModelInternal.LODType.ChangeLOD);
		MeshCollider collider = model.GetComponent<MeshCollider>();
		model.ChangeLOD(1);
		Assert.Same(model.GetLODMeshAsset(1), model.MeshFilter.sharedMesh);
		Assert.Same(model.GetLODMaterialAsset(1), model.MeshRenderer.sharedMaterial);
		Assert.Equal(2, model.gameObject.layer);
		// Above level 0 the collider's mesh is cleared; going back to level 0 puts the level-0
		// mesh back.
		Assert.Null(collider.sharedMesh);
		model.ChangeLOD(0);
		Assert.Same(model.GetLODMeshAsset(0), collider.sharedMesh);

		LODGroupingInternal group = (LODGroupingInternal)Make("group", typeof(MeshFilter), typeof(MeshRenderer)).AddComponent("LODGrouping");
		// The group gets 1 as its second argument. Once the model joins it, at level 1 the model
		// hides its own renderer and the group draws; at level 2 the roles swap back.
		group.Init(7, 1, LODModelInternal.LODType.ChangeLOD, "Diffuse", 0, 64, 64);
		model.SetLODGroup(group);
		model.ChangeLOD(1);
		Assert.False(model.MeshRenderer.enabled);
		Assert.True(group.MeshRenderer.enabled);
		model.ChangeLOD(2);
		Assert.True(model.MeshRenderer.enabled);
		Assert.False(group.MeshRenderer.enabled);

		model._LODDistances = new[] { 10f, 20f, 30f, 0f };
		// With these distances FadeDistance reads 500, and LODDistances returns the array as it
		// was set.
		Assert.Equal(500f, model.FadeDistance);
		Assert.Equal(new[] { 10f, 20f, 30f, 0f }, model.LODDistances);

		LODModelInternal fading = Model("fading", Vector3.zero, LODModelInternal.LODType.FadeObject);
		// A FadeObject model at level 2 shows the mesh stored for LODQualityLevels.FadeLevel.
		fading.ChangeLOD(2);
		Assert.Same(fading.GetLODMeshAsset(LODQualityLevels.FadeLevel), fading.MeshFilter.sharedMesh);
	}

	[Fact]
	public void GroupCombinesModelsIntoOneMeshWithAnAtlas()
	{
		LODModelInternal a = Model("a", new Vector3(0f, 0f, 0f), LODModelInternal.LODType.ChangeLOD);
		LODModelInternal b = Model("b", new Vector3(4f, 0f, 0f), LODModelInternal.LODType.ChangeLOD);
		a.ChangeLOD(0);
		b.ChangeLOD(0);
		LODGroupingInternal group = (LODGroupingInternal)Make("LOD_Group_High", typeof(MeshFilter), typeof(MeshRenderer)).AddComponent("LODGrouping");
		// The last two arguments bound the atlas, which the test expects to stay within 64 x 64.
		group.Init(1, 0, LODModelInternal.LODType.ChangeLOD, "Diffuse", 3, 64, 64);
		// The group sits at the models' midpoint, (2,0,0), and holds their vertices relative to
		// it. a's vertex 0 at the origin becomes (-2,0,0). b's vertex 3, (1,1,0) + (4,0,0),
		// becomes (3,1,0) at index 7, after a's four vertices.
		group.AddModels(new[] { a, b });

		Mesh combined = group.GetMesh();
		Assert.Equal(8, combined.vertexCount);
		Assert.Equal(12, combined.triangles.Length);
		Assert.Equal(new Vector3(2f, 0f, 0f), group.transform.position);
		Assert.Equal(new Vector3(-2f, 0f, 0f), combined.vertices[0]);
		Assert.Equal(new Vector3(3f, 1f, 0f), combined.vertices[7]);
		Material mat = group.GetMaterial();
		Assert.Equal("Diffuse", mat.shader.name);
		Assert.Equal(a.GetLODMaterialAsset(0).color, mat.color);
		Texture2D atlas = (Texture2D)mat.GetTexture("_MainTex");
		Assert.True(atlas.width <= 64 && atlas.height <= 64);
		Vector2[] uv = combined.uv;
		Vector2 aUV = uv[3], bUV = uv[7];
		// Each quad's vertex 0 maps into that model's region of the atlas, so sampling there
		// returns a's and b's solid colours, and the two UVs must differ.
		Assert.Equal(a.GetLODMaterialAsset(0).color, atlas.GetPixel((int)(uv[0].x * atlas.width), (int)(uv[0].y * atlas.height)));
		Assert.Equal(b.GetLODMaterialAsset(0).color, atlas.GetPixel((int)(uv[4].x * atlas.width), (int)(uv[4].y * atlas.height)));
		Assert.True(aUV.x <= 1f && bUV.x <= 1f && (uv[0] != uv[4]));
		// With both models' colliders on their level-0 render meshes, the group's collider reuses
		// the combined render mesh.
		Assert.Same(combined, group.GetComponent<MeshCollider>().sharedMesh);

		// Removing b recentres the group on a alone, at the origin, and leaves a's four vertices.
		group.RemoveModel(b, false);
		Assert.Equal(4, group.GetMesh().vertexCount);
		Assert.Equal(Vector3.zero, group.transform.position);

		// b comes back without a MeshCollider. Its vertices still join the render mesh, but the
		// collider mesh holds only a's four, placed relative to the midpoint again.
		UnityEngine.Object.DestroyImmediate(b.GetComponent<MeshCollider>());
		group.AddModels(new[] { b });
		Mesh collider = group.GetComponent<MeshCollider>().sharedMesh;
		Assert.Equal(4, collider.vertexCount);
		Assert.Equal(new Vector3(-2f, 0f, 0f), collider.vertices[0]);

		group.RemoveModel(b, false);
		((MeshCollider)b.gameObject.AddComponent(typeof(MeshCollider))).sharedMesh = b.GetLODMeshAsset(0);
		// Once a's collider uses a mesh other than its render mesh, the group builds a separate
		// 8-vertex collider mesh instead of sharing the render mesh.
		a.GetComponent<MeshCollider>().sharedMesh = Quad("hull");
		group.AddModels(new[] { b });
		Assert.Equal(8, group.GetComponent<MeshCollider>().sharedMesh.vertexCount);
		Assert.NotSame(group.GetMesh(), group.GetComponent<MeshCollider>().sharedMesh);
	}

	[Fact]
	public void SimplifyHalvesASphereKeepingVertexAttributes()
	{
		Mesh sphere = Sphere(12, 16);
		Assert.Equal(384, sphere.triangles.Length / 3);
		Mesh half;
		// Asks for 192 of the 384 triangles; the result may land anywhere from 96 up to that
		// target.
		Assert.True(MeshSimplify.Simplify(sphere, 192, out half));
		int triangles = half.triangles.Length / 3;
		Assert.InRange(triangles, 96, 192);
		Assert.True(half.vertexCount < sphere.vertexCount);
		Assert.Equal(half.vertexCount, half.normals.Length);
		Assert.Equal(half.vertexCount, half.tangents.Length);
		Assert.Equal(half.vertexCount, half.uv.Length);
		// Vertices may sink slightly inside the sphere but stay near radius 1, normals stay unit
		// length, and every attribute array matches the vertex count.
		Assert.All(half.vertices, p => Assert.InRange(p.magnitude, 0.9f, 1.01f));
		Assert.All(half.normals, n => Assert.InRange(n.magnitude, 0.99f, 1.01f));
	}

	[Fact]
	public void CombineStaticObjectsAppliesEachTransformAndListsBonesParentFirst()
	{
		GameObject a = Make("a", typeof(MeshFilter), typeof(MeshRenderer)), b = Make("b", typeof(MeshFilter), typeof(MeshRenderer));
		a.GetComponent<MeshFilter>().sharedMesh = Quad("qa");
		b.GetComponent<MeshFilter>().sharedMesh = Quad("qb");
		// a loses its normals and b its tangents, so the combine has to handle attribute arrays
		// that are missing from some inputs.
		a.GetComponent<MeshFilter>().sharedMesh.normals = new Vector3[0];
		b.GetComponent<MeshFilter>().sharedMesh.tangents = new Vector4[0];
		a.renderer.sharedMaterial = Textured("Bumped Diffuse", Color.red, 8);
		b.renderer.sharedMaterial = Textured("Diffuse", Color.blue, 8);
		b.transform.position = new Vector3(0f, 0f, 10f);
		b.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
		b.transform.localScale = new Vector3(2f, 2f, 2f);
		Mesh combined;
		Texture2D main, bump;
		Vector3 center;
		// The centre is the midpoint of the two positions, (0,0,5). b's vertex 1 at (1,0,0) turns
		// to (0,0,-1), doubles to (0,0,-2), moves to (0,0,8) and, less the centre, lands at
		// (0,0,3) as index 5. Its normal, Vector3.back, turns to Vector3.left. a's vertex 0 lands
		// at (0,0,-5).
		ModelCombine.CombineStatic(new[] { a, b }, 32, 32, out combined, out main, out bump, out center);
		Assert.Equal(new Vector3(0f, 0f, 5f), center);
		Assert.Equal(new Vector3(0f, 0f, -5f), combined.vertices[0]);
		Assert.Equal(new Vector3(0f, 0f, 3f), combined.vertices[5]);
		Assert.Equal(Vector3.left, combined.normals[4]);
		// Neither material was given a bump texture, so no bump atlas comes back even though a
		// uses Bumped Diffuse.
		Assert.Null(bump);
		Assert.True(main.width <= 32 && main.height <= 32);

		Transform root = Make("root").transform, arm = Make("arm").transform, hand = Make("hand").transform, leg = Make("leg").transform;
		arm.parent = root;
		hand.parent = arm;
		leg.parent = root;
		System.Collections.Generic.List<Transform> bones = new System.Collections.Generic.List<Transform> { hand };
		// The list is appended to, not cleared. hand stays first, then root and its descendants
		// follow depth first, each parent before its children, so hand appears twice.
		ModelCombine.GetBoneListFromHierarchy(root, bones);
		Assert.Equal(new[] { hand, root, arm, hand, leg }, bones);
	}
	/// <summary>Bones from paths such as "root/spine/arm", each parent listed before its children.</summary>
	static Transform[] Skeleton(params string[] paths)
	{
		Transform[] bones = new Transform[paths.Length];
		for (int i = 0; i < paths.Length; i++)
		{
			// A path without '/' gives cut = -1: the whole path becomes the name and the bone has
			// no parent.
			int cut = paths[i].LastIndexOf('/');
			bones[i] = Make(paths[i].Substring(cut + 1)).transform;
			// The parent is looked up by its full path among paths, so a parent must come earlier
			// in the list or its slot is still null.
			bones[i].parent = cut < 0 ? null : bones[System.Array.IndexOf(paths, paths[i].Substring(0, cut))];
			// The x of localPosition equals the bone's index, giving each bone a distinct offset
			// that can be checked.
			bones[i].localPosition = new Vector3(i, 0f, 0f);
		}
		return bones;
	}

	static Matrix4x4[] Poses(Transform[] bones, float skeleton)
	{
		// Bone i gets a pure translation to (skeleton, i, 0); for example, Poses(a, 1f)[2] is a
		// move to (1,2,0).
		return bones.Select((t, i) => Matrix4x4.TRS(new Vector3(skeleton, i, 0f), Quaternion.identity, Vector3.one)).ToArray();
	}

	/// <summary>A quad whose four vertices all follow one bone.</summary>
	static Mesh Weighted(Transform[] bones, string bone)
	{
		Mesh m = Quad(bone);
		// FindIndex finds the bone by name, and all four vertices carry weight 1 on it. The bind
		// poses use the bone count as their tag, so a two-bone skeleton gives Poses(bones, 2).
		m.boneWeights = Enumerable.Repeat(new BoneWeight { boneIndex0 = System.Array.FindIndex(bones, b => b.name == bone), weight0 = 1f }, 4).ToArray();
		m.bindposes = Poses(bones, bones.Length);
		return m;
	}

	static SkinnedMeshRenderer Skinned(Transform[] bones, string bone)
	{
		SkinnedMeshRenderer smr = Make("skinned", typeof(SkinnedMeshRenderer)).GetComponent<SkinnedMeshRenderer>();
		smr.sharedMesh = Weighted(bones, bone);
		smr.bones = bones;
		return smr;
	}

	[Fact]
	public void CombineSkinnedMovesEachMeshsWeightsOntoTheSharedSkeleton()
	{
		Transform[] arms = Skeleton("root", "root/arm"), legs = Skeleton("root", "root/leg");
		// The shared skeleton orders the bones root, leg, arm, so arm becomes index 2 and leg
		// index 1.
		Transform[] shared = { arms[0], legs[1], arms[1] };
		Matrix4x4[] poses = Poses(shared, 9f);
		GameObject[] parts = { Skinned(arms, "arm").gameObject, Skinned(legs, "leg").gameObject };
		SkinnedMeshRenderer twin = Skinned(arms, "arm");
		// twin renders the same mesh asset as the first part, yet it is still combined as its own
		// four vertices.
		twin.sharedMesh = parts[0].GetComponent<SkinnedMeshRenderer>().sharedMesh;
		Mesh combined;
		Vector3 center;
		// Vertices come in part order, four per quad (arm, leg, twin), and are remapped by bone
		// name to the shared indices, taking the given poses.
		ModelCombine.CombineSkinned(parts.Append(twin.gameObject).ToArray(), shared, poses, true, out combined, out center);
		Assert.Equal(new[] { 2, 2, 2, 2, 1, 1, 1, 1, 2, 2, 2, 2 }, combined.boneWeights.Select(w => w.boneIndex0));
		Assert.Equal(poses, combined.bindposes);

		// With no shared skeleton, the indices stay as each mesh had them (both 1), and the bind
		// poses are the first part's, Poses(arms, 2).
		ModelCombine.CombineSkinned(parts, null, null, true, out combined, out center);
		Assert.Equal(Enumerable.Repeat(1, 8), combined.boneWeights.Select(w => w.boneIndex0));
		Assert.Equal(Poses(arms, 2f), combined.bindposes);
	}

	[Fact]
	public void SkeletonsAreJoinedAndSplitByBoneName()
	{
		Transform[] a = Skeleton("root", "root/spine", "root/spine/arm"), b = Skeleton("root", "root/spine", "root/leg", "root/tail");
		Transform[] joined;
		Matrix4x4[] joinedPoses;
		// Bones are matched by name: root and spine come from a, and the join adds only b's leg
		// and tail, each keeping the pose from its own skeleton.
		ModelCombine.CombineSkeletons(new[] { a, b }, new[] { Poses(a, 1f), Poses(b, 2f) }, out joined, out joinedPoses);
		Assert.Equal(new[] { "root", "spine", "arm", "leg", "tail" }, joined.Select(t => t.name));
		Assert.Equal(new[] { Poses(a, 1f)[0], Poses(a, 1f)[1], Poses(a, 1f)[2], Poses(b, 2f)[2], Poses(b, 2f)[3] }, joinedPoses);
		// Joining leaves b's bones where they were: leg keeps its local position and keeps b's
		// root as its parent.
		Assert.Equal(b[2].localPosition, joined[3].localPosition);
		Assert.Equal(b[0], b[2].parent);

		Mesh[] meshes = { Weighted(b, "leg") };
		Mesh original = meshes[0];
		// ReplaceSkeleton puts a new mesh in the array: leg moves from index 2 in b to index 3 in
		// joined, while the original mesh keeps index 2.
		ModelCombine.ReplaceSkeleton(meshes, b, joined, joinedPoses);
		Assert.Equal(3, meshes[0].boneWeights[0].boneIndex0);
		Assert.Equal(2, original.boneWeights[0].boneIndex0);

		meshes = new[] { Weighted(a, "arm") };
		// a keeps its bones and gains b's leg and tail. tail is re-parented from b's root to a's
		// root, matched by name, and the mesh's fifth bind pose is tail's pose from b.
		Transform[] moved = ModelCombine.MoveBonesToSkeleton(meshes, a, b, Poses(a, 1f), Poses(b, 2f));
		Assert.Equal(new[] { a[0], a[1], a[2], b[2], b[3] }, moved);
		Assert.Equal(a[0], b[3].parent);
		Assert.Equal(Poses(b, 2f)[3], meshes[0].bindposes[4]);

		a = Skeleton("root", "root/spine", "root/spine/arm");
		b = Skeleton("root", "root/leg", "root/leg/foot");
		Transform[] bones;
		Matrix4x4[] poses;
		// leg is grafted under a's spine and brings its child foot along. The last three poses are
		// arm's from the arm mesh and leg's and foot's from the leg mesh, all tagged 3 because
		// both skeletons have three bones.
		ModelCombine.AddBonesToSkeleton(Skinned(a, "arm"), Skinned(b, "leg"), new[] { b[1] }, new[] { "spine" }, out bones, out poses);
		Assert.Equal(new[] { a[0], a[1], a[2], b[1], b[2] }, bones);
		Assert.Equal(a[1], b[1].parent);
		Assert.Equal(new[] { Poses(a, 3f)[2], Poses(b, 3f)[1], Poses(b, 3f)[2] }, poses.Skip(2));

		ModelCombine.RemoveBonesFromSkeleton(Skinned(a, "arm"), new[] { a[2] }, new[] { "spine" }, out bones, out poses);
		// After one frame the removed arm bone compares as destroyed, and bones and poses keep
		// only root and spine.
		Frames(1);
		Assert.False(a[2]);
		Assert.Equal(new[] { a[0], a[1] }, bones);
		Assert.Equal(Poses(a, 3f).Take(2), poses);
	}
}
