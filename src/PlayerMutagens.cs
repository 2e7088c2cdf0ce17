using System;

/// <summary>
/// Mutagen doses the player holds. Nothing gains or spends them yet.
/// </summary>
public class PlayerMutagens
{
    public event Action Added;
    public event Action<int> Used;

    public int Count { get; private set; }
}
