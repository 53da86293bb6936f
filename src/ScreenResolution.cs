/*
 * Logs the current screen resolution once, at Start.
 */
using UnityEngine;

public class ScreenResolution : MonoBehaviour
{
    void Start()
    {
        print(Screen.currentResolution);
    }

}
