using Zenject;

/// <summary>
/// The corn crop.
/// </summary>
public class CornCulture : Culture
{
    public override CultureType Type => CultureType.Corn;

    public class Factory : PlaceholderFactory<CornCulture>
    {
    }
}
