/*
 * Decision state for a fleeing enemy: each tick either picks a random planted bed and raises
 * BedSelected, or raises BedNotSelected when attacks are off or no bed is planted.
 */
using System;

public class IdleFleeingAlienState : IFleeingAlienState
{
    public event Action<Bed> BedSelected;
    public event Action BedNotSelected;
    
    private BedService _bedService;

    /// <summary>
    /// This is System.Random, whose Next(n) returns 0 to n-1, always a valid list index.
    /// </summary>
    private Random _random = new Random();
    
    public IdleFleeingAlienState(BedService bedService)
    {
        _bedService = bedService;
    }
    
    public void Tick()
    {
        // An event is raised on every tick, and FleeingAlien switches state in its handlers, so
        // this state ticks once per visit.
        if (_bedService.CanAttackBeds.CurrentValue && TrySelectRandomBed(out var targetBed))
        {
            BedSelected?.Invoke(targetBed);
        }
        else
        {
            BedNotSelected?.Invoke();
        }
    }
    

    private bool TrySelectRandomBed(out Bed targetBed)
    {
        targetBed = null;
        var beds = _bedService.GetBedsByState<PlantedBedState>();


        if (beds.Count > 0)
        {
            targetBed = beds[_random.Next(beds.Count)];
            return true;
        }
        return false;
    }
}
