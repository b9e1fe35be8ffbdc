/*
 * Steers a rigidbody ship. The horizontal axis rolls it about its local Z axis. A positive
 * vertical axis sets the constantForce's local upward thrust to propulsor; otherwise the thrust is
 * zero.
 */
using System;
using UnityEngine;

[Serializable]
public class ShipThruster : MonoBehaviour
{
	public float propulsor;

	public float torquecoeficient;

	public ShipThruster()
	{
		propulsor = 15f;
		torquecoeficient = 45f;
	}

	public virtual void Update()
	{
		// Frozen rotation keeps physics from spinning the body, so only the Rotate call below
		// changes its orientation.
		base.rigidbody.freezeRotation = true;
		// Right input gives a negative Z turn; at full input this is 45 degrees per second.
		base.transform.Rotate(0f, 0f, torquecoeficient * (Input.GetAxis("Horizontal") * -1f) * Time.deltaTime);
		if (Input.GetAxis("Vertical") > 0f)
		{
			Vector3 relativeForce = base.constantForce.relativeForce;
			relativeForce.y = propulsor;
			base.constantForce.relativeForce = relativeForce;
		}
		else
		{
			Vector3 relativeForce = base.constantForce.relativeForce;
			relativeForce.y = 0;
			base.constantForce.relativeForce = relativeForce;
		}
	}

	public virtual void Main()
	{
	}
}
