using UnityEngine;

/// <summary>
/// Relays button events to the World game object; every handler assumes World.Instance exists.
/// </summary>
[AddComponentMenu("Scripts/Menus/UI Button Behaviour")]
public class UIButtonBehaviour : MonoBehaviour
{
    // Behaviours called by button events.
    
    //! In game pause button.
    private void OnPauseButtonClick()
    {
        World.Instance.OpenPauseMenu();
    }
    
    //! In game pause menu resume button.
    private void OnPauseResumeButtonClick()
    {
        World.Instance.ClosePauseMenu();
    }
    
    //! In game pause menu quit button.
    private void OnPauseHomeButtonClick()
    {
        World.Instance.ReturnToMainMenu();
    }
    
    //! In game pause menu restart button.
    private void OnPauseRestartButtonClick()
    {
        World.Instance.ResetLevel();
    }
    
    //! Level complete next button.
    private void OnLevelCompleteNextButtonClick()
    {
        World.Instance.GoToNextLevel();
    }
    
    //! Level complete home button.
    private void OnLevelCompleteHomeButtonClick()
    {
        World.Instance.ReturnToMainMenu();
    }
    
    //! Level complete restart button.
    private void OnLevelCompleteRestartButtonClick()
    {
        World.Instance.ResetLevel();
    }

    //! Close tutorial.
    private void OnCloseTutorialButtonClick()
    {
        World.Instance.GetTutorialManager().CompleteTutorial();
    }

    //! Gamepad button.
    private void OnGamepadButtonClick()
    {
        World.Instance.ShowGamepadControls();
    }
}
