/*
 * On Awake, switches this object's TerrainCollider off and then back on.
 */
using UnityEngine;

public class TerrainColliders : MonoBehaviour
{
    void Awake()
    {
        gameObject.GetComponent<TerrainCollider>().enabled = false;
        gameObject.GetComponent<TerrainCollider>().enabled = true;
    }
}
