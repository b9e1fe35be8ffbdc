/*
 * Aims this object at target every frame with world up as its up vector, skipping frames where
 * target is unassigned.
 */
using System;
using UnityEngine;

[Serializable]
public class newtorreta : MonoBehaviour
{
	public Transform target;

	public newtorreta()
	{
	}

	public void Update()
	{
		if (this.target)
		{
			base.transform.LookAt(this.target, Vector3.up);
		}
	}

	public void Main()
	{
	}
}
