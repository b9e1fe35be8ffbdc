using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.IO;

namespace UniLOD
{
	public class SceneManagerInternal : MonoBehaviour 
	{
		#region Public members
		/// <summary>
		/// Normally all the data for the current sector is streamed from the storage dynamically based on the current camera position. Setting this
		/// to true will make all the objects of the sector be loaded into memory at once, without the need for streaming. This is useful for rendering
		/// the scene from multiple cameras, and getting consistant results. You'll often want to enable this for cutscenes.
		/// </summary>
		public bool PreloadData;

		/// <summary>
		/// This keeps track of the default fade (visibility) distance. Objects useing distance fade will get invisible after exceeding this distance, 
		/// and will be loaded the moment the camera gets closer then this value. You can change this value on runtime to fade in/out multiple
		/// elements in the scene. If left set to -1, the defaults values are used as specified in "Quality Management" panel on "UniLOD -> Config" 
		/// screen. This feature can be used for level streaming.
		/// </summary>
		public float DefaultFadeDistance 
		{
			get 
			{
				// -1 is the "unset" sentinel. The first read caches the quality-level default, so
				// setting -1 again makes the next read reload it.
				if (_DefaultFadeDistance == -1)
				{
					_DefaultFadeDistance = LODQualityLevels.GetDefaultFadeDistance();
				}

				return _DefaultFadeDistance;
			}
			set
			{
				_DefaultFadeDistance = value;
			}
		}

		/// <summary>
		/// Array containing distances at which the scene should switch LODs. Eg. first element in array describes at what distance LOD level
		/// 0 should be switched to LOD level 1. The last element in the array describes at what distance fade objects should disappear from
		/// view. 
		/// 
		/// Distances are computed based on your selection in the "Quality Management" panel in "UniLOD -> Config" screen.
		/// </summary>
		public float[] DefaultDistancesArray
		{
			get
			{
				// An empty array also counts as uninitialised. Assigning a zero-length array from
				// the inspector therefore triggers a rebuild instead of index errors.
				if(_DefaultDistancesArray == null || _DefaultDistancesArray.Length == 0)
				{
					InitDistances();
				}

				return _DefaultDistancesArray;
			}
		}

		private void InitDistances()
		{
			// The array has one slot more than LODQualityLevels.Count, and the last slot stays 0.
			// Update reads DefaultDistancesArray[IndexLOD + 1] for the highest LOD, so this slot
			// acts as the inner bound. For example, with 3 levels the array is [d2, d1, d0, 0].
			_DefaultDistancesArray = new float[LODQualityLevels.Count + 1];
			// The loop fills the array in reverse, so slot i holds the default distance of quality
			// index Count-1-i. Slot 0 takes the last quality entry, and distances drop as the
			// index rises.
			for(int i = LODQualityLevels.Count - 1; i >= 0; i--)
			{
				_DefaultDistancesArray[i] = LODQualityLevels.GetDefaultDistance(LODQualityLevels.Count - 1 - i);
			}

			_DefaultDistancesArray[LODQualityLevels.Count] = 0;
		}

		/// <summary>
		/// If not using level streaming, this value describes below what camera movement (in any direction) is the LOD system updated. If your camera
		/// only moves minimally, you can increase this value to lower the LOD update frequency.
		/// </summary>
		public float DistanceDeltaBeforeUpdate;

		/// <summary>
		/// If true, reading headers and loading the scene object will occur automatically at scene load.
		/// </summary>
		public bool LoadAtStart;
		#endregion

		#region Private members

		/// <summary>
		///Contains the name of the scene XML resource loaded automatically at start.
		/// </summary>
		public string DefaultScene = "";

		/// <summary>
		/// Contains a list of scene objects for every LOD while a separate one is used for fade objects. Separated like this it can make it faster to do certain
		/// opearations. Objects of each LOD level are usually streamed and unstreamed together.
		/// </summary>
		private SceneObject[][] LODSceneObjects;
		private SceneObject[] FadeSceneObjects;

		/// <summary>
		/// Keeps track of the size of the streaming zone. Streaming zone is a cube (in World Space) where all the objects bounded within it will
		/// be streamed from the storage. This means more objects will be streamed than potentialy can be seen by the camera, but it also means
		/// that as you move the camera, much less unloading/loading will have to be done. This size is one of the means of keeping a balance between
		/// CPU and memory usage. It also largely depends on how many objects you have in the scene. If you have many LODs you might want to increase 
		/// this size.
		/// </summary>
		public float LoadZoneSize = 200;

		/// <summary>
		/// Keeps track of the default fade distance. -1 means the default from the quality settings is used.
		/// </summary>
		public float _DefaultFadeDistance = -1;

		/// <summary>
		/// Keeps track of the distances at which the LODs should be switched. Array includes distances for both LODs and fade disable.
		/// </summary>
		public float[] _DefaultDistancesArray;

		/// <summary>
		/// Camera relatively to which we are computing which objects should be streamed and how their LOD should be controled.
		/// </summary>
		private Transform MainCamera;

		/// <summary>
		/// Keeps track of the last camera position when objects were being streamed, to determine if we need to stream more objects.
		/// Used only when level streaming is not enabled.
		/// </summary>
		private Vector3 LastCameraPosition;

		/// <summary>
		/// Each time the camera moves by LoadZoneSize we start streaming new objects. This keeps track of the last position where new 
		/// objects were streamed. Used only when level streaming is enabled.
		/// </summary>
		private Vector3 LastLoadingPosition;

		/// <summary>
		/// If true, the scene has been activated and updated in the Update method.
		/// </summary>
		private bool Activated;
		#endregion

		/// <summary>
		/// Contains information about one object in the scene, including its position, rotation and references to the mesh,
		/// material, texture, and children/parent scene objects.
		/// </summary>
		public class SceneObject
		{
			/// <summary>
			/// True if the scene object has been instantiated in the scene.
			/// </summary>
			public bool Instantiated;

			/// <summary>
			/// True if the resources (mesh, materials, texture and the prefab) are loaded, false otherwise.
			/// </summary>
			public bool Loaded;

