/*
 * Casts a ray up to 3 units straight down and picks the footstep collection for the surface below.
 * It hands that collection to the ThirdPersonController on this object or, when there is none, to
 * a ChairsSound component. On terrain it asks TerrainChecker for the layer name at this position
 * and swaps only when that name changes, choosing collections whose asset name equals it. A
 * SurfaceType on the hit object swaps to its collection on every call.
 */
using UnityEngine;

public class FootStepSwapper : MonoBehaviour
{
    private TerrainChecker checker;
    private StarterAssets.ThirdPersonController Tpc;
    public FootStepCollection[] terrainFootStepCollections;
    private string currentLayer;

    // Start is called before the first frame update
    void Start()
    {
        checker = new TerrainChecker();
        Tpc = GetComponent<StarterAssets.ThirdPersonController>();
    }

    //call this method whenever you want to check layers.
    public void CheckLayers()
    {
        RaycastHit hit;
        if (Physics.Raycast(transform.position, -Vector3.up, out hit, 3))
        {
            //Check if the surface belongs to a terrain
            if (hit.transform.GetComponent<Terrain>() != null)
            {
                Terrain terrain = hit.transform.GetComponent<Terrain>();

                if (currentLayer != checker.GetLayerName(transform.position, terrain))
                {
                    currentLayer = checker.GetLayerName(transform.position, terrain);

                    foreach (FootStepCollection i in terrainFootStepCollections)
                    {
                        // When several collections share the name, each is passed in turn and the
                        // last one stays in effect.
                        if (currentLayer == i.name)
                        {
                            if (Tpc != null) Tpc.SwapFootSteps(i); else GetComponent<ChairsSound>().SwapFootSteps(i);
                        }
                    }
                }
            }

            //check if the surface has a surface type
            if (hit.transform.GetComponent<SurfaceType>() != null)
            {
                FootStepCollection collection = hit.transform
                                       .GetComponent<SurfaceType>()
                                       .footStepCollection;
                currentLayer = collection.name;
                if (Tpc != null) Tpc.SwapFootSteps(collection); else GetComponent<ChairsSound>().SwapFootSteps(collection);
            }
        }
    }
}
