/*
 * Inventory window with a cultures tab and a resources tab. Opening it through the input
 * controller pauses game time, switches input to UI and tells the audio service the new time
 * scale. Closing it with the button or the back input reverses all three. Each tab switch destroys
 * the old elements and creates one element per entry. Cultures are shown against the food
 * capacity, and resources are shown as plain counts.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class InventoryView : MonoBehaviour
{
    [SerializeField] private Button _closeButton;
    [SerializeField] private RectTransform _contentFitter;
    [SerializeField] private InventoryElement _inventoryElementPrefab;
    [SerializeField] private Button _culturesButton;
    [SerializeField] private Button _resourcesButton;    
    private PlayerCultures _playerCultures;
    private PlayerResources _playerResources;
    private GameConfig _gameConfig;
    private InputController _inputController;
    private AudioService _audioService;
    private readonly List<InventoryElement> _inventoryElements = new List<InventoryElement>();

    [Inject]
    private void Initialize(PlayerCultures cultures,
        PlayerResources playerResources, GameConfig gameConfig, InputController inputController, AudioService audioService)
    {
        _playerCultures = cultures;
        _playerResources = playerResources;
        _gameConfig = gameConfig;
        _inputController = inputController;
        // Subscribes at injection time so the open input works even while this object starts
        // inactive.
        _inputController.OpenInventory += Show;
        _audioService = audioService;
    }

    private void Start()
    {
        _closeButton.onClick.AddListener(Hide);
        _culturesButton.onClick.AddListener(OpenCultures);
        _resourcesButton.onClick.AddListener(OpenResources);
    }

    private void OnEnable()
    {
        // Runs every time Show activates the object, so the window always opens on the cultures
        // tab.
        OpenCultures();
    }

    private void Show()
    {
        gameObject.SetActive(true);
        // BackPressed is subscribed only while the window is open and removed again in Hide.
        _inputController.BackPressed += Hide;
        _inputController.SwitchToUi();
        Time.timeScale = 0;
        _audioService.GameTimeScale.Value = Time.timeScale;
    }

    private void Hide()
    {
        gameObject.SetActive(false);
        _inputController.BackPressed -= Hide;
        _inputController.SwitchToGameplay();
        Time.timeScale = 1;
        _audioService.GameTimeScale.Value = Time.timeScale;
    }

    private void OpenCultures()
    {
        ClearElements();

        foreach (var pair in _playerCultures.Cultures)
        {
            var element = Instantiate(_inventoryElementPrefab, _contentFitter);
            element.Initialize(
                _gameConfig.Cultures.Sprites.Find(x => x.Key == pair.Key).Value,
                _gameConfig.Cultures.Names.Find(x => x.Key == pair.Key).Value,
                pair.Value,
                _gameConfig.FoodCapacity);
            _inventoryElements.Add(element);
        }
    }

    private void OpenResources()
    {
        ClearElements();
        foreach (var pair in _playerResources.Ingredients)
        {
            var element = Instantiate(_inventoryElementPrefab, _contentFitter);
            element.Initialize(
                _gameConfig.Resources.Sprites.Find(x => x.Key == pair.Key).Value,
                _gameConfig.Resources.Names.Find(x => x.Key == pair.Key).Value,
                pair.Value
            );
            _inventoryElements.Add(element);
        }
    }

    /// <summary>
    /// Destroyed elements are dropped from the list so the next tab starts empty.
    /// </summary>
    private void ClearElements()
    {
        foreach (var el in _inventoryElements)
        {
            Destroy(el.gameObject);
        }

        _inventoryElements.Clear();
    }
}
