/*
 * Controls the saucer that brings a wave. It starts hidden, and each time it is activated it plays
 * its flight sound and raises Arrived after the arrival animation plus a delay. When the alien
 * wave ends, it plays the leave animation and hides itself after the same span; daybreak hides it
 * at once. Hiding deactivates the object, which in Unity also stops any pending arrival or
 * departure coroutine.
 */
using System;
using System.Collections;
using UnityEngine;

public class Ufo : MonoBehaviour
{
    public event Action Arrived;

    [SerializeField] private Animator _animator;
    [SerializeField] private float _timeAnimation;

    [SerializeField] private float _delayStartAnimation = 2f;

    [Header("Audio")]
    [SerializeField] private AudioSource _audioSource;
    [SerializeField] private AudioClip _flySound;
    [SerializeField] private AudioClip _spawnSound;

    /// <summary>
    /// Field injection must be complete before Awake, which subscribes through these services.
    /// </summary>
    [Zenject.Inject] private AlienService _alienService;
    [Zenject.Inject] private DayCycleService _dayCycleService;

    private void Awake()
    {
        _alienService.WaveOver += Leave;
        _dayCycleService.DayStarted += Hide;

        Hide();
    }

    private void OnEnable()
    {
        _audioSource.clip = _flySound;
        _audioSource.Play();

        StartCoroutine(ArriveCoroutine(_timeAnimation + _delayStartAnimation));
    }

    public void Spawn()
    {
        _audioSource.PlayOneShot(_spawnSound);
    }

    private void Hide()
    {
        _audioSource.Stop();

        gameObject.SetActive(false);
    }

    private void Leave()
    {
        // A saucer already hidden has nothing to leave, and an inactive object starts no coroutine.
        if (gameObject.activeInHierarchy == false)
            return;

        _animator.SetTrigger("Leave");

        StartCoroutine(LeaveCoroutine(_timeAnimation + _delayStartAnimation));
    }

    private IEnumerator ArriveCoroutine(float delay)
    {
        yield return new WaitForSeconds(delay);

        Arrived?.Invoke();
    }

    private IEnumerator LeaveCoroutine(float delay)
    {
        yield return new WaitForSeconds(delay);

        Hide();
    }

    private void OnDestroy()
    {
        _alienService.WaveOver -= Leave;
        _dayCycleService.DayStarted -= Hide;
    }
}
