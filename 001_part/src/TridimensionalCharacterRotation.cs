/*
 * Turns the object toward the level direction it moved in since the last frame, whatever moved it,
 * and eases the rotation in each LateUpdate.
 */
using System;
using UnityEngine;

[Serializable]
public class TridimensionalCharacterRotation : MonoBehaviour
{
	private Vector3 LastPosition;

	private Vector3 ActualPosition;

	public TridimensionalCharacterRotation()
	{
		LastPosition = Vector3.zero;
		ActualPosition = Vector3.zero;
	}

	/// <summary>
	/// Running after Update means this frame's movement is already applied when the position is
	/// sampled.
	/// </summary>
	public virtual void LateUpdate()
	{
		ActualPosition = base.transform.position;
		ActualPosition.y = 0f;
		// Skipping equal positions avoids LookRotation of a zero vector when the object stands
		// still.
		if (LastPosition != ActualPosition)
		{
			Quaternion quaternion = Quaternion.LookRotation(ActualPosition - LastPosition, base.transform.TransformDirection(Vector3.up));
			base.transform.rotation = Quaternion.Lerp(base.transform.rotation, quaternion, 10f * Time.deltaTime);
		}
		LastPosition = base.transform.position;
		LastPosition.y = 0f;
	}

	public virtual void Main()
	{
	}
}
