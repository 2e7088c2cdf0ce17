/*
 * Plays hover, press and release clips through the audio service for pointer events on this
 * object's Button, staying silent while the button is not interactable.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zenject;

public class UISoundHandler : MonoBehaviour, IPointerEnterHandler, IPointerDownHandler, IPointerUpHandler
{
    [Header("Audio")]
    [SerializeField] private AudioClip _downSound;
    [SerializeField] private AudioClip _upSound;
    [SerializeField] private AudioClip _hoverSound;

    [Inject] private AudioService _audioService;

    private Button _button;

    private void Start()
    {
        // The Button on the same object is read in Start; TryPlayAudio checks its interactable
        // flag on each event.
        _button = GetComponent<Button>();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        TryPlayAudio(_hoverSound);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        TryPlayAudio(_downSound);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        TryPlayAudio(_upSound);
    }

    private void TryPlayAudio(AudioClip clip)
    {
        if (_button.interactable == false)
            return;

        _audioService.PlayUiSfx(clip);
    }
}
