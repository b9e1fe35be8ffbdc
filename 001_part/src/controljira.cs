/*
 * Keeps this object's forward axis pointed at LookAtTarget every frame.
 */
using System;
using UnityEngine;

[Serializable]
public class controljira : MonoBehaviour
{
	public Transform LookAtTarget;

	public controljira()
	{
	}

	public void Update()
	{
		base.transform.LookAt(this.LookAtTarget);
	}

	public void Main()
	{
	}
}
