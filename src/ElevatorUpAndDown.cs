/*
 * Holds the elevator's requested floor (0 ground, 1, 2) and each frame copies it into the box
 * animator's IsElevatorAt integer. It then derives currentLevel and currentLocationLevel by
 * comparing the target transform's height with the follower's three floor heights.
 * elevLevelRequest carries SaveVariable, and Start applies it to the animator before the first
 * frame.
 */
using UnityEngine;
using SavingSystem;

public class ElevatorUpAndDown : MonoBehaviour
{
    public Transform player;
    public Transform elevatorSwitch;
    public Animator elevatorBoxAnimator;
    public Transform TargetPos;
    public ElevatorTargetFollower elevFollower;
    #region Raycast
    [SaveVariable] public int elevLevelRequest;
    public int currentLevel;
    public int currentLocationLevel;
    public bool buttonsEnabled;
    #endregion

    // Start is called before the first frame update
    void Start()
    {
        elevatorBoxAnimator.SetInteger( "IsElevatorAt", elevLevelRequest );
    }

    // Update is called once per frame
    void Update()
    {
        StartElevator();
        UpdateLevelStatus();
    }

    /// <summary>
    /// Values other than 0, 1 or 2 leave the animator's last value in place.
    /// </summary>
    public void StartElevator()
    {
        if(elevLevelRequest == 0)
        {
            elevatorBoxAnimator.SetInteger( "IsElevatorAt", 0 );
        }
        if (elevLevelRequest == 1)
        {
            elevatorBoxAnimator.SetInteger( "IsElevatorAt", 1 );
        }
        if (elevLevelRequest == 2)
        {
            elevatorBoxAnimator.SetInteger( "IsElevatorAt", 2 );
        }
    }

    private void UpdateLevelStatus()
    {
        // Each floor uses an approximate comparison with its height.
        if (Mathf.Approximately(TargetPos.position.y, elevFollower.GroundY))
        {
            currentLevel = 0;
            currentLocationLevel = 0;
        }
        else if (Mathf.Approximately(TargetPos.position.y, elevFollower.Level2Y))
        {
            currentLevel = 1;
            currentLocationLevel = 1;
        }
        else if (Mathf.Approximately(TargetPos.position.y, elevFollower.Level3Y))
        {
            currentLevel = 2;
            currentLocationLevel = 2;
        }
        else
        {
            // Between floors currentLevel becomes -1, while currentLocationLevel keeps the last
            // floor matched; ElevatorOrderController reads it as the starting floor.
            currentLevel = -1;
        }
    }
}
