using UnityEngine;

using UnityEngine.Networking;



/// <summary>
/// Has no fields, and its Start does nothing.
/// </summary>
public class PopulateAllFrameData : MonoBehaviour

{

    // Start is called once before the first execution of Update after the MonoBehaviour is created

    private void Start()

    {

   

    }

}
