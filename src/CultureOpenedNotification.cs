/*
 * Shows a modal popup with a culture's icon and name. While it is open, game time is paused and
 * input is switched to UI. The apply button or the back input closes it, which restores time scale
 * 1 and gameplay input. The audio service is kept in step with the time scale both ways.
 */
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using TMPro;

public class CultureOpenedNotification : MonoBehaviour
{
    [SerializeField] private Image _icon;
    [SerializeField] private TMP_Text _name;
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

    public void Show(Sprite sprite, string name)
    {
        // Show subscribes and Hide unsubscribes, so each Show needs a matching Hide to avoid
        // adding the handler twice.
        _inputController.BackPressed += Hide;
        gameObject.SetActive(true);
        _inputController.SwitchToUi();
        Time.timeScale = 0;
        // Mirrors the paused time scale into the audio service.
        _audioService.GameTimeScale.Value = Time.timeScale;
        _icon.sprite = sprite;
        _name.text = name;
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
