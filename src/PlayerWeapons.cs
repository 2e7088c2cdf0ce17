/*
 * Runs the player's single weapon. It equips the weapon when the Shotgun tool is taken and
 * unequips it for any other tool or none, forwards shoot, reload, zoom and sprint input to it, and
 * re-raises its Hit. Each frame it eases the camera FOV toward the zoom or normal target and,
 * while armed, layers a decaying recoil offset onto the pan-tilt axis. PlayerMovement reads
 * IsZooming to change its speed and look gain. Awake casts the serialized behaviour to Weapon, so
 * the assigned component must be one.
 */
using Unity.Cinemachine;
using R3;
using System;
using UnityEngine;
using Zenject;

public class PlayerWeapons : MonoBehaviour
{
    /// <summary>
    /// Starts false and is copied from the weapon's own flag after each zoom change.
    /// </summary>
    private readonly ReactiveProperty<bool> _isZooming = new ReactiveProperty<bool>(false);

    [SerializeField] private MonoBehaviour _weaponBehaviour;
    [SerializeField] private CinemachineCamera _cinemachineCamera;
    [SerializeField] private CinemachinePanTilt _panTilt;

    [Header("Zoom")]
    [SerializeField] private float _zoomFOV = 40f;
    [SerializeField] private float _zoomSpeed = 10f;

    [Header("Recoil")]
    [SerializeField] private float _recoilForce = 2f;
    [SerializeField] private float _recoilReturnSpeed = 5f;
    [SerializeField] private float _recoilRecoverySpeed = 2f;
    [SerializeField] private float _recoilSnappiness = 35f;
    /// <summary>
    /// Upper bound for the recoil target in tilt-axis units; with force 2, ten quick shots reach it
    /// if recovery is ignored.
    /// </summary>
    [SerializeField] private float _maxRecoil = 20f;

    [Header("SFX")]
    [SerializeField] private GameObject _vfxFire;

    private float _playerInputY;
    private float _baseTilt;
    private float _recoilCurrent;
    private float _recoilTarget;
    private float _normalFOV;
    private float _currentFOV;
    private InputController _inputController;
    private PlayerTools _playerTools;
    private Weapon _weapon;
    private Weapon _currentWeapon;

    public event Action Hit;    

    public Weapon CurrentWeapon => _currentWeapon;
    public ReadOnlyReactiveProperty<bool> IsZooming => _isZooming;

    [Inject]
    private void Init(InputController inputController, PlayerTools playerTools)
    {
        _inputController = inputController;
        _playerTools = playerTools;
    }

    private void Awake()
    {
        _weapon = (Weapon)_weaponBehaviour;
        _normalFOV = _cinemachineCamera.Lens.FieldOfView;
        _currentFOV = _cinemachineCamera.Lens.FieldOfView;
    }

    private void Start()
    {
        _inputController.ShootPressed += Shot;
        _inputController.ZoomStarted += StartZoom;
        _inputController.ZoomFinished += StopZoom;
        _inputController.ReloadPressed += Reload;
        _inputController.SprintStarted += OnSprintStarted;
        _inputController.SprintFinished += OnSprintFinished;
        _playerTools.ToolChanged += OnToolChanged;
    }

    private void Update()
    {
        // This runs before the armed check, so the FOV keeps easing back to normal after the
        // weapon is put away.
        UpdateZoom();

        if (_currentWeapon == null)
            return;

        // The axis holds aim minus last frame's recoil; adding _recoilCurrent back recovers the
        // pure aim, so ApplyRecoil can subtract the new recoil without drift.
        _playerInputY = _panTilt.TiltAxis.Value + _recoilCurrent;
        UpdateRecoil();
    }

    private void OnToolChanged(ToolType? toolType)
    {
        if (toolType == ToolType.Shotgun)
        {
            if (_currentWeapon == null)
                EquipWeapon();
        }
        else
        {
            if (_currentWeapon != null)
                UnequipWeapon();
        }
    }

