/*
 * Chooses the cursor sprite every frame from the player's interaction state. A nearby interactable
 * shows the hand sprite. Failing that, a usable tool other than Default shows that tool's sprite.
 * Otherwise the plain crosshair is shown.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class InteractableView : MonoBehaviour
{
    [SerializeField] private PlayerInteractions _playerInteractions;
    [SerializeField] private Image _interactableImage;
    [SerializeField] private Sprite _crosshair;
    [SerializeField] private Sprite _handInteractableSprite;
    [SerializeField] private List<SerializedPair<ToolType, Sprite>> _toolSprites;

    private void Update()
    {
        // Reset first, so the crosshair is the fallback whenever neither check below applies.
        _interactableImage.sprite = _crosshair;
        //Проверяем объекты для взаимодействия
        if (_playerInteractions.IsInteractableFound)
        {
            _interactableImage.sprite = _handInteractableSprite;
            return;
        }

        //Проверяем инструмент для взаимодействия
        if (_playerInteractions.UsableTool != ToolType.Default)
        {
            // Uses the sprite of the first pair whose key matches the usable tool.
            _interactableImage.sprite = _toolSprites.Find(x => x.Key == _playerInteractions.UsableTool).Value;
        }
    }
}
