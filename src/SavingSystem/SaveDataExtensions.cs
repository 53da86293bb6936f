/*
 * Linear searches over the save lists that return the index of the first entry whose slot name or
 * guid equals the given string, or -1 when none does.
 */
using System.Collections.Generic;

namespace SavingSystem {
    public static class SaveDataExtensions
    {
        public static int GetIndexBySlotName(this List<SaveDataSlot> saveDataslots, string slotName) {

            for (int i = 0; i < saveDataslots.Count; i++) {
                // Uses string ==, so matching is ordinal and case-sensitive, and a null argument
                // matches an entry whose name is null.
                if (saveDataslots[i].SlotName == slotName) return i;
            }

            return -1;
        }
        public static int GetIndexByGuid(this List<SaveObjectData> saveDataslots, string guid)
        {
            for (int i = 0; i < saveDataslots.Count; i++)
            {
                if (saveDataslots[i].guid == guid) return i;
            }

            return -1;
        }

        public static int GetIndexByGuid(this List<SaveValuesData> saveDataslots, string guid)
        {
            for (int i = 0; i < saveDataslots.Count; i++)
            {
                if (saveDataslots[i].guid == guid) return i;
            }

            return -1;
        }
    }
}
