/*
 * Checks the tools radial menu and PlayerTools. Holding Q opens the menu and slows time, the
 * pointer's angle picks a slice, and the wheel cycles the owned tools. Releasing Q takes, swaps or
 * puts away a tool, and the interaction icon follows what is aimed at and held. The selected slice
 * is read from which slice icon shows the selected sprite.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ToolsTests
{
    /// <summary>
    /// The slices come in angle order, each spanning 90° anticlockwise from up.
    /// </summary>
    static readonly string[] Slices = { "GardenTools", "Weapons", "Mutagens", "Grenades" };

    static string Text(string name) => Play.Get<TMP_Text>(name).text;

    static string Sprite(string name) => Play.Get<Image>(name).sprite?.name;

    /// <summary>
    /// Null when no slice is selected, as in the dead zone.
    /// </summary>
    static string SelectedSlice() => Slices.SingleOrDefault(s => Sprite(s + "/Icon") == "SelectedSprite");

    [Fact]
    public void ToolsMenuSlowsTimeCyclesOwnedToolsAndTakesTheOneUnderThePointer()
    {
        Play.Game();
        Play.Run("key Q down", "mouse 960 700", "wait 0.1");

        // While Q is held, time runs at 0.2. The pointer straight up selects GardenTools at its
        // first tool, and the image for unowned mutagens stays hidden.
        Assert.Equal(0.2f, Time.timeScale);
        Assert.Equal("GardenTools", SelectedSlice());
        Assert.Equal("Лопата", Text("ToolName"));
        Assert.Equal("1/3", Text("ToolCounts"));
        Assert.False(Play.Find("Mutagens/ToolImage").activeSelf);

        // Two quick wheel steps advance only one tool; after 0.3 s another step works.
        Play.Run("wheel -1", "wheel -1");
        Assert.Equal("Мотыга", Text("ToolName"));
        Assert.Equal("2/3", Text("ToolCounts"));
        Play.Run("wait 0.3", "wheel -1");
        Assert.Equal("3/3", Text("ToolCounts"));

        // Wheel up goes back to the second tool, the hoe, which releasing Q takes.
        var log = Play.Run("wait 0.3", "wheel 1", "key Q up", "wait 0.1");
        Assert.Contains("[PlayerTools] Tool changed to: Hoe", log);
        Assert.Equal(1f, Time.timeScale);
        Assert.False(Play.Find("ToolsRadialMenu").activeSelf);
        Assert.True(Play.Find("Hoe").activeSelf);
        Assert.Equal("TakeHoe", Play.Get<Animator>("AnimatorHand").LastTrigger);
        Assert.False(Play.Find("CrosshairImage").activeSelf);

        // 800 540 lies exactly 90° left of up, which falls in Weapons.
        Play.Run("key Q down", "mouse 800 540", "wait 0.1", "key Q up", "wait 0.1");
        Assert.True(Play.Find("Shotgun").activeSelf);
        Assert.False(Play.Find("Hoe").activeSelf);
        Assert.True(Play.Find("CrosshairImage").activeSelf);
    }

    [Fact]
    public void InteractionIconShowsHandToolOrCrosshair()
    {
        Play.Game();
        Play.Run("aim RockingChair");
        Assert.Equal("HandInteractableSprite", Sprite("InteractableImage"));

        Play.Run("aim Bed2");
        Assert.Equal("Crosshair", Sprite("InteractableImage"));

        Play.Resolve<PlayerTools>().Take(ToolType.Hoe);
        Play.Run("wait 0.1");
        // With the hoe, a plowable bed shows the hoe icon, while Bed1 still shows the crosshair;
        // once Bed2 is plowed, the hand icon returns.
        Assert.Equal("HoeUse", Sprite("InteractableImage"));

        Play.Run("aim Bed1");
        Assert.Equal("Crosshair", Sprite("InteractableImage"));

        Play.Run("aim Bed2", "press E", "wait 0.1");
        Assert.True(Play.Find("Bed2/PlowedState").activeSelf);
        Assert.Equal("HandInteractableSprite", Sprite("InteractableImage"));
    }

    [Fact]
    public void TakeNeedsAnOwnedToolAndPutOffEmptiesTheHand()
    {
        Play.Game();
        var tools = Play.Resolve<PlayerTools>();
        int changes = 0;
        tools.ToolChanged += _ => changes++;

        Assert.False(tools.Take(ToolType.Mutagen));
        Assert.Null(tools.Tool);
        Assert.True(tools.Take(ToolType.Shovel));
        // Retaking the held shovel still returns true and raises ToolChanged, so changes reaches
        // 2; PutOff raises it a third time.
        Assert.True(tools.Take(ToolType.Shovel));
        Assert.Equal(ToolType.Shovel, tools.Tool);
        Assert.Equal(2, changes);

        tools.PutOff();
        Assert.Null(tools.Tool);
        Assert.Equal(3, changes);
    }

    [Fact]
    public void PickingTheToolInHandPutsItAway()
    {
        Play.Game();
        Play.Resolve<PlayerTools>().Take(ToolType.Shotgun);
        // Choosing the Weapons slice while the shotgun is in hand puts it away instead of taking
        // it again.
        var log = Play.Run("key Q down", "mouse 800 540", "wait 0.1", "key Q up", "wait 0.1");

        Assert.Contains("[PlayerTools] Tool put off", log);
        Assert.Null(Play.Resolve<PlayerTools>().Tool);
        Assert.False(Play.Find("Shotgun").activeSelf);
        Assert.Equal("Idle", Play.Get<Animator>("AnimatorHand").LastTrigger);
        Assert.False(Play.Find("CrosshairImage").activeSelf);
    }

    [Fact]
    public void ASliceWithoutACountLabelShowsItsConsumable()
    {
        Play.Game();
        // With the count label removed by reflection, opening the menu on Mutagens must print no
        // exception and still show the owned mutagen's image.
        typeof(ToolsRadialMenuElement).GetField("_count", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
            .SetValue(Play.Get<ToolsRadialMenuElement>("Mutagens"), null);
        Play.Resolve<PlayerTools>().Add(ToolType.Mutagen);

        Assert.DoesNotContain("Exception", Play.Run("key Q down", "mouse 960 380", "wait 0.1"));
        Assert.True(Play.Find("Mutagens/ToolImage").activeSelf);
    }

    /// <summary>The menu sits at (960, 540) with a dead zone of 50 px; angle 0 points up and
    /// grows anticlockwise, four slices of 90°.</summary>
    [Theory]
    [InlineData(961, 700, "Grenades", null)]
    [InlineData(800, 541, "GardenTools", ToolType.Shovel)]
    [InlineData(800, 539, "Weapons", ToolType.Shotgun)]
    [InlineData(960, 380, "Mutagens", null)]
    [InlineData(990, 570, null, null)]
    public void PointerAngleSelectsTheSlice(float x, float y, string slice, ToolType? taken)
    {
        Play.Game();
        // Relative to (960, 540): (961, 700) is just right of up, a hair under 360°, so Grenades.
        // (800, 541) is just under 90°, so GardenTools, and (800, 539) just over, so Weapons.
        // (960, 380) is exactly 180°, so Mutagens. (990, 570) is about 42 px out, inside the dead
        // zone.
        Play.Run("key Q down", $"mouse {x} {y}", "wait 0.1");
        Assert.Equal(slice, SelectedSlice());
        Assert.Equal(slice is "GardenTools" or "Weapons", Play.Find("ToolText").activeSelf);

        Play.Run("key Q up", "wait 0.1");
        // Releasing Q takes the shovel for GardenTools, the shotgun for Weapons, and nothing for
        // the other cases.
        Assert.Equal(taken, Play.Resolve<PlayerTools>().Tool);
    }
}
