/*
 * Casts a ray forward from this object each frame to find objects tagged ElevatorDoorButton. It
 * tints the crosshair while one is in sight, and on a left click passes the click to the first
 * matching interaction component on the hit object. doOnce and isCrosshairActive together make the
 * crosshair change once when the ray lands on a tagged object and once when it stops hitting
 * anything.
 */
using UnityEngine;
using UnityEngine.UI;

public class ElevatorPanelsRaycast : MonoBehaviour
{
    [SerializeField] private int rayLength = 5;

    [SerializeField] private LayerMask layerMaskInteract;
    [SerializeField] private string excludeLayerName = null;

    private ElevatorButtonsController raycastedObject;
    private ElevatorOrderController raycastedOrderObject;
    private EasterEggs raycastEasterEggObject;
    private EasterEggExit raycastEasterEggExitObject;
    private EasterEggsSiren raycastAlarmObject;
    private LockStalldoor raycastLatchObject;

    [SerializeField] private Image crosshair;
    public Color cursorColorActive = Color.cyan;
    public Color cursorColor = Color.white;
    private bool isCrosshairActive;
    private bool doOnce;

    private const string interactableTag = "ElevatorDoorButton";

    private void Update()
    {
        RaycastHit hit;

        Vector3 fwd = transform.TransformDirection(Vector3.forward);
        // Adds the named layer to layerMaskInteract. A name that matches no layer gives -1, and 1
        // << -1 shifts by 31, adding layer 31 to the mask.
        int mask = (1 << LayerMask.NameToLayer(excludeLayerName)) | layerMaskInteract.value;
        
        if (Physics.Raycast(transform.position, fwd, out hit, rayLength, mask))
        {
            // A hit on an untagged object leaves the crosshair as it is; only a total miss resets
            // it.
            if (hit.collider.CompareTag(interactableTag) == true)
            {
                if (!doOnce)
                {
                    CrosshairChange(true);
                }

                isCrosshairActive = true;
                doOnce = true;

                if (Input.GetMouseButtonDown(0)) 
                {
                    raycastedObject = hit.collider.gameObject.GetComponent<ElevatorButtonsController>();
                    raycastedOrderObject = hit.collider.gameObject.GetComponent<ElevatorOrderController>();
                    raycastEasterEggObject = hit.collider.gameObject.GetComponent<EasterEggs>();
                    raycastEasterEggExitObject = hit.collider.gameObject.GetComponent<EasterEggExit>();
                    raycastLatchObject = hit.collider.gameObject.GetComponent<LockStalldoor>();
                    raycastAlarmObject = hit.collider.gameObject.GetComponent<EasterEggsSiren>();

                    // Only the first component found in this order receives the click, even if the
                    // object carries several.
                    if (raycastedObject != null)
                    {
                        raycastedObject.PlayAnimation();
                    }
                    else if (raycastedOrderObject != null)
                    {
                        raycastedOrderObject.PlayAnimation();
                    }
                    else if (raycastEasterEggObject != null)
                    {
                        raycastEasterEggObject.PlayAnimation();
                    }
                    else if (raycastEasterEggExitObject != null)
                    {
                        raycastEasterEggExitObject.PlayAnimation();
                    }
                    else if (raycastLatchObject != null)
                    {
                        raycastLatchObject.PlayAnimation();
                    }
                    else if (raycastAlarmObject != null)
                    {
                        raycastAlarmObject.PlayAnimation();
                    }

                }
            }
        }
        else
        {
            // A miss after a tagged hit restores cursorColor. CrosshairChange(false) also clears
            // isCrosshairActive, so this runs once for each run of misses.
            if (isCrosshairActive == true)
            {
                CrosshairChange(false);
                doOnce = false;
            }
        }
    }

    /// <summary>
    /// With on true and doOnce false, sets the active colour. Every other call sets the normal
    /// colour and clears isCrosshairActive.
    /// </summary>
    void CrosshairChange(bool on)
    {
        if (on && !doOnce)
        {
            crosshair.color = cursorColorActive;
        }
        else
        {
            crosshair.color = cursorColor;
            isCrosshairActive = false;
        }
    }
}
