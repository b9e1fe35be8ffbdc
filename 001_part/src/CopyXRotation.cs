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
		// Raw quaternion x component, not a pitch angle. movimientoX keeps its y, z and w.
		float x = base.transform.rotation.x;
		Quaternion rotation = this.movimientoX.transform.rotation;
		rotation.x = x;
		this.movimientoX.transform.rotation = rotation;
	}

	public void Main()
	{
	}
}
