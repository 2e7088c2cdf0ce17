/*
 * Shows a pie-shaped menu for picking a crop while CulturesSelection is open. Each element gets a
 * slice of the circle in proportion to its weight. Every frame, the cursor's angle around the menu
 * center picks the slice to highlight, and a cursor near the center selects nothing. Opening
 * pauses game time and frees the cursor; closing applies the highlighted culture, restores time
 * and locks the cursor again.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenject;
using System.Linq;
using R3;

public class CulturesRadialMenu : MonoBehaviour
{
    [SerializeField] private List<SerializedPair<CulturesRadialMenuElement, float>> _elementsWithWeights;
    [SerializeField] private Canvas _canvas;
    [SerializeField] private float _deselectedMagnitude;
    [SerializeField] private List<GameObject> _toDisable;

    private SerializedPair<CulturesRadialMenuElement, float> _selectedElement;
    private List<ElementRange> _elementRanges;

    private CulturesSelection _culturesSelection;
    private InputController _inputController;
    private AudioService _audioService;

    [Inject]
    private void Initialize(CulturesSelection cultureSelection,
        InputController inputController,
        AudioService audioService)
    {
        _culturesSelection = cultureSelection;
        _inputController = inputController;
        _audioService = audioService;

        _culturesSelection.Shown += Show;
        _culturesSelection.Hidden += Hide;
    }

    private void Start()
    {
        InitializeElementRanges();
    }

    private void Show()
    {
        gameObject.SetActive(true);

        Cursor.visible = true;
        Cursor.lockState = CursorLockMode.Confined;

        // Update keeps working at a time scale of zero because it does not depend on frame time.
        Time.timeScale = 0f;
        _audioService.GameTimeScale.Value = Time.timeScale;

        foreach (var element in _elementsWithWeights)
            element.Key.Show();

        foreach (var obj in _toDisable)
            obj.SetActive(false);
    }

    private void Update()
    {
        Vector2 direction = _inputController.RadialMenuMousePosition - new Vector2(transform.position.x, transform.position.y);

        // The distance is compared in canvas units: with a scale factor of 2, a cursor 100 screen
        // pixels away counts as 50.
        if (GetPixelDistance(direction) < _deselectedMagnitude)
        {
            ClearSelection();
            _selectedElement = null;
            return;
        }

        float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
        // Rotates the angle so that 0 points straight up and values grow counterclockwise: up
        // gives 0, left 90, down 180 and right 270.
        angle = (angle + 90f - 180f + 360f) % 360f;

        _selectedElement = GetElementByAngle(angle);

        ClearSelection();

        if (_selectedElement != null)
            _selectedElement.Key.Select();
    }

    private float GetPixelDistance(Vector2 direction)
    {
        return direction.magnitude / _canvas.scaleFactor;
    }

    private void ClearSelection()
    {
        foreach (var element in _elementsWithWeights)
            element.Key.Deselect();
    }

    private void InitializeElementRanges()
    {
        _elementRanges = new List<ElementRange>();

        float startAngle = 0f;

        float totalWeight = _elementsWithWeights.Sum((x) => x.Value);

        foreach (var elementWithWeight in _elementsWithWeights)
        {
            // Example: weights 1, 1 and 2 give slices of 0–90, 90–180 and 180–360 degrees.
            float angle = 360f * elementWithWeight.Value / totalWeight;

            _elementRanges.Add(new ElementRange()
            {
                ElementIndex = _elementsWithWeights.IndexOf(elementWithWeight),
                StartAngle = startAngle,
                EndAngle = startAngle + angle
            });

            startAngle += angle;
        }
    }

    private SerializedPair<CulturesRadialMenuElement, float> GetElementByAngle(float angle)
    {
        for (int i = 0; i < _elementRanges.Count; i++)
        {
            if (angle >= _elementRanges[i].StartAngle && angle < _elementRanges[i].EndAngle)
                return _elementsWithWeights[_elementRanges[i].ElementIndex];
        }

        // Null is returned only when no slice contains the angle.
        return null;
    }

    private void Hide()
    {
        // A cursor left in the dead zone leaves nothing selected, so closing the menu applies no
        // culture.
        if (_selectedElement != null)
            _selectedElement.Key.ApplyCulture();

        Time.timeScale = 1f;
        _audioService.GameTimeScale.Value = Time.timeScale;

        Cursor.visible = false;
        Cursor.lockState = CursorLockMode.Locked;

        gameObject.SetActive(false);

        foreach (var obj in _toDisable)
            obj.SetActive(true);
    }

    private class ElementRange
    {
        public int ElementIndex;
        public float StartAngle, EndAngle;
    }
}
