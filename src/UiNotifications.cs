/*
 * Turns gameplay events into on-screen notices. Gains of cultures, resources, mutagens and
 * grenades each spawn a plus notification under the holder, with the item's config sprite and
 * amount. A culture being opened and a chicken spawning show their own notifications.
 * Subscriptions are made in Start, after injection has supplied the sources.
 */
using UnityEngine;
using Zenject;

public class UiNotifications : MonoBehaviour
{
    [SerializeField] private PlusNotification _plusNotificationPrefab;
    [SerializeField] private RectTransform _holder;
    [SerializeField] private CultureOpenedNotification _cultureOpenedNotification;
    [SerializeField] private ChickenOpenedNotification _chickenOpenedNotification;

    private PlayerCultures _cultures;
    private PlayerResources _resources;
    private PlayerMutagens _mutagens;
    private PlayerGrenades _grenades;
    private CulturesSelection _culturesSelection;
    private ChickenSpawner _chickenSpawner;
    private GameConfig _config;

    [Inject]
    private void Initialize(
        PlayerCultures cultures,
        PlayerResources resources,
        PlayerMutagens mutagens,
        PlayerGrenades grenades,
        CulturesSelection culturesSelection,
        ChickenSpawner chickenSpawner,
        GameConfig config
        )
    {
        _cultures = cultures;
        _resources = resources;
        _mutagens = mutagens;
        _grenades = grenades;
        _culturesSelection = culturesSelection;
        _chickenSpawner = chickenSpawner;
        _config = config;
    }

    private void Start()
    {
        _cultures.CultureAdded += OnCulture;
        _resources.ResourceAdded += OnResource;
        _mutagens.Added += OnMutagen;
        _grenades.Added += OnGrenade;

        _culturesSelection.CultureOpened += OnCultureOpened;
        _chickenSpawner.Spawned += OnChickenOpened;
    }

    private void OnCulture(CultureType type, int count)
    {
        // Sprites are found by matching the type key in the config's pair list.
        var sprite = _config.Cultures.Sprites.Find(x => x.Key == type).Value;
        CreatePlusNotification(sprite, count);
    }

    private void OnResource(ResourceType type, int count)
    {
        var sprite = _config.Resources.Sprites.Find(x => x.Key == type).Value;
        CreatePlusNotification(sprite, count);
    }

    private void OnMutagen()
    {
        var sprite = _config.ToolSprites.Find(x => x.Key == ToolType.Mutagen).Value;
        // Mutagen and grenade events carry no amount, so each shows +1.
        CreatePlusNotification(sprite, 1);
    }
    
    private void OnGrenade(ToolType type)
    {
        // The grenade event passes its ToolType, which keys the shared tool sprite list.
        var sprite = _config.ToolSprites.Find(x => x.Key == type).Value;
        CreatePlusNotification(sprite, 1);
    }

    private void OnCultureOpened(CultureType type)
    {
        var sprite = _config.Cultures.Sprites.Find(x => x.Key == type).Value;
        // Sprite and name come from separate config lists keyed by the same culture type.
        var name = _config.Cultures.Names.Find(x => x.Key == type).Value;
        _cultureOpenedNotification.Show(sprite, name);
    }

    private void OnChickenOpened()
    {
        _chickenOpenedNotification.Show();
    }
    
    private void CreatePlusNotification(Sprite sprite, int count)
    {
        // A new notification is created for each event under the holder, so simultaneous gains
        // show as separate entries.
        var notification = Instantiate(_plusNotificationPrefab, _holder);
        notification.Initialize(sprite, count);
    }
}
