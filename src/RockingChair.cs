/*
 * An interactable chair that ends the day. It is usable only by day and while enabled; Interact
 * starts a fade and plays the sleep sound at once, and the fade callback starts the night and
 * raises Interacted.
 */
using Cysharp.Threading.Tasks;
using System;
using UnityEngine;
using Zenject;

public class RockingChair : MonoBehaviour, IInteractable
{
    private bool _interactEnabled = true;
    private DayCycleService _dayCycleService;
    private TimeFadeService _fadeService;
    private AudioService _audioService;

    [SerializeField] private AudioClip _grandpaSleepSound;
    [SerializeField, Range(0, 1)] private float _sleepVolume;

    public event Action Interacted;

    public bool IsInteractable => _dayCycleService.IsDay && _interactEnabled;
    public bool IsUsable => false;

    [Inject]
    private void Init(DayCycleService dayCycleService, TimeFadeService fadeService, AudioService audioService)
    {
        _dayCycleService = dayCycleService;
        _fadeService = fadeService;
        _audioService = audioService;
    }
    
    public void SetInteractable(bool value) => _interactEnabled = value;

    public UniTask Interact()
    {
        // The night starts inside the fade callback, not right away; Interact returns a completed
        // task without waiting for it.
        _fadeService.Fade("Ночь", () =>
        {
            _dayCycleService.StartNight();
            Interacted?.Invoke();
        });

        _audioService.PlaySfx(_grandpaSleepSound, _sleepVolume);

        return UniTask.CompletedTask;
    }
}
