using UnityEngine;

public class LimitFPS : MonoBehaviour
{
   // Start is called before the first frame update
   void Start()
    {
        // Caps the frame rate to the monitor's refresh rate, read once at start.
        Application.targetFrameRate = Screen.currentResolution.refreshRate;
    }
}