			/// <summary>
			/// If true all the children scene objects are loaded and ready to be instantiates that this object can safely be instantiated.
			/// Prevents objects from moving as their parents are loaded. For scene objects with no parents (lowest objects in hierarchy), this
			/// boolean is always true.
			/// </summary>
			public bool ReadyToInstantiate;

			/// <summary>
			/// Shows if the current object is instantiated in the scene or not.
			/// </summary>
			public bool Active;

			/// <summary>
			/// Got called whenever an object is loaded. Loading of child objects must wait for the parent to load.
			/// </summary>
			public event SceneObjectLoaded OnObjectLoaded;

			/// <summary>
			/// Unique ID of this object.
			/// </summary>
			public int ID;

			/// <summary>
			/// Layer on which to assign this object when it gets instantiated.
			/// </summary>
			public int Layer;

			/// <summary>
			/// Index in a SceneObject array that holds all objects of this object's type.
			/// </summary>
			public int IndexLOD;

			/// <summary>
			/// Index in a SceneObject array that holds global array of all objects in the scene.
			/// </summary>
			public int IndexPos;

			/// <summary>
			/// Reference to scene object type.
			/// </summary>
			private LODModelInternal.LODType Type;

			/// <summary>
			/// Contains the object's position in the scene.
			/// </summary>
			public Vector3 Position;

			/// <summary>
			/// Contains the object's rotation in the scene.
			/// </summary>
			public Vector3 Rotation;

			/// <summary>
			/// Contains the object's scale in the scene.
			/// </summary>
			public Vector3 Scale;

			/// <summary>
			/// References the mesh object for the scene object.
			/// </summary>
			public MeshDR Mesh;

			/// <summary>
			/// References the material for the scene object.
			/// </summary>
			public MaterialDR Material;

			/// <summary>
			/// References the main texture for the scene object, if any.
			/// </summary>
			public TextureDR MainTex;

			/// <summary>
			/// References the bump map for the scene object, if any.
			/// </summary>
			public TextureDR BumpMap;

			/// <summary>
			/// References the prefab for the scene object.
			/// </summary>
			public GameObjectDR Prefab;

			/// <summary>
			/// References the game object in the scene, when instantiated.
			/// </summary>
			public GameObject Object;

			/// <summary>
			/// References the parent scene object of this scene object.
			/// </summary>
			public SceneObject Parent;

			/// <summary>
			/// Contains a list of all children for this scene object.
			/// </summary>
			public List<SceneObject> Children;

			/// <summary>
			/// Contains the asset bundle URL location of this object's prefab. This is only set for objects that can be beamed
			/// from an asset bundle. If the object was directly loaded from the local drive it must be a LOD0 object, and its path is stored
			/// in PrefabAssetLocation instead.
			/// </summary>
			private string PrefabAssetLocation;

			/// <summary>
			/// Contains the asset bundle URL location of this object's mesh. This is only set for objects that can be beamed
			/// from an asset bundle. If the object was directly loaded from the local drive it must be a LOD0 object, and its path is stored
			/// in MeshAssetLocation instead.
			/// </summary>
			private string MeshAssetLocation;

			/// <summary>
			/// Contains the asset bundle URL location of this object's material. This is only set for objects that can be beamed
			/// from an asset bundle. If the object was directly loaded from the local drive it must be a LOD0 object, and its path is stored
			/// in MaterialAssetLocation instead.
			/// </summary>
			private string MaterialAssetLocation;

			/// <summary>
			/// Contains the asset bundle URL location of this object's texture. This is only set for objects that can be beamed
			/// from an asset bundle. If the object was directly loaded from the local drive it must be a LOD0 object, and its path is stored
			/// in MainTexAssetLocation instead.
			/// </summary>
			private string MainTexAssetLocation;

			/// <summary>
			/// Contains the asset bundle URL location of this object's bump map. This is only set for objects that can be beamed
			/// from an asset bundle. If the object was directly loaded from the local drive it must be a LOD0 object, and its path is stored
			/// in BumpMapAssetLocation instead.
			/// </summary>
			private string BumpMapAssetLocation;

			/// <summary>
			/// Contains the name of the prefab in the asset bundle URL. Only valid if the object can be beamed (asset bundle).
			/// </summary>
			private string PrefabAssetName;

			/// <summary>
			/// Contains the name of the mesh in the asset bundle URL. Only valid if the object can be beamed (asset bundle).
			/// </summary>
			private string MeshAssetName;

			/// <summary>
			/// Contains the name of the material in the asset bundle URL. Only valid if the object can be beamed (asset bundle).
			/// </summary>
			private string MaterialAssetName;

			/// <summary>
			/// Contains the name of the texture in the asset bundle URL. Only valid if the object can be beamed (asset bundle).
			/// </summary>
			private string MainTexAssetName;

			/// <summary>
			/// Contains the name of the bump map in the asset bundle URL. Only valid if the object can be beamed (asset bundle).
			/// </summary>
			private string BumpMapAssetName;

			/// <summary>
			/// If true mesh collider will be assigned automatically to the object when the object is instantiated.
			/// </summary>
			private bool SetColliderFromMesh;

			/// <summary>
			/// Contains the mesh renderer for this object, once instantiated.
			/// </summary>
			private MeshRenderer MR;

			/// <summary>
			/// If true only colliders will be created for this object during instantiation.
			/// </summary>
			private bool ColliderOnly;

			/// <summary>
			/// If true the object can be loaded from an asset bundle.
			/// </summary>
			private bool LoadFromBundles;

