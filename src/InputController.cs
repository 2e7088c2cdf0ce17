using System;
using R3;
using UnityEngine;

/// <summary>
/// Polls the keyboard and mouse each frame and raises gameplay events. In UI mode (cursor shown)
/// only Escape works, as BackPressed, until gameplay mode is back.
/// </summary>
public class InputController : MonoBehaviour
{
    [SerializeField] private float _xSensitivity = 1f;
    [SerializeField] private float _ySensitivity = 1f;

    public event Action SprintStarted;
    public event Action SprintFinished;
    public event Action ShootPressed;
    public event Action ZoomStarted;
    public event Action ZoomFinished;
    public event Action ReloadPressed;
    public event Action InteractPressed;
    public event Action InteractStopped;
    public event Action OpenRadialMenu;
    public event Action RadialMenuCanceled;
    public event Action RadialMenuWheelDown;
    public event Action RadialMenuWheelUp;
    public event Action OpenInventory;
    public event Action PausePressed;
    public event Action BackPressed;

    private ReactiveProperty<float> _xSensitivityProperty;
    private ReactiveProperty<float> _ySensitivityProperty;
    private bool _isUi;
    private bool _isZooming;

    public Vector2 MoveDirection { get; private set; }
    public bool SprintPressed { get; private set; }
    public Vector2 RadialMenuMousePosition => new Vector2(Input.mousePosition.x, Input.mousePosition.y);

    /// <summary>
    /// Made on first use from the serialized defaults, since callers read them at injection,
    /// before Awake.
    /// </summary>
    public ReadOnlyReactiveProperty<float> XSensitivity => XProperty;
    public ReadOnlyReactiveProperty<float> YSensitivity => YProperty;

    private ReactiveProperty<float> XProperty => _xSensitivityProperty ??= new ReactiveProperty<float>(_xSensitivity);
    private ReactiveProperty<float> YProperty => _ySensitivityProperty ??= new ReactiveProperty<float>(_ySensitivity);

    public void SetSensitivity(float x, float y)
    {
        XProperty.Value = x;
        YProperty.Value = y;
    }

    private void Awake()
    {
        SwitchToGameplay();
    }

    public void SwitchToUi()
    {
        _isUi = true;
        MoveDirection = Vector2.zero;
        Cursor.visible = true;
        Cursor.lockState = CursorLockMode.None;
    }

    public void SwitchToGameplay()
    {
        _isUi = false;
        Cursor.visible = false;
        Cursor.lockState = CursorLockMode.Locked;
    }

    private void Update()
    {
        if (_isUi)
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                BackPressed?.Invoke();
            }
            return;
        }

        // Normalized, so a diagonal is as fast as a straight move.
        MoveDirection = new Vector2(Axis(KeyCode.D, KeyCode.A), Axis(KeyCode.W, KeyCode.S)).normalized;

        // Held states are compared rather than key edges, so a release missed in UI mode still
        // ends the sprint or zoom once gameplay is back.
        bool sprint = Input.GetKey(KeyCode.LeftShift);
        if (sprint != SprintPressed)
        {
            SprintPressed = sprint;
            (sprint ? SprintStarted : SprintFinished)?.Invoke();
        }
        bool zoom = Input.GetKey(KeyCode.Mouse1);
        if (zoom != _isZooming)
        {
            _isZooming = zoom;
            (zoom ? ZoomStarted : ZoomFinished)?.Invoke();
        }

        Raise(Input.GetKeyDown(KeyCode.Mouse0), ShootPressed);
        Raise(Input.GetKeyDown(KeyCode.R), ReloadPressed);
        Raise(Input.GetKeyDown(KeyCode.E), InteractPressed);
        Raise(Input.GetKeyUp(KeyCode.E), InteractStopped);
        Raise(Input.GetKeyDown(KeyCode.Q), OpenRadialMenu);
        Raise(Input.GetKeyUp(KeyCode.Q), RadialMenuCanceled);
        Raise(Input.mouseScrollDelta.y < 0, RadialMenuWheelDown);
        Raise(Input.mouseScrollDelta.y > 0, RadialMenuWheelUp);
        Raise(Input.GetKeyDown(KeyCode.Tab), OpenInventory);
        // Last, so a pause opened here does not get this frame's other events.
        Raise(Input.GetKeyDown(KeyCode.Escape) && _isUi == false, PausePressed);
    }

    private static float Axis(KeyCode positive, KeyCode negative) =>
        (Input.GetKey(positive) ? 1f : 0f) - (Input.GetKey(negative) ? 1f : 0f);

    private static void Raise(bool condition, Action action)
    {
        if (condition)
        {
            action?.Invoke();
        }
    }
}
