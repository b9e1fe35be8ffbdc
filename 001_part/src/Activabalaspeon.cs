/*
 * Spawns bullets while Enemy is within nDistMax, 200 by default, of puntodisparo, using the same
 * latched on and off switch as the other shooters. Unlike them, it has no odd-second gate: every
 * frame with disparar set creates one bullitPrefab at nave's position with this object's rotation.
 */
using System;
using UnityEngine;

[Serializable]
public class Activabalaspeon : MonoBehaviour
{
	public Transform bullitPrefab;

	public int savedTime = 0;

	public Transform nave;

	public GameObject puntodisparo;

	public int accelZ = 5;

	public GameObject Enemy;

	public bool disparar;

	public bool isActive = true;

	public float nDistMax = 200f;

	public static bool disparando = false;

	public Activabalaspeon()
	{
	}

	public void Update()
	{
		float distance = Vector3.Distance(this.Enemy.transform.position, this.puntodisparo.transform.position);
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
			Activabalaspeon.disparando = false;
			// One instance per frame, so the spawn rate follows the frame rate.
			UnityEngine.Object.Instantiate(this.bullitPrefab, this.nave.transform.position, base.transform.rotation);
		}
		else
		{
			Activabalaspeon.disparando = false;
		}
	}

	public void Main()
	{
	}
}
