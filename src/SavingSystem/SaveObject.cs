/*
 * Lets a scene object take part in saving: Awake creates its data record under its guid, Start
 * registers it with SaveManager, UpdateSaveObjectData copies name, tag, pose and physics
 * components into the record, and ApplySaveObjectData writes a loaded record back onto the object.
 */
using System;
using UnityEngine;

namespace SavingSystem
{
    [Serializable]
    public class SaveObject : MonoBehaviour
    {
        public SaveObjectData saveObjectData;
        /// <summary>
        /// Pairs saved records with this object on load, so it must be the same when saving and
        /// when loading.
        /// </summary>
        public string guid = Guid.NewGuid().ToString();

        private void Awake()
        {
            saveObjectData = new SaveObjectData(guid);
        }

        void Start()
        {
            if (Application.isPlaying)
            {
                // AddSaveObject ignores a second registration with the same guid.
                SingletonPersistent<SaveManager>.Instance.AddSaveObject(this);
            }
        }

        public string CreateGuid()
        {
            return Guid.NewGuid().ToString();
        }

        /// <summary>
        /// Components can only be removed, never added: a saved collider or rigidbody that is
        /// missing here stays missing.
        /// </summary>
        public void ApplySaveObjectData(SaveObjectData loadedSaveObject)
        {
            saveObjectData.ObjectName = loadedSaveObject.ObjectName;
            saveObjectData.ObjectTag = loadedSaveObject.ObjectTag;
            saveObjectData.ObjectPosition = loadedSaveObject.ObjectPosition;
            saveObjectData.ObjectRotation = loadedSaveObject.ObjectRotation;
            saveObjectData.ColliderExists = loadedSaveObject.ColliderExists;
            saveObjectData.RigidBodyExists = loadedSaveObject.RigidBodyExists;
            saveObjectData.RigidBodyPosition = loadedSaveObject.RigidBodyPosition;
            saveObjectData.RigidBodyRotation = loadedSaveObject.RigidBodyRotation;

            name = saveObjectData.ObjectName;
            tag = saveObjectData.ObjectTag;

            transform.position = saveObjectData.ObjectPosition;
            transform.rotation = saveObjectData.ObjectRotation;

            if (GetComponent<Collider>() && !saveObjectData.ColliderExists)
            {
                Destroy(GetComponent<Collider>());
            }

            if (GetComponent<Rigidbody>() != null)
            {
                if (!saveObjectData.RigidBodyExists)
                {
                    Destroy(GetComponent<Rigidbody>());
                    // Returns early, so the saved rigidbody pose is not applied once the rigidbody
                    // is removed.
                    return;
                }

                GetComponent<Rigidbody>().position = saveObjectData.RigidBodyPosition;
                GetComponent<Rigidbody>().rotation = saveObjectData.RigidBodyRotation;
            }
        }

        public void UpdateSaveObjectData()
        {
            saveObjectData.ObjectName = name;
            saveObjectData.ObjectTag = tag;
            saveObjectData.ObjectPosition = transform.position;
            saveObjectData.ObjectRotation = transform.rotation;

            saveObjectData.ColliderExists = GetComponent<Collider>() != null;
            saveObjectData.RigidBodyExists = GetComponent<Rigidbody>() != null;

            // Without a rigidbody, the previous rigidbody pose stays in the record.
            if (saveObjectData.RigidBodyExists)
            {
                saveObjectData.RigidBodyPosition = GetComponent<Rigidbody>().position;
                saveObjectData.RigidBodyRotation = GetComponent<Rigidbody>().rotation;
            }
        }
    }
}
