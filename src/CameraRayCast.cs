/*
 * Lets the player browse NFT frames with the keyboard. Right and Left stop media on the current
 * frame, step NFTFrameIndex with wraparound and call DisplayByMode. C toggles the detail panel
 * through ObjectShower. Up moves the camera forward one unit. Down moves it back one unit, or
 * opens the displayed link while the panel is up. DisplayByMode either fills the panel or parks
 * the camera in front of the chosen frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using NFTStreaming;
using System.Linq;
public class CameraRayCast : MonoBehaviour
{
    public NFTDisplayController NFTdisplay;
    public NFTStreamManager Frames;
    public ObjectShower NFTDisplayShowing;
    Camera cam;
    public int NFTFrameIndex;
    Vector3 pos = new Vector3(200, 200, 0);
    // Start is called before the first frame update
    void Start()
    {
        cam = GetComponent<Camera>();
        NFTDisplayShowing = NFTdisplay.GetComponent<ObjectShower>();
        // The panel starts hidden, so the first arrow press moves the camera rather than filling
        // the panel.
        NFTDisplayShowing.Show(false);
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.RightArrow))
        {
            CleanUpCurrentFrame();
            NFTFrameIndex++;

            // With three frames, index 2 steps to 3, which is not below Count, so it resets to 0.
            if(NFTFrameIndex >= Frames.NFTDataList.Count)
            {
                NFTFrameIndex = 0;
            }
            DisplayByMode();
        }
        if (Input.GetKeyDown(KeyCode.LeftArrow))
        {
            CleanUpCurrentFrame();
            NFTFrameIndex--;
            // From index 0 the step gives -1, which becomes Count - 1.
            if (NFTFrameIndex < 0)
            {
                NFTFrameIndex = (Frames.NFTDataList.Count - 1);
            }
            DisplayByMode();
        }
        if (Input.GetKeyUp(KeyCode.C))
        {
            // After the toggle, DisplayByMode either fills the panel or moves the camera for the
            // current frame.
            NFTDisplayShowing.Show(!NFTDisplayShowing.IsShowing);
            DisplayByMode();
        }
        if (Input.GetKeyDown(KeyCode.DownArrow))
        {
            if (NFTDisplayShowing.IsShowing)
            {
                NFTdisplay.URLOpener.OpenLink();
            }
            else
            {
                cam.transform.position -= cam.transform.forward * 1f;
            }
        }
        if (Input.GetKeyDown(KeyCode.UpArrow))
        {
            cam.transform.position += cam.transform.forward * 1f;

        }
    }
    /// <summary>
    /// Reads the current index, so it must run before the index changes; frames without
    /// DataArrayBasedMedia are skipped.
    /// </summary>
    void CleanUpCurrentFrame()
    {
        if(Frames.NFTDataList[NFTFrameIndex].gameObject.GetComponent< NFTStreaming.DataArrayBasedMedia>() != null)
        Frames.NFTDataList[NFTFrameIndex].gameObject.GetComponent<NFTStreaming.DataArrayBasedMedia>().Stop();

    }
    void DisplayByMode()
    {

        if (Frames.NFTDataList[NFTFrameIndex].gameObject.GetComponent<NFTStreaming.DataArrayBasedMedia>() != null)
            Frames.NFTDataList[NFTFrameIndex].gameObject.GetComponent<NFTStreaming.DataArrayBasedMedia>().Play("");

        if (NFTDisplayShowing.IsShowing)
        {
            NFTdisplay.ShowUI(Frames.NFTDataList[NFTFrameIndex]);
            return;
        }
        Transform currentNFT = Frames.NFTDataList[NFTFrameIndex].gameObject.transform;
        cam.transform.position = currentNFT.position;
        cam.transform.rotation = currentNFT.rotation;

        StartCoroutine(WaitForCameraMove(currentNFT));
    }
    public IEnumerator WaitForCameraMove(Transform frame)
    {
        // One frame later, backs the camera four units along its forward axis, which matches the
        // frame's rotation.
        yield return null;
        cam.transform.position -= cam.transform.forward * 4f;
    }
}
