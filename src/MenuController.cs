/*
 * Runs a save/load menu of numbered slots that persists across scenes. It stays hidden until
 * SaveManager reports slots loaded from disk, then shows and fills itself half a second later. A
 * slot press saves into or loads from that slot, depending on a toggle that starts in load mode. A
 * save also waits for a screenshot event to refresh that slot's thumbnail. Keyboard shortcuts
 * mirror the buttons, toggle the menu and start a new game.
 */
using SavingSystem;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
[System.Serializable]
public class ImageRawLabelPair
{
    public TMP_Text Label;
    public RawImage Image;
}
[System.Serializable]
public class ImageLabelPair
{
    public TMP_Text Label;
    public Image Image;
}
public class MenuController : MonoBehaviour
{
    bool ShowMenu;
    public GameObject RootObject;
    bool LoadSaveToggle;
    public ImageLabelPair NewGameButton;
    public ImageLabelPair LoadSaveButton;
    public List<ImageLabelPair> ImageLabelPairs;
    public List<TMP_Text> TimeStamps;

    private void Awake()
    {
        // Keeps the menu object alive when scenes change.
        DontDestroyOnLoad(gameObject);
    }
    // Start is called before the first frame update
    void Start()
    {
        GameManager.UpdateActiveScene();

        SaveManager.SaveSlotsLoadedFromDisk += OnSaveSlotsLoadedFromData;
        Hide();
    }

    public void OnSaveSlotsLoadedFromData()
    {
        // One-shot handler: removing itself first means later disk loads do not reopen the menu.
        SaveManager.SaveSlotsLoadedFromDisk -= OnSaveSlotsLoadedFromData;

        RootObject.SetActive(true);
        StartCoroutine(DelayOpen());
    }

    IEnumerator DelayOpen()
    {
        yield return new WaitForSecondsRealtime(0.5f);
        Open();
    }
    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.L))
        {
            SaveManager.Instance.LoadDataIntoGame(SaveManager.Instance.SaveSlots[0]);
        }

        if (Input.GetKeyDown(KeyCode.S))
        {
            SaveManager.Instance.Save(SaveManager.Instance.SaveSlots[0]);
        }

        if (Input.GetKeyDown(KeyCode.T))
        {
            ToggleLoadSave();
        }


        // Keys 0 to 5 index both lists directly, so ImageLabelPairs and TimeStamps each need at
        // least six entries.
        if (Input.GetKeyDown(KeyCode.Alpha0))
        {
            GameSlotButtonPress(ImageLabelPairs[0].Label, TimeStamps[0]);
        }
        if (Input.GetKeyDown(KeyCode.Alpha1))
        {
            GameSlotButtonPress(ImageLabelPairs[1].Label, TimeStamps[1]);
        }
        if (Input.GetKeyDown(KeyCode.Alpha2))
        {
            GameSlotButtonPress(ImageLabelPairs[2].Label, TimeStamps[2]);
        }
        if (Input.GetKeyDown(KeyCode.Alpha3))
        {
            GameSlotButtonPress(ImageLabelPairs[3].Label, TimeStamps[3]);
        }
        if (Input.GetKeyDown(KeyCode.Alpha4))
        {
            GameSlotButtonPress(ImageLabelPairs[4].Label, TimeStamps[4]);
        }
        if (Input.GetKeyDown(KeyCode.Alpha5))
        {
            GameSlotButtonPress(ImageLabelPairs[5].Label, TimeStamps[5]);
        }
        if (Input.GetKeyDown(KeyCode.M))
        {
            // Slot contents are refreshed only when the menu becomes visible.
            RootObject.SetActive(!RootObject.activeInHierarchy);
            if (RootObject.activeInHierarchy)
                Open();
        }
        if (Input.GetKeyDown(KeyCode.N))
        {
            Hide();
            GameManager.NewGame();
        }
    }
    public void Open()
    {
        // With five slots and three saves, labels 0 to 4 get names, but only 0 to 2 get timestamps
        // and pictures; labels beyond ImageLabelPairs.Count are skipped.
        for (int i = 0; i < SaveManager.Instance.SaveSlots.Count; i++)
        {
            if (i < ImageLabelPairs.Count)
            {
                ImageLabelPairs[i].Label.text = SaveManager.Instance.SaveSlots[i];
                if (i < SaveManager.Instance.savedDataSlots.Count)
                {
                    TimeStamps[i].text = SaveManager.Instance.savedDataSlots[i].TimeStamp;
                    StartCoroutine(loadImageDelayed(ImageLabelPairs[i].Image, SaveManager.Instance.savedDataSlots[i].ScreenShot));
                }
            }
        }
    }

    public IEnumerator loadImageDelayed(Image image, Texture2D tex)
    {
        // Waits briefly in real time; a null texture leaves the previous sprite in place.
        yield return new WaitForSecondsRealtime(0.1f);
        if (tex != null)
        {
            image.sprite = Sprite.Create(tex, new Rect(0f, 0f, tex.width, tex.height), new Vector2(0.5f, 0.5f));
        }
    }
    public void Show()
	{
		RootObject.SetActive(true);
	}

	public void Hide()
	{
		RootObject.SetActive(false);
	}

	public void GameSlotButtonPress(TMP_Text label, TMP_Text timeStamp)
	{
		// True means save mode; in both modes the slot label's text is used as the save slot name.
		if (LoadSaveToggle)
		{
            SaveManager.Instance.Save(label.text);
            SaveManager.Instance.TimeStamp(timeStamp);
            // The screenshot handler refreshes the thumbnail once, then unsubscribes itself.
            SaveManager.ScreenShotUpdated += OnScreenShotUpdated;


        }
        else
        {
			// Load
			if (SaveManager.GetLevelToLoad(label.text) == GameManager.Instance.ActiveLevel)
			{
				// Same level applies the save in place; a different level goes through
				// GameManager.LoadLevel with the slot name.
				SaveManager.Instance.LoadDataIntoGame(label.text);
			}
			else
			{
				GameManager.LoadLevel(SaveManager.GetLevelToLoad(label.text), label.text);
			}
		}
	}

    private void OnScreenShotUpdated(int index)
    {
        SaveManager.ScreenShotUpdated -= OnScreenShotUpdated;
        StartCoroutine(loadImageDelayed(ImageLabelPairs[index].Image, SaveManager.Instance.savedDataSlots[index].ScreenShot));

    }

    public void ToggleLoadSave()
	{
		LoadSaveToggle = !LoadSaveToggle;
		// The label names the mode now active.
		LoadSaveButton.Label.text = LoadSaveToggle ? "Save" : "Load";
	}
}
