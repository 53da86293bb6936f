/*
 * Shows the arrow cursor at start and the hand while the mouse is over this object's collider. The
 * hotspot is the top-left corner of the texture.
 */
using UnityEngine;

public class CursorSwitch : MonoBehaviour
{
    
    public Texture2D cursorArrow;
    public Texture2D cursorHand;

     private void Start() 
    {

        Cursor.SetCursor(cursorArrow, Vector2.zero, CursorMode.Auto);

    }

    public void OnMouseEnter()
    {
        Cursor.SetCursor(cursorHand, Vector2.zero, CursorMode.Auto);
    }

    public void OnMouseExit()
    {
        Cursor.SetCursor(cursorArrow, Vector2.zero, CursorMode.Auto);
    }
}
