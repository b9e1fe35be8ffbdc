/*
 * Counts damage to a large ship from tagged projectiles and shows its decline in stages.
 * OnCollisionEnter lowers health by a fixed amount per tag. Update compares health with thresholds
 * every frame, destroying the shield and enabling smoke, and at zero replaces the ship with an
 * explosion and debris. After five seconds, diet awards points and destroys the ship.
 */
using System;
using UnityEngine;
using Boo.Lang.Runtime;

[Serializable]
public class navegrandelive1 : MonoBehaviour
{
	public GameObject humo1;
	public GameObject humo2;
	public GameObject humo3;
	public GameObject humo4;
	public GameObject humo5;
	public GameObject humo6;
	public GameObject Explosion;
	public GameObject escudo;
	public GameObject nave;
	public GameObject collision;
	public GameObject escombro1;
	public GameObject escombro2;
	public GameObject escombro3;
	public GameObject escombro4;
	public GameObject escombro5;
	public GameObject escombro6;
	public GameObject escombro7;
	public GameObject escombro8;
	public GameObject escombro9;
	public GameObject escombro10;
	public GameObject escombro11;
	public GameObject escombro12;
	public GameObject escombro13;
	public GameObject escombro14;
	public GameObject escombro15;
	/// <summary>
	/// This ship's own health, from 200.
	/// </summary>
	public int liveturret = 200;
	/// <summary>
	/// Static, so one value is shared by all instances of this class; it becomes true when any of
	/// them reaches zero health and is not reset here.
	/// </summary>
	public static bool notshoot = false;

	/// <summary>
	/// A hit costs 1, 3, 50 or 100 depending on the tag, so two BalaNuclear hits take 200 to 0;
	/// collision here is the argument, hiding the field.
	/// </summary>
	public void OnCollisionEnter(Collision  collision)
	{
		if (RuntimeServices.EqualityOperator(RuntimeServices.GetProperty(collision.gameObject, "tag"), "bala1"))
		{
			liveturret--;
		}
		if (RuntimeServices.EqualityOperator(RuntimeServices.GetProperty(collision.gameObject, "tag"), "bala3"))
		{
			liveturret -= 3;
		}
		if (RuntimeServices.EqualityOperator(RuntimeServices.GetProperty(collision.gameObject, "tag"), "Misilplasma"))
		{
			liveturret -= 50;
		}
		if (RuntimeServices.EqualityOperator(RuntimeServices.GetProperty(collision.gameObject, "tag"), "BalaNuclear"))
		{
			liveturret -= 100;
		}
	}

	public void Update()
	{
		// These checks are independent and rerun every frame, so each effect is reapplied while
		// health stays at or below its threshold.
		if (!(liveturret > 100))
		{
			UnityEngine.Object.DestroyObject(escudo);
		}
		if (!(liveturret > 70))
		{
			humo5.gameObject.active = true;
		}
		if (!(liveturret > 90))
		{
			humo4.gameObject.active = true;
		}
		if (!(liveturret > 50))
		{
			humo1.gameObject.active = true;
		}
		if (!(liveturret > 30))
		{
			humo2.gameObject.active = true;
		}
		if (!(liveturret > 20))
		{
			humo6.gameObject.active = true;
			humo3.gameObject.active = true;
		}
		// At zero or below, this block runs on every frame too, so diet is scheduled once per
		// frame.
		if (!(liveturret > 0))
		{
			notshoot = true;
			humo5.gameObject.active = false;
			humo4.gameObject.active = false;
			humo1.gameObject.active = false;
			humo2.gameObject.active = false;
			humo6.gameObject.active = false;
			humo3.gameObject.active = false;
			Explosion.gameObject.active = true;
			escombro1.gameObject.active = true;
			escombro2.gameObject.active = true;
			escombro3.gameObject.active = true;
			escombro4.gameObject.active = true;
			escombro5.gameObject.active = true;
			escombro6.gameObject.active = true;
			escombro7.gameObject.active = true;
			escombro8.gameObject.active = true;
			escombro9.gameObject.active = true;
			escombro10.gameObject.active = true;
			escombro11.gameObject.active = true;
			escombro12.gameObject.active = true;
			escombro13.gameObject.active = true;
			escombro14.gameObject.active = true;
			escombro15.gameObject.active = true;
			nave.gameObject.renderer.enabled = false;
			collision.gameObject.active = false;
			Invoke("diet", 5);
		}
	}

	public void diet()
	{
		// After the ship is destroyed this check fails, so later scheduled calls add no more
		// points.
		if (nave)
		{
			PuntajeScreen.KillOk = true;
			playerscript.Score += 10000;
			Textobalas.crucero++;
			UnityEngine.Object.Destroy(nave);
		}
	}

	public void Main()
	{
	}
}
