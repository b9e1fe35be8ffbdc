using System;
using Boo.Lang.Runtime;
using UnityEngine;

[Serializable]
public class Sangretorreta20 : MonoBehaviour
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
	/// Static: all instances of this class share one health value, set to 100 once when the type
	/// loads, not once per turret.
	/// </summary>
	public static int liveturret;

	public Sangretorreta20()
	{
		uno = true;
	}

	static Sangretorreta20()
	{
		liveturret = 100;
	}

	public void OnCollisionEnter(Collision collision)
	{
		if (RuntimeServices.EqualityOperator(RuntimeServices.GetProperty(collision.gameObject, "tag"), "bala1"))
		{
			playerscript.Score = checked(playerscript.Score + 20);
			// A bala1 hit takes 15, so seven hits bring 100 down to -5.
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
		// The checks are not exclusive, so lower health keeps the earlier effects on as well.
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
		// While health is at or below zero, another dieturret coroutine starts every frame.
		if (liveturret <= 0)
		{
			StartCoroutine(dieturret());
		}
	}

	public System.Collections.IEnumerator dieturret()
	{
		// The kill is counted only while no clip plays, which skips the per-frame repeats during
		// playback.
		if (!audio.isPlaying)
		{
			PuntajeScreen.KillOkTOR = true;
			Textobalas.Torretas = checked(Textobalas.Torretas + 1);
			audio.clip = Exploturret;
			audio.Play();
		}
		Explosion.gameObject.active = true;
		// uno keeps the pickup to one spawn across the repeated coroutines.
		if (uno)
		{
			uno = false;
			UnityEngine.Object.Instantiate(Health, transform.position, transform.rotation);
		}
		UltimoIman.findUpdate = true;
		yield return new UnityEngine.WaitForSeconds(2);
		UnityEngine.Object.DestroyObject(canete);
	}

	public void Main()
	{
	}
}
