/*
 * Spawns bullets while an Enemy is within nDistMax of puntodisparo and publishes whether a bullet
 * was spawned in the static flag disparando. Update first turns firing on or off as the distance
 * crosses the threshold, using isActive as a latch. While firing, it calls Shoot only during odd
 * whole seconds of play time. Shoot creates a bullitPrefab copy at nave's position, facing the way
 * this object faces.
 */
using System;
using UnityEngine;

[Serializable]
public class Activabalas : MonoBehaviour
{
	public Transform bullitPrefab;

	public int savedTime = 0;

	public Transform nave;

	public GameObject puntodisparo;

	public int accelZ = 5;

	public GameObject Enemy;

	public bool disparar;

	public bool isActive = true;

	public float nDistMax = 70f;

	public static bool disparando = false;

	public Activabalas()
	{
	}

	public void Update()
	{
		float distance = Vector3.Distance(this.Enemy.transform.position, this.puntodisparo.transform.position);
		// isActive is true while not firing, so each branch runs once per crossing of nDistMax
		// rather than every frame.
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
			// The flag is cleared first each firing frame and only set again if Shoot spawns a
			// bullet.
			Activabalas.disparando = false;
			int seconds = (int)Time.time;
			// Example: Time.time 3.4 truncates to 3, which is odd, so Shoot runs; at 4.2 it gives
			// 4 and no bullet is made.
			if (seconds % 2 != 0)
			{
				this.Shoot(seconds);
			}
		}
		else
		{
			Activabalas.disparando = false;
		}
	}

	public void Shoot(object seconds)
	{
		// Boo equality compares the boxed second count with savedTime; a bullet spawns only when
		// they differ.
		if (!Boo.Lang.Runtime.RuntimeServices.EqualityOperator(seconds, this.savedTime))
		{
			Activabalas.disparando = true;
			UnityEngine.Object.Instantiate(this.bullitPrefab, this.nave.transform.position, base.transform.rotation);
		}
	}

	public void Main()
	{
	}
}