			/// <summary>
			/// Creates a new scene object that can be loaded from an asset bundle.
			/// </summary>
			/// <param name="ID">Unique ID of the scene object.</param>
			/// <param name="Type">LOD type for this object.</param>
			/// <param name="Layer">Layer to instantiate the object to.</param>
			/// <param name="LODIndex">Index in a SceneObject array that holds all objects of this object's type.</param>
			/// <param name="PosIndex">Index in a SceneObject array that holds global array of all objects in the scene.</param>
			/// <param name="Position">Position in the scene.</param>
			/// <param name="Rotation">Rotation in the scene.</param>
			/// <param name="Scale">Scale in the scene.</param>
			/// <param name="PrefabAssetLocation">Location of the asset bundle containing the prefab for this object.</param>
			/// <param name="MeshAssetLocation">Location of the asset bundle containing the mesh for this object.</param>
			/// <param name="MaterialAssetLocation">Location of the asset bundle containing the material for this object</param>
			/// <param name="MainTexAssetLocation">Location of the asset bundle containing the main texture for this object. Can be left null.</param>
			/// <param name="BumpMapAssetLocation">Location of the asset bundle containing the bump map for this object. Can be left null.</param>
			/// <param name="PrefabAssetName">Name of the prefab in its assset bundle.</param>
			/// <param name="MeshAssetName">Name of the mesh in its asset bundle.</param>
			/// <param name="MaterialAssetName">Name of the material in its asset bundle.</param>
			/// <param name="MainTexAssetName">Name of the main texture in its asset bundle.</param>
			/// <param name="BumpMapAssetName">Name of the bump map in its asset bundle.</param>
			/// <param name="SetColliderFromMesh">If true a mesh collider will be automatically created using the object's mesh.</param>
			/// <param name="ColliderOnly">If true only colliders will be created for this object during instantiation.</param>
			public SceneObject(int ID, LODModelInternal.LODType Type, int Layer, int LODIndex, int PosIndex, Vector3 Position, Vector3 Rotation, Vector3 Scale,
				string PrefabAssetLocation, string MeshAssetLocation, string MaterialAssetLocation, string MainTexAssetLocation, string BumpMapAssetLocation,
				string PrefabAssetName, string MeshAssetName, string MaterialAssetName, string MainTexAssetName, string BumpMapAssetName, bool SetColliderFromMesh, bool ColliderOnly)
			{
				LoadFromBundles = true;
				Instantiated = false;
				ReadyToInstantiate = false;

				this.ID = ID;
				this.Type = Type;
				this.Layer = Layer;
				this.IndexLOD = LODIndex;
				this.IndexPos = PosIndex;
				this.Position = Position;
				this.Rotation = Rotation;
				this.Scale = Scale;
				this.PrefabAssetLocation = PrefabAssetLocation;
				this.MeshAssetLocation = MeshAssetLocation;
				this.MaterialAssetLocation = MaterialAssetLocation;
				this.SetColliderFromMesh = SetColliderFromMesh;
				this.MainTexAssetLocation = MainTexAssetLocation;
				this.BumpMapAssetLocation = BumpMapAssetLocation;
				this.PrefabAssetName = PrefabAssetName;
				this.MeshAssetName = MeshAssetName;
				this.MaterialAssetName = MaterialAssetName;
				this.MainTexAssetName = MainTexAssetName;
				this.BumpMapAssetName = BumpMapAssetName;
				this.ColliderOnly = ColliderOnly;

				Children = new List<SceneObject>();
			}

			/// <summary>
			/// Creates a new scene object that can be directly loaded from the hard drive.
			/// </summary>
			/// <param name="ID">Unique ID of the scene object.</param>
			/// <param name="Type">LOD type for this object.</param>
			/// <param name="Layer">Layer to instantiate the object to.</param>
			/// <param name="LODIndex">Index in a SceneObject array that holds all objects of this object's type.</param>
			/// <param name="PosIndex">Index in a SceneObject array that holds global array of all objects in the scene.</param>
			/// <param name="Position">Position in the scene.</param>
			/// <param name="Rotation">Rotation in the scene.</param>
			/// <param name="Scale">Scale in the scene.</param>
			/// <param name="PrefabAssetLocation">Location of the asset bundle containing the prefab for this object.</param>
			/// <param name="MeshAssetLocation">Location of the asset bundle containing the mesh for this object.</param>
			/// <param name="MaterialAssetLocation">Location of the asset bundle containing the material for this object</param>
			/// <param name="MainTexAssetLocation">Location of the asset bundle containing the main texture for this object. Can be left null.</param>
			/// <param name="BumpMapAssetLocation">Location of the asset bundle containing the bump map for this object. Can be left null.</param>
			/// <param name="SetColliderFromMesh">If true a mesh collider will be automatically created using the object's mesh.</param>
			/// <param name="ColliderOnly">If true only colliders will be created for this object during instantiation.</param>
			public SceneObject(int ID, LODModelInternal.LODType Type, int Layer, int LODIndex, int PosIndex, Vector3 Position, Vector3 Rotation, Vector3 Scale,
				string PrefabAssetLocation, string MeshAssetLocation, string MaterialAssetLocation, string MainTexAssetLocation, string BumpMapAssetLocation, bool SetColliderFromMesh, bool ColliderOnly)
			{
				LoadFromBundles = false;
				Instantiated = false;
				ReadyToInstantiate = false;

				this.ID = ID;
				this.Type = Type;
				this.Layer = Layer;
				this.IndexLOD = LODIndex;
				this.IndexPos = PosIndex;
				this.Position = Position;
				this.Rotation = Rotation;
				this.Scale = Scale;
				this.PrefabAssetLocation = PrefabAssetLocation;
				this.MeshAssetLocation = MeshAssetLocation;
				this.MaterialAssetLocation = MaterialAssetLocation;
				this.SetColliderFromMesh = SetColliderFromMesh;
				this.MainTexAssetLocation = MainTexAssetLocation;
				this.BumpMapAssetLocation = BumpMapAssetLocation;
				this.ColliderOnly = ColliderOnly;

				Children = new List<SceneObject>();
			}

			/// <summary>
			/// Instantiates the scene object. Only relevant once all children have been loaded and ready to instantiate.
			/// </summary>
			private void Instantiate()
			{
				Instantiated = true;
				ReadyToInstantiate = false;

				if(Active)
					Show();
			}

			/// <summary>
			/// Removes all the data related to the scene object, also removing the scene object from memory.
			/// </summary>
			public void Destroy()
			{
				Instantiated = false;
				ReadyToInstantiate = false;
				Loaded = false;
				Active = false;

				if(Object != null)
				{
					GameObject.Destroy(Object);
					Object = null;
					MR = null;
				}

				// Prefab and Mesh must not be null here, so Destroy must only be called after
				// Load.
				Prefab.Destroy();

				// Material was only created when ColliderOnly was false.
				if(!ColliderOnly)
					Material.Destroy();

				Mesh.Destroy();

				Prefab = null;
				Material = null;
				MainTex = null;
				BumpMap = null;
				Mesh = null;
			}

