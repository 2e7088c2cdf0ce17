/*
 * Shotgun weapon: each shot casts several pellet rays from the weapon's position, each spread at
 * random. Sprinting widens the spread, zooming narrows it, and damage falls off with distance.
 * Show must run before firing, since it fills the layer masks the rays use. Reloading adds one
 * patron per timed step until the magazine is full.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Shotgun : Weapon
{
    [SerializeField] private GameObject _shotgun;

    [Header("Shotgun Settings")]
    [SerializeField] private float _pelletDamage = 12f;
    [SerializeField] private int _pelletCount = 8;
    [SerializeField] private float _spreadAngle = 10f;
    [SerializeField] private float _effectiveRange = 15f;

    [Header("Spread Modifiers")]
    [SerializeField] private float _sprintSpreadMultiplier = 1.6f;
    [SerializeField] private float _zoomSpreadMultiplier = 0.7f;

    [Header("Reload")]
    [SerializeField] private float _reloadTimeOnePistol = 4f;

    /// <summary>
    /// Layer masks, not layer indices, filled in Show and used as raycast filters.
    /// </summary>
    private int _damageLayer;
    private int _enemyLayer;

    /// <summary>
    /// Current factors applied to _spreadAngle; each is 1 when its state is off.
    /// </summary>
    private float _zoomMultiplier = 1f;
    private float _sprintMultiplier = 1f;

    public override void Zoom()
    {
        if (_isZooming) return;

        _isZooming = true;
        _zoomMultiplier = _zoomSpreadMultiplier;

        _audioSource.PlayOneShot(_zoomSound, _zoomVolume);
    }

    public override void UnZoom()
    {
        if (_isZooming == false) return;

        _isZooming = false;
        _zoomMultiplier = 1f;

        _audioSource.PlayOneShot(_unzoomSound, _zoomVolume);
    }

    protected override void Hide()
    {
        _shotgun.SetActive(false);
    }

    public override void SetSprintSpread(bool isSprinting)
    {
        _sprintMultiplier = isSprinting ? _sprintSpreadMultiplier : 1f;
    }

    protected override void Show()
    {
        _damageLayer = LayerMask.GetMask("Damageable");
        _enemyLayer = LayerMask.GetMask("Enemies");

        _animatorHand.SetTrigger("EquipShotgun");

        _shotgun.SetActive(true);

        // The reload time per patron is passed to both animators as a speed parameter.
        _animator.SetFloat("ReloadPistolSpeed", _reloadTimeOnePistol);
        _animatorHand.SetFloat("ReloadPistolSpeed", _reloadTimeOnePistol);
    }

    protected override List<RaycastHit> RaycastTarget()
    {
        var hits = new List<RaycastHit>();
        // Example: 10 degrees while zoomed and sprinting gives 10 * 0.7 * 1.6 = 11.2 degrees.
        float spread = _spreadAngle * _zoomMultiplier * _sprintMultiplier;

        for (int i = 0; i < _pelletCount; i++)
        {
            Vector3 direction = GetCircularSpreadDirection(transform.forward, spread);

            Ray ray = new Ray(transform.position, direction);

            // Each pellet ray is tested against both masks separately, so one pellet can add two
            // hits, and the same object can appear several times across pellets.
            if (Physics.Raycast(ray, out RaycastHit damageHit, Mathf.Infinity, _damageLayer))
                hits.Add(damageHit);

            // Only the enemy query ignores trigger colliders; the damageable query uses the
            // project default.
            if (Physics.Raycast(ray, out RaycastHit enemyHit, Mathf.Infinity, _enemyLayer, QueryTriggerInteraction.Ignore))
                hits.Add(enemyHit);
        }

        return hits;
    }

    private Vector3 GetCircularSpreadDirection(Vector3 forward, float maxAngle)
    {
        // The point inside the unit circle is scaled to degrees, so the offsets are spread within
        // a disc of radius maxAngle. The pitch axis is the weapon's local right, so the pellets
        // spread up and down whichever way it faces.
        Vector2 randomCircle = Random.insideUnitCircle * maxAngle;

        Quaternion yaw = Quaternion.AngleAxis(randomCircle.x, Vector3.up);
        Quaternion pitch = Quaternion.AngleAxis(randomCircle.y, transform.right);

        return yaw * pitch * forward;
    }

    protected override float damageCalculation(float distance)
    {
        // Quadratic falloff: with range 15, distance 7.5 gives t = 0.5 and 12 * 0.25 = 3 damage
        // per pellet; at 15 or beyond the damage is 0.
        float t = Mathf.Clamp01(1f - distance / _effectiveRange);
        float falloff = t * t;

        return _pelletDamage * falloff;
    }

    protected override IEnumerator ReloadRoutine()
    {
        yield return new WaitForSeconds(1f);

        while (_currentCountPatron.CurrentValue < _maxCountPatron)
        {
            _animator.SetTrigger("AddPatron");
            _animatorHand.SetTrigger("AddPatron");

            yield return new WaitForSeconds(_reloadTimeOnePistol);

            // A patron is added only after its full wait; stopping the routine mid-wait adds
            // nothing.
            if (_isReloading)
                _currentCountPatron.Value++;
        }

        // Clearing the handle lets Weapon.Reload start a new routine.
        _reloadCoroutine = null;
        _isReloading = false;

        _animator.SetTrigger("EndReload");
        _animatorHand.SetTrigger("EndReload");
    }
}
