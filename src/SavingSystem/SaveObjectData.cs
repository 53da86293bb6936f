/*
 * Serializable snapshot of one object's name, tag, transform pose, collider and rigidbody
 * presence, and rigidbody pose, keyed by guid to match scene objects on load.
 */
using System;
using UnityEngine;

namespace SavingSystem
{
    [Serializable]
    public class SaveObjectData
    {
        public string ObjectName;
        public string guid;
        public string ObjectTag;
        public Vector3 ObjectPosition;
        public Quaternion ObjectRotation;
        public bool ColliderExists;
        public bool RigidBodyExists;
        public Vector3 RigidBodyPosition;
        public Quaternion RigidBodyRotation;

        public SaveObjectData(string guid)
        {
            this.guid = guid;
        }
    }
}
