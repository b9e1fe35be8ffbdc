/*
 * Each frame, casts a ray up to 1000 units from the main camera through the mouse, and objet turns
 * toward whatever collider it hits. On an Enemy-tagged hit, a clone of par spawns at the hit
 * point, and a middle click copies objet's rotation onto seleccion.
 */
using UnityEngine;

[System.Serializable]
public class Iman2 : MonoBehaviour
{
    public ParticleEmitter par;

    public GameObject seleccion;
    public GameObject objet;
    public GameObject iman;

    public GameObject objecto;
    public Vector3 vect;
    
    public void Update()
    {
        // Camera.main needs a camera tagged MainCamera to exist.
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        RaycastHit hit = new RaycastHit();

        if (Physics.Raycast(ray, out hit, 1000)){
            GameObject enemigoE = hit.collider.gameObject;
            // objecto keeps the last object hit; a ray that misses leaves it unchanged.
            objecto = enemigoE;
            objet.transform.LookAt(enemigoE.transform, Vector3.up);
            Debug.DrawLine(ray.origin, hit.point);
            if (enemigoE.tag == "Enemy"){
                // LookRotation(hit.normal) points the clone's forward axis out of the hit surface.
                Instantiate(par, hit.point, Quaternion.LookRotation(hit.normal));
                // "mouse 2" is the middle button; the copy starts from objet's rotation, w included.
                if (Input.GetKeyDown("mouse 2")){
                    print("Hit something");
                    Quaternion rotacion = objet.transform.rotation;
                    rotacion.y = objet.transform.rotation.y;
                    seleccion.transform.rotation = rotacion;
                    rotacion = seleccion.transform.rotation;
                    rotacion.x = objet.transform.rotation.x;
                    seleccion.transform.rotation = rotacion;
                    rotacion = seleccion.transform.rotation;
                    rotacion.z = objet.transform.rotation.z;
                    seleccion.transform.rotation = rotacion;
                }
            }

        }
    }

    public void Main()
    {
    }
}
