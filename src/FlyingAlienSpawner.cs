/*
 * Spawns flying enemies through their Zenject factory, sized by the current wave's flying count.
 */
using Zenject;

public class FlyingAlienSpawner : AlienSpawner<FlyingAlien>
{
    [Inject]
    public void InitFactory(FlyingAlien.Factory alienFactory)
    {
        _alienFactory = alienFactory;
    }
    
    protected override int GetCountAliens() => _alienService.CountFlyingAlienInWave;
}
