/*
 * Defines the serializable save payload, with its target level, achievements, and object and value
 * lists, plus a slot record that pairs it with a name, timestamp and screenshot.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
namespace SavingSystem
{
    [Serializable]
    public class SaveData
    {
        public string Level = "SampleScene";
        public Achievements Achievements;
        public List<SaveObjectData> SaveObjectsData;
        public List<SaveValuesData> SaveValuesData;
    }

    [Serializable]
    public class SaveDataSlot
    {
        public string SlotName;
        public string TimeStamp;
        public Texture2D ScreenShot;
        public SaveData SaveData;
    }
}
