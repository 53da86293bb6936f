/*
 * Each frame, copies ElevatorUpAndDown.buttonsEnabled onto three floor-button colliders, enabling
 * all three when it is true and disabling them when it is false, so the buttons can only be hit
 * while it is true.
 */
using UnityEngine;

public class ElevatorPanelInteraction : MonoBehaviour
{
    public ElevatorUpAndDown elevatorUpAndDown;
    public Collider colliderGR;
    public Collider colliderL2;
    public Collider colliderL3;

    /// <summary>
    /// Enables all three before the first Update applies the flag.
    /// </summary>
    void Start()
    {
        colliderGR.enabled = true;
        colliderL2.enabled = true;
        colliderL3.enabled = true;
    }

    // Update is called once per frame
    void Update()
    {
        if (!elevatorUpAndDown.buttonsEnabled)
        {
            LevelButtonsOff();
        }
        else
        {
            LevelButtonsOn();
        }
    }

    void LevelButtonsOn()
    {
        colliderGR.enabled = true;
        colliderL2.enabled = true;
        colliderL3.enabled = true;
    }

    void LevelButtonsOff()
    {
        colliderGR.enabled = false;
        colliderL2.enabled = false;
        colliderL3.enabled = false;
    }
}
