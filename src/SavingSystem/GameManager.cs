using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

using SavingSystem;
using NFTStreaming;

namespace SavingSystem
{
    /**
     * 
     * changes the scene from one to another
     * 
     * */
    public class GameManager : SingletonPersistent<GameManager>
    {
        public string LoaderLevel = "LoaderScene";
        public string NewGameLevel = "Playground";
        public string RequestedLevelToLoad;
        public string RequestedSaveSlotToLoadFrom;
        public string ActiveLevel = "Playground";
        public List<string> LevelScenes;
        public static NFTStreamManager nftStreamManagerInstance;

        public event Action nftDownloadStarted;
        public event Action nftDownloadFinished;

        public bool newGame = false;

        public void Start()
        {
            //Start the game loader level menu
            NewGame();
        }

        /// <summary>
        /// The handler is attached after the async load starts; the sceneLoaded callback fires on a
        /// later frame, so it is still caught.
        /// </summary>
        public static void LoadLevel(string sceneName, string GameSaveSlotName)
        {
            Instance.RequestedLevelToLoad = sceneName;
            Instance.RequestedSaveSlotToLoadFrom = GameSaveSlotName;
            var s = SceneManager.GetActiveScene();
            SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);
            SceneManager.sceneLoaded += SceneManager_sceneLoaded;
        }

        public static void UpdateActiveScene(string sceneName = null)
        {
            if (sceneName == null) sceneName = Instance.LoaderLevel;
            var sceneToSetActive = SceneManager.GetSceneByName(sceneName);
            SceneManager.SetActiveScene(sceneToSetActive);
        }

        /// <summary>
        /// If the loader scene is missing it is loaded on its own first, and the new level is
        /// chained from its callback. Otherwise the new level is added straight away.
        /// </summary>
        public static void NewGame()
        {
            var callbackNeededForLoaderLevel = false;
            Instance.newGame = true;
            Instance.RequestedLevelToLoad = Instance.NewGameLevel;
            Instance.RequestedSaveSlotToLoadFrom = "";
            Instance.ActiveLevel = Instance.NewGameLevel;
            var loaderLevel = SceneManager.GetSceneByName(Instance.LoaderLevel);
            if (!loaderLevel.IsValid())
            {
                SceneManager.LoadSceneAsync(Instance.LoaderLevel);
                callbackNeededForLoaderLevel = true;

                SceneManager.sceneLoaded += LoaderSceneLoaded;
            }

            var currentActiveScene = SceneManager.GetActiveScene();
            // Any active scene other than the loader is unloaded so only loader plus one level
            // remain.
            if (currentActiveScene.name != Instance.LoaderLevel)
            {
                SceneManager.UnloadSceneAsync(currentActiveScene.name);
            }

            if (!callbackNeededForLoaderLevel)
            {
                SceneManager.LoadSceneAsync(Instance.NewGameLevel, LoadSceneMode.Additive);
                SceneManager.sceneLoaded += SceneManager_sceneLoaded;
            }
        }

        /// <summary>
        /// Save objects and values from a previous level are cleared before the new level registers
        /// its own.
        /// </summary>
        static void LoaderSceneLoaded(Scene scene, LoadSceneMode loadSceneMode)
        {
            //Make sure this function doesn't get called again!
            SceneManager.sceneLoaded -= LoaderSceneLoaded;

            //clear lingering save objects
            SaveManager.Instance.SaveObjects.Clear();
            SaveManager.Instance.SaveValues.Clear();
            SceneManager.LoadSceneAsync(Instance.NewGameLevel, LoadSceneMode.Additive);
            SceneManager.sceneLoaded += SceneManager_sceneLoaded;
        }

        /// <summary>
        /// The loaded scene becomes active so later instantiation lands in it. Saved data is only
        /// applied when a slot was requested or a new game started.
        /// </summary>
        static void SceneManager_sceneLoaded(Scene scene, LoadSceneMode loadSceneMode)
        {
            //Make sure this function doesn't get called again!
            SceneManager.sceneLoaded -= SceneManager_sceneLoaded;
            SceneManager.SetActiveScene(scene);
            Instance.ActiveLevel = scene.name;
            Debug.Log(scene.name + " has finished loading");

            if (Instance.RequestedSaveSlotToLoadFrom != "" || Instance.newGame==true)
            {
                Instance.StartCoroutine(AllowLevelToFullyLoad());
            }

            Instance.RequestedLevelToLoad = "";
        }

        /// <summary>
        /// One frame is skipped so the new scene's Awake and Start run before searching for the
        /// stream manager.
        /// </summary>
        public static IEnumerator AllowLevelToFullyLoad()
        {
            yield return null;
            nftStreamManagerInstance = FindObjectOfType<NFTStreamManager>();
            if (nftStreamManagerInstance != null)
            {
                //Set up callback event and start flow
                nftStreamManagerInstance.NFTsFinishedDownloading += NftStreamManager_ImagesFinishedDownloading;
            }
            else
            {
                //wait for the level to fully load and for save to overwrite any start computer on conditions.
                Debug.Log(
                    "NftStreamManager Not found, just waiting for newly loaded scene item's Awake() and Start() functions be called.");
                // A level without a manager gets no download callback. In this path the save is
                // loaded at once rather than after downloads finish.
                yield return new WaitForSecondsRealtime(2.0f);
                nftStreamManagerInstance = FindObjectOfType<NFTStreamManager>();
                if (nftStreamManagerInstance != null)
                    nftStreamManagerInstance.NFTsFinishedDownloading += NftStreamManager_ImagesFinishedDownloading;
                if (Instance.newGame != true)
                {
                    SaveManager.Instance.LoadDataIntoGame(Instance.RequestedSaveSlotToLoadFrom);
                    Instance.RequestedSaveSlotToLoadFrom = "";
                }
            }
            if (Instance.nftDownloadStarted != null)
                Instance.nftDownloadStarted();
        }

        /// <summary>
        /// Restoring from the slot waits for artwork so loaded state is not overwritten by images
        /// arriving later; a slot already loaded after the wait is not loaded again. The newGame
        /// flag is reset only here.
        /// </summary>
        static void NftStreamManager_ImagesFinishedDownloading()
        {
            var nftStreamMan = FindObjectOfType<NFTStreamManager>();
            nftStreamMan.NFTsFinishedDownloading -= NftStreamManager_ImagesFinishedDownloading;
            if (Instance.newGame != true && Instance.RequestedSaveSlotToLoadFrom != "")
            {
                SaveManager.Instance.LoadDataIntoGame(Instance.RequestedSaveSlotToLoadFrom);
                Instance.RequestedSaveSlotToLoadFrom = "";
            }

            if (Instance.nftDownloadFinished != null)
                Instance.nftDownloadFinished();
            Instance.newGame = false;
        }
    }
}
