/*
 * Drives the crosshair of the player's UI. Each frame it widens the holder with the player's speed
 * and narrows it while the player zooms. It shows the crosshair image only while the shotgun is
 * the current tool, and flashes a hit marker for a set time whenever the weapons report a hit.
 */
using System.Collections;
using UnityEngine;
using Zenject;

public class Crosshair : MonoBehaviour
{
    [SerializeField] private GameObject _crosshairImage;
    [SerializeField] private GameObject _hitImage;

    [SerializeField] private RectTransform _holder;

    [SerializeField] private PlayerMovement _playerMovement;
    [SerializeField] private PlayerWeapons _playerWeapons;


    [SerializeField] private float _targetSpeed;
    [SerializeField] private float _resizeMultiplier;
    /// <summary>
    /// Width subtracted from the speed-scaled width while zooming.
    /// </summary>
    [SerializeField] private float _aimReduction;

    [SerializeField] private float _hitImageDuration;
    private Coroutine _hitImageCoroutine;
    private PlayerTools _playerTools;
    private float _defaultWidth;

    [Inject]
    private void Initialize(PlayerTools playerTools)
    {
        _playerTools = playerTools;
    }

    private void Awake()
    {
        _crosshairImage.SetActive(false);
    }

    private void Start()
    {
        _playerWeapons.Hit += ShowHitIcon;
        _playerTools.ToolChanged += OnToolChanged;
        // The width is read from the layout in Start, before the first Update resizes the holder,
        // so it stays the base that speed is added to.
        _defaultWidth = _holder.rect.width;
        _hitImage.SetActive(false);
    }

    private void Update()
    {
        var sizeDelta = _holder.sizeDelta;
        // For example, with default 100, multiplier 20, speed 5 and target speed 10, the width is
        // 100 + 20 * 5 / 10 = 110, or 95 with an aim reduction of 15. _targetSpeed must be nonzero
        // for a finite width.
        var width = _defaultWidth + (_resizeMultiplier * _playerMovement.Velocity.magnitude / _targetSpeed);
        if (_playerWeapons.IsZooming.CurrentValue)
        {
            width -= _aimReduction;
        }

        sizeDelta.x = width;
        _holder.sizeDelta = sizeDelta;
    }

    private void Show()
    {
        _crosshairImage.SetActive(true);
    }

    private void Hide()
    {
        _crosshairImage.SetActive(false);
    }

    private void OnToolChanged(ToolType? tool)
    {
        // Any other tool, or null, hides the crosshair.
        if (tool is ToolType.Shotgun)
        {
            Show();
        }
        else
        {
            Hide();
        }
    }

    private void ShowHitIcon()
    {
        // Stopping the running flash means a new hit restarts the full duration instead of being
        // cut short by the earlier timer.
        if (_hitImageCoroutine != null)
        {
            StopCoroutine(_hitImageCoroutine);
        }

        _hitImageCoroutine = StartCoroutine(ShowingHitImage());
    }

    private IEnumerator ShowingHitImage()
    {
        _hitImage.SetActive(true);
        yield return new WaitForSeconds(_hitImageDuration);
        _hitImage.SetActive(false);
        // Cleared so the next hit does not try to stop a finished coroutine.
        _hitImageCoroutine = null;
    }

    private void OnDestroy()
    {
        _playerWeapons.Hit -= ShowHitIcon;
        _playerTools.ToolChanged -= OnToolChanged;
    }
}
