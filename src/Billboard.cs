using UnityEngine;

/// <summary>
/// Turns this object toward the main camera every frame. Camera.main is read once in Start, so a
/// later change of main camera is not followed.
/// </summary>
public class Billboard : MonoBehaviour
{
    private Camera mainCam;

    // Start is called before the first frame update
    void Start()
    {
        mainCam = Camera.main;
    }

    // Update is called once per frame
    void Update()
    {
        transform.LookAt(mainCam.transform);
    }

}
