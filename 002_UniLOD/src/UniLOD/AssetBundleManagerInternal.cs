using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace UniLOD {
	public class AssetBundleManagerInternal : MonoBehaviour {
		/// <summary>
		/// Keys pair the location with the asset type, so the same location can hold, for example,
		/// a Mesh and a Material separately.
		/// </summary>
		private Dictionary<KeyValuePair<string, Type>, List<DR>> ClonedObjects = new Dictionary<KeyValuePair<string, Type>, List<DR>>();
		/// <summary>
		/// A null value means the asset is registered but still loading, or could not be loaded.
		/// </summary>
		private Dictionary<KeyValuePair<string, Type>, UnityEngine.Object> OriginalObjects = new Dictionary<KeyValuePair<string, Type>, UnityEngine.Object>();
		private Dictionary<KeyValuePair<string, Type>, TextureDR[]> MaterialOriginalTextures = new Dictionary<KeyValuePair<string, Type>, TextureDR[]>();
		
		private List<KeyValuePair<string, Type>> QueuedForDestroy = new List<KeyValuePair<string, Type>>();
		
		private List<object[]> QueuedRequests = new List<object[]>();
		
		private bool LoadInProgress;
		private bool LoadCounterActive;
		
		private KeyValuePair<string, Type> CurrentlyLoading;
		
		public float TotalLoadingSize;
		public float CurrentLoadingSize;
		
		public bool LoadAsync;
		
		protected void Update() {
			// Only one bundle download runs at a time. Requests for assets that are already loaded
			// are served in the same frame, and the loop stops at the first one that needs a
			// download.
			if (!LoadInProgress) {
				if (QueuedRequests.Count != 0) {
					while (!LoadInProgress && QueuedRequests.Count != 0) {
						object[] Request = QueuedRequests[0];
						QueuedRequests.RemoveAt(0);
						string BundleLocation = (string)Request[0];
						string AssetName = (string)Request[1];
						
						KeyValuePair<string, Type> Key = (KeyValuePair<string, Type>)Request[2];
						
						DR DR = (DR)Request[3];
						
						// Requires that LoadResource registered this key before the request was
						// queued; otherwise the indexer throws.
						UnityEngine.Object Obj = OriginalObjects[Key];
						if (Obj != null) {
							if (DR.Type == DR.DRType.Material) {
								AssignOriginalTexturesToMaterial((MaterialDR)DR, Key);
							}
							
							DR.SetSrc(Obj);
						}
						else {
							bool UpdateCounter = (bool)Request[4];
							
							LoadInProgress = true;
					
							CurrentlyLoading = Key;
							
							StartCoroutine(LoadResourceInternal(BundleLocation, AssetName, Key, DR, UpdateCounter));
						}
					}
				}
			}
		}
		
		public void LoadResource(string Location, string AssetName, DR DR) {
			DR.Init(Location+"_"+AssetName, DR.ResManagerType.AssetBundle);
			
			KeyValuePair<string, Type> Key = new KeyValuePair<string, Type>(DR.ParentBundleLocation, DR.GetSourceType());
			if (!OriginalObjects.ContainsKey(Key)) {
				OriginalObjects.Add(Key, null);
				ClonedObjects.Add(Key, new List<DR>());
				
				// Only local files can be sized in advance.
				if (LoadCounterActive && Location.StartsWith("file://", StringComparison.InvariantCultureIgnoreCase)) {
					var fileInfo = new System.IO.FileInfo(new Uri(Location).LocalPath);
					TotalLoadingSize += fileInfo.Length;
				}
				// Outside play mode Update does not run each frame, so loading starts directly
				// instead of going through the queue.
				if (Application.isPlaying) {
					QueuedRequests.Add(new object[] {Location, AssetName, Key, DR, LoadCounterActive});
				}
				else {
					StartCoroutine(LoadResourceInternal(Location, AssetName, Key, DR, LoadCounterActive));
				}
			}
			else {
				// When the key is already known, the request is always queued, even if the asset
				// is loaded, so SetSrc is called later from Update.
				QueuedRequests.Add(new object[] {Location, AssetName, Key, DR, LoadCounterActive});
			}
			
			AddResReference(Key, DR);
		}
		
		private IEnumerator LoadResourceInternal(string BundleLocation, string AssetName, KeyValuePair<string, Type> Key, DR DR, bool UpdateCounter) {
			WWW www = new WWW(BundleLocation);
			
			int CounterLast = 0;
			
			while (!www.isDone) {
				//Update counter with dirty fix for weird behaviour
				if (UpdateCounter) {
					// Subtracts the previous sample before adding the new one, so each download
					// adds only its latest byte count to the shared total.
					CurrentLoadingSize -= CounterLast;
					CounterLast = (int)(www.size*www.progress);
					CurrentLoadingSize += CounterLast;
				}
				
				yield return www;
			};
			
			//Load asset; a bundle that could not be read loads nothing
			if (www.assetBundle == null) {
				FinalizeLoading(null, Key, DR);
			}
			else if (LoadAsync) {
				StartCoroutine(LoadFromBundleAsync(www.assetBundle, AssetName, Key, DR));
			}
			else {
				FinalizeLoading(www.assetBundle.Load(AssetName, DR.GetSourceType()), Key, DR);
				www.assetBundle.Unload(false);
			}
			
			// With async loading the bundle stays in use by the coroutine; LoadFromBundleAsync
			// unloads it afterwards.
			www.Dispose();
			
			yield break;
		}
		
		private IEnumerator LoadFromBundleAsync(AssetBundle Bundle, string AssetName, KeyValuePair<string, Type> Key, DR DR) {
			AssetBundleRequest Request = Bundle.LoadAsync(AssetName, DR.GetSourceType());
			
			while (!Request.isDone) {
				yield return Request;
			};
			
			FinalizeLoading(Request.asset, Key, DR);
			Bundle.Unload(false);
			
			yield break;
		}
		
		/// <summary>
		/// Sets the original before SetSrc so that queued requests for the same key find it loaded.
		/// </summary>
		private void FinalizeLoading(UnityEngine.Object LoadedData, KeyValuePair<string, Type> Key, DR DR) {
			OriginalObjects[Key] = LoadedData;
			
			// A reference to an asset that could not be loaded stays unloaded.
			if (LoadedData != null) {
				DR.SetSrc(LoadedData);
			}
			
			//If this resource is a material, store an instance of each non-null texture set on this material
			if (LoadedData != null && LoadedData.GetType() == typeof(Material)) {
				//Get a list of possible texture properties for a material
				int LengthOfPropertyList = global::MaterialDR.PossibleTextureProperties.Length;
				
				TextureDR[] PropertyArray = new TextureDR[LengthOfPropertyList];
				
				Material Mat = (Material)LoadedData;
				MaterialDR MaterialDR = (MaterialDR)DR;
				
				for (int i = 0; i < MaterialDR.PossibleTextureProperties.Length; i++) {
					if (Mat.HasProperty(MaterialDR.PossibleTextureProperties[i])) {
						
						Texture T = Mat.GetTexture(MaterialDR.PossibleTextureProperties[i]);
						
						if (T != null) {
							PropertyArray[i] = new TextureDR();
							
							// Textures get their own key: "Tex" plus the property index added to
							// the material's location, for example "..._RockTex0".
							string TextureBundleLocation = DR.ParentBundleLocation+"Tex"+i;
							
							PropertyArray[i].Init(TextureBundleLocation, DR.ResManagerType.AssetBundle);
							KeyValuePair<string, Type> TexKey = new KeyValuePair<string, Type>(TextureBundleLocation, typeof(Texture));
							// Add throws if the same key is loaded twice.
							OriginalObjects.Add(TexKey, T);
							ClonedObjects.Add(TexKey, new List<DR>());
							AddResReference(TexKey, PropertyArray[i]);
							
							PropertyArray[i].SetSrc(T);
							MaterialDR.SetTextureReference(i, PropertyArray[i]);
						}
						else {
							PropertyArray[i] = null;
						}
					}
					else {
						PropertyArray[i] = null;
					}
				}
				
				MaterialOriginalTextures.Add(Key, PropertyArray);
			}
			
			OnAssetLoadingDone(Key);
			
			// Cleared last, so Update will not start the next download until the original and its
			// textures are registered.
			LoadInProgress = false;
		}
		
		//When a resource has been loaded, it must be checked
		//if it was destroyed or removed while loading
		//If so, it must be destroyed when done loading
		private void OnAssetLoadingDone(KeyValuePair<string, Type> Key) {
			if (QueuedForDestroy.Contains(Key)) {
				List<DR> Objects = ClonedObjects[Key];
				if (Objects.Count == 0) {
					RemoveObject(Key);
				}
				
				QueuedForDestroy.Remove(Key);
			}
		}
		
		private void AddResReference(KeyValuePair<string, Type> Key, DR Resource) {
			List<DR> Objects = ClonedObjects[Key];
			
			Objects.Add(Resource);
		}
		
		public void RemoveReference(DR Resource) {
			if (Resource == null) {
				Debug.Log("Resource is null");
				return;
			}
			
			if (Resource.ParentBundleLocation == null) {
				Debug.Log("Parent loc. is null");
				return;
			}
			
			KeyValuePair<string, Type> Key = new KeyValuePair<string, Type>(Resource.ParentBundleLocation, Resource.GetSourceType());
			if (!ClonedObjects.ContainsKey(Key)) {
				Debug.Log ("Reference not found: "+Resource.ParentBundleLocation);
				return;
			}
			
			//Check queued stuff list
			List<int> RemoveRequestIndicies = new List<int>();
			// Removes only the queued requests belonging to this reference. Removing the indexes
			// in order while subtracting x accounts for the earlier removals shifting the list.
			for (int i = 0; i < QueuedRequests.Count; i++) {
				KeyValuePair<string, Type> RequestKey = (KeyValuePair<string, Type>)QueuedRequests[i][2];
				if (RequestKey.Key == Key.Key && RequestKey.Value == Key.Value && (DR)QueuedRequests[i][3] == Resource) {
					RemoveRequestIndicies.Add(i);
				}
			}
			
			for (int x = 0; x < RemoveRequestIndicies.Count; x++) {
				QueuedRequests.RemoveAt(RemoveRequestIndicies[x]-x);
			}
			
			List<DR> Objects = ClonedObjects[Key];
			
			Objects.Remove(Resource);
			
			//If no clones are referencing the objects, destroy the original
			//If the object is currently still loading, it shall be destroyed when done loading
			if (Objects.Count == 0) {
				RemoveObject(Key);
			}
				
			Resource.Loaded = false;
		}
		
		/// <summary>
		/// An original that is still loading cannot be destroyed yet. It is flagged instead, and
		/// OnAssetLoadingDone destroys it later if no references remain.
		/// </summary>
		public void RemoveObject(KeyValuePair<string, Type> Key) {
			UnityEngine.Object Obj = OriginalObjects[Key];
			
			if (Obj != null) {
				if (Obj.GetType() == typeof(Material)) {
					MaterialOriginalTextures.Remove(Key);
				}
				
				Destroy(Obj);
				
				ClonedObjects.Remove(Key);
				OriginalObjects.Remove(Key);
			}
			else {
				if (LoadInProgress && CurrentlyLoading.Key == Key.Key && CurrentlyLoading.Value == Key.Value) {
					if (!QueuedForDestroy.Contains(Key)) {
						QueuedForDestroy.Add(Key);
					}
				}
			}
		}
		
		public void UnloadAll() {
			List<KeyValuePair<string, Type>> KeyList = new List<KeyValuePair<string, Type>>();
			
			foreach (var Orig in OriginalObjects) {
				KeyList.Add(Orig.Key);
			}
			
			foreach(KeyValuePair<string, Type> Key in KeyList) {
				RemoveObject(Key);
			}
		}
		
		private DR CreateInstanceImmediate(DR OriginalDR) {
			//Create and populate the clone DR
			DR CloneDR = OriginalDR.CreateInstance();
			
			CloneDR.Init(OriginalDR.ParentBundleLocation, DR.ResManagerType.AssetBundle);
			
			//Store the link between original and copy
			//Dictionary makes a link between the location of the original bundle and a list of copies made from that bundle
			KeyValuePair<string, Type> Key = new KeyValuePair<string, Type>(OriginalDR.ParentBundleLocation, typeof(Texture));
			AddResReference(Key, CloneDR);
			
			//If the resource that we are cloning is a material, the original textures set on all of its texture properties must be cloned as well and set
			if (OriginalDR.Type == DR.DRType.Material) {
				AssignOriginalTexturesToMaterial((MaterialDR)CloneDR, Key);
			}
			
			CloneDR.SetSrc(OriginalDR.Data);
			
			return CloneDR;
		}
		
		/// <summary>
		/// Each cloned material gets its own texture references, so destroying one material
		/// releases only its own texture references.
		/// </summary>
		private void AssignOriginalTexturesToMaterial(MaterialDR Material, KeyValuePair<string, Type> Key) {
			TextureDR[] TextureArray = MaterialOriginalTextures[Key];
			for (int i = 0; i < MaterialDR.PossibleTextureProperties.Length; i++) {
				if (TextureArray[i] != null) {
					TextureDR TextureClone = (TextureDR)CreateInstanceImmediate(TextureArray[i]);
					
					Material.SetTextureReference(i, TextureClone);
				}
			}
		}
		
		/// <summary>
		/// Frees every loaded original when the component is disabled or the scene unloads.
		/// </summary>
		protected void OnDisable() {
			UnloadAll();
		}
		
		#region Loading Statistics
		public void StartLoadCounter() {
			LoadCounterActive = true;
		}
		
		public void StopLoadCounter() {
			LoadCounterActive = false;
		}
		
		public float GetLoadProgress() {
			if (TotalLoadingSize != 0f) {
				return CurrentLoadingSize/TotalLoadingSize;
			}
			else {
				return -1f;
			}
		}
		#endregion
	}
}
