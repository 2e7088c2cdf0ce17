using Zenject;

/// <summary>
/// The potato crop.
/// </summary>
public class PotatoCulture : Culture
{
    public override CultureType Type => CultureType.Potato;

    public class Factory : PlaceholderFactory<PotatoCulture>
    {
    }
}
