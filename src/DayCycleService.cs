using System;

/// <summary>
/// Switches between day and night. The game starts by day.
/// </summary>
public class DayCycleService
{
    public event Action DayStarted;
    public event Action NightStarted;

    public bool IsDay { get; private set; } = true;

    public void StartNight()
    {
        IsDay = false;
        Logger.Log(this, "Night started");
        NightStarted?.Invoke();
    }

    public void StartDay()
    {
        IsDay = true;
        Logger.Log(this, "Day started");
        DayStarted?.Invoke();
    }
}
