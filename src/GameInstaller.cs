/*
 * Fills the game scene's container. Scene objects assigned in the inspector are bound as they are,
 * plain services are built once by the container, and prefab factories let other code spawn
 * aliens, chickens, labels and crops with injection already done. Last, it resolves PlayerTools
 * right away and adds each unlocked tool from the config, so the player starts with them.
 */
using UnityEngine;
using Zenject;

/// <summary>
/// Binds the game scene's services, scene components, config and factories, then hands the player
/// the starting tools.
/// </summary>
public class GameInstaller : MonoInstaller
{
    [SerializeField] private GameConfig _gameConfig;
    [SerializeField] private InputController _inputController;
    [SerializeField] private AudioService _audioService;
    [SerializeField] private TimeFadeService _timeFadeService;
    [SerializeField] private ChickenSpawner _chickenSpawner;
    [SerializeField] private Transform _safePoint;

    [Header("Prefabs")]
    [SerializeField] private GameObject _fleeingAlienPrefab;
    [SerializeField] private GameObject _flyingAlienPrefab;
    [SerializeField] private GameObject _alienBrokenPrefab;
    [SerializeField] private GameObject _mutatedChickenPrefab;
    [SerializeField] private GameObject _countCultureStringViewPrefab;
    [SerializeField] private GameObject _carrotPrefab;
    [SerializeField] private GameObject _tomatoPrefab;
    [SerializeField] private GameObject _cornPrefab;
    [SerializeField] private GameObject _pepperPrefab;
    [SerializeField] private GameObject _garnetPrefab;
    [SerializeField] private GameObject _potatoPrefab;

    public override void InstallBindings()
    {
        // These bind the exact objects set in the inspector; the container never creates them.
        Container.Bind<GameConfig>().FromInstance(_gameConfig).AsSingle();
        Container.Bind<InputController>().FromInstance(_inputController).AsSingle();
        Container.Bind<AudioService>().FromInstance(_audioService).AsSingle();
        Container.Bind<TimeFadeService>().FromInstance(_timeFadeService).AsSingle();
        Container.Bind<ChickenSpawner>().FromInstance(_chickenSpawner).AsSingle();

        // AsSingle makes one shared instance per service, built when it is first requested, with
        // its constructor parameters filled from these same bindings.
        Container.Bind<DayCycleService>().AsSingle();
        Container.Bind<DayService>().AsSingle();
        Container.Bind<AlienService>().AsSingle();
        Container.Bind<BedService>().AsSingle();
        Container.Bind<PlayerTools>().AsSingle();
        Container.Bind<PlayerCultures>().AsSingle();
        Container.Bind<PlayerResources>().AsSingle();
        Container.Bind<PlayerMutagens>().AsSingle();
        Container.Bind<PlayerGrenades>().AsSingle();
        Container.Bind<CulturesSelection>().AsSingle();
        // WithArguments supplies constructor values the container cannot resolve by itself:
        // QuotaService gets 0, and PlayerReturner gets the safe point's position, read once here.
        Container.Bind<QuotaService>().AsSingle().WithArguments(0);
        Container.Bind<PlayerReturner>().AsSingle().WithArguments(_safePoint.position);
        // NonLazy builds NightService at startup. Without it, the constructor that subscribes to
        // the night and wave events would not run until something resolved the service.
        Container.Bind<NightService>().AsSingle().NonLazy();

        // Each factory instantiates a fresh copy of its prefab and returns the named component
        // from it, with injection done.
        Container.BindFactory<FleeingAlien, FleeingAlien.Factory>().FromComponentInNewPrefab(_fleeingAlienPrefab);
        Container.BindFactory<FlyingAlien, FlyingAlien.Factory>().FromComponentInNewPrefab(_flyingAlienPrefab);
        Container.BindFactory<AlienBroken, AlienBroken.Factory>().FromComponentInNewPrefab(_alienBrokenPrefab);
        Container.BindFactory<MutatedChicken, MutatedChicken.Factory>().FromComponentInNewPrefab(_mutatedChickenPrefab);
        // This factory takes a Transform as its one argument when it creates a label.
        Container.BindFactory<Transform, CountCultureStringView, CountCultureStringView.Factory>().FromComponentInNewPrefab(_countCultureStringViewPrefab);
        Container.BindFactory<CarrotCulture, CarrotCulture.Factory>().FromComponentInNewPrefab(_carrotPrefab);
        Container.BindFactory<TomatoCulture, TomatoCulture.Factory>().FromComponentInNewPrefab(_tomatoPrefab);
        Container.BindFactory<CornCulture, CornCulture.Factory>().FromComponentInNewPrefab(_cornPrefab);
        Container.BindFactory<PepperCulture, PepperCulture.Factory>().FromComponentInNewPrefab(_pepperPrefab);
        Container.BindFactory<GarnetCulture, GarnetCulture.Factory>().FromComponentInNewPrefab(_garnetPrefab);
        Container.BindFactory<PotatoCulture, PotatoCulture.Factory>().FromComponentInNewPrefab(_potatoPrefab);

        var tools = Container.Resolve<PlayerTools>();
        foreach (var tool in _gameConfig.UnlockedTools)
            tools.Add(tool);
    }
}
