/*
 * Tracks a turret's health under projectile fire and shows its damage and death. OnCollisionEnter
 * checks the tag of the object that hit the turret, lowers liveturret and raises
 * playerscript.Score. Update enables effects as liveturret falls below each threshold. Once
 * liveturret is zero or less, it starts dieturret: that enumerator counts the kill, plays the
 * explosion clip, spawns one Health pickup, then destroys canete two seconds later.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Boo.Lang.Runtime;
using UnityEngine;

[Serializable]
public class Sangretorreta28 : MonoBehaviour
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
	/// CanSpawnHealth starts true and must stay true until death; both the coroutine start in
	/// Update and the pickup depend on it.
	/// </summary>
	public Sangretorreta28() => CanSpawnHealth = true;

	/// <summary>
	/// This turret's own health, starting at 100.
	/// </summary>
	public int liveturret = 100;

	/// <summary>
	/// With distinct tags, at most one branch applies per collision. Example: 100 health, a bala1
	/// hit (-15) then a Misilplasma hit (-50) leaves 35 and adds 220 points.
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
	/// Effects build up and are not turned off here: at 35 health only the electricity is on, at 30
	/// the sparks and black smoke join, at 20 the light smoke.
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

	public IEnumerator dieturret() => new ExplosionSequenceFive(this).GetEnumerator();

	[Serializable]
	internal sealed class ExplosionSequenceFive : Boo.Lang.GenericGenerator<WaitForSeconds>
	{
		internal Sangretorreta28 turret;

		public ExplosionSequenceFive(Sangretorreta28 turret) => this.turret = turret;

		public override IEnumerator<WaitForSeconds> GetEnumerator() => new ExplosionSequenceFiveEnumerator(turret);

		[Serializable]
		internal sealed class ExplosionSequenceFiveEnumerator : Boo.Lang.GenericGeneratorEnumerator<WaitForSeconds>, IEnumerator
		{
			internal Sangretorreta28 turret;

			public ExplosionSequenceFiveEnumerator(Sangretorreta28 turret) => this.turret = turret;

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
					// Yield stores state 2 and returns the two-second wait to Unity.
					result = Yield(2, new WaitForSeconds(2f));
					break;
				case 2:
					// Runs after the wait; the object set as canete is destroyed.
					UnityEngine.Object.DestroyObject(turret.canete);
					Yield(1, null);
					break;
				// State 1 runs nothing and returns false, ending the coroutine.
				case 1:
					break;
				}
				return result;
			}
		}
	}
}
