using System;
using UnityEngine;

/// <summary>
/// Both speeds default to 0, so nothing moves until they are set.
/// </summary>
[Serializable]
public class movimientobola : MonoBehaviour
{
	public int horizontalSpeed = 0;

	public float verticalSpeed = 0f;

	public movimientobola()
	{
	}

	public void Update()
	{
		float num = (float)this.horizontalSpeed * Input.GetAxis("Mouse X") * Time.deltaTime;
		float num2 = this.verticalSpeed * Input.GetAxis("Mouse Y") * Time.deltaTime;
		// Moves in local space. z is never changed.
		base.transform.Translate(num, num2, 0f);
	}

	public void Main()
	{
	}
}
