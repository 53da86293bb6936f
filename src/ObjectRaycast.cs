/*
 * Casts a ray each frame along this object's forward direction and shows the active crosshair
 * colour while the ray hits an object tagged SoundInteractiveObject. A left click on such an
 * object runs the first of three handlers found on it or its children: a plain sound, a toilet
 * flush or the sky viewer. The mask and crosshair logic follow the same steps as the panel
 * raycaster, without any highlight animation.
 */
using UnityEngine;
using NFTStreaming;
using UnityEngine.UI;



public class ObjectRaycast : MonoBehaviour
{
    [SerializeField]
    private LayerMask layerMaskInteract;
    [SerializeField]
    private string excludeLayerName;
    [SerializeField]
    private int rayLength = 5;

    PlaySoundOnHit raycastedObject;
    PlayToiletSoundOnHit raycastedToiletObject;
    EnterSkyViewerOnHit skyViewerObject;


    [SerializeField] private Image crosshair;
    public Color cursorColorActive = Color.cyan;
    public Color cursorColor = Color.white;
    private bool isCrosshairActive;
    private bool doOnce;

    const string interactableTag = "SoundInteractiveObject";
    Transform _selection;
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        RaycastHit hit;
        Vector3 forward = transform.TransformDirection(Vector3.forward);

        // The named layer's bit is ORed into the inspector mask, so that layer takes part in the
        // raycast.
        int aggregateMask = 1 << LayerMask.NameToLayer(excludeLayerName) | layerMaskInteract.value;

        if (_selection != null)
        {
            _selection = null;
        }

        if (Physics.Raycast(transform.position, forward, out hit, rayLength, aggregateMask))
        {
            if (hit.collider.CompareTag(interactableTag))
            {
                if (!doOnce)
                {
                    CrosshairChange(true);
                }
                var selection = hit.transform;
              {
                    _selection = selection;
                    isCrosshairActive = true;
                    doOnce = true;
                }

                if (Input.GetMouseButtonDown(0))
                {
                    raycastedObject = hit.collider.gameObject.GetComponentInChildren<PlaySoundOnHit>();
                    raycastedToiletObject = hit.collider.gameObject.GetComponentInChildren<PlayToiletSoundOnHit>();
                    skyViewerObject = hit.collider.gameObject.GetComponentInChildren<EnterSkyViewerOnHit>();

                    // The checks are ordered, so an object carrying several handlers runs only the
                    // first one present.
                    if (raycastedObject != null)
                    {
                        raycastedObject.PlaySound();
                    }

                    else if (raycastedToiletObject != null)
                    {
                        raycastedToiletObject.PlaySound();
                    }

                    else if (skyViewerObject != null)
                    {
                        skyViewerObject.SkyViewerActive();
                    }
                }
            }
            else if (isCrosshairActive)
            {
                // The ray hit an object with another tag: return the crosshair to idle and allow
                // it to light again on the next hit.
                CrosshairChange(false);
                doOnce = false;
            }
        }
        else if (isCrosshairActive)
        {
            CrosshairChange(false);
            doOnce = false;
        }
    }

    /// <summary>
    /// Sets the active colour only when on is true and doOnce is false; otherwise it restores the
    /// idle colour and clears isCrosshairActive.
    /// </summary>
    private void CrosshairChange(bool on)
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