			/// <summary>
			/// Loads the scene object into the memory.
			/// </summary>
			public void Load()
			{
				Loaded = true;
				Prefab = new GameObjectDR();
				Mesh = new MeshDR();

				if(!ColliderOnly)
				{
					Material = new MaterialDR();

					// A texture is only requested for bundle objects with a non-empty location.
					// Resource-folder objects never get MainTex or BumpMap, so the completeness
					// check in ResourceLoaded treats their null textures as done.
					if(MainTexAssetLocation != "" && LoadFromBundles)
						MainTex = new TextureDR();
					if(BumpMapAssetLocation != "" && LoadFromBundles)
						BumpMap = new TextureDR();
				}

				// Each handler is subscribed before its load is started. If a load completes
				// synchronously, the callback still fires.
				Prefab.OnLoadComplete += ResourceLoaded;

				if(LoadFromBundles)
					ResourceManager.LoadAssetBundleResource(PrefabAssetLocation, PrefabAssetName, Prefab); 
				else
					ResourceManager.LoadFromResourceFolder(PrefabAssetLocation, Prefab);

				if(!ColliderOnly)
				{
					Material.OnLoadComplete += ResourceLoaded;

					if(LoadFromBundles)
						ResourceManager.LoadAssetBundleResource(MaterialAssetLocation, MaterialAssetName, Material);
					else
						ResourceManager.LoadFromResourceFolder(MaterialAssetLocation, Material);

					if(MainTexAssetLocation != "" && LoadFromBundles)
					{
						MainTex.OnLoadComplete += ResourceLoaded;
						ResourceManager.LoadAssetBundleResource(MainTexAssetLocation, MainTexAssetName, MainTex);
					}

					if(BumpMapAssetLocation != "" && LoadFromBundles)
					{
						BumpMap.OnLoadComplete += ResourceLoaded;
						ResourceManager.LoadAssetBundleResource(BumpMapAssetLocation, BumpMapAssetName, BumpMap); 
					}
				}

				// The mesh is requested last, after the prefab and material. ResourceLoaded adds
				// components to Object, so it relies on the prefab callback having already set
				// Object.
				Mesh.OnLoadComplete += ResourceLoaded;
				if(LoadFromBundles)
					ResourceManager.LoadAssetBundleResource(MeshAssetLocation, MeshAssetName, Mesh);
				else
					ResourceManager.LoadFromResourceFolder(MeshAssetLocation, Mesh);
			}
			
			/// <summary>
			/// Shows the scene object in the scene, and activates its collider. Also parents the scene object with a parent and children
			/// scene objects so it can render over them if needed. Note that you normally do not want to enable more than one object per
			/// parent/children group, so LOD transition are smooth.
			/// </summary>
			public void Show()
			{
				Active = true;

				if(Instantiated)
				{
					if(MR != null)
						MR.enabled = true;

					// Showing one object hides its loaded parent and children. Only one level of a
					// parent/child chain stays visible, which lets the LOD switch without overlap.
					if(Parent != null && Parent.Loaded)
						Parent.Hide();

					foreach (SceneObject Child in Children)
					{
						if(Child.Loaded)
							Child.Hide();
					}
				}
				else
				{
					// Show only records Active when the object is not instantiated yet.
					// Instantiate later calls Show again if Active is still set.
					if(!Loaded)
						Debug.Log("Show called but object not scheduled for loading");
				}
			}

			/// <summary>
			/// Hides the scene object from the scene. Hidden objects have their colliders disabled as well.
			/// </summary>
			public void Hide()
			{
				if(MR != null)
					MR.enabled = false;

				Active = false;
			}

			/// <summary>
			/// Splits resource loaded event into its individual parts (mesh, material, prefab and texture) and uses the correct data.
			/// Once all the data has been retrieved, it instantiates the object.
			/// </summary>
			/// <param name="Value">Event sent by the resource loading function containing references to individual resources.</param>
			private void ResourceLoaded(DR Value)
			{
				// Loaded is cleared by Destroy. Callbacks that arrive after the object was
				// unstreamed are ignored here, so they never touch a destroyed Object.
				if(Loaded)
				{
					System.Type SourceType = Value.GetSourceType();
					if(SourceType == typeof(GameObject))
					{
						Object = (GameObject)Value.Data;
						Object.layer = Layer;
						Object.transform.position = Position;
						Object.transform.eulerAngles = Rotation;
						Object.transform.localScale = Scale;
					}
					else if(SourceType == typeof(Material))
					{
						if(!ColliderOnly)
						{
							// The MeshRenderer starts disabled. Show enables it only if the object
							// is Active once instantiated.
							MR = (MeshRenderer)Object.AddComponent(typeof(MeshRenderer));
							MR.sharedMaterial = (Material)Value.Data;
							MR.enabled = false;
						}
					}
					else if(SourceType == typeof(Texture))
					{
						if(!ColliderOnly)
						{
							// Both textures share the Texture source type, so reference identity
							// decides which material slot the loaded texture goes into.
							if(MainTex != null && object.ReferenceEquals(MainTex, Value))
								Material.SetTextureDR("_MainTex", MainTex);
							else if(BumpMap != null && object.ReferenceEquals(BumpMap, Value))
								Material.SetTextureDR("_BumpMap", BumpMap);
						}
					}
					else if(SourceType == typeof(Mesh))
					{
						if(!ColliderOnly)
						{
							MeshFilter MF = (MeshFilter)Object.AddComponent(typeof(MeshFilter));
							MF.sharedMesh = (Mesh)Value.Data;
						}

						if(SetColliderFromMesh)
						{
							MeshCollider MC = (MeshCollider)Object.AddComponent(typeof(MeshCollider));
							MC.sharedMesh = (Mesh)Value.Data;
						}
					}

					// Check if we've got all that we need
					if((ColliderOnly && Mesh.Loaded && Prefab.Loaded) || (!ColliderOnly && Mesh.Loaded && Material.Loaded && Prefab.Loaded
						&& (MainTex == null || MainTex.Loaded) && (BumpMap == null || BumpMap.Loaded)))
					{
						ReadyToInstantiate = true;

						// Siblings under the same parent are instantiated together, and only once
						// every sibling is ready. This keeps a partial group from appearing.
						// ReadyToInstantiate is reset in Instantiate, so the group is not
						// instantiated again.
						if(Parent != null)
						{
							bool AllChildrenLoaded = true;
							foreach (SceneManagerInternal.SceneObject Child in Parent.Children)
							{
								if(!Child.ReadyToInstantiate)
								{
									AllChildrenLoaded = false;
									break;
								}
							}

							if(AllChildrenLoaded)
							{
								foreach (SceneManagerInternal.SceneObject Child in Parent.Children)
								{
									Child.Instantiate();
								}
							}
						}
						else
						{
							Instantiate();
						}
					}
				}
			}
		}

