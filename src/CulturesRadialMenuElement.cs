/*
 * One crop slice of the radial menu. It swaps between selected and normal sprites as the menu
 * highlights it, shows its crop image only when the crop is unlocked, and forwards its crop to
 * CulturesSelection when applied.
 */
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class CulturesRadialMenuElement : MonoBehaviour
{
    [SerializeField] private Image _icon;
    [SerializeField] private CultureType _cultureType;
    [SerializeField] private Sprite _selectedSprite;
    [SerializeField] private Sprite _normalSprite;
    [SerializeField] private Image _cultureImage;

    private CulturesSelection _culturesSelection;
    private bool _isUnlocked;

    [Inject]
    private void Initialize(CulturesSelection culturesSelection)
    {
        _culturesSelection = culturesSelection;
    }

    private void Awake()
    {
        if (_icon == null)
            _icon = GetComponent<Image>();
    }

    public void Show()
    {
        // Unlock status is sampled on each opening and reused by ApplyCulture, so a locked slice
        // can be highlighted but never applied.
        _isUnlocked = _culturesSelection.IsUnlocked(_cultureType);

        _cultureImage.gameObject.SetActive(_isUnlocked);
    }

    public void Select()
    {
        _icon.sprite = _selectedSprite;
    }

    public void Deselect()
    {
        _icon.sprite = _normalSprite;
    }

    public void ApplyCulture()
    {
        if (_isUnlocked == false)
            return;

        _culturesSelection.Select(_cultureType);
    }
}
