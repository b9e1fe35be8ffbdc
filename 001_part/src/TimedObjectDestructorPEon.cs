/*
 * timeOut seconds after waking, destroys the Peon object instead of its own, optionally detaching
 * this object's children first.
 */
using System;
using UnityEngine;

[Serializable]
public class TimedObjectDestructorPEon : MonoBehaviour
{
	public float timeOut = 1f;

	public bool detachChildren = false;

	public GameObject Peon;

	public TimedObjectDestructorPEon()
	{
	}

	public void Awake()
	{
		base.Invoke("DestroyNow", this.timeOut);
	}

	public void DestroyNow()
	{
		if (this.detachChildren)
		{
			base.transform.DetachChildren();
		}
		// Only Peon is destroyed; this object and its component stay in the scene.
		UnityEngine.Object.DestroyObject(this.Peon);
	}

	public void Main()
	{
	}
}
