/*
 * Chases the object tagged Player and damages it on reaching it. While ismoving is set, Update
 * runs one ChasePlayer step per frame. Within 1.5 units that step sends ApplyDamage with 5 and
 * clears ismoving. Update then waits more than one second before chasing again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class FollowPlayer : MonoBehaviour
{
	private bool ismoving;

	private GameObject target;

	public int enemyvelocity;

	/// <summary>
	/// Seconds since the last hit, reset to 0 when the chase resumes.
	/// </summary>
	private float attaking;

	public FollowPlayer()
	{
		ismoving = false;
		enemyvelocity = 5;
	}

	public virtual void Start()
	{
		// Looked up once only; if no object has the tag, Update never chases.
		target = GameObject.FindWithTag("Player");
		ismoving = true;
	}

	public virtual void Update()
	{
		if (!ismoving)
		{
			attaking += Time.deltaTime;
			if (attaking > 1)
			{
				ismoving = true;
				attaking = 0f;
			}
		}
		else if ((bool)target)
		{
			StartCoroutine(ChasePlayer(target));
		}
	}

	public virtual IEnumerator ChasePlayer(GameObject target)
	{
		Vector3 toTarget = target.transform.position - base.transform.position;
		// Zeroing y keeps LookRotation level, so the enemy turns only about the vertical axis.
		toTarget.y = 0f;
		base.transform.rotation = Quaternion.Slerp(base.transform.rotation, Quaternion.LookRotation(toTarget), 3f * Time.deltaTime);
		base.transform.eulerAngles = new Vector3(0f, base.transform.eulerAngles.y, 0f);
		Vector3 forward = base.transform.TransformDirection(Vector3.forward);
		float alignment = Vector3.Dot(forward, toTarget.normalized);
		alignment = Mathf.Clamp01(alignment);
		if (Vector3.Distance(base.transform.position, target.transform.position) < 1.5f)
		{
			ismoving = false;
			// DontRequireReceiver lets the message go through without an error when nothing
			// handles ApplyDamage.
			target.SendMessageUpwards("ApplyDamage", 5, SendMessageOptions.DontRequireReceiver);
		}
		else
		{
			toTarget = forward * enemyvelocity * alignment;
			((CharacterController)GetComponent(typeof(CharacterController))).SimpleMove(toTarget);
		}
		yield return null;
	}

	public virtual void Main()
	{
	}
}
