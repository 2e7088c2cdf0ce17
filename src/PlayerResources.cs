/*
 * Sums counts per resource type, starting from zero for a type not yet held. Unlike
 * PlayerCultures, it accepts zero or negative counts and never removes entries.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Resources earned as quota rewards.
/// </summary>
public class PlayerResources
{
    private readonly Dictionary<ResourceType, int> _ingredients = new();

    public event Action<ResourceType, int> ResourceAdded;

    public IReadOnlyDictionary<ResourceType, int> Ingredients => _ingredients;

    public void Add(ResourceType type, int count)
    {
        _ingredients[type] = _ingredients.GetValueOrDefault(type) + count;

        Logger.Log(this, $"Added {count} {type}, total {_ingredients[type]}");
        ResourceAdded?.Invoke(type, count);
    }
}
