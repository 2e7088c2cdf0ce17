using Zenject;

/// <summary>
/// The pepper crop.
/// </summary>
public class PepperCulture : Culture
{
    public override CultureType Type => CultureType.Pepper;

    public class Factory : PlaceholderFactory<PepperCulture>
    {
    }
}
