/*
 * On each press of Key, saves a PNG named with the current tick count; SuperSize multiplies
 * resolution.
 */
using UnityEngine;

public class ScreenShot : MonoBehaviour
{
    public string ImageBaseName = "ScreenShot";
    public KeyCode Key = KeyCode.Home;
    public int SuperSize = 1;
    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(Key))
        {
            long tik = System.DateTime.Now.Ticks;
            ScreenCapture.CaptureScreenshot(ImageBaseName + tik + ".png", SuperSize);
        }
    }
}
