/*
 * Spawns one unrotated copy of Par at this object's position every frame.
 */
using UnityEngine;

[System.Serializable]
public class Intancia : MonoBehaviour
{
    public GameObject Par;

    public void Update() => Instantiate(Par, transform.position, Quaternion.identity);

    public void Main()
    {
    }
}
