/*
 * Moves the player's ship from mouse motion each frame, tilts it when x passes ±1.7, and draws
 * score and lives labels.
 */
using System;
using UnityEngine;

[Serializable]
public class PlayerShipController : MonoBehaviour
{
	public int horizontalSpeed;
	public float verticalSpeed;
	public  int speedRotation;
	public int speedRotation2;
	public int playerlives;
	public static int playerScore;

	public void Start()
	{
		// At start, a positive x is reset to 0, while a negative x is kept.
		if (transform.position.x > 0)
		{
			Vector3 position = transform.position;
			position.x = 0;
			transform.position = position;
		}
	}

	public void Update()
	{
		Screen.showCursor = false;
		float horizontal = horizontalSpeed * Input.GetAxis("Mouse X") * Time.deltaTime;
		float vertical = verticalSpeed * Input.GetAxis("Mouse Y") * Time.deltaTime;
		// Mouse Y moves the ship along its local x axis and mouse X along negative local z, both
		// scaled by deltaTime.
		transform.Translate(vertical, 0, horizontal * -1);
		// At x of 1.7 or more the ship tilts at -10 degrees per second about x, and at -1.7 or
		// less at +10.
		if (!(transform.position.x < 1.7f))
		{
			transform.Rotate(-10 * Time.deltaTime, 0, 0);
		}
		if (!(transform.position.x > 1.7f * -1))
		{
			transform.Rotate(10 * Time.deltaTime, 0, 0);
		}
		if (!(transform.position.x > 1.7f))
		{
			Quaternion rotation = transform.rotation;
			rotation.y = 440;
			transform.rotation = rotation;
			transform.Rotate(0, 0, 0);
		}
	}

	public void OnGUI()
	{
		GUI.Label(new Rect(10, 10, 200, 50), "Score:" + playerscript.Score);
		GUI.Label(new Rect(10, 30, 200, 50), "Lives:" + playerlives);
	}

	public void Main()
	{
	}
}
