/*
 * Builds the game's data config and the prefabs that go to the game installer. CreateGameConfig
 * fills display names and sprites for cultures, resources and tools. It also sets the unlocked
 * cultures and tools and three quotas, each quota element getting culture targets and a fertilizer
 * and seeds reward. GamePrefabs makes the splash, broken-alien, projectile, alien, chicken,
 * HUD-row and culture prefabs, wiring each component from named fields. It returns them with the
 * config as one list that BuildGame extends with scene objects.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;

/// <summary>The game scene's assets: the config with its quotas, and the prefabs.</summary>
public static partial class Scenes
{
    /// <summary>
    /// Indexed by the enum's integer value, so the order must follow CultureType's numbering. There
    /// are six entries, so a culture numbered 6 or above would go out of range when the config is
    /// built.
    /// </summary>
    static readonly string[] CultureNames = { "Морковь", "Томат", "Кукуруза", "Перец", "Гранат", "Картофель" };
    /// <summary>
    /// Indexed the same way by ResourceType's integer value; two entries.
    /// </summary>
    static readonly string[] ResourceNames = { "Удобрение", "Семена" };

    /// <summary>
    /// Makes one boxed (key, value) tuple for each value of the enum TKey, in the order
    /// Enum.GetValues returns them. Every enum member gets an entry, whether or not other code uses
    /// it.
    /// </summary>
    static object[] Pairs<TKey>(Func<TKey, object> value) =>
        Enum.GetValues(typeof(TKey)).Cast<TKey>().Select(k => (object)(k, value(k))).ToArray();

    /// <summary>
    /// Pairs consecutive arguments into (culture, count) tuples. Expect(Carrot, 4, Corn, 2) has
    /// length 4, so it yields two tuples, (Carrot, 4) and (Corn, 2). With an odd length, the
    /// integer halving drops the last argument.
    /// </summary>
    static object[] Expect(params object[] cultureCounts) =>
        Enumerable.Range(0, cultureCounts.Length / 2).Select(i => (object)(cultureCounts[2 * i], cultureCounts[2 * i + 1])).ToArray();

    /// <summary>One quota element's targets and reward.</summary>
    static void Element(QuotaElement e, object[] expected, int fertilizer, int seeds, QuotaExtraReward extra = null)
    {
        Set(e, "Expected", expected);
        // The reward always lists both resources, even at zero, as quota 2's Sub2 does with 0
        // seeds. The extra reward stays null unless a culture or chicken reward is passed.
        Set(e.Reward, "Ingredients", L((ResourceType.Fertilizer, fertilizer), (ResourceType.Seeds, seeds)), "_extraReward", extra);
    }

    public static GameConfig CreateGameConfig()
    {
        // Two extra-reward assets are built once and shared. Corn rewards quota 1's main element,
        // and the same chicken asset serves the Sub1 element of both quota 2 and quota 3.
        var corn = Set(ScriptableObject.CreateInstance<CultureExtraReward>(), "_culture", CultureType.Corn, "Icon", Art<Sprite>("Corn"));
        var chicken = Set(ScriptableObject.CreateInstance<ChickenExtraReward>(), "Icon", Art<Sprite>("Chicken"));
        corn.name = "CultureExtraReward";
        chicken.name = "ChickenExtraReward";

        // Quotas 1 and 3 fill only Main and Sub1 and leave Sub2 as created; quota 2 fills all
        // three. Targets grow along the list; for example, carrots go 3, then 4, then 6.
        var q1 = ScriptableObject.CreateInstance<Quota>();
        Element(q1.Main, Expect(CultureType.Carrot, 3), 2, 1, corn);
        Element(q1.Sub1, Expect(CultureType.Tomato, 2), 1, 1);
        var q2 = ScriptableObject.CreateInstance<Quota>();
        Element(q2.Main, Expect(CultureType.Carrot, 4, CultureType.Corn, 2), 3, 2);
        Element(q2.Sub1, Expect(CultureType.Tomato, 3), 1, 2, chicken);
        Element(q2.Sub2, Expect(CultureType.Corn, 2), 2, 0);
        var q3 = ScriptableObject.CreateInstance<Quota>();
        Element(q3.Main, Expect(CultureType.Corn, 5, CultureType.Tomato, 5), 5, 3);
        Element(q3.Sub1, Expect(CultureType.Carrot, 6), 2, 2, chicken);
        // The quotas are listed in the order q1, q2, q3.
        var quotas = Set(ScriptableObject.CreateInstance<QuotasConfig>(), "Quotas", L(q1, q2, q3));

        var config = ScriptableObject.CreateInstance<GameConfig>();
        config.name = "GameConfig";
        // Each sprite is looked up by the enum member's name, so CultureType.Corn gets the sprite
        // named Corn.
        Set(config.Cultures, "Sprites", Pairs<CultureType>(c => Art<Sprite>(c.ToString())), "Names", Pairs<CultureType>(c => CultureNames[(int)c]));
        Set(config.Resources, "Sprites", Pairs<ResourceType>(r => Art<Sprite>(r.ToString())), "Names", Pairs<ResourceType>(r => ResourceNames[(int)r]));
        // Only carrot and tomato start unlocked, and four of the seven named tools. ToolSprites
        // comes from Pairs and covers every ToolType value, while ToolNames lists seven tools by
        // hand.
        return Set(config,
            "UnlockedCultures", L(CultureType.Carrot, CultureType.Tomato),
            "UnlockedTools", L(ToolType.Shovel, ToolType.Hoe, ToolType.WateringCan, ToolType.Shotgun),
            "FoodCapacity", 20,
            "ToolSprites", Pairs<ToolType>(t => Art<Sprite>(t.ToString())),
            "ToolNames", L((ToolType.Shovel, "Лопата"), (ToolType.Hoe, "Мотыга"), (ToolType.WateringCan, "Лейка"), (ToolType.Shotgun, "Дробовик"),
                (ToolType.Mutagen, "Мутаген"), (ToolType.TomatoGrenade, "Томатная граната"), (ToolType.GarnetGrenade, "Гранатовая граната")),
            "Quotas", quotas);
    }

    /// <summary>
    /// The layer defaults to 0; aliens pass EnemiesLayer and the chicken passes IgnoreRaycastLayer.
    /// </summary>
    static GameObject Prefab(string name, int layer = 0)
    {
        var p = EngineHost.CreatePrefab(name);
        p.layer = layer;
        return p;
    }

    /// <summary>
    /// The enabled flag is false for aliens, whose agent is switched on at the spawn point, and
    /// true for the chicken.
    /// </summary>
    static NavMeshAgent Agent(GameObject go, float speed, bool enabled)
    {
        var a = Add<NavMeshAgent>(go);
        a.speed = speed;
        a.enabled = enabled;
        return a;
    }

    /// <summary>A wave enemy on the Enemies layer: body collider, agent (enabled at its spawn
    /// point), animator, skin renderer with a random material, audio and a splash for hits.</summary>
    static T AlienPrefab<T>(string name, GameObject splash, GameObject broken, float speed, float health, params object[] fields) where T : AlienBase
    {
        var p = Prefab(name, EnemiesLayer);
        Box(p, P(1, 2, 1), P(0, 1, 0));
        var skin = Add<MeshRenderer>(Go("MeshRenderer", p, P(0, 1, 0), layer: EnemiesLayer));
        var materials = L(Mat("AlienGreen"), Mat("AlienPurple"), Mat("AlienBlue"));
        // The renderer starts with the first of the three materials; RandomMaterial receives the
        // whole list together with the renderer.
        skin.material = (Material)materials[0];
        Add<RandomMaterial>(p, "_materials", materials, "_meshRenderer", skin);
        // The agent is added disabled. The settings shared by both alien kinds come first, and the
        // subclass's own fields follow through Set on the returned component.
        var alien = Add<T>(p, "_navMeshAgent", Agent(p, speed, false), "_animator", Add<Animator>(p), "_meshRenderer", skin,
            "_hitMaterial", Mat("_hitMaterial"), "_durationHit", 0.15f, "_sfxSplashAlien", splash, "_audio", Add<AudioSource>(p), "_health", health);
        return Set(alien, fields);
    }

    static GameObject CulturePrefab(CultureType type)
    {
        // The prefab and its materials are named after the culture: Carrot gives a prefab named
        // Carrot with the materials CarrotGrown and CarrotSprout.
        var p = Prefab(type.ToString());
        var grown = Go("GrownVisual", p);
        Add<MeshRenderer>(grown).material = Mat(type + "Grown");
        Add<MeshRenderer>(Go("Sprout", p)).material = Mat(type + "Sprout");
        // Finds the component class by name in Culture's assembly. Every CultureType therefore
        // needs a class named after it plus Culture, as CarrotCulture is for Carrot.
        var component = typeof(Culture).Assembly.GetType(type + "Culture");
        // Carrots yield 3 and every other culture 2; all cultures start with 6 health.
        Set(p.AddComponent(component), "_yield", type == CultureType.Carrot ? 3 : 2, "_health", 6f, "_animator", Add<Animator>(p), "_grownVisual", grown);
        return p;
    }

    /// <summary>A UI prefab with an icon and a text child.</summary>
    static GameObject IconTextPrefab<T>(string name, string icon, string text, params object[] more) where T : Component
    {
        var p = Prefab(name);
        // The icon and text names serve both as the names of the child objects and as the field
        // names on T. Any extra name-value arguments follow them.
        Add<T>(p, new object[] { icon, Img(icon, p), text, Text(text, p) }.Concat(more).ToArray());
        return p;
    }

    /// <summary>GameInstaller's config and prefabs.</summary>
    static object[] GamePrefabs()
    {
        // One splash prefab is shared by both alien kinds.
        var splash = Prefab("SfxSplashAlien");
        Add<MeshRenderer>(splash).material = Mat("Splash");

        var broken = Prefab("AlienBroken");
        // Places four pieces of mass 50 by integer arithmetic. i=1 gives (0.4, 0.4, -0.4), i=2
        // gives (-0.4, 0.8, -0.4), i=3 gives (0.4, 1.2, 0.4) and i=4 gives (-0.4, 1.6, 0.4). x
        // alternates with i % 2, and z switches side once i / 3 reaches 1.
        var pieces = Enumerable.Range(1, 4).Select(i => (object)Add<Rigidbody>(Go("Piece" + i, broken, P(i % 2 * 0.8f - 0.4f, i * 0.4f, i / 3 * 0.8f - 0.4f)), "mass", 50f)).ToArray();
        Add<AlienBroken>(broken, "_rigidbodies", pieces, "_audioSource", Add<AudioSource>(broken), "_boomSound", Clip("_boomSound"));

        var projectile = Prefab("Projectile");
        var rb = Add<Rigidbody>(projectile);
        // Gravity is off, so the projectile does not drop along its flight.
        rb.useGravity = false;
        Sphere(projectile, 0.2f, true);
        // The target layer is given as the layer name Player, not as PlayerLayer's number.
        Add<Projectile>(projectile, "_rb", rb, "_lifetime", 5f, "_layerName", "Player", "_audioClip", Clip("ProjectileHit"));

        var fleeing = AlienPrefab<FleeingAlien>("FleeingAlien", splash, broken, 3.5f, 50f,
            "_runSound", Clip("_runSound"), "_digingSound", Clip("_digingSound"));
        var flying = AlienPrefab<FlyingAlien>("FlyingAlien", splash, broken, 4f, 30f,
            "_projectilePrefab", projectile, "_fireRate", 3f, "_projectileSpeed", 6f, "_minShootDistance", 8f,
            "_flySound", Clip("_flySound"), "_attack1Sound", Clip("_attack1Sound"), "_attack2Sound", Clip("_attack2Sound"), "_attack3Sound", Clip("_attack3Sound"));
        // The spawn point is made on the flying prefab, 1 up and 1 forward, on the enemies layer
        // like the rest of the body.
        Set(flying, "_projectileSpawnPoint", Go("ProjectileSpawnPoint", flying, P(0, 1, 1), layer: EnemiesLayer));
        Sphere(flying, 12f, true);

        var chicken = Prefab("MutatedChicken", IgnoreRaycastLayer);
        var animator = Add<Animator>(chicken);
        // The event arguments 0, 1 and 2 follow the fist, beak and jump order of
        // ChaseFleeingAlienState's triggers, damages and sounds. Each event fires at its own point
        // in its clip: 0.4, 0.3 and 0.6.
        animator.AddEvent("AttackFist", 0.4f, "OnAttack", 0);
        animator.AddEvent("AttackBeak", 0.3f, "OnAttack", 1);
        animator.AddEvent("AttackJump", 0.6f, "OnAttack", 2);
        Box(chicken, P(0.6f, 0.8f, 0.6f), P(0, 0.4f, 0));
        Sphere(chicken, 8f, true);
        // The agent is enabled at once with speed 5. The interval, range, three damages, jump
        // radius and three sounds line up with the parameters of the chase state's constructor.
        Add<MutatedChicken>(chicken, "_navMeshAgent", Agent(chicken, 5f, true), "_animator", animator, "_audio", Add<AudioSource>(chicken),
            "_wanderRadius", 5f, "_peckDuration", 2f, "_attackInterval", 1.2f, "_daySpeed", 1.5f, "_attackRange", 2.5f,
            "_attackFistDamage", 15f, "_attackBeakDamage", 10f, "_attackJumpDamage", 25f, "_jumpAoERadius", 3.5f,
            "_fistAttackSound", Clip("_fistAttackSound"), "_beackAttackSound", Clip("_beackAttackSound"), "_jumpAttackSound", Clip("_jumpAttackSound"));

        // The config and every prefab are returned as one alternating name-value list, with a
        // separate prefab field for each of the six cultures.
        return L("_gameConfig", CreateGameConfig(),
            "_fleeingAlienPrefab", fleeing, "_flyingAlienPrefab", flying, "_alienBrokenPrefab", broken, "_mutatedChickenPrefab", chicken,
            "_countCultureStringViewPrefab", IconTextPrefab<CountCultureStringView>("CountCultureStringView", "_icon", "_count"),
            "_carrotPrefab", CulturePrefab(CultureType.Carrot), "_tomatoPrefab", CulturePrefab(CultureType.Tomato),
            "_cornPrefab", CulturePrefab(CultureType.Corn), "_pepperPrefab", CulturePrefab(CultureType.Pepper),
            "_garnetPrefab", CulturePrefab(CultureType.Garnet), "_potatoPrefab", CulturePrefab(CultureType.Potato));
    }
}
