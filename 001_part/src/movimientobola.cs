/*
 * Moves this object within its local X and Y plane by the mouse movement of each frame, scaled by
 * the two speeds.
 */
using System;
using UnityEngine;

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
		// Example: horizontalSpeed 100, Mouse X 0.5 and deltaTime 0.02 give a 1-unit move; the
		// default speeds of 0 give none.
		float horizontal = this.horizontalSpeed * Input.GetAxis("Mouse X") * Time.deltaTime;
		float vertical = this.verticalSpeed * Input.GetAxis("Mouse Y") * Time.deltaTime;
		base.transform.Translate(horizontal, vertical, 0f);
	}

	public void Main()
	{
	}
}