		/// <summary>
		/// Event called whenever an object loads.
		/// </summary>
		/// <param name="Object">Information about the loaded object.</param>
		public delegate void SceneObjectLoaded(SceneObject Object);

		/// <summary>
		/// Sets the values for the array keeping LOD distances, based on the defaults.
		/// </summary>
		protected void Start()
		{
			// Cached positions are set to float.MaxValue so the first Update always exceeds both
			// thresholds. This forces an initial stream and LOD pass.
			ClearCameraPositions();

			if (LoadAtStart)
				LoadScene(DefaultScene, Camera.mainCamera, false);
		}

		/// <summary>
		/// Loads the scene from the location as described by the Filename parameter. Filename is the name of an XML resource.
		/// </summary>
		/// <param name="Filename">Name of the scene XML resource from which to load the scene.</param>
		/// <param name="MainCamera">Camera used for determining object LODs.</param>
		/// <param name="ColliderOnly">If true, only colliders for the scene will be loaded and instantiated, as defined in the scene xml.</param>
		public void LoadScene(string Filename, Camera MainCamera, bool ColliderOnly)
		{
			// The camera must be set before the scene loads and activates, because Update reads
			// MainCamera as soon as Activated is true.
			SetPlayerCamera(MainCamera.transform);
			LoadScene(Filename, ColliderOnly);

			if(ColliderOnly)
			{
				// Collider-only scenes skip streaming. Activate(false) loads and shows the third
				// LOD list and all fade objects at once, then leaves Activated false so Update
				// does nothing.
				Activate(false);
				return;
			}

			if(PreloadData)
				LoadAllObjects();

			Activate(true);
		}

		/// <summary>
		/// Loads all scene objects into memory.
		/// </summary>
		private void LoadAllObjects()
		{
			for(int i = 0; i < LODSceneObjects.Length; i++)
			{
				for(int j = 0; j < LODSceneObjects[i].Length; j++)
				{
					LODSceneObjects[i][j].Load();
				}
			}

			for(int i = 0; i < FadeSceneObjects.Length; i++)
			{
				FadeSceneObjects[i].Load();
			}
		}

		/// <summary>
		/// Activates and deactivates the scene, depending on the "True" parameter.
		/// </summary>
		/// <param name="True">True for activation, false for deactivation.</param>
		public void Activate(bool True)
		{
			if(!True)
			{
				// This indexes LOD lists 0, 1 and 2 directly, so it assumes the scene has at least
				// three LOD levels.
				for(int i = 0; i < LODSceneObjects[0].Length; i++)
				{
					if(LODSceneObjects[0][i].Instantiated)
						LODSceneObjects[0][i].Destroy();
				}

				for(int i = 0; i < LODSceneObjects[1].Length; i++)
				{
					if(LODSceneObjects[1][i].Instantiated)
						LODSceneObjects[1][i].Destroy();
				}

				// Show the lowest LOD only
				for(int i = 0; i < LODSceneObjects[2].Length; i++)
				{
					if(!LODSceneObjects[2][i].Active)
					{
						if(!LODSceneObjects[2][i].Loaded)
							LODSceneObjects[2][i].Load();

						LODSceneObjects[2][i].Show();
					}
				}

				// Show all the fade objects
				for(int i = 0; i < FadeSceneObjects.Length; i++)
				{
					if(!FadeSceneObjects[i].Active)
					{
						if(!FadeSceneObjects[i].Loaded)
							FadeSceneObjects[i].Load();

						FadeSceneObjects[i].Show();
					}
				}
			}

			Activated = True;
		}

