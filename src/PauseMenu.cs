/*
 * Pauses the game when the input controller raises PausePressed, and resumes it from the continue
 * button, the stuck button or BackPressed. Show and Hide mirror each other: each sets
 * Time.timeScale, copies it into the audio service's GameTimeScale, toggles this object and
 * switches input between UI and gameplay.
 */
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class PauseMenu : MonoBehaviour
{
    [SerializeField] private Transform _respawnPlayer;
    [SerializeField] private Button _stuckButton;
    [SerializeField] private Button _continueButton;
    [SerializeField] private Button _exitButton;

    private PlayerReturner _playerReturner;
    private InputController _inputController;
    private bool _isPaused;
    private AudioService _audioService;

    /// <summary>
    /// Zenject calls this after injection; the button and PausePressed subscriptions made here are
    /// released in OnDestroy.
    /// </summary>
    [Inject]
    private void Init(InputController inputController, PlayerReturner playerReturner, AudioService audioService)
    {
        _inputController = inputController;
        _playerReturner = playerReturner;
        _audioService = audioService;
        
        _inputController.PausePressed += Show;
        _stuckButton.onClick.AddListener(OnStuckButtonClicked);
        _continueButton.onClick.AddListener(Hide);
        _exitButton.onClick.AddListener(OnExitButtonClicked);
    }

    private void Hide()
    {
        // BackPressed closes the menu only while it is shown, so Hide drops the subscription that
        // Show adds.
        _inputController.BackPressed -= Hide;
        Time.timeScale = 1;
        _audioService.GameTimeScale.Value = Time.timeScale;
        _isPaused = false;
        
        gameObject.SetActive(false);
        _inputController.SwitchToGameplay();
    }

    private void Show()
    {
        _inputController.BackPressed += Hide;
        Time.timeScale = 0;
        _audioService.GameTimeScale.Value = Time.timeScale;
        _isPaused = true;
        
        gameObject.SetActive(true);
        _inputController.SwitchToUi();
    }

    private void OnStuckButtonClicked()
    {
        // Calls Return while time is still frozen, then resumes play.
        _playerReturner.Return();
        Hide();
    }

    private void OnExitButtonClicked()
    {
        Application.Quit();
    }

    private void OnDestroy()
    {
        _stuckButton.onClick.RemoveListener(OnStuckButtonClicked);
        _continueButton.onClick.RemoveListener(Hide);
        _inputController.PausePressed -= Show;
        _inputController.BackPressed -= Hide;
    }
}
