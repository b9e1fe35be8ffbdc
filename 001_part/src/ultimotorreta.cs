/*
 * Splits this object's rotation between two parts each frame: miTorreta takes its yaw and roll and
 * miCanion takes its pitch. Each part keeps its other angles, so the turret turns and rolls while
 * the barrel pitches.
 */
using System;
using UnityEngine;

[Serializable]
public class ultimotorreta : MonoBehaviour
{
	public Transform target;

	public GameObject miTorreta;

	public GameObject miCanion;

	public ultimotorreta()
	{
	}

	public void Update()
	{
		// Euler angles: y and z go to miTorreta, x goes to miCanion.
		float y = base.transform.eulerAngles.y;
		Vector3 rotation = this.miTorreta.transform.eulerAngles;
		rotation.y = y;
		this.miTorreta.transform.eulerAngles = rotation;
		float x = base.transform.eulerAngles.x;
		Vector3 canionRotation = this.miCanion.transform.eulerAngles;
		canionRotation.x = x;
		this.miCanion.transform.eulerAngles = canionRotation;
		float z = base.transform.eulerAngles.z;
		// miTorreta's angles are read again here, so the yaw written above is kept when the roll
		// is applied.
		rotation = this.miTorreta.transform.eulerAngles;
		rotation.z = z;
		this.miTorreta.transform.eulerAngles = rotation;
	}

	public void Main()
	{
	}
}
