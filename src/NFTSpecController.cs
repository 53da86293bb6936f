/*
 * Opens and closes an NFT details canvas with an animation, pausing the game while it is open and
 * driving the panel's audio. ShowSpecsCard starts the opening coroutine once per opening, guarded
 * by NFTPick, and CLoseNFTCanvas starts the closing coroutine, which clears the guard. Both
 * raycasters are disabled while the card is shown, so no further clicks reach panels. The
 * NFTDisplayController on the same GameObject supplies the current nftData. Play, Pause, Next and
 * Previous play, pause or swap that item's AudioSource, if it has one, and point the visualizer at
 * it.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class NFTSpecController : MonoBehaviour
{
    [Header("Effects")]
    public Canvas NFTCanvas;
    public Animator canvasAnimator;

    /// <summary>
    /// Set by ShowSpecsCard and cleared only at the end of NFTcanvasHide; while it is true, further
    /// ShowSpecsCard calls are ignored.
    /// </summary>
    public bool NFTPick;
    public AudioSource clickSound;
    public PauseManager pauseGame;
    public bool nftItemViewed;
    public NFTPanelsRaycast nftRaycastObject;
    public ObjectRaycast objectRaycast;
    public Canvas skyViewerCanvas;
    public Scrollbar specsCardScroll;
    public AudioVisualizer audioVisualizer;

    void Start()
    {
        NFTPick = false;
        NFTCanvas.enabled = false;
    }

    IEnumerator NFTcanvasShow()
    {
        NFTCanvas.enabled = true;
        yield return new WaitForSeconds(.01f);
        nftRaycastObject.enabled = false;
        objectRaycast.enabled = false;
        clickSound.Play();
        canvasAnimator.SetBool("canvasEnabled", true);
        yield return new WaitForSeconds(.5f);
        // WaitForSeconds runs on scaled time, so the pause that sets the time scale to zero must
        // come after the last wait, or the coroutine would stall.
        pauseGame.PauseGame(); 
        specsCardScroll.value = 1f;
        // This is reached after the caller's ShowUI call has returned, because the coroutine
        // yielded before this point.
        var dataController = GetComponent<NFTDisplayController>();

        if (dataController != null && dataController.nftData != null && dataController.nftData.FrameData != null)
        {
            // Square, Wide and Card map to 0, 1 and 2; any other format leaves the animator's
            // previous value in place.
            if (dataController.nftData.FrameData.Format == "Square")
            {
                canvasAnimator.SetInteger("thumbnailFormat", 0);
            }
            else if (dataController.nftData.FrameData.Format == "Wide")
            {
                canvasAnimator.SetInteger("thumbnailFormat", 1);
            }
            else if (dataController.nftData.FrameData.Format == "Card")
            {
                canvasAnimator.SetInteger("thumbnailFormat", 2);
            }
            // Only items with an AudioSource pause the background music and start their own clip.
            if (dataController.nftData.GetComponent<AudioSource>())
            {
                MusicManager.Instance.PauseAll();
                Play();
            }
        }

    }

    IEnumerator NFTcanvasHide()
    {
        if (GetComponent<NFTDisplayController>().nftData.GetComponent<AudioSource>() != null)
        {
            GetComponent<NFTDisplayController>().nftData.GetComponent<AudioSource>().Stop();
            audioVisualizer.audioSource = null;
            MusicManager.Instance.UnpauseAll();
        }

        // Time is resumed before the first wait, because scaled-time waits do not advance at time
        // scale zero.
        pauseGame.ResumeGame(); 
        yield return new WaitForSeconds(.01f);
        clickSound.Play();
        canvasAnimator.SetBool("canvasEnabled", false);
        yield return new WaitForSeconds(.5f);
        NFTCanvas.enabled = false;
        nftItemViewed = false;
        NFTPick = false;
        // If the sky viewer canvas is still open, the game is paused again. The following wait
        // then does not advance, so the raycasters are re-enabled only once time runs again.
        if (skyViewerCanvas.enabled)
        {
            pauseGame.PauseGame();
        }
        yield return new WaitForSeconds(.5f);
        nftRaycastObject.enabled = true;
        objectRaycast.enabled = true;

    }

    public void Play()
    {
        var audio = GetComponent<NFTDisplayController>().nftData.GetComponent<AudioSource>();

        if (audio != null)
        {
            audio.Play();
        }
        // Assigned even when audio is null, which clears the visualizer's source.
        audioVisualizer.audioSource = audio;

    }
    public void Pause()
    {
        var audio = GetComponent<NFTDisplayController>().nftData.GetComponent<AudioSource>();

        if (audio != null)
        {
            audio.Pause();
        }
    }

    /// <summary>
    /// Stops the current clip before moving, so the old clip does not keep playing under the new
    /// one. It then plays the new item's AudioSource and hands it to the visualizer, or hands over
    /// null if the new item has none.
    /// </summary>
    public void Next()
    {
        var midDef = GetComponent<NFTDisplayController>();
        if (midDef.nftData.GetComponent<AudioSource>() != null)
        {
            midDef.nftData.GetComponent<AudioSource>().Stop();
        }

        midDef.NextNFT();
        if (midDef.nftData.GetComponent<AudioSource>() != null)
        {
            midDef.nftData.GetComponent<AudioSource>().Play();
        }
        audioVisualizer.audioSource = midDef.nftData.GetComponent<AudioSource>();
    }

    public void Previous()
    {
        var midDef = GetComponent<NFTDisplayController>();
        if (midDef.nftData.GetComponent<AudioSource>() != null)
        {
            midDef.nftData.GetComponent<AudioSource>().Stop();
        }

        midDef.PrevNFT();
        if (midDef.nftData.GetComponent<AudioSource>() != null)
        {
            midDef.nftData.GetComponent<AudioSource>().Play();
        }
        audioVisualizer.audioSource = midDef.nftData.GetComponent<AudioSource>();
    }

    public void ShowSpecsCard()
    {
        if (!NFTPick)
        {
            NFTPick = true;
            StartCoroutine(NFTcanvasShow());
        }



    }

    public void CLoseNFTCanvas()
    {
        StartCoroutine(NFTcanvasHide()); 

    }
}
