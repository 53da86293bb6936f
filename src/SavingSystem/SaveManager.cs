/*
 * Runs one persistent manager that gathers self-registered SaveObject and SaveValues components,
 * snapshots them per named slot into a cached SaveData, and stores it under
 * persistentDataPath/Saves. Save caches a copy, writes the first listed slot as plain JSON at
 * once, and for other slots waits for the next camera render to capture a screenshot and pass both
 * to FileDataWithImage. That callback flags the slot through a static index; Update turns the flag
 * into a delayed reload that swaps in the new screenshot and raises ScreenShotUpdated.
 * LoadDataIntoGame applies a cached slot back onto registered components by guid.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering;

namespace SavingSystem
{
    public class SaveManager : SingletonPersistent<SaveManager>
    {
        /// <summary>
        /// Filled at run time by AddSaveObject from each SaveObject's Start; destroyed entries are
        /// pruned only while building save data.
        /// </summary>
        [Header("List of self registered objects to be saved/loaded in the scene")]
        public List<SaveObject> SaveObjects;

        /// <summary>
        /// Same registration and pruning as SaveObjects, for components whose [SaveVariable] fields
        /// are stored by reflection.
        /// </summary>
        [Header("List of self registered Tagged Save Variables to be saved/loaded in the scene")]
        public List<SaveValues> SaveValues;

        /// <summary>
        /// Entry 0 is handled specially: it is saved and loaded as plain JSON with no screenshot.
        /// Every name here is loaded at Start.
        /// </summary>
        [Header("Controls what data slots are available to save/load")]
        public List<string> SaveSlots = new List<string>() { 
            "Continue",
            "Save1",
            "Save2",
            "Save3",
            "Save4",
            "Save5",
        };

        /// <summary>
        /// Appended straight to the slot name with no dot, so the Continue slot is written as
        /// Continuebytesave.
        /// </summary>
        public string SaveFileExtension = "bytesave";

        /// <summary>
        /// Entries are found by slot name, not position; GetValidSlotIndex appends missing ones, so
        /// their order follows first use.
        /// </summary>
        [Header("Cached Data loaded from Json files")]
        public List<SaveDataSlot> savedDataSlots;
        /// <summary>
        /// Set from the screenshot callback and consumed by Update; -1 means nothing is pending.
        /// </summary>
        private static int slotIndexJustSaved = -1;

        /// <summary>
        /// Raised with the slot's index in savedDataSlots once a reloaded screenshot texture has
        /// been assigned.
        /// </summary>
        public static event Action<int> ScreenShotUpdated;
        /// <summary>
        /// Raised once after LoadAllDataSlots has tried every slot, whether or not their files
        /// existed.
        /// </summary>
        public static event Action SaveSlotsLoadedFromDisk;

        private void OnEnable()
        {
            // endCameraRendering fires only under a scriptable render pipeline; it is the point
            // where the screenshot is read from the frame.
            RenderPipelineManager.endCameraRendering += RenderPipelineManager_endCameraRendering;
        }

        private void OnDisable()
        {
            RenderPipelineManager.endCameraRendering -= RenderPipelineManager_endCameraRendering;
        }

        /// <summary>
        /// Pending screenshot request set by TakeScreenshot; the handler clears it after one
        /// capture, so only the first camera render after a save is used.
        /// </summary>
        private Action<Texture2D> onScreenshotTaken;
        private void RenderPipelineManager_endCameraRendering(ScriptableRenderContext context, Camera camera)
        {
            if (onScreenshotTaken != null)
            {
                // Below 800 pixels wide the request is dropped without a capture, so the callback
                // never runs and a non-Continue slot is not written.
                if (Screen.width < 800)
                {
                    onScreenshotTaken = null;
                    return;
                }
                // Each branch reads a fixed 720 by 405 region whose origin is scaled from the
                // screen size; at 1920 by 1080 it starts at (480, 180).
                if (Screen.width >= 1024 && Screen.width <= 1920)
                {
                    int width = 720;
                    int height = 405;

                    Texture2D screenTexture = new Texture2D(width, height, TextureFormat.RGB24, false);
                    Rect regionToRead = new Rect(Screen.width / 4, Screen.height / 6, width, height);
                    screenTexture.ReadPixels(regionToRead, 0, 0);

                    onScreenshotTaken.Invoke(screenTexture);
                    onScreenshotTaken = null;
                }
                // At 2560 by 1440 the region starts at (853, 240).
                if (Screen.width > 1920)
                {
                    int width = 720;
                    int height = 405;

                    Texture2D screenTexture = new Texture2D(width, height, TextureFormat.RGB24, false);
                    Rect regionToRead = new Rect(Screen.width / 3, Screen.height / 6, width, height);
                    screenTexture.ReadPixels(regionToRead, 0, 0);

                    onScreenshotTaken.Invoke(screenTexture);
                    onScreenshotTaken = null;
                }
                // For widths 800 to 1023 the origin sits much closer to the corner, e.g. (90, 27)
                // at 900 by 540.
                if (Screen.width < 1024)
                {
                    int width = 720;
                    int height = 405;

                    Texture2D screenTexture = new Texture2D(width, height, TextureFormat.RGB24, false);
                    Rect regionToRead = new Rect(Screen.width / 10, Screen.height / 20, width, height);
                    screenTexture.ReadPixels(regionToRead, 0, 0);

                    onScreenshotTaken.Invoke(screenTexture);
                    onScreenshotTaken = null;
                }
            }
        }

        /// <summary>
        /// A component whose guid is already registered is ignored, so with duplicate guids only
        /// the first is kept.
        /// </summary>
        public void AddSaveObject(SaveObject saveObject)
        {
            if (!SaveObjects.Any(obj => obj.guid == saveObject.guid))
            {
                SaveObjects.Add(saveObject);
            }
        }

        public void AddSaveValues(SaveValues saveValues)
        {
            if (!SaveValues.Any(obj => obj.guid == saveValues.guid))
            {
                SaveValues.Add(saveValues);
            }
        }

        /// <summary>
        /// Start runs after this object's Awake has set the singleton, so the cache is filled from
        /// disk once at startup.
        /// </summary>
        private void Start()
        {
            LoadAllDataSlots();
        }

        /// <summary>
        /// Only stores the callback; the capture happens later in the render handler, which picks
        /// the region size itself.
        /// </summary>
        private void TakeScreenshot(int width, int height, Action<Texture2D> onScreenshotTaken)
        {
            this.onScreenshotTaken = onScreenshotTaken;
            return;
        }

        public void TimeStamp(TMP_Text timeStampText)
        {
            // Shows the current local time in the same format Load uses for file write times.
            timeStampText.text = DateTime.UtcNow.ToLocalTime().ToString("M/d/yyyy hh:mm:ss tt");
        }

        public void TimeStampLoad(TMP_Text timeStampText)
        {
            // The last character of the text object's name selects the cache entry, so a name
            // ending in 3 shows entry 3; a non-digit ending is logged, and an out-of-range index
            // leaves the text unchanged.
            if (int.TryParse(timeStampText.gameObject.name.Last().ToString(), out int index))
            {
                if (index < savedDataSlots.Count)
                {
                    timeStampText.text = savedDataSlots[index].TimeStamp;
                }
            }
            else
            {
                Debug.Log("TIME STAMP LOAD FAILED: " + timeStampText);
            }
        }

        public void Save(TMP_Text slotnameText)
        {
            Save(slotnameText.text);
        }

        /// <summary>
        /// A copy of the data is stored in the cached slot before any write, so a later load in this
        /// session sees it even if the screenshot never arrives, and play after the save does not
        /// change it.
        /// </summary>
        public void Save(string slotName)
        {
            // Path.GetDirectoryName on this trailing-slash path returns the Saves folder itself,
            // so the check and the create act on the same folder.
            string directory = Application.persistentDataPath + "/Saves/";

            if (!Directory.Exists(Path.GetDirectoryName(directory)))
            {
                Directory.CreateDirectory(directory);
            }

            // Creates the cache entry on the first save to a new slot name.
            var slotIndex = GetValidSlotIndex(slotName);

            // GetSaveDataJSON merges the current scene state into this slot's cached lists before
            // serializing, so entries for objects absent from the scene survive.
            var saveDataJSON = GetSaveDataJSON(out SaveData saveData, slotIndex);
            savedDataSlots[slotIndex].SaveData = JsonUtility.FromJson<SaveData>(saveDataJSON);


            // Nothing above this line saving ----------------------------------------------


            if (slotName == SaveSlots[0])
            {
                // The first slot skips the screenshot and is written synchronously.
                File.WriteAllText(directory + slotName + SaveFileExtension, saveDataJSON);

                return;
            }

            // The callback runs inside the render event, so it only writes and flags the slot; the
            // reload that shows the new image is left to Update.
            TakeScreenshot(384, 216, (Texture2D screenshotTexture) =>
            {
                FileDataWithImage.Save(saveDataJSON, screenshotTexture, slotName, SaveFileExtension);

                slotIndexJustSaved = slotIndex;
            });
        }
        private void Update()
        {
            // A flagged slot starts a reload one real-time second later, after the callback has
            // already written the file.
            if(slotIndexJustSaved != -1)
            {
                StartCoroutine(UpdateSaveSlotImageDelayed(savedDataSlots[slotIndexJustSaved]));
                slotIndexJustSaved = -1;
            }
        }

        /// <summary>
        /// Uses real time so a paused game still refreshes; Load with its default arguments reloads
        /// the image as well.
        /// </summary>
        public IEnumerator UpdateSaveSlotImageDelayed(SaveDataSlot saveDataSlot)
        {
            yield return new WaitForSecondsRealtime(1);
            Load(saveDataSlot.SlotName);
        }

        /// <summary>
        /// Missing files only log a warning, so every slot still gets a cache entry before the
        /// event fires.
        /// </summary>
        public void LoadAllDataSlots()
        {
            SaveSlots.ForEach(slot =>
            {
                Load(slot);
            });

            SaveSlotsLoadedFromDisk?.Invoke();
        }

        /// <summary>
        /// Static lookup on the singleton; returns an empty string when the slot is unknown or
        /// holds no data, e.g. before any save.
        /// </summary>
        public static string GetLevelToLoad(string slotName)
        {
            int slotIndex = SingletonPersistent<SaveManager>.Instance.savedDataSlots.GetIndexBySlotName(slotName);

            if(slotIndex != -1 && SingletonPersistent<SaveManager>.Instance.savedDataSlots[slotIndex].SaveData != null) {
                return SingletonPersistent<SaveManager>.Instance.savedDataSlots[slotIndex].SaveData.Level;
            }

            return "";
        }

        public void LoadDataIntoGame(TMP_Text slotNameText)
        {
            LoadDataIntoGame(slotNameText.text);
        }

        public void LoadDataIntoGame(string slotName)
        {
            // A slot not yet cached, or cached without data, is read from disk without its image
            // and looked up again; Load adds the entry, so the second lookup cannot return -1.
            var slotIndex = savedDataSlots.GetIndexBySlotName(slotName);

            if(slotIndex == -1 || savedDataSlots[slotIndex].SaveData == null)
            {
                Load(slotName, false);
                slotIndex = savedDataSlots.GetIndexBySlotName(slotName);
            }

            var saveData = savedDataSlots[slotIndex].SaveData;

            // Still null when no file exists for the slot, and nothing is applied then.
            if (saveData == null)
            {
                return;
            }

            // A copy is applied, so play after the load does not change the cached slot.
            saveData = JsonUtility.FromJson<SaveData>(JsonUtility.ToJson(saveData));

            // Achievement state is replaced as a whole before objects are restored.
            SingletonPersistent<AchievementManager>.Instance.achievements.All = saveData.Achievements.All;

            if (saveData.SaveObjectsData != null)
            {
                saveData.SaveObjectsData.ForEach(loadedObject =>
                {
                    // Matched by guid against registered components; saved entries with no live
                    // match are skipped, and live components with no saved entry keep their state.
                    var sceneObject = SaveObjects.FirstOrDefault(sceneSaveObject => sceneSaveObject.guid == loadedObject.guid);

                    if (sceneObject != null)
                    {
                        sceneObject.ApplySaveObjectData(loadedObject);
                    }
                });
            }

            if (saveData.SaveValuesData != null)
            {
                saveData.SaveValuesData.ForEach(loadedSaveValues =>
                {
                    var sceneSaveable = SaveValues.FirstOrDefault(sceneSaveObject => sceneSaveObject.guid == loadedSaveValues.guid);

                    if (sceneSaveable != null)
                    {
                        sceneSaveable.ApplySaveValuesData(loadedSaveValues);
                    }
                });
            }
        }

        /// <summary>
        /// Refreshes one cache entry from disk: timestamp from the file's write time, data parsed
        /// from JSON for the first slot, and data plus screenshot for the others; loadImage false
        /// skips the texture.
        /// </summary>
        private void Load(string slotName, bool loadImage = true)
        {
            var slotIndex = GetValidSlotIndex(slotName);

            var saveDataSlot = savedDataSlots[slotIndex];

            string path = Application.persistentDataPath + "/Saves/" + slotName + SaveFileExtension;

            // A missing file leaves the entry's data and timestamp as they were.
            if (!File.Exists(path))
            {
                Debug.LogWarning("File Does not exit for saved game: " + path);
                return;
            }

            string timeStamp = File.GetLastWriteTime(path).ToString("M/d/yyyy hh:mm:ss tt");

            saveDataSlot.TimeStamp = timeStamp;

            if (slotName == SaveSlots[0])
            {
                string savedString = File.ReadAllText(path);
                saveDataSlot.SaveData = JsonUtility.FromJson<SaveData>(savedString);
                return;
            }

            SaveData saveData;

            if (loadImage)
            {
                FileDataWithImage.Load(out saveData, out Texture2D screenshotTexture2D, slotName, SaveFileExtension);

                saveDataSlot.SaveData = saveData;
                // The old texture is destroyed here, before LoadTextureDelay assigns the new one.
                Destroy(saveDataSlot.ScreenShot);

                StartCoroutine(LoadTextureDelay(saveDataSlot, screenshotTexture2D, timeStamp));
            }
            else
            {
                FileDataWithImage.Load(out saveData, slotName, SaveFileExtension);
                saveDataSlot.SaveData = saveData;
            }
        }

        /// <summary>
        /// Assigns the new texture after 100 ms of real time, so paused time scale does not hold it
        /// back, and reports the slot's index through ScreenShotUpdated; the timeStamp argument is not used.
        /// </summary>
        IEnumerator LoadTextureDelay(SaveDataSlot SaveDataSlot, Texture2D screenshotTexture2D, string timeStamp)
        {
            yield return new WaitForSecondsRealtime(0.100f);

            SaveDataSlot.ScreenShot = screenshotTexture2D;
            ScreenShotUpdated?.Invoke(savedDataSlots.IndexOf(SaveDataSlot));
        }

        /// <summary>
        /// Achievements are taken by reference and Level from the GameManager; both object lists
        /// are merged with this slot's cache before everything is serialized pretty-printed.
        /// </summary>
        private string GetSaveDataJSON(out SaveData saveData, int slotIndex)
        {
            saveData = new SaveData();

            saveData.Achievements = SingletonPersistent<AchievementManager>.Instance.achievements;
            saveData.Level = SingletonPersistent<GameManager>.Instance.ActiveLevel;
            saveData.SaveObjectsData = UpdateSaveObjectData(slotIndex);
            saveData.SaveValuesData = UpdateSaveValuesData(slotIndex);

            return JsonUtility.ToJson(saveData, true);
        }

        private List<SaveObjectData> UpdateSaveObjectData(int slotIndex)
        {
            List<SaveObjectData> saveObjectsData = new List<SaveObjectData>();

            // Walks backwards so RemoveAt for a destroyed component does not skip the next entry;
            // each survivor refreshes its data from the scene.
            for (int i = SaveObjects.Count - 1; i >= 0; i--)
            {
                if (SaveObjects[i] == null)
                {
                    SaveObjects.RemoveAt(i);
                    continue;
                }

                SaveObjects[i].UpdateSaveObjectData();
            }

            // Merges by guid into the slot's cached list: previous [A, B] with live B and C gives
            // [A, B updated, C]. The cached list itself is modified, and its entries become the
            // live components' data objects.
            if (slotIndex < savedDataSlots.Count && savedDataSlots[slotIndex].SaveData != null && savedDataSlots[slotIndex].SaveData.SaveObjectsData != null)
            {
                List<SaveObjectData> previousSaveData = savedDataSlots[slotIndex].SaveData.SaveObjectsData;

                for (int i = 0; i < SaveObjects.Count; i++)
                {
                    int index = previousSaveData.GetIndexByGuid(SaveObjects[i].guid);

                    if (index != -1)
                    {
                        previousSaveData[index] = SaveObjects[i].saveObjectData;
                    }
                    else
                    {
                        previousSaveData.Add(SaveObjects[i].saveObjectData);
                    }
                }
                saveObjectsData = previousSaveData;
            }
            else
            {
                Debug.LogWarning("Saving for the first time for this game play, slotIndex: " + slotIndex);
                // With no cached list, the result is just the live components' data.
                saveObjectsData = SaveObjects.Select(obj => obj.saveObjectData).ToList();
            }

            return saveObjectsData;
        }

        private List<SaveValuesData> UpdateSaveValuesData(int slotIndex)
        {
            List<SaveValuesData> saveObjectsData = new List<SaveValuesData>();

            for (int i = SaveValues.Count - 1; i >= 0; i--)
            {
                if (SaveValues[i] == null)
                {
                    SaveValues.RemoveAt(i);
                    continue;
                }

                SaveValues[i].UpdateSaveValuesData();
            }

            // Same merge as UpdateSaveObjectData, keyed by the SaveValues guid.
            if (slotIndex < savedDataSlots.Count && savedDataSlots[slotIndex].SaveData != null && savedDataSlots[slotIndex].SaveData.SaveValuesData != null)
            {
                List<SaveValuesData> previousSaveData = savedDataSlots[slotIndex].SaveData.SaveValuesData;

                for (int i = 0; i < SaveValues.Count; i++)
                {
                    int index = previousSaveData.GetIndexByGuid(SaveValues[i].guid);

                    if (index != -1)
                    {
                        previousSaveData[index] = SaveValues[i].saveValuesData;
                    }
                    else
                    {
                        previousSaveData.Add(SaveValues[i].saveValuesData);
                    }
                }
                saveObjectsData = previousSaveData;
            }
            else
            {
                Debug.LogWarning("Saving for the first time for this game play, slotIndex: " + slotIndex);
                saveObjectsData = SaveValues.Select(obj => obj.saveValuesData).ToList();
            }

            return saveObjectsData;
        }

        /// <summary>
        /// Returns the existing index for the name, or appends an empty slot and returns its index,
        /// so callers can index savedDataSlots directly.
        /// </summary>
        private int GetValidSlotIndex(string slotName)
        {
            var saveDataSlotIndex = savedDataSlots.GetIndexBySlotName(slotName);

            if (saveDataSlotIndex != -1) return saveDataSlotIndex;

            SaveDataSlot saveDataSlot = new SaveDataSlot
            {
                SlotName = slotName,
            };

            savedDataSlots.Add(saveDataSlot);

            return savedDataSlots.Count - 1;
        }
    }
}
