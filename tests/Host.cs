/*
 * Base class for every test here. The constructor sets the culture back to invariant and clears
 * StandIn and the static game fields, because those statics are shared by every test, and the
 * assembly attribute stops tests from running in parallel. The helpers build objects, step frames,
 * set private fields by reflection and send fake collisions.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts from an empty scene, as the host loads one.</summary>
public abstract class HostTest
{
	protected HostTest()
	{
		System.Globalization.CultureInfo.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
		StandIn.Reset();
		playerscript.Score = 0;
		Textobalas.Torretas = 0;
		Textobalas.crucero = 0;
		PuntajeScreen.KillOk = false;
		PuntajeScreen.KillOkTOR = false;
		UltimoIman.findUpdate = false;
		Activabalas.disparando = false;
	}

	/// <summary>A system locale that writes 0.5 as "0,5".</summary>
	protected static void CommaDecimals()
	{
		// InvariantCulture is read-only, so a clone is edited instead; the result formats 1234.5
		// as "1.234,5".
		System.Globalization.CultureInfo comma = (System.Globalization.CultureInfo)System.Globalization.CultureInfo.InvariantCulture.Clone();
		comma.NumberFormat.NumberDecimalSeparator = ",";
		comma.NumberFormat.NumberGroupSeparator = ".";
		System.Globalization.CultureInfo.CurrentCulture = comma;
	}

	protected static GameObject Make(string name, params Type[] components)
	{
		return new GameObject(name, components);
	}

	protected static GameObject Inactive(string name, params Type[] components)
	{
		GameObject go = Make(name, components);
		go.SetActive(false);
		return go;
	}

	protected static void Frames(int count, float deltaTime = 0.02f)
	{
		for (int i = 0; i < count; i++)
		{
			StandIn.Frame(deltaTime);
		}
	}

	protected static void Set(object target, string field, object value)
	{
		// GetField returns null for an unknown name, so a misspelt field ends in a
		// NullReferenceException.
		target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
	}

	protected static AudioClip Clip(float seconds)
	{
		// Mono at 44100 Hz, so 0.5 seconds gives 22050 samples; any fraction of a sample is
		// truncated.
		return AudioClip.Create("clip", (int)(seconds * 44100), 1, 44100, false);
	}

	protected static void Hit(GameObject target, string tag)
	{
		GameObject bullet = Make("bullet");
		bullet.tag = tag;
		// Only gameObject is filled in on the Collision, as an object carrying the given tag;
		// SendMessage delivers it to every script on target.
		target.SendMessage("OnCollisionEnter", new Collision { gameObject = bullet });
	}

	protected static int Count(string name)
	{
		return UnityEngine.Object.FindObjectsOfType(typeof(Transform)).Count(t => t.name == name);
	}
}
