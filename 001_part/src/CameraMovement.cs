/*
 * Pans, raises and turns the camera's transform from keyboard and scroll input every frame. The
 * horizontal and vertical axes move it along its own axes. The scroll wheel changes its world
 * height a limited number of steps, and Q and E orbit it. ScrollCount counts the steps taken
 * between ScrollWheelminPush and ScrollWheellimit.
 */
using System;
using UnityEngine;

[Serializable]
public class CameraMovement : MonoBehaviour
{
	public float cameraspeedmovement;

	public int ScrollWheellimit;

	private int ScrollWheelminPush;

	public int ScrollCount;

	public int speedrotation;

	public CameraMovement()
	{
		cameraspeedmovement = 6f;
		ScrollWheellimit = 10;
		ScrollWheelminPush = 0;
		ScrollCount = 5;
		speedrotation = 2;
	}

	public virtual void Start()
	{
		Vector3 eulerAngles = base.transform.eulerAngles;
		eulerAngles.x = 20;
		base.transform.eulerAngles = eulerAngles;
	}

	public virtual void Update()
	{
		if (!(Input.GetAxis("Horizontal") == 0f))
		{
			// Multiplying by localRotation puts the offset in the transform's own frame, so
			// panning follows the current yaw and the 20-degree pitch.
			base.transform.localPosition += base.transform.localRotation * new Vector3(Input.GetAxis("Horizontal") * Time.deltaTime * cameraspeedmovement, 0f, 0f);
		}
		if (!(Input.GetAxis("Vertical") == 0f))
		{
			base.transform.localPosition += base.transform.localRotation * new Vector3(0f, Input.GetAxis("Vertical") * Time.deltaTime * cameraspeedmovement, Input.GetAxis("Vertical") * Time.deltaTime * cameraspeedmovement);
		}
		// With the defaults, ScrollCount starts at 5 and rises until it reaches 10, and
		// down-scrolls lower it until it reaches 0, so five steps are open each way.
		if (Input.GetAxis("Mouse ScrollWheel") > 0f && !(ScrollCount < ScrollWheelminPush) && ScrollCount < ScrollWheellimit)
		{
			// Height changes by cameraspeedmovement times the wheel delta, so the distance of one
			// counted step depends on the wheel value.
			float height = base.camera.transform.position.y + cameraspeedmovement * Input.GetAxis("Mouse ScrollWheel");
			Vector3 position = base.camera.transform.position;
			position.y = height;
			base.camera.transform.position = position;
			ScrollCount = checked(ScrollCount + 1);
		}
		if (Input.GetAxis("Mouse ScrollWheel") < 0f && ScrollCount > ScrollWheelminPush && !(ScrollCount > ScrollWheellimit))
		{
			float height = base.camera.transform.position.y + cameraspeedmovement * Input.GetAxis("Mouse ScrollWheel");
			Vector3 position = base.camera.transform.position;
			position.y = height;
			base.camera.transform.position = position;
			ScrollCount = checked(ScrollCount - 1);
		}
		if (Input.GetKey(KeyCode.Q))
		{
			// Turns by speedrotation degrees on each frame the key is held, with no deltaTime
			// scaling.
			base.transform.RotateAround(base.transform.localPosition, Vector3.up, speedrotation * -1);
		}
		if (Input.GetKey(KeyCode.E))
		{
			base.transform.RotateAround(base.transform.localPosition, Vector3.up, speedrotation);
		}
	}

	public virtual void Main()
	{
	}
}
