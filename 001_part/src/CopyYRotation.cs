using System;
using UnityEngine;

[Serializable]
public class CopyYRotation : MonoBehaviour
{
	public GameObject nave;

	public CopyYRotation()
	{
	}

	public void Update()
	{
		// This is the raw quaternion y component, not an angle in degrees. nave's x, z and w stay
		// unchanged.
		float y = base.transform.rotation.y;
		Quaternion rotation = this.nave.transform.rotation;
		rotation.y = y;
		this.nave.transform.rotation = rotation;
	}

	public void Main()
	{
	}
}