		/// <summary>
		/// Updates the state of the scene every frame, based on camera position.
		/// </summary>
		protected void Update()
		{
			if(Activated)
			{
				// Stream the scene from storage
				if(!PreloadData)
				{
					// Every LoadZoneSize units we check if there we need to load more objects
					Vector3 DistToLoad = LastLoadingPosition - MainCamera.position;
					// Streaming is re-evaluated only after the camera moves LoadZoneSize units
					// from the last loading point. For example, with a size of 200, small moves do
					// not reload anything.
					if(DistToLoad.magnitude >= LoadZoneSize)
					{
						LastLoadingPosition = MainCamera.position;

						// List keeps track of objects that should be streamed (1), and which don't need to be (0)
						bool[][] ShouldLoad = new bool[LODSceneObjects.Length][];
						for(int i = 0; i < ShouldLoad.Length; i++)
							ShouldLoad[i] = new bool[LODSceneObjects[i].Length];

						// First check all the meshes that should be in scene
						for(int i = 0; i < LODSceneObjects.Length; i++)
						{
							// First object is outside of "pyramid" vision zone, but we still need to detect it within "loading space" zone
							// so it gets streamed in while the camera is moving
							float MinDistance = (i == LODSceneObjects.Length - 1) ? 0 : DefaultDistancesArray[i + 1];
							// The load band for level i is widened by LoadZoneSize on both sides,
							// so objects stream in before they reach their visible range. For
							// example, with distances [300, 100, 0] and size 200, level 0 loads
							// between 0 and 500.
							MinDistance = Mathf.Max(0, MinDistance - LoadZoneSize);

							float MaxDistance = DefaultDistancesArray[i] + LoadZoneSize;

							for(int j = 0; j < LODSceneObjects[i].Length; j++)
							{
								SceneObject cSceneObject = LODSceneObjects[i][j];
								Vector3 Dist = MainCamera.position - cSceneObject.Position;

								// NOTE: Mindistance shouldn't really ever been bigger then 0 because of the way camera frustum probably works,
								// so we could probably skip that check
								if(Dist.magnitude >= MinDistance && Dist.magnitude < MaxDistance)
								{
									ShouldLoad[cSceneObject.IndexLOD][cSceneObject.IndexPos] = true;

									// If one child of a parent is in range, all its siblings are
									// flagged for loading. Siblings instantiate only as a complete
									// group.
									if(cSceneObject.Parent != null)
									{
										List<SceneObject> Children = cSceneObject.Parent.Children;
										foreach (SceneObject Child in Children)
										{
											ShouldLoad[Child.IndexLOD][Child.IndexPos] = true;
										}
									}
								}
							}
						}

						// Load all objects we need
						for(int i = 0; i < ShouldLoad.Length; i++)
						{
							for(int j = 0; j < ShouldLoad[i].Length; j++)
							{
								if(ShouldLoad[i][j])
								{
									if(!LODSceneObjects[i][j].Loaded)
										LODSceneObjects[i][j].Load();
								}
								else
								{
									// Objects outside every band are destroyed, which frees their
									// resources. UnloadUnusedAssets then releases the assets that
									// are no longer referenced.
									if(LODSceneObjects[i][j].Loaded)
										LODSceneObjects[i][j].Destroy();
								}
							}
						}

						// Fade objects
						float MaxDist = DefaultFadeDistance + LoadZoneSize;
						for(int i = 0; i < FadeSceneObjects.Length; i++)
						{
							SceneObject cSceneObject = FadeSceneObjects[i];
							Vector3 Dist = MainCamera.position - cSceneObject.Position;

							if(Dist.magnitude < MaxDist)
							{
								if(!cSceneObject.Loaded)
									cSceneObject.Load();
							}
							else
							{
								if(cSceneObject.Loaded)
									cSceneObject.Destroy();
							}
						}

						Resources.UnloadUnusedAssets();
					}
				}
				
				// Update LOD distances - hide and show objects based on camera position
				Vector3 DistFromCamera = LastCameraPosition - MainCamera.position;
				if(DistFromCamera.magnitude > DistanceDeltaBeforeUpdate)
				{
					// Lowest visible LOD will need to have elements parents and children visible as well
					int LowestVisibleLOD = LODSceneObjects.Length - 1;

					bool[][] ShouldShow = new bool[LODSceneObjects.Length][];
					// ShouldShowLowestLOD marks highest-index objects already covered through a
					// sibling group. This avoids walking the same hierarchy again.
					bool[] ShouldShowLowestLOD = new bool[LODSceneObjects[LowestVisibleLOD].Length];
					for(int i = 0; i < ShouldShow.Length; i++)
						ShouldShow[i] = new bool[LODSceneObjects[i].Length];

					for(int j = 0; j < LODSceneObjects[LowestVisibleLOD].Length; j++)
					{
						if(ShouldShowLowestLOD[j] == true) // Means we already checked that its children/parents/siblings are visible
							continue;

						bool FoundSuitableLOD = false;
						Stack<SceneObject> ObjectsToCheck = new Stack<SceneObject>();
						ObjectsToCheck.Push(LODSceneObjects[LowestVisibleLOD][j]);

						// The walk starts from each highest-index LOD object and climbs toward its
						// parents. At each level it tests the sibling group against that level's
						// distance band, and stops at the first level whose band contains one
						// member.
						while(ObjectsToCheck.Count != 0)
						{
							SceneObject TestObject = ObjectsToCheck.Pop();
							List<SceneObject> TestList = new List<SceneObject>();

							// Since we know where testObject is located in the hierarchy itself, we can add all the siblings, and use them instead
							if(TestObject.Parent != null)
							{
								List<SceneObject> Siblings = TestObject.Parent.Children;
								foreach(SceneObject Sibling in Siblings)
								{
									TestList.Add(Sibling);
									if(Sibling.IndexLOD == LowestVisibleLOD)
										ShouldShowLowestLOD[Sibling.IndexPos] = true;
								}
							}
							else
							{
								TestList.Add(TestObject);

								if(TestObject.IndexLOD == LowestVisibleLOD)
									ShouldShowLowestLOD[TestObject.IndexPos] = true;
							}

							for(int i = 0; i < TestList.Count; i++)
							{
								SceneObject CurrentTest = TestList[i];
								Vector3 DistFromCamera2 = MainCamera.position - CurrentTest.Position;

								// The band is (DefaultDistancesArray[IndexLOD+1],
								// DefaultDistancesArray[IndexLOD]]. The trailing 0 slot gives the
								// highest-index level the range (0, d].
								if(DistFromCamera2.magnitude <= DefaultDistancesArray[CurrentTest.IndexLOD] && 
									DistFromCamera2.magnitude > DefaultDistancesArray[CurrentTest.IndexLOD + 1])
								{
									// We found an object that should be show, and which fits the distance.
									// All children and parents of this objects should already not be shown though (since this is the lowest LOD object we are checking),
									// so we can safely show all of them
									for(int k = 0; k < TestList.Count; k++)
									{
										ShouldShow[TestList[k].IndexLOD][TestList[k].IndexPos] = true;
									}

									FoundSuitableLOD = true;
									break;
								}
							}

							// Hasn't found a suitable LOD at this level, add the parent object so we can test it
							if(!FoundSuitableLOD && TestObject.Parent != null)
								ObjectsToCheck.Push(TestObject.Parent);
						}
					}

					// Move through all the objects, hiding invisible ones and showing visible ones
					for(int i = 0; i < LODSceneObjects.Length; i++)
					{
						for(int j = 0; j < LODSceneObjects[i].Length; j++)
						{
							// Objects that should be hidden are hidden here, and as a side effect of
							// Show on their parent or child.
							if(ShouldShow[i][j] != LODSceneObjects[i][j].Active)
							{
								// Parents and children of shown object are hidden automatically, in Show

								// Show objects that should be visible but are not
								if(!LODSceneObjects[i][j].Active)
									LODSceneObjects[i][j].Show();
								else
									LODSceneObjects[i][j].Hide();
							}
						}
					}

					// Fade objects
					foreach (SceneObject cSceneObject in FadeSceneObjects)
					{
						Vector3 TestDist = MainCamera.position - cSceneObject.Position;
						// Fade objects use DefaultFadeDistance directly, with no hierarchy. Show
						// is skipped when the object is already active.
						if(TestDist.magnitude >= DefaultFadeDistance)
							cSceneObject.Hide();
						else if(!cSceneObject.Active)
							cSceneObject.Show();
					}

					LastCameraPosition = MainCamera.position;
				}
			}
		}

