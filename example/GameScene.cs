/*
 * Builds the playable scene in dependency order: each component receives objects created on
 * earlier lines, so moving a block can leave a field without its target. The player's movement and
 * weapons are made before the crosshair that reads them, and the shared tool texts before the
 * radial elements. The scene objects the installer needs are kept in locals until the end, where
 * they join the list from GamePrefabs.
 */
using System.Linq;
using Unity.Cinemachine;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>The chicken's detection trigger sits on the built-in Ignore Raycast layer, so it
    /// does not catch the player's interaction ray.</summary>
    public const int IgnoreRaycastLayer = 2, PlayerLayer = 6, EnemiesLayer = 7, DamageableLayer = 8;

    /// <summary>Scene 1: the garden (beds, chair, quota boxes, stand), the player with camera and
    /// tools, the night (UFOs, spawners), the HUD and menus, the services and the installer.</summary>
    static void BuildGame()
    {
        // A 1-high ground box centred 0.5 down, so its top is at height 0, where the beds, chair,
        // boxes and UFOs stand.
        Box(Go("Ground"), P(100, 1, 100), P(0, -0.5f, 0));
        // The bounds centre (0, 0, 5) with size (14, 0, 8) spans x from -7 to 7 and z from 1 to 9.
        // That covers all four beds at z 5 between x -4.5 and 4.5.
        EngineHost.SetNavMeshArea(3, "Garden", new Bounds(P(0, 0, 5), P(14, 0, 8)));
        // Same point as the player's start; the pause menu and the installer both receive it.
        var safePoint = Go("SafePoint", null, P(0, 1, 0));
        // Both sensitivities start at 1, inside the pause slider's range of 0.1 to 5.
        var input = Add<InputController>(Go("InputController"), "_xSensitivity", 1f, "_ySensitivity", 1f);
        var audio = AudioServiceObject();

        // The player: body, camera with look input, weapon, tool models.
        var player = Go("Player", null, P(0, 1, 0), layer: PlayerLayer);
        var controller = Add<CharacterController>(player);
        // The camera sits 0.6 above the player's origin. The hands, weapon and tool models are its
        // children, so they turn with the view.
        var cam = Go("CinCam", player, P(0, 0.6f, 0), layer: PlayerLayer);
        var cinCam = Add<CinemachineCamera>(cam);
        cinCam.Lens.FieldOfView = 60;
        var panTilt = Add<CinemachinePanTilt>(cam);
        var look = Add<CinemachineInputAxisController>(cam);
        // One input controller entry for each look axis of the pan-tilt component, matched by axis
        // name.
        look.Controllers = new() { new() { Name = "Look Orbit X" }, new() { Name = "Look Orbit Y" } };
        var hands = Go("AnimatorHand", cam, layer: PlayerLayer);
        var handAnimator = Add<Animator>(hands);
        // The shotgun model is made apart from the garden tools because the Shotgun component also
        // needs it and its animator.
        var shotgunModel = Go("Shotgun", hands, P(0.3f, -0.3f, 0.5f), false, PlayerLayer);
        // Only the shovel, hoe and watering can get models here, all inactive and at the same hand
        // offset. The mutagen and grenades get no model and no trigger name.
        var toolModels = new[] { ToolType.Shovel, ToolType.Hoe, ToolType.WateringCan }.Select(t => (object)(t, Go(t.ToString(), hands, P(0.3f, -0.3f, 0.5f), false, PlayerLayer))).ToArray();
        Add<PlayerToolsView>(hands, "_animator", handAnimator, "_idleTriggerName", "Idle",
            "_tools", toolModels.Append((ToolType.Shotgun, shotgunModel)).ToArray(),
            "_toolTriggerNames", L((ToolType.Shovel, "TakeShovel"), (ToolType.Hoe, "TakeHoe"), (ToolType.WateringCan, "TakeWateringCan"), (ToolType.Shotgun, "TakeShotgun")));
        var weapon = Go("WeaponBehaviour", cam, layer: PlayerLayer);
        var shotgun = Add<Shotgun>(weapon, "_shotgun", shotgunModel, "_animator", Add<Animator>(shotgunModel), "_animatorHand", handAnimator,
            "_audioSource", Add<AudioSource>(weapon), "_shootVolume", 1f, "_zoomVolume", 0.5f, "_noAmmoSound", Clip("_noAmmoSound"),
            "_shotSound", Clip("_shotSound"), "_zoomSound", Clip("_zoomSound"), "_unzoomSound", Clip("_unzoomSound"), "_reloadTimeOnePistol", 0.5f);
        // PlayerWeapons gets the camera and pan-tilt, then PlayerMovement gets PlayerWeapons; the
        // crosshair later takes both.
        var weapons = Add<PlayerWeapons>(player, "_weaponBehaviour", shotgun, "_cinemachineCamera", cinCam, "_panTilt", panTilt,
            "_vfxFire", Go("VfxFire", weapon, P(0, 0, 1), false, PlayerLayer));
        var movement = Add<PlayerMovement>(player, "_characterController", controller, "_cinCam", cinCam, "_inputAxisController", look,
            "_playerWeapons", weapons, "_acceleration", 40f, "_defaultSpeed", 5f, "_zoomSpeed", 2.5f, "_sprintMultiplier", 1.6f);
        // Gets the camera object and an interaction distance of 6.
        Add<PlayerInteractions>(player, "_camera", cam, "_distance", 6f);

        // The garden: beds in a row ahead, the chair, the quota boxes and the next-quota stand.
        for (int i = 0; i < 4; i++)
        {
            // x = -4.5 + 3i places the beds at -4.5, -1.5, 1.5 and 4.5, 3 apart along z 5, so
            // 2-wide beds leave gaps of 1.
            var bed = Go("Bed" + (i + 1), null, P(-4.5f + 3 * i, 0, 5));
            Box(bed, P(2, 1, 2), P(0, 0.5f, 0));
            var planted = Go("PlantedState", bed);
            // Only the first bed has an unlock tool, the Shovel; the other beds pass
            // ToolType.None. Poured starts inactive under the planted state.
            Add<Bed>(bed, "_closedState", Go("ClosedState", bed), "_rawState", Go("RawState", bed), "_plowedState", Go("PlowedState", bed),
                "_plantedState", planted, "_poured", Go("Poured", planted, active: false),
                "_unlockTool", i == 0 ? ToolType.Shovel : ToolType.None, "_plowTool", ToolType.Hoe,
                "_audioSource", Add<AudioSource>(bed), "_plantedSound", Clip("_plantedSound"), "_collectedSound", Clip("_collectedSound"));
        }
        var chair = Go("RockingChair", null, P(5, 0, -3));
        Box(chair, P(1, 1.2f, 1), P(0, 0.6f, 0));
        Add<RockingChair>(chair, "_grandpaSleepSound", Clip("_grandpaSleepSound"), "_sleepVolume", 0.8f);
        // One box for each quota element, stepping 2 back along x -5: Main at z -1, Sub1 at z -3
        // and Sub2 at z -5.
        foreach (var (element, z) in new[] { (Quota.Element.Main, -1), (Quota.Element.Sub1, -3), (Quota.Element.Sub2, -5) })
        {
            var box = Go("QuotaBox" + element, null, P(-5, 0, z));
            Box(box, P(1, 1, 1), P(0, 0.5f, 0));
            Add<QuotaBox>(box, "_element", element);
        }
        var stand = Go("NextQuotaStand", null, P(0, 0, -6));
        // The icon prefab has only its image and text children; the stand takes the bare object.
        var iconPrefab = Prefab("CultureIconPrefab");
        Img("_icon", iconPrefab);
        Text("_count", iconPrefab);
        Add<NextQuotaStand>(stand, "_headerText", Text("_headerText", stand), "_iconsParent", Go("IconsParent", stand), "_cultureIconPrefab", iconPrefab);
        // Placed at z 2.5, between the player's start and the beds. The installer also receives
        // it.
        var chickenSpawner = Add<ChickenSpawner>(Go("ChickenSpawner", null, P(0, 0, 2.5f)));

        // The night: UFOs landing behind the garden and the spawners they serve.
        Ufo Ufo(int n, float x, float z)
        {
            // Each call makes a new UFO named by n at ground height, with a 2 start delay and a 3
            // animation time.
            var go = Go("Ufo" + n, null, P(x, 0, z));
            return Add<Ufo>(go, "_animator", Add<Animator>(go), "_timeAnimation", 3f, "_delayStartAnimation", 2f,
                "_audioSource", Add<AudioSource>(go), "_flySound", Clip("UfoFlySound"), "_spawnSound", Clip("_spawnSound"));
        }
        // The two UFOs at x -12 and 12 serve the fleeing spawner, and the one at z 24 serves the
        // flying spawner; all three lie beyond the beds at z 5. The flying spawner's
        // _durationSpawn is 3, against 1.5 for the fleeing one.
        Add<FleeingAlienSpawner>(Go("FleeingAlienSpawner"), "_ufo", L(Ufo(1, -12, 18), Ufo(2, 12, 18)), "_durationSpawn", 1.5f);
        Add<FlyingAlienSpawner>(Go("FlyingAlienSpawner"), "_ufo", L(Ufo(3, 0, 24)), "_durationSpawn", 3f);

        // The HUD and menus, in screen pixels.
        var hud = Add<Canvas>(Go("HUD"));
        // The crosshair, interactable view and menus share the centre point (960, 540). The quota
        // HUD sits to the upper right and the cultures view to the upper left.
        var crosshair = Go("Crosshair", hud, P(960, 540, 0));
        Add<Crosshair>(crosshair, "_crosshairImage", Img("_crosshairImage", crosshair, "_crosshairImage"), "_hitImage", Img("_hitImage", crosshair, "_hitImage"),
            "_holder", Rect("_holder", crosshair, 20, 20), "_playerMovement", movement, "_playerWeapons", weapons,
            "_targetSpeed", 5f, "_resizeMultiplier", 10f, "_aimReduction", 5f, "_hitImageDuration", 0.2f);
        var interactable = Go("InteractableView", hud, P(960, 540, 0));
        // _playerInteractions is given the player object itself. Tool sprites are looked up as the
        // tool's name plus Use, as in ShovelUse, for the four tools held in hand.
        Add<InteractableView>(interactable, "_playerInteractions", player, "_interactableImage", Img("_interactableImage", interactable),
            "_crosshair", Spr("_crosshair"), "_handInteractableSprite", Spr("_handInteractableSprite"),
            "_toolSprites", new[] { ToolType.Shovel, ToolType.Hoe, ToolType.WateringCan, ToolType.Shotgun }.Select(t => (object)(t, Art<Sprite>(t + "Use"))).ToArray());
        var quotaHud = Go("CurrentQuotaHUD", hud, P(1700, 900, 0));
        var rowPrefab = Prefab("QuotaCultureRow");
        Add<QuotaCultureRow>(rowPrefab, "_icon", Img("_icon", rowPrefab), "_progressText", Text("_progressText", rowPrefab));
        // Gets the row prefab, which carries an icon and a progress text, and the parent the rows
        // go under.
        Add<CurrentQuotaHUD>(quotaHud, "_rowsParent", Go("RowsParent", quotaHud), "_rowPrefab", rowPrefab);
        Add<CulturesHolderView>(Go("CulturesHolderView", hud, P(100, 900, 0)));

        var plusPrefab = Prefab("PlusNotification");
        // Alpha 0 makes each plus notification start invisible.
        Add<CanvasGroup>(plusPrefab).alpha = 0;
        Add<PlusNotification>(plusPrefab, "_countText", Text("_countText", plusPrefab), "_icon", Img("_icon", plusPrefab), "_canvasGroup", plusPrefab);
        // Both opened notifications start inactive at the screen centre. UiNotifications holds
        // them together with a 300 by 600 holder for the plus popups.
        var cultureOpened = Go("CultureOpenedNotification", hud, P(960, 540, 0), false);
        Add<CultureOpenedNotification>(cultureOpened, "_icon", Img("_icon", cultureOpened), "_name", Text("_name", cultureOpened), "_applyButton", Btn("_applyButton", cultureOpened));
        var chickenOpened = Go("ChickenOpenedNotification", hud, P(960, 540, 0), false);
        Img("ChickenIcon", chickenOpened, "Chicken");
        Text("Title", chickenOpened, "Новая курица!");
        Add<ChickenOpenedNotification>(chickenOpened, "_applyButton", Btn("_applyButton", chickenOpened));
        var notifications = Go("UiNotifications", hud, P(1500, 300, 0));
        Add<UiNotifications>(notifications, "_plusNotificationPrefab", plusPrefab, "_holder", Rect("_holder", notifications, 300, 600),
            "_cultureOpenedNotification", cultureOpened, "_chickenOpenedNotification", chickenOpened);

        // Both radial menus share this array of the interactable view and the quota HUD.
        var toDisable = L(interactable, quotaHud);
        var toolsMenu = Go("ToolsRadialMenu", hud, P(960, 540, 0), false);
        // The name, counts and scroll widgets are made once, 250 below the menu centre, and shared
        // by every tool element.
        var toolText = Go("ToolText", toolsMenu, P(0, -250, 0));
        var toolName = Text("_toolName", toolText);
        var toolCounts = Text("_toolCounts", toolText);
        var scroll = Img("_scroll", toolText, "_scroll");
        object ToolElement(string name, params ToolType[] tools)
        {
            var go = Go(name, toolsMenu);
            // Each element returns a (component, weight) pair with weight 1, so all four groups
            // weigh the same. The icon starts with the normal sprite.
            return (Add<ToolsRadialMenuElement>(go, "_icon", Img("_icon", go, "_normalSprite"), "_selectedSprite", Spr("_selectedSprite"), "_normalSprite", Spr("_normalSprite"),
                "_toolImage", Img("_toolImage", go), "_secondsToSwitch", 0.2f, "_tools", tools.Cast<object>().ToArray(),
                "_toolName", toolName, "_toolCounts", toolCounts, "_count", Text("_count", go), "_scroll", scroll), 1f);
        }
        Add<ToolsRadialMenu>(toolsMenu, "_canvas", hud, "_deselectedMagnitude", 50f, "_toolText", toolText, "_toDisable", toDisable,
            "_elementsWithWeights", L(ToolElement("GardenTools", ToolType.Shovel, ToolType.Hoe, ToolType.WateringCan), ToolElement("Weapons", ToolType.Shotgun),
                ToolElement("Mutagens", ToolType.Mutagen), ToolElement("Grenades", ToolType.TomatoGrenade, ToolType.GarnetGrenade)));

        var culturesMenu = Go("CulturesRadialMenu", hud, P(960, 540, 0), false);
        object CultureElement(CultureType type)
        {
            var go = Go(type + "Element", culturesMenu);
            // One element for each CultureType value from Enum.GetValues, each showing the sprite
            // named after its culture. A new culture therefore adds a menu entry without changes
            // here.
            return (Add<CulturesRadialMenuElement>(go, "_icon", Img("_icon", go, "_normalSprite"), "_cultureType", type, "_selectedSprite", Spr("_selectedSprite"),
                "_normalSprite", Spr("_normalSprite"), "_cultureImage", Img("_cultureImage", go, type.ToString())), 1f);
        }
        Add<CulturesRadialMenu>(culturesMenu, "_canvas", hud, "_deselectedMagnitude", 50f, "_toDisable", toDisable,
            "_elementsWithWeights", System.Enum.GetValues(typeof(CultureType)).Cast<CultureType>().Select(CultureElement).ToArray());

        var inventory = Go("InventoryView", hud, P(960, 540, 0), false);
        // The inventory and the pause menu each get their own FadeBlur with the same blur of 2 and
        // speed of 4.
        Add<FadeBlur>(Go("FadeBlur", inventory), "_material", Mat("_material"), "_blur", 2f, "_speed", 4f);
        var elementPrefab = Prefab("InventoryElement");
        Add<InventoryElement>(elementPrefab, "_nameText", Text("_nameText", elementPrefab), "_slider", Add<Slider>(Go("Slider", elementPrefab)),
            "_countText", Text("_countText", elementPrefab), "_icon", Img("_icon", elementPrefab));
        Add<InventoryView>(inventory, "_closeButton", Btn("_closeButton", inventory), "_contentFitter", Rect("_contentFitter", inventory, 600, 400),
            "_inventoryElementPrefab", elementPrefab, "_culturesButton", Btn("_culturesButton", inventory), "_resourcesButton", Btn("_resourcesButton", inventory));

        var pause = Go("PauseMenu", hud, P(960, 540, 0), false);
        Add<FadeBlur>(Go("FadeBlur", pause), "_material", Mat("_material"), "_blur", 2f, "_speed", 4f);
        Add<PauseMenu>(pause, "_respawnPlayer", safePoint, "_stuckButton", Btn("_stuckButton", pause), "_continueButton", Btn("_continueButton", pause),
            "_exitButton", Btn("_exitButton", pause));
        var sensitivity = Go("Sensitivity", pause);
        var slider = Add<Slider>(Go("Slider", sensitivity));
        // Sensitivity ranges from 0.1 to 5, around the starting value of 1 set on the input
        // controller.
        slider.minValue = 0.1f;
        slider.maxValue = 5f;
        Add<Sensitivity>(sensitivity, "_slider", slider, "_countSensitivity", Text("_countSensitivity", sensitivity));

        var fade = Go("TimeFadeService", hud);
        var fadeGroup = Add<CanvasGroup>(fade);
        // The time fade and the start fader both begin fully transparent.
        fadeGroup.alpha = 0;
        var timeFade = Add<TimeFadeService>(fade, "_canvasGroup", fadeGroup, "_text", Text("_text", fade));
        var startFader = Go("StartFader", hud);
        Add<CanvasGroup>(startFader).alpha = 0;
        Add<StartFader>(startFader, "_canvasGroup", startFader);

        var ctx = Go("SceneContext");
        // GamePrefabs runs only here, after the scene is built. Its list is followed by the scene
        // objects the installer needs, all in one name-value array.
        Context(Add<GameInstaller>(ctx, GamePrefabs().Concat(L("_inputController", input, "_audioService", audio, "_timeFadeService", timeFade,
            "_chickenSpawner", chickenSpawner, "_safePoint", safePoint)).ToArray()));
    }
}
