/*
 * Saves and restores fields marked [SaveVariable] on every MonoBehaviour of its GameObject, found
 * by reflection. UpdateSaveValuesData writes each marked field's ToString text into a per-script
 * list keyed by the script's type name, and ApplySaveValuesData converts the stored text back with
 * Convert.ChangeType and sets the field. The record is registered with SaveManager under guid,
 * which pairs it with a saved entry on load.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;

namespace SavingSystem
{
    public class SaveValues : MonoBehaviour
    {
        public SaveValuesData saveValuesData;
        public string guid = Guid.NewGuid().ToString();

        private void Awake()
        {
            saveValuesData = new SaveValuesData(guid);
        }

        void Start()
        {
            if (Application.isPlaying)
            {
                SingletonPersistent<SaveManager>.Instance.AddSaveValues(this);
            }
        }

        public void ApplySaveValuesData(SaveValuesData loadedSaveValues)
        {
            // The loaded record replaces this one, so later saves update the loaded lists in
            // place.
            saveValuesData = loadedSaveValues;

            StringBuilder log = new StringBuilder("SET SAVED VARIABLES on ["+gameObject.name+"] game object from saved data: \n");

            // Includes this component itself; scripts with no saved entry are skipped.
            MonoBehaviour[] scripts = GetComponents<MonoBehaviour>();

            foreach(var script in scripts)
            {
                string scriptName = script.GetType().Name;

                // Matches by short type name, so two scripts with the same class name in different
                // namespaces share one entry.
                ScriptVariables savedScript = saveValuesData.scriptsVariables.FirstOrDefault(savedScript => savedScript.scriptName == scriptName);

                if(savedScript == null) continue;

                log.AppendLine("    SCRIPT : "+ scriptName);

                // Private fields declared in a base class are not returned by GetFields on the
                // derived type.
                FieldInfo[] objectFields = script.GetType().GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);

                for(int i = 0; i < objectFields.Length; i++)
                {
                    if (!(Attribute.GetCustomAttribute(objectFields[i], typeof(SaveVariable)) is SaveVariable attribute)) continue;


                    VariableFieldValue fieldValue = savedScript.variables.FirstOrDefault((fieldValue) => fieldValue.FIELDNAME == objectFields[i].Name);

                    // Fields with no saved value keep their current value.
                    if (fieldValue == null) continue;

                    log.AppendLine("            " + objectFields[i].Name + " : " + fieldValue.VALUE);

                    // The text goes back through Convert.ChangeType to the field's type, e.g. "5"
                    // to int 5 or "True" to bool true.
                    objectFields[i].SetValue(script, Convert.ChangeType(fieldValue.VALUE, objectFields[i].FieldType));
                }
            }
        }

        public void UpdateSaveValuesData()
        {
            StringBuilder log = new StringBuilder("GET SAVED VARIABLES on [" + gameObject.name + "] game object: \n");

            saveValuesData.ObjectName = gameObject.name;

            MonoBehaviour[] scripts = GetComponents<MonoBehaviour>();

            foreach(var script in scripts)
            {
                string scriptName = script.GetType().Name;

                log.AppendLine("    SCRIPT : " + scriptName);
                FieldInfo[] fields = script.GetType().GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);

                for(int i = 0; i < fields.Length; i++)
                {

                    if (!(Attribute.GetCustomAttribute(fields[i], typeof(SaveVariable)) is SaveVariable attribute)) continue;

                    var fieldName = fields[i].Name;

                    // Called only for marked fields, so a script with none gets no entry.
                    var savedVariable = InitOrRetriveScript(scriptName);
                    VariableFieldValue fieldValue = savedVariable.variables.FirstOrDefault(variable => variable.FIELDNAME == fieldName);

                    if (fieldValue != null) {
                        // A null field value is stored as null text.
                        fieldValue.VALUE = fields[i].GetValue(script)?.ToString();
                        fieldValue.FIELDNAME = fieldName;
                    }
                    else
                    {
                        savedVariable.variables.Add(new VariableFieldValue
                        {
                            VALUE = fields[i].GetValue(script)?.ToString(),
                            FIELDNAME = fieldName
                        });
                        fieldValue = savedVariable.variables.Last();
                    }
                    log.AppendLine("            " + fieldValue.FIELDNAME+" : "+ fieldValue.VALUE); 
                }
            }
        }

        /// <summary>
        /// Returns the entry for the script, adding one or giving an existing one a list when
        /// needed, so callers can add to variables directly.
        /// </summary>
        private ScriptVariables InitOrRetriveScript(string scriptName) {
            ScriptVariables savedScript = saveValuesData.scriptsVariables.FirstOrDefault(savedScript => savedScript.scriptName == scriptName);

            if (savedScript != null && savedScript.variables != null) return savedScript;

            if(savedScript == null) // add script if not initialized
            {
                saveValuesData.scriptsVariables.Add(
                    new ScriptVariables
                    {
                        scriptName = scriptName,
                        variables = new List<VariableFieldValue>()
                    }
                );
                savedScript = saveValuesData.scriptsVariables.Last();
            } else if (savedScript.variables == null) // initialize list of variables for script
            {
                savedScript.variables = new List<VariableFieldValue>();
            }

            return savedScript;
        }
    }
}
