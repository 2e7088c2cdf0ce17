using System;
using UnityEngine;
using Zenject;

/// <summary>
/// Crop on a planted bed: once watered it grows at the next day start and gives its yield on
/// harvest. Aliens digging it lower its health; at zero it is destroyed.
/// </summary>
public abstract class Culture : MonoBehaviour
{
    [SerializeField] private int _yield;
    [SerializeField] private float _health;
    [SerializeField] private Animator _animator;
    [SerializeField] private GameObject _grownVisual;

    private DayCycleService _dayCycleService;
    private PlayerCultures _playerCultures;

    public event Action Grown;
    public event Action Destroyed;

    public abstract CultureType Type { get; }
    public bool IsWatered { get; private set; }
    public bool IsGrown { get; private set; }

    [Inject]
    private void Init(DayCycleService dayCycleService, PlayerCultures playerCultures)
    {
        _dayCycleService = dayCycleService;
        _playerCultures = playerCultures;
        _dayCycleService.DayStarted += OnDayStarted;
    }

    private void Awake()
    {
        if (_grownVisual != null)
            _grownVisual.SetActive(false);
    }

    public void Water() => IsWatered = true;

    public void Collect()
    {
        Logger.Log(this, $"{Type} harvested: {_yield}");
        _playerCultures.Add(Type, _yield);
    }

    public void StartHitting() => SetTrigger("StartHitting");

    public void StopHitting() => SetTrigger("StopHitting");

    /// <summary>
    /// Health is counted in seconds of digging.
    /// </summary>
    public void Hit(float seconds)
    {
        if (_health <= 0)
            return;

        _health -= seconds;

        if (_health > 0)
            return;

        Logger.Log(this, $"{Type} destroyed");
        Destroy(gameObject);
        Destroyed?.Invoke();
    }

    private void SetTrigger(string trigger)
    {
        if (_animator != null)
            _animator.SetTrigger(trigger);
    }

    private void OnDayStarted()
    {
        if (IsWatered == false || IsGrown)
            return;

        IsGrown = true;

        if (_grownVisual != null)
            _grownVisual.SetActive(true);

        Grown?.Invoke();
    }

    private void OnDestroy()
    {
        if (_dayCycleService != null)
            _dayCycleService.DayStarted -= OnDayStarted;
    }
}
