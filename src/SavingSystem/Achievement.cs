/*
 * Tracks one achievement's progress as a step count. When the count changes it writes the game
 * through SaveManager to the first save slot, and on reaching the final step it reports completion
 * to AchievementManager.
 */
using System;
using SavingSystem;
using UnityEngine;

namespace SavingSystem
{
    [Serializable]
    public class Achievement
    {
        [SerializeField]
        public bool WriteToFileEveryStepCompleted = true;
        public string Name;
        public int Steps;
        public int CurrentStep;
        public Action<string> AchievementCompleted;
        public bool Complete => CurrentStep == Steps;

        public Achievement(string name, int numberOfStepsToComplete, bool writeToFileEveryStepCompleted = true)
        {
            Name = name;
            Steps = numberOfStepsToComplete;
            CurrentStep = 0;
            WriteToFileEveryStepCompleted = writeToFileEveryStepCompleted;
        }

        public void UpdateStep(int currentStep)
        {
            // Repeats, finished achievements and steps past Steps are ignored. With Steps 3,
            // UpdateStep(4) changes nothing, while UpdateStep(3) from 1 saves and reports
            // completion once, because Complete then blocks later calls.
            if (CurrentStep != currentStep && !Complete && currentStep <= Steps)
            {
                CurrentStep = currentStep;
                if (WriteToFileEveryStepCompleted)
                    SaveManager.Instance.Save(SaveManager.Instance.SaveSlots[0]);
                if (Complete)
                {
                    if (!WriteToFileEveryStepCompleted)
                        SaveManager.Instance.Save(SaveManager.Instance.SaveSlots[0]);
                    AchievementManager.ProcessAchievementComplete(Name);
                }
            }
        }
    }
}
