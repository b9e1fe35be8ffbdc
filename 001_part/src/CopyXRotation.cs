using System;
using UnityEngine;

[Serializable]
public class CopyXRotation : MonoBehaviour
{
	public GameObject movimientoX;

	public CopyXRotation()
	{
	}

	public void Update()
	{
		// The pitch angle in degrees; movimientoX keeps its Y and Z angles.
		float x = base.transform.eulerAngles.x;
		Vector3 rotation = this.movimientoX.transform.eulerAngles;
		rotation.x = x;
		this.movimientoX.transform.eulerAngles = rotation;
	}

	public void Main()
	{
	}
}
