/*
 * Keeps all achievements in one persistent singleton list and gives static access to them by enum
 * value, whose integer is used directly as the list index. Start sets the step count of entry 0,
 * the ALLACHIEVEMENTS entry, to the number of other entries. Each completion reported by an
 * Achievement fires AchievementTriggered and advances that entry.
 */
using System;
using System.Linq;
using UnityEngine;

namespace SavingSystem
{
    [Serializable]
    public class AchievementManager : SingletonPersistent<AchievementManager>
    {
        [Header("Holds all achievement status in memory.")]
        public Achievements achievements;

        public static event Action<Index> AchievementTriggered;

        public enum Index
        {
            ALLACHIEVEMENTS,
            HOPSCOTCH,
            CHAMBERUNLOCKER,
            MOVIEWATCHER,
            TANTRUM,
            SKYVIEWER,
            NFTMASTER
        }

        private void Start()
        {
            // Expects the list to be filled already, with the ALLACHIEVEMENTS entry first; with
            // seven entries it needs six completions.
            achievements.All[0].Steps = achievements.All.Count - 1;
        }

        public static void AddAchievement(Index index, int numberOfStepsToComplete,
            bool writeToFileEveryStepCompleted = true)
        {
            var searchString = Enum.GetName(typeof(Index), index);
            //Make sure the achievement has not been created.
            if (!Instance.achievements.All.Any(achievement => achievement.Name == searchString))
                //If the achievement is not found create it.
                Instance.achievements.All.Add(new Achievement(searchString, numberOfStepsToComplete,
                    writeToFileEveryStepCompleted));
        }

        public static void UpdateStep(Index index, int currentStep)
        {
            // Indexes by the enum's integer, so entries must sit in enum order, while
            // GetIndexByName searches by name and returns -1 when absent.
            Instance.achievements.All[(int)index].UpdateStep(currentStep);
        }

        public static void IncrementStep(Index index)
        {
            UpdateStep(index, CurrentStep(index) + 1);
        }

        public static bool Complete(Index index)
        {
            return Instance.achievements.All[(int)index].Complete;
        }

        public static int CurrentStep(Index index)
        {
            return Instance.achievements.All[(int)index].CurrentStep;
        }

        public static void ProcessAchievementComplete(string name)
        {
            // A name that is not an Index member makes Enum.Parse throw.
            AchievementTriggered?.Invoke((Index)Enum.Parse(typeof(Index), name));
            IncrementStep(Index.ALLACHIEVEMENTS);
        }

        public int GetIndexByName(Index index)
        {
            var searchString = Enum.GetName(typeof(Index), index);
            for (var i = 0; i < achievements.All.Count; ++i)
                if (achievements.All[i].Name == searchString)
                    return i;
            return -1;
        }
    }
}
