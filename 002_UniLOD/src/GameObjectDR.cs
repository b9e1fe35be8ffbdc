/*
 * Wraps a loaded GameObject: SetSrc spawns a scene copy of the loaded object, stores that copy as
 * Data and signals load completion.
 */
using UnityEngine;
using System;

public class GameObjectDR : DR {
	public GameObject Source;
	
	public GameObjectDR() {
		Type = DRType.GameObject;
	}
	
	public override Type GetSourceType() { return typeof(GameObject); }
	
	public override DR CreateInstance() {
		return new GameObjectDR();
	}
	
	public override void SetSrc(UnityEngine.Object Data) {
		Source = (GameObject)UnityEngine.Object.Instantiate(Data);
		this.Data = Source;
		DoOnLoadComplete(this);
	}
}
