/*
 * Holds one turret's health and reacts to its loss. Projectiles that hit the turret are matched by
 * tag in OnCollisionEnter, which lowers liveturret and adds points to playerscript.Score. Update
 * checks liveturret every frame and enables damage effects at 50, 30 and 20 or below. At zero or
 * below it starts dieturret, whose enumerator counts the kill, plays the explosion, drops one
 * Health pickup, waits two seconds and destroys canete.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Boo.Lang.Runtime;
using UnityEngine;

[Serializable]
public class Sangretorreta26 : MonoBehaviour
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
	
	public bool CanSpawnHealth;

	/// <summary>
	/// CanSpawnHealth starts true. It gates both the start of the death sequence and the pickup, so
	/// a false value at death means neither happens.
	/// </summary>
	public Sangretorreta26() => CanSpawnHealth = true;

	/// <summary>
	/// This turret's own health, starting at 100.
	/// </summary>
	public int liveturret = 100;

	/// <summary>
	/// Only one tag can match per collision. Example: a BalaNuclear hit takes 100 from a full 100,
	/// leaving 0, adds 400 points and leads to death on the next Update.
	/// </summary>
	public void OnCollisionEnter(Collision collision)
	{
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
			liveturret = checked(liveturret - 50);
		}
		if (RuntimeServices.EqualityOperator(RuntimeServices.GetProperty(collision.gameObject, "tag"), "BalaNuclear"))
		{
			playerscript.Score = checked(playerscript.Score + 400);
			liveturret = checked(liveturret - 100);
		}
	}

	/// <summary>
	/// Effects accumulate and none are switched off here: at 25 health the electricity, sparks and
	/// black smoke are on, and the light smoke waits for 20 or less.
	/// </summary>
	public void Update()
	{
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
		// The sequence clears CanSpawnHealth as it starts, so it starts once.
		if (!(liveturret > 0) && CanSpawnHealth)
		{
			StartCoroutine_Auto(dieturret());
		}
	}

	public IEnumerator dieturret() => new ExplosionSequenceThree(this).GetEnumerator();

	[Serializable]
	internal sealed class ExplosionSequenceThree : Boo.Lang.GenericGenerator<WaitForSeconds>
	{
		internal Sangretorreta26 turret;

		public ExplosionSequenceThree(Sangretorreta26 turret) => this.turret = turret;

		public override IEnumerator<WaitForSeconds> GetEnumerator() => new ExplosionSequenceThreeEnumerator(turret);

		[Serializable]
		internal sealed class ExplosionSequenceThreeEnumerator : Boo.Lang.GenericGeneratorEnumerator<WaitForSeconds>, IEnumerator
		{
			internal Sangretorreta26 turret;

			public ExplosionSequenceThreeEnumerator(Sangretorreta26 turret) => this.turret = turret;

			public override bool MoveNext()
			{
				bool result = default(bool);
				switch (_state)
				{
				default:
					// The kill is counted and the sound played only when no clip is playing.
					if (!turret.audio.isPlaying)
					{
						PuntajeScreen.KillOkTOR = true;
						Textobalas.Torretas = checked(Textobalas.Torretas + 1);
						turret.audio.clip = turret.Exploturret;
						turret.audio.Play();
					}
					turret.Explosion.gameObject.active = true;
					// Cleared on the first pass: one pickup, and one start of the sequence.
					if (turret.CanSpawnHealth)
					{
						turret.CanSpawnHealth = false;
						UnityEngine.Object.Instantiate(turret.Health, turret.transform.position, turret.transform.rotation);
					}
					UltimoIman.findUpdate = true;
					// Yield sets state 2 and gives Unity the two-second wait before the next step.
					result = Yield(2, new WaitForSeconds(2f));
					break;
				case 2:
					// After the wait, the object held in canete is destroyed.
					UnityEngine.Object.DestroyObject(turret.canete);
					Yield(1, null);
					break;
				// Nothing happens in state 1; false is returned and the coroutine ends.
				case 1:
					break;
				}
				return result;
			}
		}
	}
}
