/// <summary>
/// Kinds of wave enemies.
/// </summary>
public enum AlienType
{
    Fleeing,
    Flying
}
