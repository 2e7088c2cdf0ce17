/// <summary>
/// Resources paid out as quota rewards.
/// </summary>
public enum ResourceType
{
    Fertilizer,
    Seeds
}
