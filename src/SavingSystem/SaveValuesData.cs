/*
 * Serializable records for saved field values: one name and text pair per field, grouped by script
 * name, grouped per object under a guid; SaveVariable marks which fields are saved.
 */
using System;
using System.Collections.Generic;

namespace SavingSystem
{
    [Serializable]
    public class VariableFieldValue
    {
        public string FIELDNAME;
        public string VALUE;
    }

    [Serializable]
    public class ScriptVariables
    {
        public string scriptName;
        public List<VariableFieldValue> variables;
    }

    [Serializable]
    public class SaveValuesData
    {
        public string ObjectName;
        public string guid;
        public List<ScriptVariables> scriptsVariables;

        public SaveValuesData(string guid)
        {
            this.guid = guid;
            // Starts empty rather than null, so lookups and adds in SaveValues work on a new
            // record.
            scriptsVariables = new List<ScriptVariables>();
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SaveVariable : Attribute
    {
    }
}
