/*
 * Holds a loaded Texture and sets it on one named property of a Material; SetDest remembers the
 * material and property so a later SetSrc applies them, or applies them at once when the texture
 * is already loaded.
 */
using UnityEngine;
using System;

public class TextureDR : DR {
	public Texture Source;
	
	private Material Destination;
	private string TextureProperty = "";
	
	public TextureDR() {
		Type = DRType.Texture;
	}
	
	public override Type GetSourceType() { return typeof(Texture); }
	
	public override DR CreateInstance() {
		return new TextureDR();
	}
	
	public void SetDest(Material Destination, string PropertyName) {
		TextureProperty = PropertyName;
		this.Destination = Destination;
		if (Source) {
			Destination.SetTexture(TextureProperty, Source);
			
			DoOnLoadComplete(this); }
	}
	
	public override void SetSrc(UnityEngine.Object Data) {
		Source = (Texture)Data;
		this.Data = Source;
			if (Destination) {
				Destination.SetTexture(TextureProperty, Source);
			}
		DoOnLoadComplete(this);
	}
}
