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
		Vector3 rotation3 = this.miCanion.transform.eulerAngles;
		rotation3.x = x;
		this.miCanion.transform.eulerAngles = rotation3;
		float z = base.transform.eulerAngles.z;
		// miTorreta is read again, so the y written above is kept.
		Vector3 rotation5 = this.miTorreta.transform.eulerAngles;
		rotation5.z = z;
		this.miTorreta.transform.eulerAngles = rotation5;
	}

	public void Main()
	{
	}
}
