/*
 * Holds the footstep set assigned to this surface.
 */
using UnityEngine;

public class SurfaceType : MonoBehaviour
{
    public FootStepCollection footStepCollection;
}
