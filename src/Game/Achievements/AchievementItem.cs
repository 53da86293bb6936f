/*
 * Serializable data shapes for achievements, plus a Unity asset type that holds a list of them.
 * Each achievement item has a name and an unlocked ability. It also has a nested location, a state
 * and ordered action steps, and each of those nested types wraps a single string.
 */
using System;
using System.Collections.Generic;

namespace Game.Achievements
{
    [System.Serializable]
    [UnityEngine.CreateAssetMenu(fileName = "achievementItemData",
        menuName = "ScriptableObjects/achievementItemData", order = 1)]
    public class Achievements : UnityEngine.ScriptableObject
    {
        public List<AchievementItem> achievementItems;
    }

    [System.Serializable]
    public class AchievementItem
    {
        public string name;
        public string unlockedAbility;
        public AchievementLocation foundLocation;
        public AchievementState achievementState;
        public List<ActionStep> actionSteps;
    }

    [System.Serializable]
    public class AchievementLocation
    {
        public string location;
    }

    [System.Serializable]
    public class ActionStep
    {
        public string action;
    }

    [System.Serializable]
    public class AchievementState
    {
        public string state;
    }
}
