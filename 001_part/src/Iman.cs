/*
 * Each frame, finds the Enemy-tagged object nearest to miPersonaje, turns objet toward it and
 * spawns a clone of par at its position; pressing C then copies objet's rotation onto seleccion.
 */
using UnityEngine;

[System.Serializable]
public class Iman : MonoBehaviour
{
    public GameObject miPersonaje;
    public GameObject seleccion;
    public Color colorG = Color.green;
    public Color colorR = Color.red;
    public GameObject objet;
    public ParticleEmitter par;

    /// <summary>
    /// Scans every Enemy-tagged object and returns null if there are none. Example: for distances
    /// 5, 3 and 7, the object at 5 is taken first because enemigoCercano is null, then 3 replaces
    /// it and 7 does not, so the object at 3 is returned.
    /// </summary>
    public GameObject CalcularEnemigoCercano()
    {
        GameObject[] gameObjects;
        gameObjects = GameObject.FindGameObjectsWithTag("Enemy");
        float distance = 0;
        float shortestDistance = 0;
        GameObject enemigoCercano = null;

        foreach (GameObject gameObj in gameObjects){
            distance = Vector3.Distance(miPersonaje.transform.position, gameObj.transform.position);
            if (shortestDistance == 0) shortestDistance = distance;
            if (enemigoCercano == null || distance < shortestDistance){
                shortestDistance = distance;
                enemigoCercano = gameObj;
            }          
        }
        return enemigoCercano;
    }
    public void Update()
    {
        CalcularEnemigoCercano();
        GameObject enemigoM = CalcularEnemigoCercano();
        // With no enemy there is nothing to aim at or mark.
        if (enemigoM != null)
        {
            // Vector3.up keeps objet's up axis toward world up while it faces the enemy.
            objet.transform.LookAt(enemigoM.transform, Vector3.up);

            // This runs on every frame an enemy exists, so a new clone appears each frame.
            Instantiate(par, enemigoM.transform.position, enemigoM.transform.rotation);
        }

        
            // GetKeyDown is true only on the frame C goes down, so the copy happens once per
            // press.
            if (Input.GetKeyDown("c"))
            {
                // rotacion starts from objet's rotation, w included, so seleccion ends with the
                // aim rotation once x, y and z are copied.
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
   

    public void Main()
    {
    }
    
}
