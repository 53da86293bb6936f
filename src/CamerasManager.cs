/*
 * Moves URP post-processing between two cameras every frame. While ALLACHIEVEMENTS is complete,
 * the overlay camera is enabled and renders post-processing. Otherwise the main camera renders it
 * and the overlay camera is disabled.
 */
using UnityEngine;
using UnityEngine.Rendering.Universal;
using SavingSystem;

public class CamerasManager : MonoBehaviour
{
    public Camera mainCamera;
    public Camera overlayCamera;
    public AchievementsController achievements;

    // Start is called before the first frame update
    void Start()
    {
        overlayCamera.enabled = false;
        mainCamera.GetUniversalAdditionalCameraData().renderPostProcessing = true;
        overlayCamera.GetUniversalAdditionalCameraData().renderPostProcessing = false;

    }

   

    // Update is called once per frame
    void Update()
    {

        // This runs every frame, so the cameras follow the stored completion state at once, even
        // if it becomes incomplete again.
        if (AchievementManager.Complete(AchievementManager.Index.ALLACHIEVEMENTS))
        {
            overlayCamera.enabled = true;
            overlayCamera.GetUniversalAdditionalCameraData().renderPostProcessing = true;
            mainCamera.GetUniversalAdditionalCameraData().renderPostProcessing = false;
        }
        else
        {
            overlayCamera.GetUniversalAdditionalCameraData().renderPostProcessing = false;
            mainCamera.GetUniversalAdditionalCameraData().renderPostProcessing = true;
            overlayCamera.enabled = false;
        }
    }
}
