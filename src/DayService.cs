/// <summary>
/// Counts days: 1 on the first day, one more at each day start.
/// </summary>
public class DayService
{
    public int Day { get; private set; } = 1;

    public DayService(DayCycleService dayCycleService)
    {
        dayCycleService.DayStarted += () =>
        {
            Day++;
            Logger.Log(this, $"Day {Day}");
        };
    }
}
