using System.Collections.Generic;
using System.IO;
using System.Linq;
using Museum;
using SavingSystem;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class AchievementTests : GameTest
    {
        static readonly AchievementManager.Index[] Six = Scenes.AchievementSteps.Skip(1).Select(a => a.index).ToArray();

        /// <summary>The boot managers without starting a game.</summary>
        static void LoadManagers() => Load(() => Scenes.BootObjects().enabled = false);

        [Fact]
        public void All_achievements_completes_once_the_six_others_do_and_loads_back_from_the_saved_slot()
        {
            LoadManagers();
            var triggered = new List<AchievementManager.Index>();
            AchievementManager.AchievementTriggered += triggered.Add;
            try
            {
                foreach (var index in Six)
                    while (!AchievementManager.Complete(index)) AchievementManager.IncrementStep(index);
            }
            finally { AchievementManager.AchievementTriggered -= triggered.Add; }

            Assert.True(AchievementManager.Complete(AchievementManager.Index.ALLACHIEVEMENTS));
            Assert.Equal(Six.Append(AchievementManager.Index.ALLACHIEVEMENTS), triggered);

            AchievementManager.Instance.achievements.All = new List<Achievement>();
            SaveManager.Instance.savedDataSlots.Clear();
            SaveManager.Instance.LoadDataIntoGame("Continue");

            Assert.True(AchievementManager.Complete(AchievementManager.Index.ALLACHIEVEMENTS));
            Assert.Equal(3, AchievementManager.CurrentStep(AchievementManager.Index.NFTMASTER));
            NoScriptErrors();
        }
    }
}
