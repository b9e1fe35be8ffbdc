/*
 * Shows the fogonazop object while Activabalas.disparando is set, spinning it, and hides it
 * otherwise.
 */
using System;
using UnityEngine;

[Serializable]
public class MuzzleFlashController : MonoBehaviour
{
	public GameObject fogonazop;

	public MuzzleFlashController()
	{
	}

	public void Update()
	{
		if (Activabalas.disparando)
		{
			this.fogonazop.gameObject.active = true;
			// The object spins about its own Z axis at 1200 degrees per second, whatever the frame
			// rate.
			this.fogonazop.transform.Rotate(0f, 0f, 1200f * Time.deltaTime, Space.Self);
		}
		else
		{
			this.fogonazop.gameObject.active = false;
		}
	}

	public void Main()
	{
	}
}
