/*
 * Moves a CharacterController only along the world X axis, like a side-scroller in 3D, and turns
 * it to face the way it travels. Start sets the starting yaw. FixedUpdate reads the horizontal
 * axis and the jump button only while the previous physics step reported ground contact, then
 * applies gravity and moves. The grounded flag carries each step's collision result into the next
 * step, so input is ignored until the first Move touches ground.
 */
using System;
using UnityEngine;

[Serializable]
[RequireComponent(typeof(CharacterController))]
public class BidimensionalControlin3D : MonoBehaviour
{
	public float speed;

	public float jumpSpeed;

	public float gravity;

	private Vector3 moveDirection;

	/// <summary>
	/// Set from the CollisionFlags.Below bit of the last Move call and starts false, so the first
	/// FixedUpdate only applies gravity.
	/// </summary>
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
		Vector3 eulerAngles = base.transform.eulerAngles;
		eulerAngles.y = startangle;
		base.transform.eulerAngles = eulerAngles;
	}

	public virtual void FixedUpdate()
	{
		if (grounded)
		{
			moveDirection = new Vector3(Input.GetAxis("Horizontal"), 0f, 0f);
			// Facing right means a yaw near 90; inside the 85–95 window the yaw snaps to exactly
			// 90 and the body moves at full speed.
			if (Input.GetAxis("Horizontal") > 0f && base.transform.eulerAngles.y > 85f && base.transform.eulerAngles.y < 95f)
			{
				Vector3 eulerAngles = base.transform.eulerAngles;
				eulerAngles.y = 90;
				base.transform.eulerAngles = eulerAngles;
				moveDirection *= speed;
			}
			else if (Input.GetAxis("Horizontal") > 0f && (base.transform.eulerAngles.y <= 85f || base.transform.eulerAngles.y >= 95f))
			{
				// Outside the window it turns by -360 degrees per second while moving; from 270 at
				// a deltaTime of 0.02 it turns 7.2 degrees per step, so it needs 25 steps to come
				// round.
				base.transform.RotateAround(base.transform.position, Vector3.up, -360f * Time.deltaTime);
				moveDirection *= speed;
			}
			if (Input.GetAxis("Horizontal") < 0f && base.transform.eulerAngles.y > 265f && base.transform.eulerAngles.y < 275f)
			{
				Vector3 eulerAngles = base.transform.eulerAngles;
				eulerAngles.y = 270;
				base.transform.eulerAngles = eulerAngles;
				moveDirection *= speed;
			}
			else if (Input.GetAxis("Horizontal") < 0f && (base.transform.eulerAngles.y <= 265f || base.transform.eulerAngles.y >= 275f))
			{
				base.transform.RotateAround(base.transform.position, Vector3.up, 360f * Time.deltaTime);
				moveDirection *= speed;
			}
			// A jump snaps the facing at once and skips the gradual turn.
			if (Input.GetButton("Jump"))
			{
				moveDirection.y = jumpSpeed;
				if (Input.GetAxis("Horizontal") > 0f)
				{
					Vector3 eulerAngles = base.transform.eulerAngles;
					eulerAngles.y = 90;
					base.transform.eulerAngles = eulerAngles;
				}
				else if (Input.GetAxis("Horizontal") < 0f)
				{
					Vector3 eulerAngles = base.transform.eulerAngles;
					eulerAngles.y = 270;
					base.transform.eulerAngles = eulerAngles;
				}
			}
		}
		// moveDirection is rebuilt only when grounded, so gravity piles up in its y while
		// airborne; a jumpSpeed of 8 and gravity of 20 reach zero vertical speed after 0.4
		// seconds.
		moveDirection.y = moveDirection.y - gravity * Time.deltaTime;
		CharacterController controller = (CharacterController)GetComponent(typeof(CharacterController));
		CollisionFlags flags = controller.Move(moveDirection * Time.deltaTime);
		grounded = (flags & CollisionFlags.Below) != 0;
	}

	public virtual void Main()
	{
	}
}
