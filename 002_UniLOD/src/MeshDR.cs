/*
 * Holds a loaded Mesh and sets it as the shared mesh of a MeshFilter; whichever of SetDest and
 * SetSrc runs second does the assignment, and SetSrc signals completion even with no filter yet.
 */
using UnityEngine;
using System;

public class MeshDR : DR {
	
	private MeshFilter Destination;
	public Mesh Source;
	
	public MeshDR() {
		Type = DRType.Mesh;
	}
	
	public override Type GetSourceType() { return typeof(Mesh); }
	
	public override DR CreateInstance() {
		return new MeshDR();
	}
	
	public void SetDest(MeshFilter Destination) {
		this.Destination = Destination;
		if (Source) {
			Destination.sharedMesh = Source;
			DoOnLoadComplete(this); }
	}
	
	public override void SetSrc(UnityEngine.Object Data) {
		Source = (Mesh)Data;
		this.Data = Source;
			if (Destination) {
				Destination.sharedMesh = Source;
			}
		
		DoOnLoadComplete(this);
	}
}
