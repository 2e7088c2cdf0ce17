/*
 * Fills one inventory row with an icon, a name and a count. One overload shows a capped count with
 * a fill slider. The other shows a bare count and hides the slider.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class InventoryElement : MonoBehaviour
{
    [SerializeField] private TMP_Text _nameText;
    [SerializeField] private Slider _slider;
    [SerializeField] private TMP_Text _countText;
    [SerializeField] private Image _icon;

    public void Initialize(Sprite icon, string itemName, int count, int maxCount)
    {
        _icon.sprite = icon;
        _nameText.text = itemName;
        // The cast makes this a fractional fill, for example 3 of 10 giving 0.3 and the text
        // "3/10".
        _slider.value = (float)count / maxCount;
        _countText.text = $"{count}/{maxCount}";
    }

    public void Initialize(Sprite icon, string itemName, int count)
    {
        // Hides the slider because there is no cap to measure the count against.
        _slider.gameObject.SetActive(false);
        _icon.sprite = icon;
        _nameText.text = itemName;
        _countText.text = $"{count}";
    }
}
