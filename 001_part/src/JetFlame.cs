/*
 * While the adelante axis is positive, emits particles, pulses the light and replays jetsound;
 * otherwise it stops emission and turns the light off.
 */
using System;
using UnityEngine;

[Serializable]
public class JetFlame : MonoBehaviour
{
	public AudioClip jetsound;

	public float soundrate;

	private float nextsound;

	public float duration;

	public JetFlame()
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
			// The cosine pulse runs from 0 to 1 over each duration, so intensity swings between 0
			// and 8; at Time.time 0.5 with duration 1 it is 0.
			float pulse = Mathf.Cos(phase) * 0.5f + 0.5f;
			base.light.intensity = pulse * 8f;
			if (Time.time > nextsound)
			{
				base.audio.PlayOneShot(jetsound);
				// One one-shot at most every 0.02 seconds.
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
