/*
 * Drives the garden beds end to end through scripted input. It covers unlocking, plowing, planting
 * through the radial culture menu, watering, growing overnight and harvesting, plus the inventory
 * view, culture unlocking and the inputs that leave a bed unchanged. Each test starts a fresh game
 * with Play.Game, feeds key, mouse, wheel and wait commands to Play.Run, and reads the outcome
 * back through Play.Get, Play.Find, Play.Resolve and the text returned by the "show" command. The
 * tool menu keeps its last choice between calls, so the wheel counts given to Take depend on the
 * tool taken before.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class BedTests
{
    /// <summary>
    /// Looks up the Bed component on the object named bed and returns its current state object, so
    /// each assertion checks the state type at that moment.
    /// </summary>
    static IBedState State(string bed) => Play.Get<Bed>(bed).CurrentState;

    /// <summary>Takes a garden tool through the tools menu: the slice up-left, then `wheels`
    /// turns down (Shovel, Hoe, WateringCan; the slice remembers the last one).</summary>
    static void Take(int wheels) =>
        Play.Run(new[] { "key Q down", "mouse 860 640", "wait 0.1" }.Concat(Enumerable.Repeat(new[] { "wheel -1", "wait 0.3" }, wheels).SelectMany(x => x))
            .Concat(new[] { "key Q up", "wait 0.1" }).ToArray());

    /// <summary>Holds E on the aimed plowed bed, moves the pointer, releases.</summary>
    static string Plant(string bed, string pointer) =>
        Play.Run("aim " + bed, "key E down", "wait 0.1", "mouse " + pointer, "wait 0.1", "key E up", "wait 0.1");

    /// <summary>
    /// Pointer positions for the culture menu: over the carrot slice, over the corn slice (still
    /// locked in a new game) and the menu centre.
    /// </summary>
    const string Carrot = "910 626", Corn = "910 453", Centre = "960 540";

    /// <summary>
    /// One bed goes through the whole cycle. Bed1 starts closed and Bed2 raw; the Shovel (Take(0))
    /// opens Bed1 and the Hoe plows both. Holding E opens the culture menu and freezes time, and
    /// releasing over the carrot slice plants it and restores timeScale 1. After a night one
    /// planted bed is left grown, and harvesting it yields 3 carrots and a "+3" popup.
    /// </summary>
    [Fact]
    public void BedIsUnlockedPlowedPlantedWateredGrownAndHarvested()
    {
        Play.Game();
        Assert.IsType<ClosedBedState>(State("Bed1"));
        Assert.IsType<RawBedState>(State("Bed2"));

        Play.Run("aim Bed1");
        Take(0);
        Play.Run("press E");
        Assert.IsType<RawBedState>(State("Bed1"));

        Take(1);
        Play.Run("press E", "aim Bed2", "press E");
        Assert.IsType<PlowedBedState>(State("Bed1"));
        Assert.IsType<PlowedBedState>(State("Bed2"));

        Play.Run("aim Bed1", "key E down", "wait 0.1");
        // While E is held over a plowed bed the menu is open and the game is frozen at timeScale
        // 0.
        Assert.Equal(0f, Time.timeScale);
        Assert.True(Play.Find("CulturesRadialMenu").activeSelf);
        Assert.True(Play.Find("CarrotElement/CultureImage").activeSelf);
        // Corn is still locked, so its slice shows no culture image.
        Assert.False(Play.Find("CornElement/CultureImage").activeSelf);
        Play.Run("mouse " + Carrot, "wait 0.1", "key E up", "wait 0.1");
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(CultureType.Carrot, ((PlantedBedState)State("Bed1")).Culture.Type);
        Assert.Equal("PlantedSound", Play.Get<AudioSource>("Bed1").LastPlayed.name);
        Assert.Contains(Play.Get<Bed>("Bed1"), Play.Resolve<BedService>().GetBedsByState<PlantedBedState>());

        // Two planted beds: the wave stops once one is dug, so the other lives to grow.
        Plant("Bed2", Carrot);
        // The slice still holds the Hoe, so one more wheel turn gives the WateringCan, which
        // waters both beds.
        Take(1);
        Play.Run("aim Bed1", "press E", "aim Bed2", "press E");
        Assert.True(Play.Find("Bed1/PlantedState/Poured").activeSelf);
        Assert.True(Play.Find("Bed2/PlantedState/Poured").activeSelf);

        // Sitting in the chair and waiting 40 seconds runs a full night, so day 2 has begun and
        // exactly one bed is still planted.
        Play.Run("aim RockingChair", "press E", "wait 40");
        Assert.Equal(2, Play.Resolve<DayService>().Day);
        var grown = Play.Resolve<BedService>().GetBedsByState<PlantedBedState>().Single();
        Assert.True(((PlantedBedState)grown.CurrentState).Culture.IsGrown);

        // E is pressed on both beds, but only the grown one is still planted, so a single harvest
        // of 3 carrots follows.
        var shown = Play.Run("aim Bed1", "press E", "aim Bed2", "press E", "wait 0.5", "show");
        Assert.Equal(3, Play.Resolve<PlayerCultures>().Cultures[CultureType.Carrot]);
        Assert.IsType<RawBedState>(grown.CurrentState);
        Assert.Equal("CollectedSound", grown.GetComponent<AudioSource>().LastPlayed.name);
        Assert.Contains("CountText (1500, 300, 0) text \"+3\"", shown);
        Assert.Equal("3", Play.Get<TMPro.TMP_Text>("CountCultureStringView(Clone)/Count").text);
        Assert.Equal("Carrot", Play.Get<UnityEngine.UI.Image>("CountCultureStringView(Clone)/Icon").sprite.name);
    }

    /// <summary>
    /// Tab opens the inventory, which pauses the game and frees the cursor. The cultures tab lists
    /// carrots against a capacity of 20 ("3/20"), and the resources tab lists seeds with a bare
    /// count and no carrots. Both the close button and Escape shut the view and restore timeScale
    /// 1.
    /// </summary>
    [Fact]
    public void InventoryShowsCulturesAgainstCapacityAndResourcesWhilePaused()
    {
        Play.Game();
        Play.Resolve<PlayerCultures>().Add(CultureType.Carrot, 3);
        Play.Resolve<PlayerResources>().Add(ResourceType.Seeds, 2);

        var shown = Play.Run("press Tab", "wait 0.1", "show");
        Assert.Equal(0f, Time.timeScale);
        Assert.True(Cursor.visible);
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
        Assert.Contains("NameText (960, 540, 0) text \"Морковь\"", shown);
        Assert.Contains("CountText (960, 540, 0) text \"3/20\"", shown);
        Assert.Contains("Icon (960, 540, 0) sprite Carrot", shown);

        shown = Play.Run("click ResourcesButton", "wait 0.1", "show");
        Assert.Contains("NameText (960, 540, 0) text \"Семена\"", shown);
        Assert.Contains("CountText (960, 540, 0) text \"2\"", shown);
        Assert.DoesNotContain("Морковь", shown);

        Play.Run("click CloseButton", "wait 0.1");
        Assert.False(Play.Find("InventoryView").activeSelf);
        Assert.Equal(1f, Time.timeScale);

        // Escape also closes the view and hides the cursor again.
        Play.Run("press Tab", "press Escape");
        Assert.False(Play.Find("InventoryView").activeSelf);
        Assert.Equal(1f, Time.timeScale);
        Assert.False(Cursor.visible);
    }

    /// <summary>
    /// Selecting a locked culture raises Selected with nothing. UnlockCulture returns true only the
    /// first time and raises CultureOpened once. After unlocking, the same Select call builds a
    /// CornCulture.
    /// </summary>
    [Fact]
    public void SelectionIgnoresLockedCulturesUnlocksOnceAndBuildsTheSelected()
    {
        Play.Game();
        var selection = Play.Resolve<CulturesSelection>();
        var selected = new System.Collections.Generic.List<Culture>();
        int opened = 0;
        selection.Selected += selected.Add;
        selection.CultureOpened += _ => opened++;

        selection.Select(CultureType.Corn);
        Assert.Empty(selected);
        Assert.True(selection.UnlockCulture(CultureType.Corn));
        Assert.False(selection.UnlockCulture(CultureType.Corn));
        Assert.Equal(1, opened);

        selection.Select(CultureType.Corn);
        Assert.IsType<CornCulture>(Assert.Single(selected));
    }

    /// <summary>
    /// Bed1 stays closed both with the Hoe by day and with the Shovel at night. The 1.2 seconds
    /// after sitting down are enough for the night to start, as the night tests also show.
    /// </summary>
    [Theory]
    [InlineData(false, 1)] // the Hoe on a closed bed
    [InlineData(true, 0)]  // the Shovel at night
    public void ClosedBedIgnoresTheWrongToolAndTheNight(bool night, int wheels)
    {
        Play.Game();
        Take(wheels);
        if (night)
            Play.Run("aim RockingChair", "press E", "wait 1.2");
        Play.Run("aim Bed1", "press E");

        // Checks that the night really came, so the closed bed is refused because of the night and
        // not because of the timing.
        Assert.Equal(!night, Play.Resolve<DayCycleService>().IsDay);
        Assert.IsType<ClosedBedState>(State("Bed1"));
    }

    /// <summary>
    /// With Bed2 plowed, releasing E over the locked corn slice or over the centre plants nothing.
    /// The menu still closes and time resumes.
    /// </summary>
    [Theory]
    [InlineData(Corn)]
    [InlineData(Centre)]
    public void ReleaseOverALockedSliceOrTheCentrePlantsNothing(string pointer)
    {
        Play.Game();
        Take(1);
        Play.Run("aim Bed2", "press E");
        Plant("Bed2", pointer);

        Assert.IsType<PlowedBedState>(State("Bed2"));
        Assert.False(Play.Find("CulturesRadialMenu").activeSelf);
        Assert.Equal(1f, Time.timeScale);
    }
}
