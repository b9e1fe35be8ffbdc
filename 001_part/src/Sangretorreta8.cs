/*
 * Keeps one turret's health from projectile hits and shows its damage stages. OnCollisionEnter
 * lowers health and adds score by the hitting object's tag. Update switches on effects as health
 * falls to 50, 30 and 20, and at 0 or below starts dieturret. That coroutine plays the explosion,
 * counts the kill, spawns one Health pickup and sets UltimoIman.findUpdate, then destroys canete
 * after two seconds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Boo.Lang;
using Boo.Lang.Runtime;
using UnityEngine;

/// <summary>
/// Turret health, damage effects and death for this turret. Each turret has its own health.
/// </summary>
[Serializable]
public class Sangretorreta8 : MonoBehaviour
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

	/// <summary>
	/// From 100, two Misilplasma hits or one BalaNuclear hit reach 0, while bala1 takes seven hits
	/// (100 - 105 = -5).
	/// </summary>
	public int liveturret = 100;

	public bool CanSpawnHealth;

	public Sangretorreta8()
	{
		CanSpawnHealth = true;
	}

	public virtual void OnCollisionEnter(Collision collision)
	{
		// Each tag is tested on its own, but an object has one tag, so at most one branch applies
		// per collision.
		if (RuntimeServices.EqualityOperator(collision.gameObject.tag, "bala1"))
		{
			playerscript.Score = checked(playerscript.Score + 20);
			liveturret = checked(liveturret - 15);
		}
		if (RuntimeServices.EqualityOperator(collision.gameObject.tag, "bala3"))
		{
			playerscript.Score = checked(playerscript.Score + 50);
			liveturret = checked(liveturret - 6);
		}
		if (RuntimeServices.EqualityOperator(collision.gameObject.tag, "Misilplasma"))
		{
			playerscript.Score = checked(playerscript.Score + 200);
			liveturret = checked(liveturret - 50);
		}
		if (RuntimeServices.EqualityOperator(collision.gameObject.tag, "BalaNuclear"))
		{
			playerscript.Score = checked(playerscript.Score + 400);
			liveturret = checked(liveturret - 100);
		}
	}

	public virtual void Update()
	{
		// Effects are only ever switched on; health only falls, so once a stage is reached its
		// effects stay on.
		if (!(liveturret > 50))
		{
			Electricidad.gameObject.active = true;
		}
		if (!(liveturret > 30))
		{
			chispas.particleEmitter.emit = true;
			humonegro.particleEmitter.emit = true;
			humonegroacompa.particleEmitter.emit = true;
		}
		if (!(liveturret > 20))
		{
			humito.particleEmitter.emit = true;
		}
		// CanSpawnHealth also serves as the has-died flag: dieturret clears it before its first
		// yield, so this condition fails from the next frame on.
		if (!(liveturret > 0) && CanSpawnHealth)
		{
			StartCoroutine(dieturret());
		}
	}

	public virtual IEnumerator dieturret()
	{
		// The kill counters change only when the audio source is idle at death.
		if (!base.audio.isPlaying)
		{
			PuntajeScreen.KillOkTOR = true;
			Textobalas.Torretas = checked(Textobalas.Torretas + 1);
			base.audio.clip = Exploturret;
			base.audio.Play();
		}
		Explosion.gameObject.active = true;
		// Cleared on the first call: one health pickup, and Update starts this only once.
		if (CanSpawnHealth)
		{
			CanSpawnHealth = false;
			UnityEngine.Object.Instantiate(Health, base.transform.position, base.transform.rotation);
		}
		UltimoIman.findUpdate = true;
		// The explosion shows for two seconds before canete is destroyed.
		yield return new WaitForSeconds(2f);
		UnityEngine.Object.DestroyObject(canete);
	}

	public virtual void Main()
	{
	}
}
