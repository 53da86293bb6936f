/*
 * Declares a MonoBehaviour with no members and imports AchievementManager's static members.
 */
using UnityEngine;

using static SavingSystem.AchievementManager;

namespace SavingSystem
{
    public class PopulateAchievements : MonoBehaviour
    {
    }
}
