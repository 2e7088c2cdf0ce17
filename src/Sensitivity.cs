/*
 * Shows the input controller's sensitivity on a slider and on a label with two decimals, and
 * writes slider changes back as both X and Y sensitivity. OnEnable runs before Start, so on first
 * show the slider is set from the stored value before the listeners exist.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class Sensitivity : MonoBehaviour
{
    [SerializeField] private Slider _slider;
    [SerializeField] private TMP_Text _countSensitivity;

    private InputController _inputController;

    [Inject]
    private void Init(InputController inputController)
    {
        _inputController = inputController;
    }

    private void Start()
    {
        UpdateText(_inputController.XSensitivity.CurrentValue);
        _slider.onValueChanged.AddListener(UpdateText);
        _slider.onValueChanged.AddListener(ApplySensitivity);
    }

    private void UpdateText(float value)
    {
        _countSensitivity.text = value.ToString("F2");
    }

    private void OnEnable()
    {
        _slider.value = _inputController.XSensitivity.CurrentValue;
    }

    private void ApplySensitivity(float value)
    {
        // Both axes get the same value; the slider and label read only X back.
        _inputController.SetSensitivity(value, value);
    }

    private void OnDestroy()
    {
        _slider.onValueChanged.RemoveListener(UpdateText);
        _slider.onValueChanged.RemoveListener(ApplySensitivity);
    }
}
