/*
 * Marks the sky viewer as found and passes 1 to AchievementManager.UpdateStep for the SKYVIEWER
 * achievement.
 */
using UnityEngine;
using SavingSystem;

public class SkyViewAchieved : MonoBehaviour
{
    public bool itemFound = false;
    
    public void SkyViewerFound()
    {
        itemFound = true;
        AchievementManager.UpdateStep(AchievementManager.Index.SKYVIEWER, 1);
    }

}
