/*
 * Destroys its own game object timeOut seconds after waking, optionally detaching its children
 * first so they survive.
 */
using System;
using UnityEngine;

[Serializable]
public class DelayedDestroyer : MonoBehaviour
{
	public float timeOut = 1f;

	public bool detachChildren = false;

	public DelayedDestroyer()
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
			// Detached children become root objects and are not destroyed with this object.
			base.transform.DetachChildren();
		}
		UnityEngine.Object.DestroyObject(base.gameObject);
	}

	public void Main()
	{
	}
}
