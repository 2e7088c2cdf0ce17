/*
 * Spawns fleeing enemies through their Zenject factory, sized by the current wave's fleeing count.
 */
using Zenject;

public class FleeingAlienSpawner : AlienSpawner<FleeingAlien>
{
    [Inject]
    public void InitFactory(FleeingAlien.Factory alienFactory)
    {
        _alienFactory = alienFactory;
    }
    protected override int GetCountAliens() => _alienService.CountFleeingAlienInWave;
}
