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
		// The Y angle in degrees; nave's X and Z angles stay unchanged.
		float y = base.transform.eulerAngles.y;
		Vector3 rotation = this.nave.transform.eulerAngles;
		rotation.y = y;
		this.nave.transform.eulerAngles = rotation;
	}

	public void Main()
	{
	}
}
