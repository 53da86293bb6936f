/*
 * Refreshes achievement UI on demand, so it only changes when a caller invokes UpdateDisplay. Each
 * listed image is shown only while AchievementManager reports its achievement complete, and each
 * listed text field gets that achievement's current step number.
 */
using SavingSystem;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

[System.Serializable]
public class AccomplishAchievementPair
{
    public AchievementManager.Index AccomplishedAchievement;
    public GameObject AccomplishedImage;
}

[System.Serializable]
public class AccomplishedStepPair 
{
    public AchievementManager.Index AchievementIndex;
    public TMP_Text AccomplishedStep;
}
public class AchievementAccomplished : MonoBehaviour
{
    public List<AccomplishAchievementPair> AccomplishedAchievements;
    public List<AccomplishedStepPair> AccomplishedSteps;

    public void UpdateDisplay()
    {
        foreach (AccomplishAchievementPair accomplished in AccomplishedAchievements)
        {
            // Sets the image both ways, so an achievement that is no longer complete hides its
            // image on the next refresh.
            if (AchievementManager.Complete(accomplished.AccomplishedAchievement))
            {
                accomplished.AccomplishedImage.SetActive(true);
            }
            else
                accomplished.AccomplishedImage.SetActive(false);
        }


        foreach (AccomplishedStepPair achievementStep in AccomplishedSteps)
        {
            achievementStep.AccomplishedStep.text = AchievementManager.CurrentStep(achievementStep.AchievementIndex).ToString();
        }
    }
}
