/*
 * Moves a first-person CharacterController from input and sets camera look gain from the settings
 * and the zoom state. Init hooks up the input, radial-menu and teleport events and follows the
 * sensitivity settings; Awake then reads the current settings values as defaults, so it depends on
 * Init having run. Start applies the gain and follows PlayerWeapons.IsZooming, which swaps between
 * default and zoom speed and gain. Each frame, Move eases horizontal velocity toward a
 * camera-relative target.
 */
using Unity.Cinemachine;
using Cysharp.Threading.Tasks;
using R3;
using UnityEngine;
using Zenject;

public class PlayerMovement : MonoBehaviour
{
    [Header("Menu Components")]
    [SerializeField] private CharacterController _characterController;
    [SerializeField] private CinemachineCamera _cinCam;
    [SerializeField] private CinemachineInputAxisController _inputAxisController;
    [SerializeField] private PlayerWeapons _playerWeapons;
    [SerializeField] private float _acceleration;
    [SerializeField] private float _defaultSpeed;
    [SerializeField] private float _zoomSpeed;
    [SerializeField] private float _sprintMultiplier;
    /// <summary>
    /// Zoom gain factors are applied to the default gain, not the current one: with 0.6, a default
    /// of 2 becomes 1.2.
    /// </summary>
    [SerializeField] private float _zoomXSensitivityMultiplier = 0.6f;
    [SerializeField] private float _zoomYSensitivityMultiplier = 0.6f;
    private float _verticalVelocity;
    private float _defaultXSensitivity;
    private float _defaultYSensitivity;
    private float _currentXSensitivity;
    private float _currentYSensitivity;
    private InputController _inputController;
    private PlayerReturner _returner;
    private float _currentSpeed;
    private Vector3 _velocity;

    public float Speed => _currentSpeed;
    public Vector3 Velocity => _characterController.velocity;

    [Inject]
    private void Init(InputController inputController, PlayerReturner returner)
    {
        _inputController = inputController;
        _returner = returner;
        returner.ReturnOnSafe += ReturnOnSafe;
        _inputController.OpenRadialMenu += DisableLook;
        _inputController.RadialMenuCanceled += EnableLook;
        // Each change of the settings value overwrites both the default and the current gain, so a
        // change made while zoomed drops the zoom scaling until the next zoom toggle. All of these
        // are released when the player is destroyed.
        inputController.XSensitivity.Subscribe(SetDefaultXSensitivity).RegisterTo(this.GetCancellationTokenOnDestroy());
        inputController.YSensitivity.Subscribe(SetDefaultYSensitivity).RegisterTo(this.GetCancellationTokenOnDestroy());
    }

    private void DisableLook() => _inputAxisController.enabled = false;

    private void EnableLook() => _inputAxisController.enabled = true;

    private void Awake()
    {
        _defaultXSensitivity = _inputController.XSensitivity.CurrentValue;
        _defaultYSensitivity = _inputController.YSensitivity.CurrentValue;
        _currentXSensitivity = _defaultXSensitivity;
        _currentYSensitivity = _defaultYSensitivity;
        _currentSpeed = _defaultSpeed;
    }

    private void Start()
    {
        ApplySensitivity();
        // R3 emits a ReactiveProperty's current value on subscribe, so Zoom(false) runs at once
        // and sets the default speed and gain before the first Update.
        _playerWeapons.IsZooming.Subscribe(Zoom);
    }

    private void Update() =>
        Move();

    /// <summary>
    /// This is the settings path: it takes the value unclamped and replaces both the default and
    /// the active gain, unlike the clamped temporary setters below.
    /// </summary>
    public void SetDefaultXSensitivity(float xSensitivity)
    {
        _defaultXSensitivity = xSensitivity;
        _currentXSensitivity = _defaultXSensitivity;
        ApplySensitivity();
    }

    public void SetDefaultYSensitivity(float ySensitivity)
    {
        _defaultYSensitivity = ySensitivity;
        _currentYSensitivity = _defaultYSensitivity;
        ApplySensitivity();
    }

