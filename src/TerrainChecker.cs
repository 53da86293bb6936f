/*
 * Finds which terrain layer dominates at a world position. GetTextureMix maps the position onto
 * the alphamap and reads the blend weights of that one texel, and GetLayerName returns the name of
 * the heaviest layer.
 */
using UnityEngine;

public class TerrainChecker
{
    //Terrain layer mix at the player's position
    private float[] GetTextureMix(Vector3 playerpos, Terrain t)
    {
        Vector3 terrainPosition = t.transform.position;
        TerrainData data = t.terrainData;

        //Converts the player's position to alphamap coordinates
        int playerPosX = Mathf.RoundToInt(((playerpos.x - terrainPosition.x) / data.size.x) * data.alphamapWidth);
        int playerPosZ = Mathf.RoundToInt(((playerpos.z - terrainPosition.z) / data.size.z) * data.alphamapHeight);

        float[,,] alphamapValue = data.GetAlphamaps(playerPosX, playerPosZ, 1, 1);
        // The third dimension of the returned array holds one weight per terrain layer, so its
        // length is GetUpperBound(2) + 1.
        float[] alphaMaps = new float[alphamapValue.GetUpperBound(2) + 1];

        for (int i = 0; i < alphaMaps.Length; i++)
        {
            alphaMaps[i] = alphamapValue[0, 0, i];
        }
        return alphaMaps;
    }

    //Returns Layer Name at the player's current position.
    public string GetLayerName(Vector3 playerPos, Terrain t)
    {
        float[] alphaMaps = GetTextureMix(playerPos, t);
        // If every weight is 0, index 0 is returned. Because the test is strictly greater, a tie
        // keeps the earlier layer.
        float maxMix = 0;
        int maxIndex = 0;

        for (int i = 0; i < alphaMaps.Length; i++)
        {
            if (alphaMaps[i] > maxMix)
            {
                maxIndex = i;
                maxMix = alphaMaps[i];
            }
        }
        return t.terrainData.terrainLayers[maxIndex].name;
    }
}
