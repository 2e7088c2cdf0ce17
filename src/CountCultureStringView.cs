/*
 * Shows one culture's icon and carried count in the HUD. The Factory creates the view under a
 * parent, Initialize sets the icon from the config and the first count, and UpdateActual later
 * rewrites only the number.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

/// <summary>
/// HUD row with a culture's icon and the count the player carries.
/// </summary>
public class CountCultureStringView : MonoBehaviour
{
    [SerializeField] private Image _icon;
    [SerializeField] private TMP_Text _count;

    private GameConfig _config;

    [Inject]
    private void Init(GameConfig config)
    {
        _config = config;
    }

    public void Initialize(CultureType culture, int count)
    {
        // If the culture has no entry in the sprite list, the icon's sprite is set to null.
        _icon.sprite = _config.Cultures.Sprites.Find(x => x.Key == culture)?.Value;
        UpdateActual(count);
    }

    public void UpdateActual(int count)
    {
        _count.text = count.ToString();
    }

    public class Factory : PlaceholderFactory<Transform, CountCultureStringView>
    {
        public override CountCultureStringView Create(Transform parent)
        {
            CountCultureStringView view = base.Create(parent);
            // Passing false keeps the prefab's local position and scale under the new parent
            // instead of its world position.
            view.transform.SetParent(parent, false);
            return view;
        }
    }
}
