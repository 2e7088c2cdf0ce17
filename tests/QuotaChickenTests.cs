/*
 * Plays through quota deliveries, the rewards they pay and the mutated chicken they bring, using
 * typed commands on a fresh game and direct calls into resolved services. The helpers add cultures
 * straight into PlayerCultures, deliver by aiming at a box and pressing E, read the TMP texts
 * under a named object, and step the engine until a condition holds. All tests share one static
 * engine, so each starts with Play.Game to reset it. Within a test the order of steps matters,
 * since each delivery changes both the current quota and the player's stock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.AI;
using Xunit;

public class QuotaChickenTests
{
    /// <summary>
    /// Leading text of the next-quota stand; the needed amounts follow it, as in "4 4 3".
    /// </summary>
    const string Next = "СЛЕДУЮЩАЯ КВОТА ПОТРЕБУЕТ ";

    // The hoe from the tools menu, then plow the bed and plant the culture under the pointer.
    static string[] Plant(string bed, string pointer) => new[] { "key Q down", "mouse 889 611", "wait 0.1", "wheel -1", "key Q up",
        "wait 0.1", "aim " + bed, "press E", "key E down", "wait 0.1", "mouse " + pointer, "wait 0.1", "key E up", "wait 0.1" };

    // Back to (0, -3), in reach of the three boxes and the chair.
    static readonly string[] ToBoxes = { "aim NextQuotaStand", "key W down", "wait 0.6", "key W up", "wait 0.3" };

    /// <summary>
    /// Each suffix becomes an aim at QuotaBox plus that suffix and a press of E, all run in one
    /// batch, so Deliver("Main", "Sub1") hands cultures in at two boxes in turn.
    /// </summary>
    static void Deliver(params string[] boxes) => Play.Run(boxes.SelectMany(b => new[] { "aim QuotaBox" + b, "press E" }).ToArray());

    /// <summary>
    /// Adds counts by CultureType index, with 0 as Carrot and 1 as Tomato as the assertions below
    /// show, and returns the live PlayerCultures so callers can watch its stock change.
    /// </summary>
    static PlayerCultures Give(params int[] counts)
    {
        var cultures = Play.Resolve<PlayerCultures>();
        for (int i = 0; i < counts.Length; i++)
            cultures.Add((CultureType)i, counts[i]);
        return cultures;
    }

    /// <summary>
    /// Joins every TMP text under the object with spaces, so the quota rows read as "0/3 0/2".
    /// </summary>
    static string Texts(string name) => string.Join(" ", Play.Find(name).GetComponentsInChildren<TMP_Text>().Select(t => t.text));

    /// <summary>
    /// Steps one frame at a time until done holds or about that many seconds of frame time pass.
    /// done is checked again at the end, so a condition met on the last step still counts, and one
    /// already true takes no step at all.
    /// </summary>
    static bool Until(Func<bool> done, float seconds)
    {
        for (float t = 0; t < seconds && !done(); t += EngineHost.FrameTime)
            EngineHost.Step();
        return done();
    }

    [Fact]
    public void DeliveriesFillTheQuotaPayRewardsAndMoveToTheNext()
    {
        Play.Game();
        // The first quota's Main needs 3 carrots and Sub1 needs 2 of something; Give(5, 1) lets
        // Main take 3 carrots and Sub1 one tomato, leaving only the "1/2" row.
        Assert.Equal("0/3 0/2", Texts("RowsParent"));
        // held is the same collection that is read again later, so it reflects every later
        // delivery; an entry drained to zero no longer appears, which is why 5 - 3 leaves just
        // "[Carrot, 2]".
        var held = Give(5, 1).Cultures;
        Deliver("Main", "Sub1");
        Assert.Equal("1/2", Texts("RowsParent"));
        Assert.Equal("[Carrot, 2]", string.Join(" ", held));

        Give(0, 3);
        // E still aims at the Sub1 box, whose last tomato completes the quota. The reward view
        // pauses time and shows a name and a "+2" fertilizer icon, and 3 - 1 = 2 tomatoes stay in
        // stock.
        var shown = Play.Run("press E", "show");
        Assert.Contains("timeScale 0", shown);
        Assert.Contains("Name (960, 540, 0) text \"Кукуруза\"", shown);
        Assert.Contains("text \"+2\"\n        Icon (1500, 300, 0) sprite Fertilizer", shown);
        Assert.Equal("[Carrot, 2] [Tomato, 2]", string.Join(" ", held));
        Assert.Equal("0/4 0/4 0/3", Texts("RowsParent"));

        Play.Run("press Escape");
        Assert.Equal(1f, Time.timeScale);
        // Before the night the stand lists 4 4 3; after the chair's night and 3 s it lists 5 5 6,
        // the rows that appear at the end of this test.
        Assert.Equal(Next + "4 4 3", Texts("NextQuotaStand"));
        Play.Run("aim RockingChair", "press E", "wait 3");
        Assert.Equal(Next + "5 5 6", Texts("NextQuotaStand"));
        Play.Run(Plant("Bed2", "910 453"));
        Assert.Single(Play.Find("Bed2").GetComponentsInChildren<CornCulture>());

        Play.Run(ToBoxes);
        Give(2, 1, 4);
        // Give(2, 1, 4) on top of the 2 carrots and 2 tomatoes left makes 4, 3 and 4, exactly the
        // 4 4 3 quota. Meeting it pauses time for the chicken notification until its apply button
        // is clicked.
        Deliver("Main", "Sub1", "Sub2");
        Assert.Equal(0f, Time.timeScale);
        Play.Run("click ChickenOpenedNotification/ApplyButton", "wait 0.1");
        Assert.Equal(1f, Time.timeScale);
        // Applying spawns the chicken, and the third quota's rows take over the HUD.
        Assert.NotNull(Play.Find("MutatedChicken(Clone)"));
        Assert.Equal("0/5 0/5 0/6", Texts("RowsParent"));
    }

    [Fact]
    public void ChickenWandersAndPecksByDayAndFightsFleeingAliensAtNight()
    {
        Play.Game();
        Play.Run(Plant("Bed2", "910 627"));
        Play.Run(ToBoxes);
        // 7, 5 and 4 cover both quotas: 3 carrots and 2 tomatoes for the first, then 4, 3 and 4
        // for the second. Escape closes each pause, and the second one is closed without pressing
        // apply.
        Give(7, 5, 4);
        Deliver("Main", "Sub1");
        Play.Run("press Escape");
        Deliver("Main", "Sub1", "Sub2");
        Play.Run("press Escape");

        var chicken = Play.Get<MutatedChicken>("MutatedChicken(Clone)");
        var agent = chicken.GetComponent<NavMeshAgent>();
        var animator = chicken.GetComponent<Animator>();
        var spawn = chicken.transform.position;
        Play.Run("wait 2.5");
        // For its first seconds the chicken idles at its spawn point with agent speed 1.5.
        Assert.Equal(("Idle", spawn, 1.5f), (animator.LastTrigger, chicken.transform.position, agent.speed));
        // By day it walks to a point between 0.1 and 5 m away, pecks there, and stays put for at
        // least 1.5 s.
        Assert.True(Until(() => animator.LastTrigger == "Peck", 10));
        var pecked = chicken.transform.position;
        Assert.InRange(Vector3.Distance(spawn, pecked), 0.1f, 5f);
        Play.Run("wait 1.5");
        Assert.Equal(pecked, chicken.transform.position);

        Play.Run("aim RockingChair", "press E");
        // The chair's night raises the agent speed to 5 within 3 s.
        Assert.True(Until(() => agent.speed == 5f, 3));
        var seen = new HashSet<string>();
        Assert.True(Until(() =>
        {
            // Each frame until day, the set gathers trigger-and-sound pairs, "chase" while aliens
            // are tracked, "then" plus the trigger seen after a chase, and "kill" once a broken
            // alien exists. The empty strings added otherwise play no part in the superset check.
            seen.Add(animator.LastTrigger + " " + chicken.GetComponent<AudioSource>().LastPlayed?.name);
            seen.Add(chicken.Aliens.Count > 0 ? "chase" : seen.Contains("chase") ? "then " + animator.LastTrigger : "");
            seen.Add(EngineHost.SceneObjects.Any(g => g != null && g.name == "AlienBroken(Clone)") ? "kill" : "");
            return Play.Resolve<DayCycleService>().IsDay;
        }, 40));
        Assert.Superset(new HashSet<string> { "kill", "AttackFist FistAttackSound", "AttackBeak BeackAttackSound", "AttackJump JumpAttackSound", "then Walk" }, seen);

        // By day again, a walk that ends a few millionths short of its point still arrives: it pecks there and walks on.
        Assert.True(Until(() => animator.LastTrigger == "Walk", 4));
        var point = agent.destination;
        chicken.transform.position = point + new Vector3(3e-6f, 0, 0);
        Assert.True(Until(() => animator.LastTrigger == "Peck", 0.1f));
        Assert.True(Until(() => animator.LastTrigger == "Walk", 2.1f));
        Assert.True(Vector3.Distance(point, agent.destination) > 0.1f);
    }

    [Theory]
    [InlineData(CultureType.Carrot, 2, 5, 1, true)]
    [InlineData(CultureType.Carrot, 3, 4, 0, true)]
    [InlineData(CultureType.Tomato, 0, 2, 0, false)]
    [InlineData(CultureType.Carrot, 4, 2, 0, true)]
    public void FillAcceptsWhatThePartStillNeeds(CultureType culture, int before, int delivered, int accepted, bool reached)
    {
        Play.Game();
        // Main of the first quota needs 3 carrots. With 2 already in, 5 are offered and 1 is
        // accepted; with 3 or 4 already in, none is accepted; a culture it doesn't need is refused
        // and leaves it unreached.
        var main = Play.Resolve<QuotaService>().CurrentQuota.Main;
        main.Fill(CultureType.Carrot, before);
        Assert.Equal(accepted, main.Fill(culture, delivered));
        Assert.Equal(reached, main.IsReached);
    }

    [Fact]
    public void QuotasAdvanceOnceEveryFilledPartIsMetAndEndAfterTheLast()
    {
        Play.Game();
        var quotas = Play.Resolve<QuotaService>();
        var config = Play.Resolve<GameConfig>().Quotas.Quotas;
        // The first quota has no Sub2 need, so all three carrots offered there are refused.
        Assert.Equal(0, quotas.AddCulture(Quota.Element.Sub2, CultureType.Carrot, 3));
        for (int n = 0; n < 3; n++)
        {
            var quota = quotas.CurrentQuota;
            // Each round's CurrentQuota must match config entry n and start with Main empty; it is
            // then completed by feeding each part exactly what it expects.
            Assert.Equal(config[n].ToString(), quota.ToString());
            Assert.All(quota.Main.Actual.Values, v => Assert.Equal(0, v));
            foreach (var part in new[] { quota.Main, quota.Sub1, quota.Sub2 })
                foreach (var need in part.Expected)
                    quotas.AddCulture(part.Element, need.Key, need.Value);
        }
        // The test expects config[0] to stay unfilled even after the service's first quota was
        // met.
        Assert.False(config[0].Main.IsReached);
        // After the last quota, the rewards total 16 fertilizer and corn is unlocked, there is no
        // current quota, and the main box no longer accepts interaction.
        Assert.Equal(16, Play.Resolve<PlayerResources>().Ingredients[ResourceType.Fertilizer]);
        Assert.True(Play.Resolve<CulturesSelection>().IsUnlocked(CultureType.Corn));
        Assert.Null(quotas.CurrentQuota);
        Assert.False(Play.Get<QuotaBox>("QuotaBoxMain").IsInteractable);
        // Starting a day and stepping once refreshes the stand, which then shows its no-next-quota
        // text.
        Play.Resolve<DayCycleService>().StartDay();
        EngineHost.Step();
        Assert.Equal("НЕТ СЛЕДУЮЩЕЙ КВОТЫ", Texts("NextQuotaStand"));
    }

    [Theory]
    [InlineData(0, 4, "1 0 0", 2)]
    [InlineData(1, 5, "1 0 0", 2)]
    [InlineData(2, 2, "1 1 0", 1)]
    public void ChickenBlowLandsOnItsAnimationEvent(int attack, int blowsToKill, string hits, int left)
    {
        // By day, fleeing aliens 2, 3 and 6 m away, held still on their way back to a far spawn point.
        Play.Game();
        var chicken = Play.Resolve<MutatedChicken.Factory>().Create();
        var animator = chicken.GetComponent<Animator>();
        var aliens = new[] { 2, 3, 6 }.Select(d =>
        {
            var alien = Play.Resolve<FleeingAlien.Factory>().Create();
            alien.SetSpawnPoint(new GameObject("Spawn").transform);
            alien.GetComponent<NavMeshAgent>().Warp(new Vector3(d, 0, -10));
            alien.GetComponent<NavMeshAgent>().speed = 0;
            return alien;
        }).ToArray();
        chicken.GetComponent<NavMeshAgent>().Warp(new Vector3(0, 0, -10));
        // The chicken must begin an attack within 0.5 s, which shows it has noticed the aliens.
        Assert.True(Until(() => animator.LastTrigger?.StartsWith("Attack") == true, 0.5f));

        // Counts the splash effects parented to each alien, one per landed blow; for example, "1 0
        // 0" means only the 2 m alien was hit.
        string Hits() => string.Join(" ", aliens.Select(a => a.transform.Cast<Transform>().Count(t => t.name == "SfxSplashAlien(Clone)")));
        Assert.Equal("0 0 0", Hits());
        int blows = 0;
        // blows counts the OnAttack messages sent until the nearest alien is destroyed. The null
        // check runs first and short-circuits, so a kill leaves blows equal to the number sent,
        // while ten blows without a kill end the loop with blows at 11.
        while (aliens[0] != null && blows++ < 10)
        {
            // Sends the animation event directly, with the attack index as a float. The data
            // expects attacks 0 and 1 to hit only the 2 m alien and need 4 and 5 blows. Attack 2
            // hits the 2 m and 3 m aliens and needs 2 blows, leaving 1 tracked.
            chicken.SendMessage("OnAttack", (float)attack);
            if (blows == 1) Assert.Equal(hits, Hits());
            EngineHost.Step();
        }
        Assert.Equal(blowsToKill, blows);
        Assert.Equal(left, chicken.Aliens.Count);

        int lost = 0;
        // AlienLost is counted from here on, after the kills above.
        chicken.AlienLost += () => lost++;
        foreach (var alien in aliens.Where(a => a != null))
            alien.GetComponent<NavMeshAgent>().Warp(new Vector3(30, 0, -10));
        Assert.True(Until(() => chicken.Aliens.Count == 0, 0.1f));
        // Aliens that have left the trigger die elsewhere without the chicken hearing of it.
        foreach (var alien in aliens.Where(a => a != null))
            alien.TakeDamage(100, alien.transform.position);
        EngineHost.Step();
        // lost equals left: each departure raised AlienLost once, and the later kills raised
        // nothing more.
        Assert.Equal(left, lost);
        // With no aliens left, the chicken returns to pecking.
        Assert.True(Until(() => animator.LastTrigger == "Peck", 10));
    }
}
