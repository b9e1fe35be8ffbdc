using UnityEngine;
using System;

/// <summary>
/// A reference to a shared asset. Many references can hold the same loaded object; the manager
/// frees that object only when its last reference is removed.
/// </summary>
public abstract class DR {
	public enum DRType { None, Material, Mesh, GameObject, Texture };
	public enum ResManagerType { AssetBundle, AssetResource };
	
	//Instances of this class
	//For example in local variables, arrays and so on
	//Their purpose is to contain a link to the resource
	//Using the DR a resource can be loaded and unloaded
	//When fully loaded, each of them contains the same
	//asset instance, but the instance will not be
	//automatically destroyed when destroying a single
	//instance since references are stored internally
	//and kept up to date (i.e. removed when unloaded, but not
	//because of destroying one of the user instances which
	//point to that asset)
	
	public DRType Type;
	public ResManagerType ResourceManagerType;
	
	public string ParentBundleLocation;
	
	public bool Loaded;
	
	public UnityEngine.Object Data;
	
	#region OnLoadCompleteStub
	public event DREventArgs OnLoadComplete;
	
	/// <summary>
	/// Marks the reference as loaded before listeners run, so handlers see Loaded as true.
	/// </summary>
	protected void DoOnLoadComplete(DR Value) {
		Loaded = true;
		if (OnLoadComplete != null) {
			OnLoadComplete(Value);
		}
	}
	#endregion
	
	public DR() {
		Type = DRType.None;
	}
	
	public void Init(string ParentBundleLocation, ResManagerType ResourceManagerType) {
		this.ParentBundleLocation = ParentBundleLocation;
		this.ResourceManagerType = ResourceManagerType;
	}
	
	public abstract DR CreateInstance();
	
	public abstract Type GetSourceType();
	
	public abstract void SetSrc(UnityEngine.Object Data);
	
	/// <summary>
	/// Only GameObject data is destroyed here, because it is a per-reference instance. Shared
	/// assets are freed by the manager when their reference count reaches zero.
	/// </summary>
	public virtual void Destroy() {
		Loaded = false;
		UniLOD.ResourceManager.UnloadResource(this);
		if (Data != null) {
			if (Type == DRType.GameObject) {
				UnityEngine.Object.Destroy(Data);
			}
			
			Data = null;
		}
	}
}
