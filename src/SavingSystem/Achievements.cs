using System;
using System.Collections.Generic;

namespace SavingSystem
{
    /// <summary>
    /// Every achievement in Index order, as held in memory and written into each save.
    /// </summary>
    [Serializable]
    public class Achievements
    {
        public List<Achievement> All = new List<Achievement>();
    }
}
