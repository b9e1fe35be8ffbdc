// Stand-in for the Unity editor's asset handling (AssetDatabase, prefabs, BuildPipeline) over the
// engine stand-in's one store of assets keyed by project path.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace UnityEditor
{
	public static class AssetDatabase
	{
		/// <summary>Stores the object under the path and writes its file.</summary>
		public static void CreateAsset(Object asset, string path)
		{
			asset.name = Path.GetFileNameWithoutExtension(path);
			Assets.Put(path, asset);
			string file = Assets.FullPath(path);
			Directory.CreateDirectory(Path.GetDirectoryName(file));
			// The file holds only one line of type name and asset name, not Unity's serialized
			// asset; the object itself lives in the in-memory store.
			File.WriteAllText(file, asset.GetType().Name + " " + asset.name + "\n");
		}

		public static Object LoadAssetAtPath(string assetPath, System.Type type)
		{
			Object o = Assets.Get(assetPath);
			if (o == null && File.Exists(Assets.FullPath(assetPath)))
			{
				ImportAsset(assetPath);
				o = Assets.Get(assetPath);
			}
			return o != null && type.IsInstanceOfType(o) ? o : null;
		}

		/// <summary>A prefab's GameObjects and their components, children included; else the one asset.</summary>
		public static Object[] LoadAllAssetsAtPath(string assetPath)
		{
			Object o = LoadAssetAtPath(assetPath, typeof(Object));
			List<Object> all = new List<Object>();
			if (o is GameObject)
			{
				AddHierarchy(((GameObject)o).transform, all);
			}
			else if (o != null)
			{
				all.Add(o);
			}
			return all.ToArray();
		}

		static void AddHierarchy(Transform t, List<Object> all)
		{
			all.Add(t.gameObject);
			all.AddRange(t.gameObject.GetComponents(typeof(Component)));
			for (int i = 0; i < t.childCount; i++)
			{
				AddHierarchy(t.GetChild(i), all);
			}
		}

		public static string GetAssetPath(Object asset)
		{
			return Assets.PathOf(asset) ?? "";
		}

		public static bool DeleteAsset(string path)
		{
			bool found = Assets.Remove(path);
			string file = Assets.FullPath(path);
			if (Directory.Exists(file))
			{
				Directory.Delete(file, true);
				return true;
			}
			if (File.Exists(file))
			{
				File.Delete(file);
				return true;
			}
			return found;
		}

		/// <summary>Imports a .png or .txt file the code wrote.</summary>
		public static void ImportAsset(string path)
		{
			Object o = Assets.Load(Assets.FullPath(path));
			if (o != null)
			{
				Assets.Put(path, o);
			}
		}

		/// <summary>
		/// Does nothing here, whereas Unity's Refresh imports changed files; a file written
		/// elsewhere enters the store only through ImportAsset or LoadAssetAtPath.
		/// </summary>
		public static void Refresh() { }
	}

	public enum PrefabType { None, Prefab, ModelPrefab, PrefabInstance, ModelPrefabInstance, MissingPrefabInstance, MissingModelPrefabInstance, DisconnectedPrefabInstance, DisconnectedModelPrefabInstance }

	public enum ReplacePrefabOptions { Default = 0, ConnectToPrefab = 1, ReplaceNameBased = 2 }

	public static partial class EditorUtility
	{
		/// <summary>An empty prefab asset at the path, filled by ReplacePrefab.</summary>
		public static Object CreateEmptyPrefab(string path)
		{
			GameObject prefab = new GameObject(Path.GetFileNameWithoutExtension(path));
			Assets.MakeAsset(prefab);
			Assets.Put(path, prefab);
			return prefab;
		}

		/// <summary>Copies the object with its components and children into the prefab asset.</summary>
		public static GameObject ReplacePrefab(GameObject go, Object targetPrefab, ReplacePrefabOptions options)
		{
			GameObject prefab = (GameObject)targetPrefab;
			// The options argument is ignored, unlike Unity.
			Assets.Replace(prefab, (GameObject)Assets.Copy(go));
			prefab.name = Path.GetFileNameWithoutExtension(Assets.PathOf(prefab));
			return prefab;
		}

		public static GameObject ReplacePrefab(GameObject go, Object targetPrefab) { return ReplacePrefab(go, targetPrefab, ReplacePrefabOptions.Default); }

		public static Object InstantiatePrefab(Object target)
		{
			GameObject copy = (GameObject)Object.Instantiate(target);
			copy.name = target.name;
			Assets.s_Parents[copy] = target;
			return copy;
		}

		public static Object GetPrefabParent(Object source)
		{
			Object parent;
			return Assets.s_Parents.TryGetValue(source, out parent) ? parent : null;
		}

		public static PrefabType GetPrefabType(Object target)
		{
			if (Assets.PathOf(target) != null)
			{
				return PrefabType.Prefab;
			}
			return GetPrefabParent(target) != null ? PrefabType.PrefabInstance : PrefabType.None;
		}
	}

	public enum BuildAssetBundleOptions { CollectDependencies = 1, CompleteAssets = 2, DisableWriteTypeTree = 4, DeterministicAssetBundle = 8, UncompressedAssetBundle = 2048 }

	public static class BuildPipeline
	{
		/// <summary>Writes the bundle file and keeps copies of its objects, taken now, for the engine's AssetBundle.</summary>
		public static bool BuildAssetBundle(Object mainAsset, Object[] assets, string pathName, BuildAssetBundleOptions assetBundleOptions)
		{
			Object[] all = new[] { mainAsset }.Concat(assets ?? new Object[0]).Where(o => o != null).ToArray();
			string file = Path.GetFullPath(pathName);
			Directory.CreateDirectory(Path.GetDirectoryName(file));
			// The file is one text line of object names, not a loadable bundle, and the options
			// are ignored; loading reads the copies PutBundle keeps.
			File.WriteAllText(file, "AssetBundle " + string.Join(" ", all.Select(o => o.name)) + "\n");
			Assets.PutBundle(file, all);
			return true;
		}

		public static bool BuildAssetBundle(Object mainAsset, Object[] assets, string pathName)
		{
			return BuildAssetBundle(mainAsset, assets, pathName, BuildAssetBundleOptions.CollectDependencies | BuildAssetBundleOptions.CompleteAssets);
		}
	}
}
