/*
 * Drives a loading screen from GameManager's NFT download events. Start subscribes to download
 * start and finish. The start handler then listens for each single NFT download, and each one
 * raises progress toward 1. Update copies progress onto the fill image, percent text and a
 * rotating effect. Finish fades out, shows the start menu, unsubscribes every handler and unloads
 * the loading scene.
 */
using System.Collections;
using System.Collections.Generic;
using SavingSystem;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;

public class LoadingProgress : MonoBehaviour
{
    [SerializeField] private RectTransform fxHolder;
    [SerializeField] private Image progressImage;
    [SerializeField] private TMP_Text textPercent;
    [SerializeField, Range(0, 1)] private float progress;
    
    public float nftDownloadCount;
    public Animator loadingAnimator;

    public bool contentLoaded;

    private void Start()
    {
        progress = 0;
        GameManager.Instance.nftDownloadStarted += NftDownloadStarted;
        GameManager.Instance.nftDownloadFinished += NftDownloadFinished;
        contentLoaded = false;
    }

    void Update()
    {
        progressImage.fillAmount = progress;
        // Floors to a whole percent, so 0.256 shows 25; the effect turns by -progress*360 degrees,
        // so 0.25 gives -90.
        textPercent.text = Mathf.Floor(progress * 100).ToString();
        fxHolder.transform.rotation = Quaternion.Euler(new Vector3(0, 0, -progress * 360));
    }

    private void NftDownloadStarted()
    {
        GameManager.nftStreamManagerInstance.NFTDownloaded += NftDownloaded;
    }

    IEnumerator FadingSequence()
    {
        loadingAnimator.SetBool("Fade", true);
        yield return new WaitForSecondsRealtime(3f);
        contentLoaded = true;
        FindObjectOfType<MainMenuController>().StartGameMenuShow();

        yield return new WaitForSecondsRealtime(3f);

        UnloadCurrentScene();

    }

    private void UnloadCurrentScene()
    {
        // All three subscriptions are dropped before unloading, so GameManager events stop calling
        // this component once its scene is gone.
        GameManager.nftStreamManagerInstance.NFTDownloaded -= NftDownloaded;
        GameManager.Instance.nftDownloadStarted -= NftDownloadStarted;
        GameManager.Instance.nftDownloadFinished -= NftDownloadFinished;


        SceneManager.UnloadSceneAsync(GameManager.Instance.LoaderLevel);// unload loading scene
    }

    private void NftDownloadFinished()
    {
       StartCoroutine(FadingSequence());
    }

    private void NftDownloaded()
    {
        nftDownloadCount++;
        // nftDownloadCount is a float, so the division keeps fractions: 3 of 12 gives 0.25.
        progress = nftDownloadCount/GameManager.nftStreamManagerInstance.NFTDataList.Count;
    }
}
