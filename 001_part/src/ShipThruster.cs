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
		// Physics never rotates the ship; only the input roll below does.
		base.rigidbody.freezeRotation = true;
		// Full input rolls 45 degrees per second about local z, with right input giving a negative
		// angle.
		base.transform.Rotate(0f, 0f, torquecoeficient * (Input.GetAxis("Horizontal") * -1f) * Time.deltaTime);
		float num;
		int num2;
		if (((double)Input.GetAxis("Vertical")) > 0.0)
		{
			// Thrust of 15 along local y while forward is held, zero otherwise.
			num = propulsor;
			Vector3 relativeForce3 = base.constantForce.relativeForce;
			float y;
			relativeForce3.y = (y = num);
			Vector3 relativeForce5;
			base.constantForce.relativeForce = (relativeForce5 = relativeForce3);
		}
		else
		{
			num2 = 0;
			Vector3 relativeForce6 = base.constantForce.relativeForce;
			float y3;
			relativeForce6.y = (y3 = num2);
			Vector3 relativeForce8;
			base.constantForce.relativeForce = (relativeForce8 = relativeForce6);
		}
	}

	public virtual void Main()
	{
	}
}
