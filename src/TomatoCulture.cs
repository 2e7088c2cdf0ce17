using Zenject;

/// <summary>
/// The tomato crop.
/// </summary>
public class TomatoCulture : Culture
{
    public override CultureType Type => CultureType.Tomato;

    public class Factory : PlaceholderFactory<TomatoCulture>
    {
    }
}
