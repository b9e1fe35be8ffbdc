/*
 * Silences all audio when the object wakes, then after timeOut seconds turns on the video object
 * and restores audio at half volume.
 */
using System;
using UnityEngine;

[Serializable]
public class AudioPauser : MonoBehaviour
{
	public float timeOut = 1f;

	public GameObject video;

	public AudioPauser()
	{
	}

	public void Awake()
	{
		AudioListener.pause = true;
		AudioListener.volume = 0f;
		base.Invoke("DestroyNow", this.timeOut);
	}

	public void DestroyNow()
	{
		// video must be assigned, or this call fails before audio is restored.
		this.video.gameObject.active = true;
		AudioListener.pause = false;
		AudioListener.volume = 0.5f;
	}

	public void Main()
	{
	}
}
