/*
 * Walks the object to a clicked point. A Fire1 click whose ray through cam hits a collider stores
 * the hit. On each frame while ismoving is set, GoToPoint turns the object toward the point and
 * moves it with SimpleMove. Movement stops within 1 unit of the point, or when a controller
 * contact has a y direction of at least -0.3 and a z direction under 1.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class ClickandGo2 : MonoBehaviour
{
	public Camera cam;

	public int playervelocity;

	private bool ismoving;

	private RaycastHit hit;

	public ClickandGo2()
	{
		playervelocity = 6;
		ismoving = false;
	}

	public virtual void Update()
	{
		Ray ray = cam.ScreenPointToRay(Input.mousePosition);
		RaycastHit clicked;
		if (Input.GetButtonDown("Fire1") && Physics.Raycast(ray, out clicked, float.PositiveInfinity))
		{
			hit = clicked;
			ismoving = true;
		}
		if (ismoving)
		{
			// GoToPoint does all its work before its single yield, so each call performs exactly
			// one step of turning and moving.
			StartCoroutine(GoToPoint(hit.point));
		}
	}

	public virtual void OnControllerColliderHit(ControllerColliderHit col)
	{
		// Contacts made while moving down more steeply than -0.3 are ignored; other contacts stop
		// the movement.
		if (!(col.moveDirection.y < 0.3f * -1f) && col.moveDirection.z < 1f)
		{
			ismoving = false;
		}
	}

	public virtual IEnumerator GoToPoint(Vector3 pos)
	{
		Vector3 toDestination = pos - base.transform.position;
		base.transform.rotation = Quaternion.Slerp(base.transform.rotation, Quaternion.LookRotation(toDestination), 10f * Time.deltaTime);
		base.transform.eulerAngles = new Vector3(0f, base.transform.eulerAngles.y, 0f);
		Vector3 forward = base.transform.TransformDirection(Vector3.forward);
		// The dot product, clamped to 0–1, scales speed by how directly the object faces the
		// point; facing away gives 0, so it turns in place first.
		float alignment = Vector3.Dot(forward, toDestination.normalized);
		alignment = Mathf.Clamp01(alignment);
		if (Vector3.Distance(pos, base.transform.position) < 1f)
		{
			ismoving = false;
		}
		else
		{
			toDestination = forward * playervelocity * alignment;
			((CharacterController)GetComponent(typeof(CharacterController))).SimpleMove(toDestination);
		}
		yield return null;
	}

	public virtual void Main()
	{
	}
}
