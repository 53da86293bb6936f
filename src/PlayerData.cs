/*
 * Serializable snapshot of a player; the constructor copies the transform position into a
 * three-element float array ordered x, y, z.
 */
using UnityEngine;

[System.Serializable]

public class PlayerData
{
    public float[] position;
    public float[] rotation;

    public PlayerData(Player player)
    {
        //Adds gameobject position to position array
        position = new float[3];
        position[0] = player.transform.position.x;
        position[1] = player.transform.position.y;
        position[2] = player.transform.position.z;
    }
}
