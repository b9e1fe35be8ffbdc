/*
 * Keeps this object's forward axis pointed at target every frame.
 */
using System;
using UnityEngine;

[Serializable]
public class Seguidor2 : MonoBehaviour
{
	public Transform target;

	public Seguidor2()
	{
	}

	public void Update()
	{
		base.transform.LookAt(this.target);
	}

	public void Main()
	{
	}
}
