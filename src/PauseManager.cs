/*
 * Holds the game's pause state in a static flag and switches camera control, crosshair, time scale
 * and cursor lock with it. The game starts paused. The pause input only pauses and opens the main
 * menu; resuming is done by calling ResumeGame.
 */
using Cinemachine;
using UnityEngine;
using UnityEngine.UI;

public class PauseManager : MonoBehaviour
{
    public static bool paused;
    public MainMenuController mainMenu;

    PauseGame action;

    public CinemachineBrain cameraMotion;
    public Image cursor;
    
    private void Awake()
    {
        action = new PauseGame();
        // The input callback is wired once here; OnEnable and OnDisable only turn the action map
        // on and off.
        action.Pause.PauseGame.performed += _ => SummonMainMenu();
    }

    private void OnEnable()
    {
        action.Enable();
    }

    private void OnDisable()
    {
        action.Disable();
    }
    private void Start()
    {
        PauseGame();
    }

    void Update()
    {
        // Cursor lock follows the flag every frame, so code that only changes paused also frees or
        // captures the mouse.
        if (paused)
        {
            UnlockMouse();
        }
        else
        {
            LockMouse();
        }
    }

   void SummonMainMenu()
    {
        // When the game is already paused, the pause input does nothing.
        if (!paused)
        {
            PauseGame();
           mainMenu.ShowMainMenu();
        }
        else if (paused)
        { 
        }
        else
        {
            if (mainMenu.startMenuOpen)
            {
                ResumeGame();
            }
            else
            {
                ResumeGame();
                mainMenu.CloseMainMenu();
            }
        }
    }

    public void PauseGame()
    {
        cameraMotion.enabled = false;
        cursor.enabled = false;
        Time.timeScale = 0f;
        paused = true;   
    }
    
    public void ResumeGame()
    {
        cameraMotion.enabled = true;
        cursor.enabled = true;
        Time.timeScale = 1f;
        paused = false;  
    }

    public void UnlockMouse()
    {
        Cursor.lockState = CursorLockMode.None;
    }

    public void LockMouse()
    {
        Cursor.lockState = CursorLockMode.Locked;
    }

    
}
