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
		// Faces target first so its rotation can be handed to nave.
		base.transform.LookAt(this.target);
		float y = base.transform.eulerAngles.y;
		Vector3 rotation = this.nave.transform.eulerAngles;
		// The Y angle only: nave takes this object's yaw.
		rotation.y = y;
		this.nave.transform.eulerAngles = rotation;
		// Each axis is written back to nave before the next one is read. The net result is that
		// nave's position equals this object's position.
		float x = base.transform.position.x;
		Vector3 position = this.nave.transform.position;
		float num3 = x;
		Vector3 vector2 = position;
		float x2;
		vector2.x = (x2 = num3);
		Vector3 position2;
		this.nave.transform.position = (position2 = vector2);
		float z = base.transform.position.z;
		Vector3 position3 = this.nave.transform.position;
		float num4 = z;
		Vector3 vector3 = position3;
		float z2;
		vector3.z = (z2 = num4);
		Vector3 position4;
		this.nave.transform.position = (position4 = vector3);
		float y2 = base.transform.position.y;
		Vector3 position5 = this.nave.transform.position;
		float num5 = y2;
		Vector3 vector4 = position5;
		float y3;
		vector4.y = (y3 = num5);
		Vector3 position6;
		this.nave.transform.position = (position6 = vector4);
	}

	public void Main()
	{
	}
}
