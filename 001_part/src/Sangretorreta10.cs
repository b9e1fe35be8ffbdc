using UnityEngine;
using System.Collections;

public class Sangretorreta10 : MonoBehaviour {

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
	public bool DropPending = true;
	/// <summary>
	/// Each Sangretorreta10 has its own health, so a hit on one lowers only its own.
	/// </summary>
	public int liveturret = 100;
		
	void OnCollisionEnter (Collision collision) 
	{
		// From 100, seven bala1, seventeen bala3, two Misilplasma or one BalaNuclear hits reach
		// zero.
		if (collision.gameObject.tag == "bala1") {
			playerscript.Score += 20;	
			liveturret -= 15;
		}
		
		if (collision.gameObject.tag == "bala3") {
			playerscript.Score += 50;	
			liveturret -= 6;
		}
		
		if (collision.gameObject.tag == "Misilplasma") {
			playerscript.Score += 200;	
			liveturret -= 50;
		}
		
		if (collision.gameObject.tag == "BalaNuclear") {
			playerscript.Score += 400;	
			liveturret -= 100;
		}
	}	
	
	void Update ()
	{
		if (liveturret <= 50) {
			Electricidad.gameObject.active = true; 
		}
		
		if (liveturret <= 30) {
			chispas.particleEmitter.emit = true;	
			humonegro.particleEmitter.emit = true;
			humonegroacompa.particleEmitter.emit = true;
		}
		if (liveturret <= 20) {
			humito.particleEmitter.emit = true;
		}
	
		if (liveturret <= 0 && DropPending) {
			// dieturret clears DropPending as it starts, so it starts once.
			StartCoroutine(dieturret());
		}
	}
	
		
	
	IEnumerator dieturret ()
	{
		if (!audio.isPlaying) {
			PuntajeScreen.KillOkTOR = true;
			Textobalas.Torretas += 1;
			audio.clip = Exploturret;
			audio.Play();
		}
		Explosion.gameObject.active = true;
		// The flag keeps the health drop to one and dieturret to one start.
		if (DropPending) {
			DropPending = false;
			Instantiate(Health,transform.position, transform.rotation);
		}
		UltimoIman.findUpdate = true;
		yield return new WaitForSeconds(2);
		Destroy(canete);
	}
	
}
