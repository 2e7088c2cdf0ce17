/*
 * Weighted radial tool menu. Opening it slows time to 0.2, shows every element and hides other
 * objects. Each frame, the pointer's angle around the menu centre picks the element whose slice
 * contains it. The wheel cycles tools inside the selected element, and closing applies that
 * element's tool and restores normal time. Slices come from the weights and are computed once in
 * Start.
 */
using R3;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class ToolsRadialMenu : MonoBehaviour
{
    /// <summary>
    /// Each pair is an element and its weight; a slice's angle is proportional to its weight.
    /// </summary>
    [SerializeField] private List<SerializedPair<ToolsRadialMenuElement, float>> _elementsWithWeights;
    [SerializeField] private Canvas _canvas;
    /// <summary>
    /// Pointer distance from the centre, in canvas units, below which nothing is selected.
    /// </summary>
    [SerializeField] private float _deselectedMagnitude;
    [SerializeField] private GameObject _toolText;
    [SerializeField] private List<GameObject> _toDisable;

    private InputController _inputController;
    private SerializedPair<ToolsRadialMenuElement, float> _selectedElement;
    private List<ElementRange> _elementRanges;

    private AudioService _audioService;

    [Inject]
    private void Initialize(InputController inputController, AudioService audioService)
    {
        _inputController = inputController;
        _audioService = audioService;

        // Subscribed at injection rather than in OnEnable, so the events still reach the menu
        // while its object is inactive; OnDestroy removes them.
        _inputController.OpenRadialMenu += Show;
        _inputController.RadialMenuCanceled += Hide;
        _inputController.RadialMenuWheelDown += ShowNextElement;
        _inputController.RadialMenuWheelUp += ShowPrevElement;
    }

    private void Start()
    {
        InitializeElementRanges();
    }

    private void Show()
    {
        gameObject.SetActive(true);

        // The audio service gets the same scale, keeping it in step with game time.
        Time.timeScale = 0.2f;
        _audioService.GameTimeScale.Value = Time.timeScale;

        _selectedElement = null;

        foreach (var element in _elementsWithWeights)
            element.Key.Show();

        foreach (var element in _toDisable)
            element.SetActive(false);
    }

    public void ShowNextElement()
    {
        if (_selectedElement == null)
            return;

        _selectedElement.Key.SwitchNext();
    }

    public void ShowPrevElement()
    {
        if (_selectedElement == null)
            return;

        _selectedElement.Key.SwitchPrevious();
    }

    private void Update()
    {
        Vector2 direction = _inputController.RadialMenuMousePosition - new Vector2(transform.position.x, transform.position.y);

        // Clearing the selection here means closing with the pointer near the centre applies
        // nothing in Hide.
        if (GetPixelDistance(direction) < _deselectedMagnitude)
        {
            ClearSelection();
            _selectedElement = null;
            return;
        }

        float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
        // Adding 270 and wrapping turns Atan2's result into 0 at the top, increasing
        // counterclockwise: up 90 gives 0, left 180 gives 90, down -90 gives 180, right 0 gives
        // 270.
        angle = (angle + 90f - 180 + 360) % 360;

        _selectedElement = GetElementByAngle(angle);

        ClearSelection();

        if (_selectedElement != null)
        {
            _selectedElement.Key.Select();

            // The tool text shows only when the element has an owned tool to name.
            if (_selectedElement.Key.SetToolText())
                _toolText.SetActive(true);
        }
    }

    private float GetPixelDistance(Vector2 direction)
    {
        // Dividing by the canvas scale factor turns screen pixels into canvas units, matching
        // _deselectedMagnitude.
        return direction.magnitude / _canvas.scaleFactor;
    }

    private void ClearSelection()
    {
        _toolText.SetActive(false);

        foreach (SerializedPair<ToolsRadialMenuElement, float> element in _elementsWithWeights)
            element.Key.Deselect();
    }
    private void InitializeElementRanges()
    {
        _elementRanges = new List<ElementRange>();

        float startAngle = 0f;
        float totalWeight = _elementsWithWeights.Sum(x => x.Value);

        foreach (var element in _elementsWithWeights)
        {
            // Example: weights 1, 1 and 2 sum to 4, giving slices 0-90, 90-180 and 180-360.
            float sizeOfRange = 360f * element.Value / totalWeight;

            _elementRanges.Add(new ElementRange() { ElementIndex = _elementsWithWeights.IndexOf(element), StartAngle = startAngle, EndAngle = startAngle + sizeOfRange });

            startAngle += sizeOfRange;
        }
    }

    private SerializedPair<ToolsRadialMenuElement, float> GetElementByAngle(float angle)
    {
        // Slices are half-open, so an angle on a boundary belongs to the later slice.
        for (int i = 0; i < _elementRanges.Count; i++)
            if (angle >= _elementRanges[i].StartAngle && angle < _elementRanges[i].EndAngle)
                return _elementsWithWeights[_elementRanges[i].ElementIndex];

        return null;
    }

    private void Hide()
    {
        // The tool is applied on close, so the element last under the pointer decides it.
        if (_selectedElement != null)
            _selectedElement.Key.ApplyTool();

        Time.timeScale = 1f;
        _audioService.GameTimeScale.Value = Time.timeScale;

        gameObject.SetActive(false);

        _selectedElement = null;

        foreach (var element in _toDisable)
            element.SetActive(true);
    }

    private void OnDestroy()
    {
        _inputController.OpenRadialMenu -= Show;
        _inputController.RadialMenuCanceled -= Hide;
        _inputController.RadialMenuWheelDown -= ShowNextElement;
        _inputController.RadialMenuWheelUp -= ShowPrevElement;
    }

    private class ElementRange
    {
        public int ElementIndex;
        public float StartAngle;
        public float EndAngle;
    }
}
