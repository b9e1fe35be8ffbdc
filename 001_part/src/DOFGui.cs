/*
 * Shows and edits the depth-of-field settings of a DepthOfFieldEffect on the same object. OnGUI
 * draws a small window with the focal distance and range to one decimal, and Update changes them
 * by key with clamping.
 */
using System;
using UnityEngine;

[Serializable]
public class DOFGui : MonoBehaviour
{
	public DOFGui()
	{
	}

	public void OnGUI()
	{
		DepthOfFieldEffect depthOfFieldEffect = (DepthOfFieldEffect)base.GetComponent(typeof(DepthOfFieldEffect));
		// Area at pixel (5,5), 250 wide and 80 tall, drawn with the skin's window style.
		GUILayout.BeginArea(new Rect(5f, 5f, 250f, 80f), GUI.skin.window);
		GUILayout.Label(Boo.Lang.Runtime.RuntimeServices.op_Addition("Focal distance (1/2 to change): ", depthOfFieldEffect.focalDistance.ToString("f1")), new GUILayoutOption[0]);
		GUILayout.Label(Boo.Lang.Runtime.RuntimeServices.op_Addition("Focal range (3/4 to change): ", depthOfFieldEffect.focalRange.ToString("f1")), new GUILayoutOption[0]);
		GUILayout.EndArea();
	}

	public void Update()
	{
		DepthOfFieldEffect depthOfFieldEffect = (DepthOfFieldEffect)base.GetComponent(typeof(DepthOfFieldEffect));
		// The changes scale with frame time, so each key moves its value at 5 units per second.
		float deltaTime = Time.deltaTime;
		if (Input.GetKey("1"))
		{
			// Holding 1 and 2 together cancels out; holding 2 for 0.5 s adds 2.5.
			depthOfFieldEffect.focalDistance = depthOfFieldEffect.focalDistance - 5f * deltaTime;
		}
		if (Input.GetKey("2"))
		{
			depthOfFieldEffect.focalDistance = depthOfFieldEffect.focalDistance + 5f * deltaTime;
		}
		if (Input.GetKey("3"))
		{
			depthOfFieldEffect.focalRange = depthOfFieldEffect.focalRange - 5f * deltaTime;
		}
		if (Input.GetKey("4"))
		{
			depthOfFieldEffect.focalRange = depthOfFieldEffect.focalRange + 5f * deltaTime;
		}
		// Clamping runs every frame, so values set out of range elsewhere are pulled back: focal
		// distance to 1 through 15, range to 1 through 30.
		depthOfFieldEffect.focalDistance = Mathf.Clamp(depthOfFieldEffect.focalDistance, 1f, 15f);
		depthOfFieldEffect.focalRange = Mathf.Clamp(depthOfFieldEffect.focalRange, 1f, 30f);
	}

	public void Main()
	{
	}
}
