/*
 * Tracks a turret's health, lowering it and adding to playerscript.Score when tagged projectiles
 * hit it. Each frame, Update compares the health with falling thresholds to switch on damage
 * effects in stages, and at zero or below it starts dieturret. That coroutine plays the explosion,
 * updates shared counters, spawns a Health pickup and destroys canete two seconds later.
 * HealthSpawnPending, which both methods use, keeps that start to one.
 */
using UnityEngine;

[System.Serializable]
public class Sangretorreta6 : MonoBehaviour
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

	public bool HealthSpawnPending = true;

	/// <summary>
	/// This turret's own health.
	/// </summary>
	public int liveturret = 100;

	/// <summary>
	/// Example from 100: seven bala1 hits give 85, 70, 55, 40, 25, 10, then -5, which reaches the
	/// death check. A single BalaNuclear hit ends it.
	/// </summary>
	public void OnCollisionEnter(Collision collision)
	{
		if (collision.gameObject.tag == "bala1")
		{
			playerscript.Score += 20;
			liveturret -= 15;
		}
		if (collision.gameObject.tag == "bala3")
		{
			playerscript.Score += 50;
			liveturret -= 6;
		}
		if (collision.gameObject.tag == "Misilplasma")
		{
			playerscript.Score += 200;
			liveturret -= 50;
		}
		if (collision.gameObject.tag == "BalaNuclear")
		{
			playerscript.Score += 400;
			liveturret -= 100;
		}
	}

	public void Update()
	{
		// Effects are only ever switched on, so as health falls, later stages are added while
		// earlier ones stay active.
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
		if (!(liveturret > 0) && HealthSpawnPending)
		{
			StartCoroutine(dieturret());
		}
	}

	public System.Collections.IEnumerator dieturret()
	{
		// Update starts this once, at zero health, while HealthSpawnPending is set.
		if (!GetComponent<AudioSource>().isPlaying)
		{
			PuntajeScreen.KillOkTOR = true;
			Textobalas.Torretas++;
			GetComponent<AudioSource>().clip = Exploturret;
			GetComponent<AudioSource>().Play();
		}
		Explosion.gameObject.active = true;
		if (HealthSpawnPending)
		{
			// Cleared before spawning, so one pickup spawns and Update starts this once.
			HealthSpawnPending = false;
			Instantiate(Health, transform.position, transform.rotation);
		}
		UltimoIman.findUpdate = true;
		yield return new WaitForSeconds(2f);
		DestroyObject(canete);
	}

	public void Main()
	{
	}
}
