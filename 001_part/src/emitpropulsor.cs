/*
 * While the adelante axis is positive, emits particles, pulses a dim light and repeats jetsound at
 * most once every soundrate seconds; otherwise it stops emission and turns the light off.
 */
using System;
using UnityEngine;

[Serializable]
public class emitpropulsor : MonoBehaviour
{
	public AudioClip jetsound;

	public float soundrate;

	private float nextsound;

	public float duration;

	public emitpropulsor()
	{
		soundrate = 0.02f;
		nextsound = 0f;
		duration = 1f;
	}

	public virtual void Update()
	{
		if (Input.GetAxis("adelante") > 0f)
		{
			base.particleEmitter.emit = true;
			float phase = Time.time / duration * 2f * Mathf.PI;
			// The pulse runs from 0 to 0.58, so intensity peaks at about 0.7 (0.58 × 1.2 = 0.696).
			float pulse = Mathf.Cos(phase) * 0.29f + 0.29f;
			base.light.intensity = pulse * 1.2f;
			if (Time.time > nextsound)
			{
				base.audio.PlayOneShot(jetsound);
				nextsound = Time.time + soundrate;
			}
		}
		else
		{
			base.particleEmitter.emit = false;
			base.light.intensity = 0f;
		}
	}

	public virtual void Main()
	{
	}
}
