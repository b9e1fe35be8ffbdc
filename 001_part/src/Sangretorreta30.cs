/*
 * Tracks one turret's health. Tagged projectile hits lower it and add to playerscript.Score, and
 * Update switches on more damage effects as it falls. At zero, Update starts dieturret once; it
 * plays the explosion, spawns a Health pickup, sets shared static flags and counters, and destroys
 * canete two seconds later.
 */
using  UnityEngine;
using System.Collections;

[System.Serializable]
public class Sangretorreta30 : MonoBehaviour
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

    public bool uno;

    /// <summary>
    /// This turret's own health, from 100.
    /// </summary>
    public int liveturret = 100;

    public Sangretorreta30() => 
		this.uno = true;
    
    /// <summary>
    /// Each tag has its own score award and damage, and an object has one tag, so a hit runs at
    /// most one branch. A single BalaNuclear hit (100) takes a full-health turret straight to zero.
    /// </summary>
    public virtual void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.tag == "bala1")
        {
            playerscript.Score = playerscript.Score + 20;
            liveturret -= 15;
        }
        if (collision.gameObject.tag == "bala3")
        {
            playerscript.Score = playerscript.Score + 50;
            liveturret -= 6;
        }
        if (collision.gameObject.tag == "Misilplasma")
        {
            playerscript.Score = playerscript.Score + 200;
            liveturret -= 50;
        }
        if (collision.gameObject.tag == "BalaNuclear")
        {
            playerscript.Score = playerscript.Score + 400;
            liveturret -= 100;
        }
    }

    /// <summary>
    /// Checks use "not above", so exactly 50, 30 or 20 also trigger, and effects are only ever
    /// switched on. Traced with 15-point bala1 hits: 40 shows electricity, 25 adds sparks and
    /// smoke, 10 adds humito, and the seventh hit (-5) starts dieturret.
    /// </summary>
    public virtual void Update()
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
        if (!(liveturret > 0) && uno)
        {
            StartCoroutine_Auto(dieturret());
        }
    }

    public virtual IEnumerator dieturret()
    {
        // The kill flag, the turret count and the sound all sit in this branch, so they happen
        // only if the AudioSource is idle.
        if (!audio.isPlaying)
        {
            PuntajeScreen.KillOkTOR = true;

            Textobalas.Torretas = Textobalas.Torretas + 1;

            audio.clip = Exploturret;
            audio.Play();
        }
        Explosion.gameObject.active = true;

        // Cleared on the first run: one Health pickup, and Update starts this only once.
        if (uno == true)
        {
            uno = false;

            Instantiate(Health, transform.position, transform.rotation);
        }

        UltimoIman.findUpdate = true;

        // canete need not be this turret's own object; it is removed two seconds after the death
        // effects begin.
        yield return new WaitForSeconds(2);

        DestroyObject(canete);
    }
}
