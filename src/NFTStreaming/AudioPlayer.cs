/*
 * Holds two editable URL fields on a Unity component, one for an audio file and one for its cover
 * image.
 */
using UnityEngine;
using UnityEngine.Networking;

namespace NFTStreaming
{
    public class AudioPlayer : MonoBehaviour
    {
        public string AudioUrlTest = "Place Audio Url Path here";
        public string CoverImageUrl = "Place Audio cover Image Url Path here";
    }
}
