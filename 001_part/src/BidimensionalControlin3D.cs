using System;
using UnityEngine;

/// <summary>
/// Moves along world x. A yaw of 90 faces +x and 270 faces -x.
/// </summary>
[Serializable]
[RequireComponent(typeof(CharacterController))]
public class BidimensionalControlin3D : MonoBehaviour
{
	public float speed;

	public float jumpSpeed;

	public float gravity;

	private Vector3 moveDirection;

	private bool grounded;

	public int startangle;

	public BidimensionalControlin3D()
	{
		speed = 6f;
		jumpSpeed = 8f;
		gravity = 20f;
		startangle = 90;
		moveDirection = Vector3.zero;
		grounded = false;
	}

	public virtual void Start()
	{
		// Starts facing startangle, which is 90 by default.
		int num = startangle;
		Vector3 eulerAngles = base.transform.eulerAngles;
		float y;
		eulerAngles.y = (y = num);
		Vector3 eulerAngles3;
		base.transform.eulerAngles = (eulerAngles3 = eulerAngles);
	}

	public virtual void FixedUpdate()
	{
		// Input is read only on the ground, so in the air the last horizontal velocity carries on.
		if (grounded)
		{
			moveDirection = new Vector3(Input.GetAxis("Horizontal"), 0f, 0f);
			// Within 5 degrees of the target facing it snaps exactly; otherwise it turns 360
			// degrees per second. At a 0.02 s step that is 7.2 degrees, under the 10-degree
			// window, so the turn cannot skip past it.
			if ((((double)Input.GetAxis("Horizontal")) > 0.0) && (((double)base.transform.eulerAngles.y) > 85.0) && (((double)base.transform.eulerAngles.y) < 95.0))
			{
				int num = 90;
				Vector3 eulerAngles = base.transform.eulerAngles;
				float y;
				eulerAngles.y = (y = num);
				Vector3 eulerAngles2;
				base.transform.eulerAngles = (eulerAngles2 = eulerAngles);
				moveDirection *= speed;
			}
			else if ((((double)Input.GetAxis("Horizontal")) > 0.0) && ((((double)base.transform.eulerAngles.y) <= 85.0) || (((double)base.transform.eulerAngles.y) >= 95.0)))
			{
				base.transform.RotateAround(base.transform.position, Vector3.up, -360f * Time.deltaTime);
				moveDirection *= speed;
			}
			if ((((double)Input.GetAxis("Horizontal")) < 0.0) && (((double)base.transform.eulerAngles.y) > 265.0) && (((double)base.transform.eulerAngles.y) < 275.0))
			{
				int num3 = 270;
				Vector3 eulerAngles3 = base.transform.eulerAngles;
				float y3;
				eulerAngles3.y = (y3 = num3);
				Vector3 eulerAngles4;
				base.transform.eulerAngles = (eulerAngles4 = eulerAngles3);
				moveDirection *= speed;
			}
			else if ((((double)Input.GetAxis("Horizontal")) < 0.0) && ((((double)base.transform.eulerAngles.y) <= 265.0) || (((double)base.transform.eulerAngles.y) >= 275.0)))
			{
				base.transform.RotateAround(base.transform.position, Vector3.up, 360f * Time.deltaTime);
				moveDirection *= speed;
			}
			if (Input.GetButton("Jump"))
			{
				// A jump snaps the facing at once to the pressed direction.
				moveDirection.y = jumpSpeed;
				if (((double)Input.GetAxis("Horizontal")) > 0.0)
				{
					int num4 = 90;
					Vector3 eulerAngles5 = base.transform.eulerAngles;
					float y5;
					eulerAngles5.y = (y5 = num4);
					Vector3 eulerAngles6;
					base.transform.eulerAngles = (eulerAngles6 = eulerAngles5);
				}
				else if (((double)Input.GetAxis("Horizontal")) < 0.0)
				{
					int num5 = 270;
					Vector3 eulerAngles7 = base.transform.eulerAngles;
					float y7;
					eulerAngles7.y = (y7 = num5);
					Vector3 eulerAngles8;
					base.transform.eulerAngles = (eulerAngles8 = eulerAngles7);
				}
			}
		}
		// Gravity applies even on the ground. That small downward push keeps the controller
		// touching the ground, so the Below flag and grounded stay set.
		moveDirection.y = moveDirection.y - gravity * Time.deltaTime;
		CharacterController component = (CharacterController)GetComponent(typeof(CharacterController));
		CollisionFlags val = component.Move(moveDirection * Time.deltaTime);
		// Comes from this step's Move and is used on the next step.
		grounded = (val & CollisionFlags.Below) != 0;
	}

	public virtual void Main()
	{
	}
}
