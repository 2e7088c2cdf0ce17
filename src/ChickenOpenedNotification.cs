/*
 * Shows a notice that halts the game: Show hooks Hide to the back input, switches input to UI,
 * sets time scale 0 and passes it to AudioService; Hide undoes each step.
 */
using UnityEngine;
using UnityEngine.UI;
using Zenject;

/// <summary>
/// Announces the new chicken and pauses the game while shown; the apply button or the back input
/// resumes it.
/// </summary>
public class ChickenOpenedNotification : MonoBehaviour
{
    [SerializeField] private Button _applyButton;

    private InputController _inputController;
    private AudioService _audioService;

    [Inject]
    private void Initialize(InputController inputController, AudioService audioService)
    {
        _inputController = inputController;
        _audioService = audioService;
    }

    private void Start()
    {
        _applyButton.onClick.AddListener(Hide);
    }

    public void Show()
    {
        // Hide unsubscribes itself, so each Show pairs with one Hide and repeated shows do not
        // stack handlers.
        _inputController.BackPressed += Hide;
        gameObject.SetActive(true);
        _inputController.SwitchToUi();
        // Game sounds follow through GameTimeScale, which sets their pitch to this value.
        Time.timeScale = 0;
        _audioService.GameTimeScale.Value = Time.timeScale;
    }

    private void Hide()
    {
        _inputController.BackPressed -= Hide;
        gameObject.SetActive(false);
        _inputController.SwitchToGameplay();
        Time.timeScale = 1;
        _audioService.GameTimeScale.Value = Time.timeScale;
    }
}
