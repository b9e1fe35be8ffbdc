/*
 * Pressing left shift while playerbaja.acelera is at least 0.1 and acturbo is 4 raises
 * playerbaja's speed limits, shows TurboEffect and plays sonidoturbo while the static turbo meter
 * drains; at zero, acturbo 3 lowers the limits until turbo refills to 100.
 */
using UnityEngine;
[RequireComponent(typeof(AudioSource))]
[System.Serializable]

public class aumentaturbo : MonoBehaviour {
	public int BoostLevel = 1;
	public GameObject TurboEffect;
	public static int turbo = 100;
	public static int acturbo = 4;
	public static bool turbiando = false;
	public AudioClip sonidoturbo;
	// Use this for initialization
	void Start () {
	TurboEffect.gameObject.active = false;
	}
	
	// Update is called once per frame
	void Update () {
		if(Input.GetKeyDown("left shift") && !(playerbaja.acelera < 0.1f) && acturbo == 4)
		{
			turbiando = true;
			playerbaja.speedanda = 4;
			playerbaja.maxaceleracion = 12;
			TurboEffect.gameObject.active = true;
			}
		if(turbiando)
		{
			// Truncation drains at least one unit per frame: 100 - 0.16 gives 99.
			turbo = (int)(turbo - 10 * Time.deltaTime);
			if(!audio.isPlaying)
			{
				audio.clip = sonidoturbo;
				audio.Play();
				}
			}
		if(!turbiando && audio.isPlaying)
		{
		audio.clip = sonidoturbo;
		audio.Stop();	
		}
		if(turbo <= 0)
		{
			acturbo = 3;
			TurboEffect.gameObject.active = false;
			turbiando = false;
			}
		if(acturbo == 3)
		{
			// Ceiling adds at least one per frame: 50.24 becomes 51.
			turbo = Mathf.CeilToInt(turbo + 15 * Time.deltaTime);
			playerbaja.speedanda = 1;
			playerbaja.maxaceleracion = 2;
			}
		if(turbo >= 100)
		{
			turbo = 100;
			acturbo = 4;
			}
	}
}
