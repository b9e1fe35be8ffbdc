/*
 * Spawns bullets while Enemy is within nDistMax of puntodisparo2, without any shared flag.
 * isActive latches the on and off switch as the distance crosses the threshold. While firing,
 * Shoot runs in frames whose whole-second play time is odd, and each run can create a bullitPrefab
 * at nave's position with this object's rotation.
 */
using System;
using UnityEngine;

[Serializable]
public class Activabalas2 : MonoBehaviour
{
	public Transform bullitPrefab;

	public int savedTime = 0;

	public Transform nave;

	public GameObject puntodisparo2;

	public int accelZ = 5;

	public GameObject Enemy;

	public bool disparar;

	public bool isActive = true;

	public float nDistMax = 70f;

	public Activabalas2()
	{
	}

	public void Update()
	{
		float distance = Vector3.Distance(this.Enemy.transform.position, this.puntodisparo2.transform.position);
		if (!(distance < this.nDistMax) && !this.isActive)
		{
			this.disparar = false;
			this.isActive = true;
		}
		else if (distance <= this.nDistMax && this.isActive)
		{
			this.disparar = true;
			this.isActive = false;
		}
		if (this.disparar)
		{
			// Truncation means every frame from 1.0 up to just below 2.0 counts as second 1, which
			// is odd.
			int seconds = (int)Time.time;
			if (seconds % 2 != 0)
			{
				this.Shoot(seconds);
			}
		}
	}

	public void Shoot(object seconds)
	{
		// A bullet is made only if the boxed second count is not equal to savedTime.
		if (!Boo.Lang.Runtime.RuntimeServices.EqualityOperator(seconds, this.savedTime))
		{
			UnityEngine.Object.Instantiate(this.bullitPrefab, this.nave.transform.position, base.transform.rotation);
		}
	}

	public void Main()
	{
	}
}
