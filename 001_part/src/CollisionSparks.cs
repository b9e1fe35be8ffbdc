/*
 * While a collision persists with a relative speed above 0.1, spawns Sparks at the first contact
 * point, turned along the contact normal, at most once every timerate seconds.
 */
using System;
using UnityEngine;

[Serializable]
public class CollisionSparks : MonoBehaviour
{
	public GameObject Sparks;

	public float timerate;

	private float nextinstance;

	public CollisionSparks()
	{
		timerate = 0.1f;
		nextinstance = 0f;
	}

	public virtual void OnCollisionStay(Collision collision)
	{
		ContactPoint contactPoint = collision.contacts[0];
		Quaternion rotation = Quaternion.FromToRotation(Vector3.up, contactPoint.normal);
		Vector3 point = contactPoint.point;
		if (!(collision.relativeVelocity.magnitude <= 0.1f) && Time.time > nextinstance)
		{
			// With a timerate of 0.1, this allows at most ten spawns per second.
			nextinstance = Time.time + timerate;
			UnityEngine.Object.Instantiate(Sparks, point, rotation);
		}
	}

	public virtual void Main()
	{
	}
}