		/// <summary>
		/// Sets which camera should be used for controling LOD switch times.
		/// </summary>
		/// <param name="CameraTransform">Camera whose transform should be used for controling LODs.</param>
		public void SetPlayerCamera(Transform CameraTransform)
		{
			MainCamera = CameraTransform;
			ClearCameraPositions();
		}

		/// <summary>
		/// Loads the scene, either from an asset bundle or from the local drive.
		/// </summary>
		/// <param name="SceneXML">Name of the asset inside the asset bundle, or path on the local drive.</param>
		/// <param name="ColliderOnly">If true, will only load colliders for the given scene object, and create the scene object from them.</param>
		private void LoadScene(string SceneXML, bool ColliderOnly)
		{
			// Filename is a Resources path, so the XML must live under a Resources folder.
			TextAsset XMLScene = (TextAsset)Resources.Load(SceneXML);
			if(XMLScene == null)
				throw new System.Exception("Couldn't find the scene XML: " + SceneXML);

			StringReader XMLScene1 = new StringReader(XMLScene.text);

			XmlDocument Doc = new XmlDocument();
			// A null resolver stops the document from fetching external DTDs or entities while it
			// loads.
			Doc.XmlResolver = null;
			Doc.Load(XMLScene1);
			XmlNode Root = Doc.SelectSingleNode("/*");
			XmlNodeList RootNodes = Root.ChildNodes;

			// Root child 0 holds the storage type and child 1 the asset location. Each following
			// child is one LOD level, so the level count is the child count minus 2.
			int NumLODs = RootNodes.Count - 2; // -2 for the default root node values (Storage name & value, type & value)
			string Type = RootNodes.Item(0).FirstChild.Value;

			string AssetLocation = "";
			if(RootNodes.Item(1).FirstChild != null) 
				AssetLocation = RootNodes.Item(1).FirstChild.Value;

			string AssetBaseLocalizationPath = "";
			if(Type == "AssetBundle")
			{
				if (AssetLocation.Length >= 7)
				{
					string FileType = AssetLocation.Substring(0,7);
					if(FileType == "file://" || FileType == "http://")
					{
						// Absolute path, we are done here
						AssetBaseLocalizationPath = AssetLocation;
					}
				}
				if(AssetBaseLocalizationPath == "")
				{
					// Relative path
					AssetBaseLocalizationPath = "file://" + Application.dataPath.TrimEnd("Assets".ToCharArray()) + AssetLocation;
				}

				if(!ResourceManager.IsABMLoaded())
				{
					GameObject ABMObject = new GameObject("AssetBundleManager");
					ABMObject.AddComponent("AssetBundleManager");
				}
			}
			else if(Type == "Resources")
			{
				if(!ResourceManager.IsARMLoaded())
				{
					GameObject ARMObject = new GameObject("AssetResourceManager");
					ARMObject.AddComponent("AssetResourceManager");
				}
			}

			// The load counter is started before any objects are created, so every later resource
			// request is counted.
			ResourceManager.StartLoadCounter();
			
			LODSceneObjects = new SceneObject[NumLODs][];

			// NOTE: At the moment I don't support loading the scene if number of LODs(levels) in the scene xml doesn't match the 
			// number of LODs user currently has set
			if(NumLODs != LODQualityLevels.Count)
				throw new System.Exception("Error loading scene: Number of LOD levels in the scene file doesn't match with the current number.");

			Dictionary<int, SceneObject> Objects = new Dictionary<int, SceneObject>(); // Keeps track of all the LOD/Distructable objects for the sake of assigning parents/children
			List<SceneObject> FadeObjects = new List<SceneObject>();

			for(int x = 0; x < NumLODs; x++)
			{
				XmlNodeList SceneObjects = RootNodes.Item(x + 2).ChildNodes;

				List<SceneObject> CurrentObjects = new List<SceneObject>();

				for(int y = 0; y < SceneObjects.Count; y++)
				{
					string Name = SceneObjects.Item(y).ChildNodes.Item(0).FirstChild.Value;

					// The child element order is fixed: 0 name, 1 id, 2 parent id, 3 type, 4 to 6
					// position, rotation and scale, 7 to 11 locations. From 12 onward the layout
					// differs by storage type.
					int Id = int.Parse(SceneObjects.Item(y).ChildNodes.Item(1).FirstChild.Value);
					LODModelInternal.LODType Type2 = (LODModelInternal.LODType)System.Int32.Parse(SceneObjects.Item(y).ChildNodes.Item(3).FirstChild.Value);

					// Positions in the XML are relative to this manager's transform. Rotation and
					// scale are not offset.
					Vector3 Position = DecodeVector(SceneObjects.Item(y).ChildNodes.Item(4).FirstChild.Value) + transform.position;
					Vector3 Rotation = DecodeVector(SceneObjects.Item(y).ChildNodes.Item(5).FirstChild.Value);
					Vector3 Scale = DecodeVector(SceneObjects.Item(y).ChildNodes.Item(6).FirstChild.Value);

					// Resource location
					string PrefabLocation = AssetBaseLocalizationPath + SceneObjects.Item(y).ChildNodes.Item(7).FirstChild.Value;
					string MeshLocation = AssetBaseLocalizationPath + SceneObjects.Item(y).ChildNodes.Item(8).FirstChild.Value;
					string MaterialLocation = AssetBaseLocalizationPath + SceneObjects.Item(y).ChildNodes.Item(9).FirstChild.Value;
					string TexLocation = "";
					if(SceneObjects.Item(y).ChildNodes.Item(10).FirstChild != null)
					{
						TexLocation = SceneObjects.Item(y).ChildNodes.Item(10).FirstChild.Value;
						if( (TexLocation != null) && (TexLocation != ""))
							TexLocation = AssetBaseLocalizationPath + TexLocation;
					}

					string BumpLocation = "";
					if(SceneObjects.Item(y).ChildNodes.Item(11).FirstChild != null)
					{
						BumpLocation = SceneObjects.Item(y).ChildNodes.Item(11).FirstChild.Value;
						if((BumpLocation != null) && (BumpLocation != ""))
							BumpLocation = AssetBaseLocalizationPath + BumpLocation;
					}

					if(Type == "AssetBundle")
					{
						string PrefabName = SceneObjects.Item(y).ChildNodes.Item(12).FirstChild.Value;
						string MeshName = SceneObjects.Item(y).ChildNodes.Item(13).FirstChild.Value;
						string MaterialName = SceneObjects.Item(y).ChildNodes.Item(14).FirstChild.Value;

						string TexName = "";
						if(SceneObjects.Item(y).ChildNodes.Item(15).FirstChild != null)
							TexName = SceneObjects.Item(y).ChildNodes.Item(15).FirstChild.Value;

						string BumpName = "";
						if(SceneObjects.Item(y).ChildNodes.Item(16).FirstChild != null)
							BumpName = SceneObjects.Item(y).ChildNodes.Item(16).FirstChild.Value;

						int Layer = int.Parse(SceneObjects.Item(y).ChildNodes.Item(17).FirstChild.Value);
						bool SetCollider = bool.Parse(SceneObjects.Item(y).ChildNodes.Item(18).FirstChild.Value);

						// Only ChangeLOD objects enter the per-level lists and the id dictionary. Every
						// other type becomes a fade object, and its IndexPos is its index in the
						// fade list.
						if(Type2 == LODModelInternal.LODType.ChangeLOD)
						{
							SceneObject CurrentObject = new SceneObject(Id, Type2, Layer, x, CurrentObjects.Count, Position, Rotation, Scale, 
							                      PrefabLocation, MeshLocation, MaterialLocation, TexLocation, BumpLocation, PrefabName, MeshName,
							                      MaterialName, TexName, BumpName, SetCollider, ColliderOnly);
			
							CurrentObjects.Add(CurrentObject);
							// A duplicate Id throws from Dictionary.Add.
							Objects.Add(Id, CurrentObject);
						}
						else
						{
							FadeObjects.Add(new SceneObject(Id, Type2, Layer, x, FadeObjects.Count, Position, Rotation, Scale, 
							                      PrefabLocation, MeshLocation, MaterialLocation, TexLocation, BumpLocation, PrefabName, MeshName,
							                      MaterialName, TexName, BumpName, SetCollider, ColliderOnly));
						}
					}
					else if(Type == "Resources")
					{
						int Layer = int.Parse(SceneObjects.Item(y).ChildNodes.Item(12).FirstChild.Value);
						bool SetCollider = bool.Parse(SceneObjects.Item(y).ChildNodes.Item(13).FirstChild.Value);

						if(Type2 == LODModelInternal.LODType.ChangeLOD)
						{
							SceneObject CurrentObject = new SceneObject(Id, Type2, Layer, x, CurrentObjects.Count, Position, Rotation, Scale, 
							                      PrefabLocation, MeshLocation, MaterialLocation, TexLocation, BumpLocation, SetCollider, ColliderOnly);
							
							CurrentObjects.Add(CurrentObject);
							Objects.Add(Id, CurrentObject);
						}
						else
						{
							FadeObjects.Add(new SceneObject(Id, Type2, Layer, x, FadeObjects.Count, Position, Rotation, Scale, 
							                      PrefabLocation, MeshLocation, MaterialLocation, TexLocation, BumpLocation, SetCollider, ColliderOnly));
						}
					}
				}

				LODSceneObjects[x] = CurrentObjects.ToArray();
			}

			if(FadeObjects.Count != 0)
				FadeSceneObjects = FadeObjects.ToArray();
			else
				FadeSceneObjects = new SceneObject[0];

			// Parents are linked in a second pass, because a parent may appear at a later level
			// than its child. A parent id missing from the dictionary throws KeyNotFoundException.
			for(int x = 0; x < NumLODs; x++)
			{
				XmlNodeList SceneObjects = RootNodes.Item(x + 2).ChildNodes;

				for(int y = 0; y < SceneObjects.Count; y++)
				{
					int Id = int.Parse(SceneObjects.Item(y).ChildNodes.Item(1).FirstChild.Value);
					LODModelInternal.LODType Type2 = (LODModelInternal.LODType)System.Int32.Parse(SceneObjects.Item(y).ChildNodes.Item(3).FirstChild.Value);

					if(Type2 == LODModelInternal.LODType.ChangeLOD)
					{
						SceneObject CurrentObject = Objects[Id];

						// Check if we've got any parents we need to assign
						XmlNode ParentNode = SceneObjects.Item(y).ChildNodes.Item(2);

						if(ParentNode.FirstChild != null)
						{
							int ParentId = int.Parse(ParentNode.FirstChild.Value);
							SceneObject ParentObject = Objects[ParentId];

							CurrentObject.Parent = ParentObject;
							ParentObject.Children.Add(CurrentObject);
						}
					}
				}
			}
		}

		/// <summary>
		/// Decodes an XML encoded vector.
		/// </summary>
		/// <param name="Input">XML encoded vector.</param>
		/// <returns>Decoded Unity vector.</returns>
		private Vector3 DecodeVector(string Input)
		{
			// The vector is "x;y;z". Missing parts stay 0, and more than three parts throw from
			// the Vector3 indexer.
			string[] Values = Input.Split(';');
			Vector3 Result = new Vector3();

			for(int i = 0; i < Values.Length; i++)
			{
				Result[i] = float.Parse(Values[i], System.Globalization.CultureInfo.InvariantCulture);
			}

			return Result;
		}

		/// <summary>
		/// Sets cached camera positions to unreachable values. For internal use.
		/// </summary>
		private void ClearCameraPositions()
		{
			LastCameraPosition = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
			LastLoadingPosition = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
		}
	}
}
