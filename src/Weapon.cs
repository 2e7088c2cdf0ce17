/*
 * Base weapon: it tracks patrons in an observable property, enforces a minimum interval between
 * shots and runs one reload coroutine at a time. On each shot it raycasts through the subclass,
 * raises Hit and damages each IDamageable hit. Subclasses supply the rays, distance-based damage,
 * the reload steps, zoom and show/hide. Shooting with an empty magazine starts a reload, and
 * shooting during one cancels it.
 */
using R3;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class Weapon : MonoBehaviour
{
    public event Action Hit;

    [SerializeField] protected Animator _animator;
    [SerializeField] protected Animator _animatorHand;

    [SerializeField] protected int _maxCountPatron = 6;
    /// <summary>
    /// Minimum seconds between shots, compared with Time.time in Shoot.
    /// </summary>
    [SerializeField] private float _fireRate = 1f;

    protected ReactiveProperty<int> _currentCountPatron = new ReactiveProperty<int>(default);

    private float _lastShotTime;

    protected Coroutine _reloadCoroutine;
    protected bool _isReloading;
    protected bool _isZooming;

    [Header("Audio")]
    [SerializeField] protected AudioSource _audioSource;
    [SerializeField, UnityEngine.Range(0f, 1f)] protected float _shootVolume;
    [SerializeField, UnityEngine.Range(0f, 1f)] protected float _zoomVolume;

    [SerializeField] protected AudioClip _noAmmoSound;
    [SerializeField] protected AudioClip _shotSound;
    [SerializeField] protected AudioClip _zoomSound;
    [SerializeField] protected AudioClip _unzoomSound;

    public bool IsZooming => _isZooming;
    public int MaxCountPatron => _maxCountPatron;
    public ReadOnlyReactiveProperty<int> CurrentCountPatron => _currentCountPatron;

    private void Start()
    {
        _currentCountPatron.Value = _maxCountPatron;
        // Setting the last shot time at Start means the first shot waits a full interval.
        _lastShotTime = Time.time;
    }

    public bool Shoot()
    {
        // Checked before the interval, so each empty trigger pull plays the sound and asks for a
        // reload; Reload ignores the request while one runs.
        if (_currentCountPatron.CurrentValue < 1)
        {
            _audioSource.PlayOneShot(_noAmmoSound);

            Reload();
            return false;
        }

        if (Time.time - _lastShotTime < _fireRate)
            return false;

        // Firing keeps any patrons the reload already added and stops the rest.
        if (_isReloading)
            CancelReload();

        _animator.SetTrigger("Shot");
        _animatorHand.SetTrigger("Shot");

        _audioSource.PlayOneShot(_shotSound, _shootVolume);

        ReleasePatron();

        _currentCountPatron.Value--;
        _lastShotTime = Time.time;

        return true;
    }

    public abstract void Zoom();
    public abstract void UnZoom();

    public void Reload()
    {
        // The handle, cleared by CancelReload or by the routine itself, prevents overlapping
        // reload coroutines.
        if (_reloadCoroutine == null)
        {
            _isReloading = true;

            _animator.SetTrigger("StartReload");
            _animatorHand.SetTrigger("StartReload");

            _reloadCoroutine = StartCoroutine(ReloadRoutine());
        }
    }

    public void CancelReload()
    {
        if (_reloadCoroutine != null)
        {
            StopCoroutine(_reloadCoroutine);
            _reloadCoroutine = null;
        }

        _isReloading = false;
    }

    public void Equip()
    {
        Show();
    }

    public void Unequip()
    {
        // Stopped before hiding so an unequipped weapon does not keep adding patrons.
        CancelReload();
        Hide();
    }

    abstract protected void Hide();

    abstract protected void Show();

    private void ReleasePatron()
    {
        List<RaycastHit> hits = RaycastTarget();

        if (hits.Count < 1)
            return;

        // Hit fires once per shot when any ray hit anything, even objects that take no damage.
        Hit?.Invoke();

        foreach (var hit in hits)
        {
            if (hit.transform.TryGetComponent(out IDamageable damageable))
                damageable.TakeDamage(damageCalculation(hit.distance), hit.point);
        }
    }

    abstract protected List<RaycastHit> RaycastTarget();

    abstract public void SetSprintSpread(bool isSprinting);

    abstract protected float damageCalculation(float distance);

    abstract protected IEnumerator ReloadRoutine();
}
