/*
 * Casts a ray each frame along this object's forward direction to find tagged NFT panels. It
 * highlights the panel under the ray and opens that panel's details on a left click. Each frame
 * the previous highlight is cleared first and set again only if the ray still hits a tagged
 * object, so the highlight follows the aim. Three tags select three pairs of spec and display
 * controllers; apart from that choice, the three branches run the same steps. Update and
 * CrosshairChange change isCrosshairActive and doOnce together so the crosshair colour tracks
 * whether an interactable object is hit.
 */
using UnityEngine;
using UnityEngine.UI;
using NFTStreaming;

public class NFTPanelsRaycast : MonoBehaviour
{
    [SerializeField]
    private LayerMask layerMaskInteract;
    [SerializeField]
    private string excludeLayerName;
    [SerializeField]
    private int rayLength = 5;

    /// <summary>
    /// Hold the components found on the last clicked panel; they are reassigned on every click and
    /// are null when the panel lacks them.
    /// </summary>
    private NFTData raycastedObject;
    private NFTMasterAchievement nftRaycastedObject;

    /// <summary>
    /// Controller pairs for the three panel kinds; the hit collider's tag decides which pair is
    /// used, so each pair must be assigned wherever a panel of that kind can be clicked.
    /// </summary>
    public NFTDisplayController NFTDisplayControllerInstance;
    public NFTDisplayController NFTMusicDisplayControllerInstance;
    public NFTDisplayController NFTGifDisplayControllerInstance;

    public NFTSpecController NFTSpecControllerInstance;
    public NFTSpecController NFTMusicSpecControllerInstance;
    public NFTSpecController NFTGifSpecControllerInstance;

    [SerializeField] private Image crosshair;
    public Color cursorColorActive = Color.cyan;
    public Color cursorColor = Color.white;
    /// <summary>
    /// isCrosshairActive records that the crosshair shows the active colour; doOnce stops
    /// CrosshairChange(true) from being called again on later frames while the ray stays on
    /// interactable objects.
    /// </summary>
    private bool isCrosshairActive;
    private bool doOnce;

    const string interactableTag = "InteractiveObject";
    const string musicInteractableTag = "InteractiveMusicObject";
    const string gifInteractableTag = "InteractiveGifObject";
    /// <summary>
    /// Object highlighted in the last frame, kept so its Animator flag can be turned off at the
    /// start of the next frame.
    /// </summary>
    Transform _selection;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        RaycastHit hit;
        // Local forward converted to world space, so the ray follows this object's rotation.
        Vector3 forward = transform.TransformDirection(Vector3.forward);

        // Shift binds tighter than |, so this ORs the bit for the named layer into the inspector
        // mask; for example, layer 8 adds 256. The named layer therefore takes part in the raycast
        // rather than being left out.
        int aggregateMask = 1 << LayerMask.NameToLayer(excludeLayerName) | layerMaskInteract.value;

        // Clearing before the raycast means a panel that is no longer hit loses its highlight this
        // frame. A panel that is still hit is set back to true below within the same frame.
        if (_selection != null)
        {
            var selectionRenderer = _selection.GetComponentInChildren<Animator>(); ;
            if (selectionRenderer != null)
            {
                selectionRenderer.SetBool("SelectableItem", false);
            }
            _selection = null;
        }

