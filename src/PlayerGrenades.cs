using System;
using System.Collections.Generic;

/// <summary>
/// Grenades the player holds per grenade tool. Nothing gains or spends them yet.
/// </summary>
public class PlayerGrenades
{
    private readonly Dictionary<ToolType, int> _grenades = new();

    public event Action<ToolType> Added;
    public event Action<ToolType, int> Used;

    public int Count(ToolType type) => _grenades.GetValueOrDefault(type);
}
