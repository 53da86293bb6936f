/*
 * Player component with save and load methods whose bodies are empty.
 */
using UnityEngine;

public class Player : MonoBehaviour
{
    public void SavePlayer()
    {
    }

    public void LoadPlayer()
    {
    }

}
