/*
 * Holds a serializable position and rotation for the player.
 */
using System;
using UnityEngine;

namespace SavingSystem { 
    [Serializable]
    public class PlayerData
    {
        public Vector3 Position;
        public Quaternion Rotation;
    }
}
