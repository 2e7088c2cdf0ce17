/*
 * Keeps the list of beds and decides whether aliens may attack them at night. It records how many
 * beds were planted when night began. CanAttackBeds stays true while the current planted count is
 * above 60% of that figure. The count is refreshed whenever a bed raises UpdatePlantedStateBeds.
 */
using R3;
using System;
using System.Collections.Generic;
using System.Linq;

public class BedService
{
    private readonly List<Bed> _beds = new ();

    private readonly ReactiveProperty<int> _countPlantedBeds = new (0);
    private readonly ReactiveProperty<bool> _canAttackBeds = new (false);

    private float _procentSaveBed = 0.6f;

    private DayCycleService _dayCycle;
    private int _countPlantedBedsOnStartNight;

    public ReadOnlyReactiveProperty<bool> CanAttackBeds => _canAttackBeds;
    public List<Bed> Beds => _beds;

    public BedService(DayCycleService dayCycleService)
    {
        _dayCycle = dayCycleService;

        _dayCycle.NightStarted += NightStarted;
        _dayCycle.NightStarted += BlockBeds;
        _dayCycle.DayStarted += UnblockBeds;

        // Example: 5 beds planted at nightfall give a threshold of 3, so 4 planted beds yield true
        // and 3 yield false. A baseline of zero always yields false.
        _countPlantedBeds
            .Select(currentCount => (_countPlantedBedsOnStartNight == 0) ? false : (currentCount > (_countPlantedBedsOnStartNight * _procentSaveBed)))
            .Subscribe(value => _canAttackBeds.Value = value);
    }

    public void AddBed(Bed bed)
    {
        _beds.Add(bed);

        bed.UpdatePlantedStateBeds += UpdatePlantedBeds;
    }

    public List<Bed> GetBedsByState<T>() where T : IBedState
    {
        return _beds.Where((Bed bed) => bed.CurrentState is T).ToList();
    }

    private void NightStarted()
    {
        // The value is recomputed here too, because the pipeline above reacts only to changes in
        // the planted count, not to a new baseline.
        _countPlantedBedsOnStartNight = GetBedsByState<PlantedBedState>().Count;

        if (_countPlantedBedsOnStartNight == 0)
        {
            _canAttackBeds.Value = false;
            return;
        }

        _canAttackBeds.Value = _countPlantedBeds.CurrentValue > (_countPlantedBedsOnStartNight * _procentSaveBed);
    }

    private void BlockBeds()
    {   
    }

    private void UnblockBeds()
    {
    }

    private void UpdatePlantedBeds()
    {
        _countPlantedBeds.Value = GetBedsByState<PlantedBedState>().Count;
    }
}
