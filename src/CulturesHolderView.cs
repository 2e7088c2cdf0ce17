/*
 * Keeps one row view per culture the player holds. Rows are created on the first count change for
 * a culture and updated on later changes. They are destroyed when the culture runs out. The
 * dictionary maps each culture to its row, so there is at most one row per culture.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenject;

public class CulturesHolderView : MonoBehaviour
{
    private CountCultureStringView.Factory _stringFactory;
    private PlayerCultures _playerCultures;

    [Inject]
    private void Init(CountCultureStringView.Factory stringFactory, PlayerCultures playerCultures)
    {
        _stringFactory = stringFactory;
        _playerCultures = playerCultures;
    }

    private Dictionary<CultureType, CountCultureStringView> _cultures = new Dictionary<CultureType, CountCultureStringView>();

    private void Awake()
    {
        _playerCultures.CultureEmpty += DeleteCulture;
        _playerCultures.CultureCountChanged += ChangedCultureValue;
    }

    private void ChangedCultureValue(CultureType culture, int value)
    {
        // An existing row only gets the new value, and no second view is created.
        if (_cultures.ContainsKey(culture))
        {
            _cultures[culture].UpdateActual(value);
            return;
        }

        // A new row is parented under this object's transform and then filled with the culture and
        // its first value.
        var stringView = _stringFactory.Create(transform);
        _cultures.TryAdd(culture, stringView);
        stringView.Initialize(culture, value);
    }

    private void DeleteCulture(CultureType culture)
    {
        if (_cultures.TryGetValue(culture, out var stringView))
        {
            Destroy(stringView.gameObject);
        }

        // Removing an absent key is harmless, so an empty event for an unshown culture does
        // nothing.
        _cultures.Remove(culture);
    }

    private void OnDestroy()
    {
        _playerCultures.CultureEmpty -= DeleteCulture;
        _playerCultures.CultureCountChanged -= ChangedCultureValue;
    }
}