    public void SetSensitivity(float xSensitivity, float ySensitivity)
    {
        _currentXSensitivity = Mathf.Clamp(xSensitivity, 0.1f, 50f);
        _currentYSensitivity = Mathf.Clamp(ySensitivity, 0.1f, 50f);
        ApplySensitivity();
    }

    public void SetXSensitivity(float xSensitivity)
    {
        _currentXSensitivity = Mathf.Clamp(xSensitivity, 0.1f, 50f);
        ApplySensitivity();
    }

    public void SetYSensitivity(float ySensitivity)
    {
        _currentYSensitivity = Mathf.Clamp(ySensitivity, 0.1f, 50f);
        ApplySensitivity();
    }

    public void ResetSensitivity()
    {
        _currentXSensitivity = _defaultXSensitivity;
        _currentYSensitivity = _defaultYSensitivity;
        ApplySensitivity();
    }

    private void Move()
    {
        // Sprint only boosts forward input (direction.y > 0), so strafing or backing up keeps the
        // base speed. Example: speed 5 and multiplier 1.5 give 7.5 when sprinting forward; while
        // zoomed, the base is the zoom speed.
        var tempSpeed = _currentSpeed;
        var direction = _inputController.MoveDirection;

        if (_inputController.SprintPressed && direction.y > 0)
            tempSpeed *= _sprintMultiplier;

        // The flattened forward and right vectors are unit length and perpendicular, so the
        // target's length is the input vector's length times the speed.
        var targetVelocity = (GetForward() * direction.y + GetRight() * direction.x) * tempSpeed;

        // SimpleMove applies gravity itself and ignores the y component, so only horizontal
        // velocity is eased. Example: acceleration 20 at 60 fps changes velocity by at most 0.33
        // per frame.
        _velocity.y = 0;
        _velocity = Vector3.MoveTowards(_velocity, targetVelocity, _acceleration * Time.deltaTime);
        _characterController.SimpleMove(_velocity);
    }

    private void ReturnOnSafe(Vector3 position)            
    {        
        // While it is enabled, the CharacterController can override direct transform writes, so it
        // is switched off for the teleport.
        _characterController.enabled = false;        
        transform.position = position;        
        _characterController.enabled = true;        
    }

    private void Zoom(bool IsZoom)
    {
        if (IsZoom)
        {
            _currentSpeed = _zoomSpeed;
            SetSensitivity(_defaultXSensitivity * _zoomXSensitivityMultiplier, _defaultYSensitivity * _zoomYSensitivityMultiplier);
        }
        else
        {
            _currentSpeed = _defaultSpeed;
            ResetSensitivity();
        }
    }

    private void OnDestroy()
    {
        _returner.ReturnOnSafe -= ReturnOnSafe;
        _inputController.OpenRadialMenu -= DisableLook;
        _inputController.RadialMenuCanceled -= EnableLook;
    }

    private Vector3 GetForward()
    {
        // Pitch is removed and the vector renormalized so that looking up or down doesn't slow
        // movement; looking straight down would make it zero.
        var forward = _cinCam.transform.forward;
        forward.y = 0;
        return forward.normalized;
    }

    private Vector3 GetRight()
    {
        var right = _cinCam.transform.right;
        right.y = 0;
        return right.normalized;
    }

    private void ApplySensitivity()
    {
        if (_inputAxisController == null)
            return;

        foreach (var controller in _inputAxisController.Controllers)
        {
            // Axes are matched by name substring, with X or Pan checked first, so a name
            // containing both X and Y gets the horizontal gain. The vertical gain is negated,
            // inverting tilt relative to the setting; any other axis keeps its gain.
            if (controller.Name.Contains("X") || controller.Name.Contains("Pan"))
                controller.Input.Gain = _currentXSensitivity;
            else if (controller.Name.Contains("Y") || controller.Name.Contains("Tilt"))
                controller.Input.Gain = -_currentYSensitivity;
        }
    }
}
