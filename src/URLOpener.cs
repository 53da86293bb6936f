/*
 * OpenLink passes the URL field to Application.OpenURL.
 */
using UnityEngine;

public class URLOpener : MonoBehaviour
{
    public string URL;
    [System.Runtime.InteropServices.DllImport("_Internal", EntryPoint = "openTab")]
    private static extern void openTab(string url);
    public void OpenLink()
    {
        Application.OpenURL(URL);
    }
}
