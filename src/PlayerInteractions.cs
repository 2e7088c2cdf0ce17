using Cysharp.Threading.Tasks;
using UnityEngine;
using Zenject;

/// <summary>
/// Finds the interactable in front of the camera each frame; the interact input interacts with it,
/// or uses the tool in hand on it when that is the tool it needs.
/// </summary>
public class PlayerInteractions : MonoBehaviour
{
    [SerializeField] private Transform _camera;
    [SerializeField] private float _distance;

    private InputController _inputController;
    private PlayerTools _playerTools;
    private IInteractable _interactable;

    public bool IsInteractableFound => _interactable != null && _interactable.IsInteractable;

    /// <summary>
    /// The tool the found object needs when it is usable and in hand, else Default.
    /// </summary>
    public ToolType UsableTool =>
        _interactable != null && _interactable.IsUsable && _playerTools.Tool == _interactable.UseTool
            ? _interactable.UseTool
            : ToolType.Default;

    [Inject]
    private void Init(InputController inputController, PlayerTools playerTools)
    {
        _inputController = inputController;
        _playerTools = playerTools;
        _inputController.InteractPressed += OnInteractPressed;
    }

    private void Update()
    {
        _interactable = null;

        if (Physics.Raycast(_camera.position, _camera.forward, out RaycastHit hit, _distance))
            _interactable = hit.collider.GetComponentInParent<IInteractable>();
    }

    private void OnInteractPressed()
    {
        if (IsInteractableFound)
        {
            _interactable.Interact().Forget();
            return;
        }

        ToolType tool = UsableTool;

        if (tool != ToolType.Default)
            _interactable.Use(tool).Forget();
    }

    private void OnDestroy()
    {
        _inputController.InteractPressed -= OnInteractPressed;
    }
}
