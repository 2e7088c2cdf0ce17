/*
 * Keeps a count per culture type. Add creates or raises an entry and Remove lowers it, deleting it
 * at zero, so every type in Cultures has a positive count.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Harvested cultures the player carries; a culture that runs out is dropped from the list.
/// </summary>
public class PlayerCultures
{
    private readonly Dictionary<CultureType, int> _cultures = new();

    public event Action<CultureType, int> CultureAdded;
    public event Action<CultureType, int> CultureCountChanged;
    public event Action<CultureType> CultureEmpty;

    public IReadOnlyDictionary<CultureType, int> Cultures => _cultures;

    public void Add(CultureType type, int count)
    {
        if (count <= 0)
            return;

        // GetValueOrDefault gives 0 for a type not yet held: adding 3 carrots to none stores 3,
        // and adding 2 more stores 5.
        _cultures[type] = _cultures.GetValueOrDefault(type) + count;

        Logger.Log(this, $"Added {count} {type}, total {_cultures[type]}");
        CultureAdded?.Invoke(type, count);
        CultureCountChanged?.Invoke(type, _cultures[type]);
    }

    public void Remove(CultureType type, int count)
    {
        if (count <= 0 || _cultures.TryGetValue(type, out int current) == false)
            return;

        // The result is clamped at zero, so removing 5 from 3 stores 0 and logs 3 removed.
        int left = Math.Max(current - count, 0);
        _cultures[type] = left;

        Logger.Log(this, $"Removed {current - left} {type}, left {left}");
        CultureCountChanged?.Invoke(type, left);

        if (left > 0)
            return;

        _cultures.Remove(type);
        CultureEmpty?.Invoke(type);
    }
}
