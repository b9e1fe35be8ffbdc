/*
 * Turns this object to face target each frame, then gives nave this object's yaw and world
 * position. nave's pitch and roll are kept.
 */
using System;
using UnityEngine;

[Serializable]
public class Seguidor : MonoBehaviour
{
	public Transform target;

	public GameObject nave;

	public Seguidor()
	{
	}

	public void Update()
	{
		base.transform.LookAt(this.target);
		float y = base.transform.eulerAngles.y;
		Vector3 rotation = this.nave.transform.eulerAngles;
		// The Y angle only: nave takes this object's yaw.
		rotation.y = y;
		this.nave.transform.eulerAngles = rotation;
		// These three read-and-write steps copy x, z and y one at a time, so in the end nave sits
		// exactly at this object's position.
		Vector3 position = this.nave.transform.position;
		position.x = base.transform.position.x;
		this.nave.transform.position = position;
		position = this.nave.transform.position;
		position.z = base.transform.position.z;
		this.nave.transform.position = position;
		position = this.nave.transform.position;
		position.y = base.transform.position.y;
		this.nave.transform.position = position;
	}

	public void Main()
	{
	}
}
