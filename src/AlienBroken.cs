/*
 * Debris left when an enemy dies. On Start it plays a blast sound, throws each assigned rigidbody
 * away from a point above its origin with an explosion impulse plus a random spin, and schedules
 * its own destruction after _timeLife seconds. It also removes itself early when DayCycleService
 * raises DayStarted, and it raises Destroyed from OnDestroy in either case.
 */
using System;
using UnityEngine;
using Zenject;

public class AlienBroken : MonoBehaviour
{
    public event Action Destroyed;
    
    [SerializeField] private float _explosionForce = 950f;
    [SerializeField] private float _explosionRadius = 3.2f;
    [SerializeField] private float _upwardsModifier = 0.8f;
    [SerializeField] private float _centerHeight = 1.1f;
    
    [SerializeField] private float _outwardForceMin = 280f;
    [SerializeField] private float _outwardForceMax = 520f;
    [SerializeField] private float _torqueMin = 90f;
    [SerializeField] private float _torqueMax = 280f;
    
    [SerializeField] private float _timeLife = 7f;
    [SerializeField] private Rigidbody[] _rigidbodies;

    [Header("Audio")] 
    [SerializeField] private AudioSource _audioSource;
    [SerializeField] private AudioClip _boomSound;
    
    [Inject] private DayCycleService _dayCycleService;

    private void Start()
    {
        _dayCycleService.DayStarted += OnDayStarted;
        _audioSource.PlayOneShot(_boomSound);
        
        // The centre is raised by _centerHeight (1.1 units by default) so the impulse pushes the
        // pieces upward as well as outward.
        Vector3 center = transform.position + Vector3.up * _centerHeight;
        foreach (var rb in _rigidbodies)
        {
            rb.AddExplosionForce(
                _explosionForce,
                center,
                _explosionRadius,
                _upwardsModifier,
                ForceMode.Impulse
            );
            // A random axis and a magnitude between _torqueMin and _torqueMax (90 to 280 by
            // default) make each piece tumble differently.
            rb.AddTorque(UnityEngine.Random.onUnitSphere * UnityEngine.Random.Range(_torqueMin, _torqueMax), ForceMode.Impulse);
        }
        Destroy(gameObject, _timeLife);
    }
    
    private void OnDayStarted()
    {
        Destroy(gameObject);
    }

    /// <summary>
    /// Unsubscribes so the service no longer calls into a destroyed object.
    /// </summary>
    private void OnDestroy()
    {
        _dayCycleService.DayStarted -= OnDayStarted;
        Destroyed?.Invoke();
    }
    
    public class Factory : PlaceholderFactory<AlienBroken>
    {

    }
}
