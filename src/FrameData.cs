/*
 * Holds per-frame data fields: identifier, format, location and level strings, plus QR colors that
 * default to black on white.
 */
using UnityEngine;

public class FrameData : MonoBehaviour
{
    public string FrameID;
    public string Format;
    public string FrameLocation;
    public string Level;
    public Color QRForegroundColor = Color.black;
    public Color QRBackgroundColor = Color.white;
}
