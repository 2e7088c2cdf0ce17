/*
 * Holds the set of unlocked crops and turns a chosen crop type into a new culture object through
 * one factory per crop. Show opens the selection, hooks Hide to the end of the interact input and
 * issues a fresh cancellation token. Hide raises Hidden before cancelling that token, so a culture
 * applied by a Hidden listener reaches Selected subscribers before the token is cancelled.
 */
using System;
using System.Collections.Generic;
using System.Threading;

public class CulturesSelection
{
    private readonly CarrotCulture.Factory _carrotFactory;
    private readonly TomatoCulture.Factory _tomatoFactory;
    private readonly CornCulture.Factory _cornFactory;
    private readonly PepperCulture.Factory _pepperFactory;
    private readonly GarnetCulture.Factory _garnetFactory;
    private readonly PotatoCulture.Factory _potatoFactory;

    private readonly InputController _inputController;
    private CancellationTokenSource _cancellationTokenSource;

    public event Action<CultureType> CultureOpened;
    public event Action<Culture> Selected;
    public event Action Shown;
    public event Action Hidden;

    private readonly List<CultureType> _unlockedCultures;

    /// <summary>
    /// Valid only after Show has run at least once, since the source is created there.
    /// </summary>
    public CancellationToken CancellationToken => _cancellationTokenSource.Token;

    public CulturesSelection(
        GameConfig config,
        InputController inputController,
        CarrotCulture.Factory carrotFactory,
        TomatoCulture.Factory tomatoFactory,
        CornCulture.Factory cornFactory,
        PepperCulture.Factory pepperFactory,
        GarnetCulture.Factory garnetCultureFactory,
        PotatoCulture.Factory potatoCultureFactory)
    {
        // The list is copied, so unlocking crops here leaves the config's list unchanged.
        _unlockedCultures = new List<CultureType>(config.UnlockedCultures);

        _inputController = inputController;

        _carrotFactory = carrotFactory;
        _tomatoFactory = tomatoFactory;
        _cornFactory = cornFactory;
        _pepperFactory = pepperFactory;
        _garnetFactory = garnetCultureFactory;
        _potatoFactory = potatoCultureFactory;
    }

    public void Show()
    {
        _inputController.InteractStopped += Hide;
        // Each opening gets its own source, and Hide cancels the one from the latest Show, so Hide
        // needs a prior Show.
        _cancellationTokenSource = new CancellationTokenSource();
        Shown?.Invoke();
    }

    public void Hide()
    {
        _inputController.InteractStopped -= Hide;
        Hidden?.Invoke();
        _cancellationTokenSource.Cancel();
    }

    public bool UnlockCulture(CultureType cultureType)
    {
        // A crop that is already unlocked returns false and raises no event.
        if (_unlockedCultures.Contains(cultureType))
            return false;

        _unlockedCultures.Add(cultureType);
        CultureOpened?.Invoke(cultureType);

        return true;
    }

    public bool IsUnlocked(CultureType culture)
    {
        return _unlockedCultures.Contains(culture);
    }

    public void Select(CultureType cultureType)
    {
        // Locked crops are ignored and raise no event.
        if (_unlockedCultures.Contains(cultureType) == false)
            return;

        Culture culture = null;

        switch (cultureType)
        {
            case CultureType.Carrot:
                culture = _carrotFactory.Create();
                break;

            case CultureType.Tomato:
                culture = _tomatoFactory.Create();
                break;

            case CultureType.Corn:
                culture = _cornFactory.Create();
                break;

            case CultureType.Pepper:
                culture = _pepperFactory.Create();
                break;

            case CultureType.Garnet:
                culture = _garnetFactory.Create();
                break;

            case CultureType.Potato:
                culture = _potatoFactory.Create();
                break;

            default:
                // For an unlisted type, only the warning is logged and Selected is still raised,
                // carrying null.
                Logger.LogWarning(this, $"Unknown culture type: {cultureType}");
                break;
        }

        Selected?.Invoke(culture);
    }
}