    private void UpdateRecoil()
    {
        // Current recoil chases the target quickly while the target decays linearly to zero.
        // Example: snappiness 35 at 60 fps closes about 58% of the gap per frame, and recovery 2
        // clears a target of 2 in one second.
        _recoilCurrent = Mathf.Lerp(_recoilCurrent, _recoilTarget, Time.deltaTime * _recoilSnappiness);
        _recoilTarget = Mathf.MoveTowards(_recoilTarget, 0f, Time.deltaTime * _recoilRecoverySpeed);
        ApplyRecoil();
    }

    private void ApplyRecoil()
    {
        InputAxis tilt = _panTilt.TiltAxis;
        tilt.Value = _playerInputY - _recoilCurrent;
        _panTilt.TiltAxis = tilt;
    }

    private void EquipWeapon()
    {
        if (_currentWeapon == _weapon)
        {
            Logger.LogWarning(this, "Have current weapon");
            return;
        }

        _currentWeapon = _weapon;
        _currentWeapon.Equip();
        _currentWeapon.Hit += OnHit;

        // Sprint spread is otherwise set only on sprint start and finish events, so a sprint
        // already held when equipping would be missed.
        if (_inputController.SprintPressed)
            _currentWeapon.SetSprintSpread(true);
    }

    private void UnequipWeapon()
    {
        // StopZoom runs while the weapon is still current, so its guard passes and the zoom, the
        // FOV target and IsZooming all reset.
        _vfxFire.SetActive(false);
        StopZoom();
        _currentWeapon?.SetSprintSpread(false);

        if (_currentWeapon == null)
            return;

        _currentWeapon.Unequip();
        _currentWeapon.Hit -= OnHit;
        _currentWeapon = null;
    }

    private void Shot()
    {
        // Turning the effect off and on again re-enables its object on each successful shot, even
        // if it was still active.
        if (_currentWeapon?.Shoot() == true)
        {
            _vfxFire.SetActive(false);
            _vfxFire.SetActive(true);

            AddRecoil();
        }
    }

    private void AddRecoil()
    {
        _recoilTarget += _recoilForce;
        _recoilTarget = Mathf.Clamp(_recoilTarget, 0f, _maxRecoil);
    }

    private void UpdateZoom()
    {
        // Exponential ease: each frame closes deltaTime times _zoomSpeed of the gap, which is
        // about 17% at 60 fps with speed 10.
        float fov = Mathf.Lerp(_cinemachineCamera.Lens.FieldOfView, _currentFOV, Time.deltaTime * _zoomSpeed);
        _cinemachineCamera.Lens.FieldOfView = fov;
    }

    private void StartZoom()
    {
        if (_currentWeapon == null || _currentWeapon.IsZooming)
            return;

        _currentWeapon.Zoom();
        // Copies the weapon's reported state instead of writing true.
        _isZooming.Value = _currentWeapon.IsZooming;
        _currentFOV = _zoomFOV;
    }

    private void StopZoom()
    {
        if (_currentWeapon == null || _currentWeapon.IsZooming == false)
            return;

        _currentWeapon.UnZoom();
        _isZooming.Value = _currentWeapon.IsZooming;
        _currentFOV = _normalFOV;
    }

    private void OnSprintStarted() => _currentWeapon?.SetSprintSpread(true);
    private void OnSprintFinished() => _currentWeapon?.SetSprintSpread(false);
    private void Reload() => _currentWeapon?.Reload();
    private void OnHit() => Hit?.Invoke();

    private void OnDestroy()
    {
        _inputController.ShootPressed -= Shot;
        _inputController.ZoomStarted -= StartZoom;
        _inputController.ZoomFinished -= StopZoom;
        _inputController.ReloadPressed -= Reload;
        _inputController.SprintStarted -= OnSprintStarted;
        _inputController.SprintFinished -= OnSprintFinished;
        _playerTools.ToolChanged -= OnToolChanged;
    }
}
