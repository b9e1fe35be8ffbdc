/*
 * Places this object's GUITexture at bolita's world x and y, treated as screen pixels, with a
 * fixed 160 by 120 size.
 */
using System;
using UnityEngine;

[Serializable]
public class Mirilla : MonoBehaviour
{
	public GameObject bolita;

	public Mirilla()
	{
	}

	public void Update()
	{
		float y = this.bolita.transform.position.y;
		float x = this.bolita.transform.position.x;
		base.guiTexture.pixelInset = new Rect(x, y, 160f, 120f);
	}

	public void Main()
	{
	}
}
