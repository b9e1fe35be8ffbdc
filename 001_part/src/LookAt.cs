/*
 * Turns this object smoothly toward target each frame, doing nothing while target is unassigned.
 */
using System;
using UnityEngine;

[Serializable]
public class LookAt : MonoBehaviour
{
	public Transform target;

	private int damp = 10;

	public LookAt()
	{
	}

	public void Update()
	{
		if (this.target)
		{
			Quaternion targetRotation = Quaternion.LookRotation(this.target.position - base.transform.position);
			// At 60 fps, t is about 10/60, so each frame covers roughly a sixth of the angle still
			// left.
			base.transform.rotation = Quaternion.Slerp(base.transform.rotation, targetRotation, Time.deltaTime * this.damp);
		}
	}

	public void Main()
	{
	}
}
