/*
 * Destroys its own game object timeOut seconds after waking, optionally detaching its children
 * first so they survive.
 */
using System;
using UnityEngine;

[Serializable]
public class TimedObjectDestructor : MonoBehaviour
{
	public float timeOut = 1f;

	public bool detachChildren = false;

	public TimedObjectDestructor()
	{
	}

	public void Awake()
	{
		// Invoke by name depends on the method name DestroyNow staying as it is.
		base.Invoke("DestroyNow", this.timeOut);
	}

	public void DestroyNow()
	{
		if (this.detachChildren)
		{
			base.transform.DetachChildren();
		}
		UnityEngine.Object.DestroyObject(base.gameObject);
	}

	public void Main()
	{
	}
}
