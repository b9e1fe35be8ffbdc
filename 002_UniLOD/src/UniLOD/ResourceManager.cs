/*
 * Static entry point that finds the scene's asset bundle manager and Resources-folder manager
 * components, routes load and unload requests to them by the DR's manager type, and combines their
 * load counters. Each manager is looked up on first use and cached, and the two load methods throw
 * when the component they need is missing.
 */
using UnityEngine;
using System;

namespace UniLOD {
	public static class ResourceManager {
		
		private static AssetBundleManagerInternal _ABM;
		/// <summary>
		/// A cached component that has been destroyed compares equal to null under Unity's rules,
		/// so the scene is searched again; while none exists, every access searches.
		/// </summary>
		private static AssetBundleManagerInternal ABM {
			get {
				if (_ABM == null) {
					UnityEngine.Object LoadedABM = UnityEngine.Object.FindObjectOfType(typeof(AssetBundleManagerInternal));
					if (LoadedABM != null) {
						_ABM = (AssetBundleManagerInternal)LoadedABM;
					}
				}
				return _ABM;
			}
		}
		public static bool IsABMLoaded() {
			if (ABM != null) { return true; }
			else { return false; }
		}
		
		private static AssetResourceManagerInternal _ARM;
		private static AssetResourceManagerInternal ARM {
			get {
				if (_ARM == null) {
					UnityEngine.Object LoadedARM = UnityEngine.Object.FindObjectOfType(typeof(AssetResourceManagerInternal));
					if (LoadedARM != null) {
						_ARM = (AssetResourceManagerInternal)LoadedARM;
					}
				}
				return _ARM;
			}
		}
		public static bool IsARMLoaded() {
			if (ARM != null) { return true; }
			else { return false; }
		}
		
		public static void LoadAssetBundleResource(string AssetBundleLocation, string AssetName, DR DR) {
			if (ABM == null) {
				throw new Exception("Trying to load an asset bundle, but no AssetBundleManager component in the scene.");
			}
	
			ABM.LoadResource(AssetBundleLocation, AssetName, DR);
		}
		
		public static void LoadFromResourceFolder(string ResourceLocation, DR DR) {
			if (ARM == null) {
				throw new Exception("Trying to load a resource, but no AssetResourceManager component in the scene.");
			}
			
			ARM.LoadResource(ResourceLocation, DR);
		}
		
		/// <summary>
		/// The manager is chosen by the type recorded when the DR was loaded; a DR that was never
		/// loaded keeps the enum's default, AssetBundle.
		/// </summary>
		public static void UnloadResource(DR DR) {
			if (DR.ResourceManagerType == DR.ResManagerType.AssetBundle) {
				ABM.RemoveReference(DR);
			}
			else if (DR.ResourceManagerType == DR.ResManagerType.AssetResource) {
				ARM.RemoveReference(DR);
			}
		}
		
		/// <summary>
		/// Returns null when nothing is found at the path; a found asset that is not a GameObject
		/// makes the cast throw.
		/// </summary>
		public static GameObject LoadPrefab(string PrefabLocation) {
			return (GameObject)Resources.Load(PrefabLocation);
		}
		
		public static void UnloadPrefab(string PrefabLocation) {}
		
		public static Texture2D LoadTexture(string TextureLocation) {
			return (Texture2D)Resources.Load(TextureLocation);
		}
		
		public static void UnloadTexture(string TextureLocation) {}
		
		/// <summary>
		/// With totals at zero, each manager's GetLoadProgress returns -1 until new requests are
		/// counted.
		/// </summary>
		public static void ResetLoadCounter() {
			if (ABM != null) {
				ABM.TotalLoadingSize = 0f;
				ABM.CurrentLoadingSize = 0f;
			}
			
			if (ARM != null) {
				ARM.TotalLoadingSize = 0f;
				ARM.CurrentLoadingSize = 0f;
			}
		}
		
		public static void StartLoadCounter() {
			if (ABM != null) {
				ABM.StartLoadCounter();
			}
			
			if (ARM != null) {
				ARM.StartLoadCounter();
			}
		}
		
		public static void StopLoadCounter() {
			if (ABM != null) {
				ABM.StopLoadCounter();
			}
			
			if (ARM != null) {
				ARM.StopLoadCounter();
			}
		}
		
		//Return value from 0 to 1
		//-1 means no counters available
		public static float GetLoadProgress() {
			float LoadProgressA = -1f;
			float LoadProgressR = -1f;
			
			if (ABM != null) {
				LoadProgressA = ABM.GetLoadProgress();
			}
			
			if (ARM != null) {
				LoadProgressR = ARM.GetLoadProgress();
			}
			
			float LoadProgress = 0f;
			// For example, a bundle progress of 0.5 and a resource progress of 1.0 give 0.75; when
			// only one manager reports, its value is returned unchanged.
			if (LoadProgressA != -1f && LoadProgressR != -1f) {
				LoadProgress = (LoadProgressA + LoadProgressR) / 2f;
			}
			else if (LoadProgressA == -1f && LoadProgressR == -1f) {
				LoadProgress = -1f;
			}
			else if (LoadProgressA != -1f) {
				return LoadProgressA;
			}
			else if (LoadProgressR != -1f) {
				return LoadProgressR;
			}
			
			return LoadProgress;
		}
	}
}
