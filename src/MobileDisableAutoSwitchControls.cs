using UnityEngine;
using UnityEngine.InputSystem.Users;

public class MobileDisableAutoSwitchControls : MonoBehaviour
{
}
