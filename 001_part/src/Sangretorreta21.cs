/*
 * Tracks one turret's health as tagged projectiles hit it, adds points to the shared
 * playerscript.Score for each hit, and turns on heavier damage effects as health falls. Update
 * checks liveturret every frame and, at zero or below, starts dieturret. dieturret plays the
 * blast, raises the shared kill counters, drops one Health pickup and destroys canete after two
 * seconds.
 */
using System;
using Boo.Lang.Runtime;
using UnityEngine;

[Serializable]
public class Sangretorreta21 : MonoBehaviour
{
	public GameObject chispas;

	public GameObject humonegro;

	public GameObject humonegroacompa;

	public GameObject Electricidad;

	public GameObject humito;

	public GameObject Explosion;

	public AudioClip Exploturret;

	public GameObject canete;

	public GameObject Enemi;

	public GameObject Health;

	public bool uno;

	/// <summary>
	/// Each turret's own health, set to 100 when it is made.
	/// </summary>
	public int liveturret;

	public Sangretorreta21()
	{
		uno = true;
		liveturret = 100;
	}

	public void OnCollisionEnter(Collision collision)
	{
		// The four tag checks stand apart; a hit whose tag matches none of them changes nothing.
		if (RuntimeServices.EqualityOperator(RuntimeServices.GetProperty(collision.gameObject, "tag"), "bala1"))
		{
			playerscript.Score = checked(playerscript.Score + 20);
			liveturret = checked(liveturret - 15);
		}
		if (RuntimeServices.EqualityOperator(RuntimeServices.GetProperty(collision.gameObject, "tag"), "bala3"))
		{
			playerscript.Score = checked(playerscript.Score + 50);
			liveturret = checked(liveturret - 6);
		}
		if (RuntimeServices.EqualityOperator(RuntimeServices.GetProperty(collision.gameObject, "tag"), "Misilplasma"))
		{
			playerscript.Score = checked(playerscript.Score + 200);
			// A fresh turret dies after two Misilplasma hits: 100 - 50 - 50 = 0.
			liveturret = checked(liveturret - 50);
		}
		if (RuntimeServices.EqualityOperator(RuntimeServices.GetProperty(collision.gameObject, "tag"), "BalaNuclear"))
		{
			playerscript.Score = checked(playerscript.Score + 400);
			liveturret = checked(liveturret - 100);
		}
	}

	public void Update()
	{
		// Effects stack as health drops and are switched on again every frame, so once on they
		// stay on.
		if (liveturret <= 50)
		{
			Electricidad.gameObject.active = true;
		}
		if (liveturret <= 30)
		{
			chispas.particleEmitter.emit = true;
			humonegro.particleEmitter.emit = true;
			humonegroacompa.particleEmitter.emit = true;
		}
		if (liveturret <= 20)
		{
			humito.particleEmitter.emit = true;
		}
		// dieturret clears uno as it starts, so it starts once.
		if (liveturret <= 0 && uno)
		{
			// The first call runs dieturret up to its first yield at once, so uno is false before
			// the next frame.
			StartCoroutine(dieturret());
		}
	}

	public System.Collections.IEnumerator dieturret()
	{
		// The kill is counted only while no clip plays.
		if (!audio.isPlaying)
		{
			PuntajeScreen.KillOkTOR = true;
			Textobalas.Torretas = checked(Textobalas.Torretas + 1);
			audio.clip = Exploturret;
			audio.Play();
		}
		Explosion.gameObject.active = true;
		// uno keeps the pickup, and dieturret, to one per turret.
		if (uno)
		{
			uno = false;
			UnityEngine.Object.Instantiate(Health, transform.position, transform.rotation);
		}
		UltimoIman.findUpdate = true;
		// Collisions in these two seconds still count toward score even though the turret is
		// already dead.
		yield return new UnityEngine.WaitForSeconds(2);
		UnityEngine.Object.DestroyObject(canete);
	}

	public void Main()
	{
	}
}
