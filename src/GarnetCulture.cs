using Zenject;

/// <summary>
/// The garnet crop.
/// </summary>
public class GarnetCulture : Culture
{
    public override CultureType Type => CultureType.Garnet;

    public class Factory : PlaceholderFactory<GarnetCulture>
    {
    }
}
