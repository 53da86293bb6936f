/*
 * Each frame, reads the vertical velocity of the followed elevator and sets two animator integers
 * to 1 while it rises, 2 while it falls and 0 otherwise.
 */
using UnityEngine;

public class ElevatorLights : MonoBehaviour
{
    public Animator ElevatorBoxAnimator;
    public ElevatorTargetFollower ElevatorFollower; 


    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // Speeds within ±0.01 units a second count as stopped, so tiny leftover motion maps to 0.
        if (ElevatorFollower.velocity.y > 0.01f)
        {
            ElevatorBoxAnimator.SetInteger("Up&DownLights", 1);
            ElevatorBoxAnimator.SetInteger("ElevWallLights", 1);
        }
        else if (ElevatorFollower.velocity.y < -0.01f)
        {
            ElevatorBoxAnimator.SetInteger("Up&DownLights", 2);
            ElevatorBoxAnimator.SetInteger("ElevWallLights", 2);
        }
        else
        {
            ElevatorBoxAnimator.SetInteger("Up&DownLights", 0);
            ElevatorBoxAnimator.SetInteger("ElevWallLights", 0);
        }
    }
}
