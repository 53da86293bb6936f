using UnityEngine.InputSystem;

/// <summary>
/// Input actions of the "Pause" map: PauseGame is bound to the Escape key.
/// </summary>
public class PauseGame
{
    public PauseActions Pause { get; }

    public PauseGame()
    {
        Pause = new PauseActions(new InputAction("PauseGame", binding: "<Keyboard>/escape"));
    }

    public void Enable()
    {
        Pause.PauseGame.Enable();
    }

    public void Disable()
    {
        Pause.PauseGame.Disable();
    }

    public struct PauseActions
    {
        public InputAction PauseGame { get; }

        public PauseActions(InputAction pauseGame)
        {
            PauseGame = pauseGame;
        }
    }
}
