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
		// Raw quaternion components: y and z go to miTorreta, x goes to miCanion.
		float y = base.transform.rotation.y;
		Quaternion rotation = this.miTorreta.transform.rotation;
		rotation.y = y;
		this.miTorreta.transform.rotation = rotation;
		float x = base.transform.rotation.x;
		Quaternion rotation3 = this.miCanion.transform.rotation;
		rotation3.x = x;
		this.miCanion.transform.rotation = rotation3;
		float z = base.transform.rotation.z;
		// miTorreta is read again, so the y written above is kept.
		Quaternion rotation5 = this.miTorreta.transform.rotation;
		rotation5.z = z;
		this.miTorreta.transform.rotation = rotation5;
	}

	public void Main()
	{
	}
}
