/// <summary>
/// Crops that can be planted in a bed.
/// </summary>
public enum CultureType
{
    Carrot,
    Tomato,
    Corn,
    Pepper,
    Garnet,
    Potato
}
