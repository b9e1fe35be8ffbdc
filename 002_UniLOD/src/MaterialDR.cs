/*
 * Holds a loaded Material and puts it on a MeshRenderer, either as its shared material or into one
 * slot of its materials, while tracking one TextureDR per known texture property. Destination and
 * source may arrive in either order: SetDest applies the material at once only if it is already
 * loaded, otherwise SetSrc applies it later to the remembered renderer. The texture references sit
 * in an array parallel to PossibleTextureProperties.
 */
using UnityEngine;
using System;

public class MaterialDR : DR {
	private MeshRenderer Destination;
	public Material Source;
	
	private TextureDR[] SetTextures;
	
	public MaterialDR() {
		Type = DRType.Material;
		SetTextures = new TextureDR[PossibleTextureProperties.Length];
		for (int i = 0; i < SetTextures.Length; i++) {
			SetTextures[i] = null;
		}
	}
	
	public override Type GetSourceType() { return typeof(Material); }
	
	public override DR CreateInstance() {
		return new MaterialDR();
	}
	
	/// <summary>
	/// The order of these names fixes the slot indices shared by SetTextures, SetTextureReference
	/// and the manager's texture arrays, so _BumpMap is always slot 1.
	/// </summary>
	public static string[] PossibleTextureProperties = new string[] {"_MainTex","_BumpMap","_LightMap","_Cube"};
	
	public void SetTextureDR(string PropertyName, TextureDR NewTexture) {
		//Save the texture and destroy any previously set texture of the same name
		for (int i = 0; i < PossibleTextureProperties.Length; i++) {
			if (PossibleTextureProperties[i] == PropertyName) {
				if (SetTextures[i] != null) {
					SetTextures[i].Destroy();
				}
				
				// The material only changes when it has this property and a texture is given, but
				// the slot is overwritten either way, so passing null clears the stored reference;
				// names not in the list do nothing.
				if (Source.HasProperty(PropertyName) && NewTexture != null) {
					Source.SetTexture(PropertyName, NewTexture.Source);
				}
				
				SetTextures[i] = NewTexture;
				break;
			}
		}
	}
	
	/// <summary>
	/// Stores the reference without destroying the previous entry or touching the material; Index
	/// must be 0 to 3.
	/// </summary>
	public void SetTextureReference(int Index, TextureDR NewTexture) {
		SetTextures[Index] = NewTexture;
	}
	
	public TextureDR GetTextureDR(string PropertyName) {
		for (int i = 0; i < PossibleTextureProperties.Length; i++) {
			if (PossibleTextureProperties[i] == PropertyName) {
				return SetTextures[i];
			}
		}
		
		return null;
	}
	
	public enum DestinationType { SharedMaterial, RegularMaterial };
	private DestinationType DstType;
	private int MatSlotID;
	
	public void SetDest(MeshRenderer Destination) {
		DstType = DestinationType.SharedMaterial;
		this.Destination = Destination;
		if (Source) {
			Destination.sharedMaterial = Source;
			DoOnLoadComplete(this);
		}
	}
	
	public void SetDest(MeshRenderer Destination, int SlotID) {
		DstType = DestinationType.RegularMaterial;
		MatSlotID = SlotID;
		this.Destination = Destination;
		if (Source) {
			// The array is read, changed and assigned back because the materials getter returns a
			// copy.
			Material[] Materials = Destination.materials;
			Materials[SlotID] = Source;
			Destination.materials = Materials;
			DoOnLoadComplete(this);
		}
	}
	
	public override void SetSrc(UnityEngine.Object Data) {
		Source = (Material)Data;
		this.Data = Source;
		if (Destination) {
			if (DstType == DestinationType.SharedMaterial) {
				Destination.sharedMaterial = Source;
			}
			else if (DstType == DestinationType.RegularMaterial) {
				Material[] Materials = Destination.materials;
				Materials[MatSlotID] = Source;
				Destination.materials = Materials;
			}
		}
			
		DoOnLoadComplete(this);
	}
	
	public virtual void Destroy() {
		base.Destroy();
		for (int i = 0; i < SetTextures.Length; i++) {
			if (SetTextures[i] != null) {
				SetTextures[i].Destroy();
			}
			SetTextures[i] = null;
		}
	}
}
