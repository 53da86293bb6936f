using UnityEngine;

/// <summary>
/// Marker component with no behaviour. AudioVisualizer finds its bars by looking for this component
/// on child objects.
/// </summary>
public class AudioVisualizerObject : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
