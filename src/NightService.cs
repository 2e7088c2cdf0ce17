/// <summary>
/// Ends the night: when the wave is over, or at once when the night starts without a wave. The
/// screen fades to "День" and the day starts behind it.
/// </summary>
public class NightService
{
    private readonly DayCycleService _dayCycleService;
    private readonly AlienService _alienService;
    private readonly TimeFadeService _fadeService;

    /// <summary>
    /// AlienService is made first (it is a dependency), so it hears NightStarted first and the
    /// wave has already started when OnNightStarted checks it.
    /// </summary>
    public NightService(DayCycleService dayCycleService, AlienService alienService, TimeFadeService fadeService)
    {
        _dayCycleService = dayCycleService;
        _alienService = alienService;
        _fadeService = fadeService;
        _dayCycleService.NightStarted += OnNightStarted;
        _alienService.WaveOver += EndNight;
    }

    private void OnNightStarted()
    {
        if (_alienService.WaveActive == false)
        {
            EndNight();
        }
    }

    private void EndNight()
    {
        if (_dayCycleService.IsDay)
        {
            return;
        }
        Logger.Log(this, "Night over");
        _fadeService.Fade("День", _dayCycleService.StartDay);
    }
}
