using UnityEngine;
using System.Collections;

public class Sangretorreta13: MonoBehaviour {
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
	/// <summary>
	/// This turret's own health.
	/// </summary>
	public int liveturret=100;
	public bool canSpawnHealth=true;
		
	public void OnCollisionEnter(Collision collision) {//proceso de vidas de torretas
		if(collision.gameObject.tag=="bala1"){
			playerscript.Score+=20;
			// Seven bala1 hits take 100 down to -5; one BalaNuclear hit is enough to kill.
			liveturret-=15;
		}
		if(collision.gameObject.tag=="bala3"){
			playerscript.Score+=50;
			liveturret-=6;
		}
		if(collision.gameObject.tag=="Misilplasma"){
			playerscript.Score+=200;
			liveturret-=50;
		}
		if(collision.gameObject.tag=="BalaNuclear"){
			playerscript.Score+=400;
			liveturret-=100;
		}
		
	}
	public void Update() {//control de vidas
		if(liveturret<=50){
		Electricidad.gameObject.active = true;
	}
		if(liveturret<=30){
		chispas.particleEmitter.emit = true;
		humonegro.particleEmitter.emit = true;
				humonegroacompa.particleEmitter.emit = true;
	}
		if(liveturret<=20){
			humito.particleEmitter.emit = true;
	}

		// dieturret clears canSpawnHealth as it starts, so it starts once.
		if(liveturret<=0 && canSpawnHealth){
			StartCoroutine(dieturret());
	}
	}
	
	public IEnumerator	 dieturret() {
		if(!audio.isPlaying){//explocion de la torreta;
			PuntajeScreen.KillOkTOR=true;// killOk
			Textobalas.Torretas+=1;// puntaje de torretas
			audio.clip = Exploturret;
			audio.Play();
		}
			Explosion.gameObject.active =true;
		// Keeps the pickup, and dieturret, to one per turret.
		if(canSpawnHealth==true){
			canSpawnHealth=false;
			Instantiate(Health, transform.position, transform.rotation);
		}
			UltimoIman.findUpdate=true;
		yield return new WaitForSeconds (2);
		DestroyObject(canete);
}
}
