using UnityEngine;
using System;

/// <summary>
/// Every frame, resizes each AudioVisualizerObject child from the spectrum of audioSource. Bar i
/// takes spectrum bin i.
/// </summary>
public class AudioVisualizer : MonoBehaviour
{
    //GameObject in scene to visualize audio
    private AudioVisualizerObject[] visualizerObjects;

    //Min/max height the visualizers can get
    public float minHeight = 100f;
    public float maxHeight = 350f;

    //How fast the visualizers reach their new height when a new spectrum sample is obtained
    public float updateSensitivity = 0.25f;

    //Used to increase the visual impact per sample..I usually use between 1 and 5 for this value
    public int sampleMultiplier = 5;

    //Used to store spectrum data about the played audio
        [Range(64,8192)]
    public float[] visualizerSamples = new float [64];

    //Audio source in the scene to analyze
    public AudioSource audioSource;

    // Start is called before the first frame update
    void Start()
    {
        //Grab the game objects defined as children of this script's parent gameobject
        visualizerObjects = GetComponentsInChildren<AudioVisualizerObject>();
    }

    // Update is called once per frame
    void Update()
    {
        //Grab audio spectrum data
        if(audioSource != null)
            GetSpectrumAudioSource();
    }

    //Stores spectrum data into the visualizerSamples array
    void GetSpectrumAudioSource()
    {
        // Unity requires the sample array length to be a power of two between 64 and 8192. The
        // default 64 gives 64 bins.
        audioSource.GetSpectrumData(visualizerSamples, 0, FFTWindow.Blackman);

        //Update the visualizer objects according to the spectrum data
        for (int i = 0; i < visualizerObjects.Length; i++)
        {
            // There must be no more child bars than visualizerSamples has entries.
            Vector2 size = visualizerObjects[i].GetComponent<RectTransform>().rect.size;
            // Example with the defaults: a sample of 0.1 gives a target of 100 + 0.1 × 250 × 5 =
            // 225. A bar at 100 moves a quarter of the way, to 131.25. The result always stays
            // within 100 to 350.
            size.y = Mathf.Clamp( Mathf.Lerp(size.y, (minHeight + (visualizerSamples[i] * (maxHeight - minHeight) * sampleMultiplier)), updateSensitivity), minHeight, maxHeight);
            visualizerObjects[i].GetComponent<RectTransform>().sizeDelta = size;
        }
    }
}