        // Only the nearest collider on the mask within rayLength counts, so a closer untagged
        // object on the named layer hides a panel behind it and resets the crosshair.
        if (Physics.Raycast(transform.position, forward, out hit, rayLength, aggregateMask))
        {
            //interactable object
            if (hit.collider.CompareTag(interactableTag))
            {

                // The active colour is set only on the first frame of a hit; later frames skip the
                // call until doOnce is cleared.
                if (!doOnce)
                {
                    CrosshairChange(true);
                }
                var selection = hit.transform;
                var selectionRenderer = selection.GetComponentInChildren<Animator>();
                {
                    if (selectionRenderer != null)
                    {
                        selectionRenderer.SetBool("SelectableItem", true);
                    }
                    _selection = selection;
                    isCrosshairActive = true;
                    doOnce = true;
                }

                //interactable object
                if (Input.GetMouseButtonDown(0))
                {
                    // GetComponentInChildren also checks the hit object itself, so the data may
                    // sit on the collider's object or on any child.
                    raycastedObject = hit.collider.gameObject.GetComponentInChildren<NFTData>();
                    nftRaycastedObject = hit.collider.gameObject.GetComponentInChildren<NFTMasterAchievement>();

                    if (raycastedObject != null)
                    {
                        // ShowSpecsCard runs its coroutine up to the first wait before returning,
                        // so the canvas is already enabled when ShowUI receives the data.
                        NFTSpecControllerInstance.ShowSpecsCard();
                        NFTDisplayControllerInstance.ShowUI(raycastedObject);
                    }

                    if (nftRaycastedObject != null)
                    {
                        // Runs independently of NFTData, so a panel that has only the achievement
                        // component still reports the click.
                        nftRaycastedObject.NftCountCheck();
                    }
                }
            }

            //interactable music object
            else if (hit.collider.CompareTag(musicInteractableTag))
            {
                // Same steps as the plain interactable branch, using the music controllers.
                if (!doOnce)
                {
                    CrosshairChange(true);
                }
                var selection = hit.transform;
                var selectionRenderer = selection.GetComponentInChildren<Animator>();
                {
                    if (selectionRenderer != null)
                    {
                        selectionRenderer.SetBool("SelectableItem", true);
                    }
                    _selection = selection;
                    isCrosshairActive = true;
                    doOnce = true;
                }

                //interactable music object
                if (Input.GetMouseButtonDown(0))
                {
                    raycastedObject = hit.collider.gameObject.GetComponentInChildren<NFTData>();
                    nftRaycastedObject = hit.collider.gameObject.GetComponentInChildren<NFTMasterAchievement>();

                    if (raycastedObject != null)
                    {
                        NFTMusicSpecControllerInstance.ShowSpecsCard();
                        NFTMusicDisplayControllerInstance.ShowUI(raycastedObject);
                    }

                    if (nftRaycastedObject != null)
                    {
                        nftRaycastedObject.NftCountCheck();
                    }
                }
            }

            //interactable gif object
            else if (hit.collider.CompareTag(gifInteractableTag))
            {
                // Same steps again, using the gif controllers.
                if (!doOnce)
                {
                    CrosshairChange(true);
                }
                var selection = hit.transform;
                var selectionRenderer = selection.GetComponentInChildren<Animator>();
                {
                    if (selectionRenderer != null)
                    {
                        selectionRenderer.SetBool("SelectableItem", true);
                    }
                    _selection = selection;
                    isCrosshairActive = true;
                    doOnce = true;
                }

                //interactable gif object
                if (Input.GetMouseButtonDown(0))
                {
                    raycastedObject = hit.collider.gameObject.GetComponentInChildren<NFTData>();
                    nftRaycastedObject = hit.collider.gameObject.GetComponentInChildren<NFTMasterAchievement>();

                    if (raycastedObject != null)
                    {
                        NFTGifSpecControllerInstance.ShowSpecsCard();
                        NFTGifDisplayControllerInstance.ShowUI(raycastedObject);
                    }

                    if (nftRaycastedObject != null)
                    {
                        nftRaycastedObject.NftCountCheck();
                    }
                }
            }
            else if (isCrosshairActive)
            {
                // The ray hit something without one of the three tags: restore the idle colour and
                // allow the active colour to be set again on the next hit.
                CrosshairChange(false);
                doOnce = false;
            }

        }
        else if (isCrosshairActive)
        {
            // Nothing was hit within range, so the crosshair returns to idle the same way.
            CrosshairChange(false);
            doOnce = false;
        }

    }

    /// <summary>
    /// With on true and doOnce false, this sets the active colour; every other case, including on
    /// false, sets the idle colour and clears isCrosshairActive. Callers pass true only while
    /// doOnce is false and then set doOnce afterwards, which keeps that check meaningful.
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
