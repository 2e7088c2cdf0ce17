using Zenject;

/// <summary>
/// The carrot crop.
/// </summary>
public class CarrotCulture : Culture
{
    public override CultureType Type => CultureType.Carrot;

    public class Factory : PlaceholderFactory<CarrotCulture>
    {
    }
}
