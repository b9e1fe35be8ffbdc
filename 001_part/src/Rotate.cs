/*
 * Spins this object at speed degrees per second around its x, y and z axes.
 */
using System;
using UnityEngine;

[Serializable]
public class Rotate : MonoBehaviour
{
	public Vector3 speed;

	public Rotate()
	{
		// Default speed; Inspector values replace it.
		this.speed = new Vector3(10f, 15f, 19f);
	}

	public void Update()
	{
		base.transform.Rotate(this.speed * Time.deltaTime);
	}

	public void Main()
	{
	}
}
