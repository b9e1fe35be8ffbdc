/*
 * Keeps a turret's health, lowered by tagged projectiles, and shows and carries out its
 * destruction. OnCollisionEnter subtracts a fixed amount per projectile tag and adds points to the
 * shared playerscript.Score. Each frame Update compares liveturret with falling thresholds to
 * switch on damage effects. Once liveturret is zero or less, Update starts dieturret: the
 * explosion and sound play, the kill is counted, one Health pickup appears, and after two seconds
 * canete is destroyed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Boo.Lang.Runtime;
using UnityEngine;

[Serializable]
public class Sangretorreta25 : MonoBehaviour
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
	/// CanSpawnHealth begins true; Update and the coroutine both rely on it, so a false value at
	/// death skips the whole sequence.
	/// </summary>
	public Sangretorreta25() => CanSpawnHealth = true;

	/// <summary>
	/// This turret's own health, starting at 100.
	/// </summary>
	public int liveturret = 100;

	/// <summary>
	/// Tags differ, so a single collision matches one branch at most. Example: 100 health, then a
	/// Misilplasma hit gives 50 and 200 points; a second one gives 0, which triggers death.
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
	/// Each threshold includes its bound and stays on once reached: at 50 health only the
	/// electricity shows, at 30 the sparks and black smoke join, and at 20 the light smoke.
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

	public IEnumerator dieturret() => new ExplosionSequenceTwo(this).GetEnumerator();

	[Serializable]
	internal sealed class ExplosionSequenceTwo : Boo.Lang.GenericGenerator<WaitForSeconds>
	{
		internal Sangretorreta25 turret;

		public ExplosionSequenceTwo(Sangretorreta25 turret) => this.turret = turret;

		public override IEnumerator<WaitForSeconds> GetEnumerator() => new ExplosionSequenceTwoEnumerator(turret);

		[Serializable]
		internal sealed class ExplosionSequenceTwoEnumerator : Boo.Lang.GenericGeneratorEnumerator<WaitForSeconds>, IEnumerator
		{
			internal Sangretorreta25 turret;

			public ExplosionSequenceTwoEnumerator(Sangretorreta25 turret) => this.turret = turret;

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
					// Yield records state 2 and returns the two-second wait to Unity, which
					// resumes the coroutine afterwards.
					result = Yield(2, new WaitForSeconds(2f));
					break;
				case 2:
					// Runs after the wait and destroys whatever object is assigned to canete.
					UnityEngine.Object.DestroyObject(turret.canete);
					Yield(1, null);
					break;
				// Final state: nothing runs and false is returned, so Unity stops the coroutine.
				case 1:
					break;
				}
				return result;
			}
		}
	}
}
