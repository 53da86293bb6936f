using UnityEngine;

using UnityEngine.Networking;



/// <summary>
/// Carries one frame identifier per instance.
/// </summary>
public class PopulateFrameData : MonoBehaviour

{

    public string FrameID;



    // Start is called once before the first execution of Update after the MonoBehaviour is created

    private void Start()

    {

   

    }

}
