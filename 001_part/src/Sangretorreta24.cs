/*
 * Tracks one turret's health from hits and drives its damage effects and destruction.
 * OnCollisionEnter lowers liveturret and raises the shared playerscript.Score according to the tag
 * of the object that hit it. Update reads liveturret every frame and turns on effects as the value
 * falls. At zero or below, Update starts dieturret, whose enumerator counts the kill, plays the
 * explosion clip, drops one Health pickup, waits two seconds and then destroys canete.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Boo.Lang.Runtime;
using UnityEngine;

/// <summary>
/// Collisions lower the turret's health. Update turns on damage effects by threshold and starts the
/// explosion sequence at zero.
/// </summary>
[Serializable]
public class Sangretorreta24 : MonoBehaviour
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
	/// CanSpawnHealth starts true and gates both the death sequence and the pickup; if it is false
	/// when health runs out, the sequence never starts.
	/// </summary>
	public Sangretorreta24() => CanSpawnHealth = true;

	/// <summary>
	/// This turret's own health, starting at 100.
	/// </summary>
	public int liveturret = 100;

	/// <summary>
	/// A hitting object has one tag, so at most one branch applies per collision. Example: from
	/// 100, one bala1 hit leaves 85 and adds 20 to the score; seven bala1 hits leave -5, which
	/// still counts as dead.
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
	/// Thresholds are inclusive and cumulative, and nothing here turns the effects off: at 30
	/// health the electricity, sparks and black smoke are on, and the light smoke joins at 20.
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

	public IEnumerator dieturret() => new ExplosionSequenceOne(this).GetEnumerator();

	[Serializable]
	internal sealed class ExplosionSequenceOne : Boo.Lang.GenericGenerator<WaitForSeconds>
	{
		internal Sangretorreta24 turret;

		public ExplosionSequenceOne(Sangretorreta24 turret) => this.turret = turret;

		public override IEnumerator<WaitForSeconds> GetEnumerator() => new ExplosionSequenceOneEnumerator(turret);

		[Serializable]
		internal sealed class ExplosionSequenceOneEnumerator : Boo.Lang.GenericGeneratorEnumerator<WaitForSeconds>, IEnumerator
		{
			internal Sangretorreta24 turret;

			public ExplosionSequenceOneEnumerator(Sangretorreta24 turret) => this.turret = turret;

			public override bool MoveNext()
			{
				bool result = default(bool);
				switch (_state)
				{
				default:
					// If a clip is already playing, the kill is neither counted nor sounded.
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
					// Yield stores state 2 and hands Unity the two-second wait, so the next step
					// runs after it.
					result = Yield(2, new WaitForSeconds(2f));
					break;
				case 2:
					UnityEngine.Object.DestroyObject(turret.canete);
					Yield(1, null);
					break;
				// State 1 does nothing and returns false, which ends the coroutine.
				case 1:
					break;
				}
				return result;
			}
		}
	}
}
