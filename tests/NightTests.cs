/*
 * Tests the night: the rocking chair starts it, planted beds bring alien waves from the UFOs, and
 * aliens dig crops, get hit, break into debris and run back. Wave sizes, the rule on when attacks
 * go on, and the end of the wave are tested too. Beds are prepared either through scripted input
 * (PlantBed2And3) or by calling the bed and selection methods directly (Plant). Time moves only
 * through Play.Run waits, so the assertions rely on the order and the elapsed seconds of those
 * waits. AlienService, DayCycleService and BedService are read back from the container between
 * steps.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using Xunit;

public class NightTests
{
    /// <summary>
    /// Input script: a tool is chosen in the Q menu with one wheel turn. Then E is pressed on Bed2
    /// and on Bed3, and on each E is held and released with the pointer at 860 740, leaving both
    /// beds planted, as the next test relies on.
    /// </summary>
    static readonly string[] PlantBed2And3 = { "key Q down", "mouse 760 740", "wait 0.3", "wheel -1", "wait 0.3", "key Q up", "wait 0.1",
        "aim Bed2", "press E", "mouse 860 740", "key E down", "wait 0.2", "key E up", "wait 0.2",
        "aim Bed3", "press E", "key E down", "wait 0.2", "key E up", "wait 0.2" };

    static AlienService Aliens => Play.Resolve<AlienService>();

    /// <summary>Carrots on the first beds, through the beds and the culture selection.</summary>
    static void Plant(int beds)
    {
        var selection = Play.Resolve<CulturesSelection>();
        for (int i = 1; i <= beds; i++)
        {
            var bed = Play.Get<Bed>("Bed" + i);
            bed.Use(ToolType.Shovel);
            bed.Use(ToolType.Hoe);
            bed.Interact();
            selection.Select(CultureType.Carrot);
            selection.Hide();
            Play.Run("wait 0.02");
        }
    }

    /// <summary>
    /// Components of type T on active scene objects. The null check also drops destroyed objects,
    /// which compare equal to null in Unity.
    /// </summary>
    static IEnumerable<T> All<T>() where T : Component =>
        EngineHost.SceneObjects.Where(g => g != null && g.activeInHierarchy).Select(g => g.GetComponent<T>()).Where(c => c != null);

    /// <summary>
    /// Without planted beds, 0.5 seconds after sitting down the sleep sound has played, and by 1.2
    /// seconds "Night started" is logged and IsDay is false. The chair is no longer interactable,
    /// so pressing E starts no second night. Within another 1.5 seconds it is day 2.
    /// </summary>
    [Fact]
    public void ChairStartsANightThatTurnsToDayAtOnceWithoutPlantedBeds()
    {
        Play.Game();
        var cycle = Play.Resolve<DayCycleService>();
        var shown = Play.Run("aim RockingChair", "press E", "wait 0.5", "show");
        Assert.Contains("GameSource (0, 0, 0) audio GrandpaSleepSound", shown);
        Assert.Contains("text \"Ночь\"", shown);

        shown = Play.Run("wait 0.7", "show");
        Assert.Contains("Night started", shown);
        Assert.Contains("text \"День\"", shown);
        Assert.False(cycle.IsDay);
        Assert.False(Play.Get<RockingChair>("RockingChair").IsInteractable);

        Assert.DoesNotContain("Night started", Play.Run("press E", "wait 1.5"));
        Assert.True(cycle.IsDay);
        Assert.Equal(2, Play.Resolve<DayService>().Day);
    }

    /// <summary>
    /// Both UFOs are active 1.5 seconds after sitting down. No alien exists 4.3 seconds later; Ufo1
    /// spawns one at (-12, 0, 18) 0.3 seconds after that, and Ufo2 spawns one at (12, 0, 18) 1.5
    /// seconds later. The loop then runs up to 400 steps of 0.1 seconds while the wave is active.
    /// </summary>
    [Fact]
    public void TwoPlantedBedsBringTwoAliensThatDigOneCropThenRunBackToTheirUfos()
    {
        Play.Game();
        Play.Run(PlantBed2And3);
        Play.Run("aim RockingChair", "press E", "wait 1.5");
        var ufos = new[] { Play.Find("Ufo1"), Play.Find("Ufo2") };
        Assert.All(ufos, u => Assert.True(u.activeSelf));
        Play.Run("wait 4.3");
        Assert.Empty(Aliens.Aliens);
        Assert.Contains("Ufo1 (-12, 0, 18) audio SpawnSound", Play.Run("wait 0.3", "show"));
        Assert.Contains("Ufo2 (12, 0, 18) audio SpawnSound", Play.Run("wait 1.5", "show"));
        Assert.Equal(2, Aliens.Aliens.Count);

        // From these points the walk back to the UFO ends a few millionths short of it.
        var nearlyThere = new Dictionary<float, Vector3> { [-12] = new(-4.442438f, 0, 5.309948f), [12] = new(1.669826f, 0, 5.108179f) };
        var sent = new HashSet<AlienBase>();
        var last = new Dictionary<AlienBase, Vector3>();
        bool dug = false;
        string log = "";
        for (int i = 0; i < 400 && Aliens.WaveActive; i++)
        {
            foreach (var a in Aliens.Aliens)
            {
                // The position is stored before each step, so the last place seen for each alien
                // survives its removal from the list.
                last[a] = a.transform.position;
                var to = a.GetComponent<NavMeshAgent>().destination;
                // A destination at z = 18 means the alien is heading back to its UFO. sent.Add
                // lets each alien be moved to its near point only once, picked by the UFO's x.
                if (to.z == 18 && sent.Add(a))
                    a.transform.position = nearlyThere[to.x];
            }
            // A dig counts only if, in the same step, an alien has the "Digging" trigger and a
            // culture has "StartHitting".
            dug |= Aliens.Aliens.Any(a => a.GetComponent<Animator>().LastTrigger == "Digging")
                && All<Culture>().Any(c => c.GetComponent<Animator>().LastTrigger == "StartHitting");
            log += Play.Run("wait 0.1");
        }
        Assert.True(dug);
        Assert.Equal(2, sent.Count);
        Assert.Contains("Carrot destroyed", log);
        Assert.Contains("Night over", log);
        // Exactly one of the two crops is destroyed; no alien is broken, since none was hurt; and
        // each UFO has one alien last seen within 1 unit of it.
        Assert.Single(new[] { "Bed2", "Bed3" }, b => Play.Get<Bed>(b).CurrentState is RawBedState);
        Assert.Empty(All<AlienBroken>());
        foreach (var u in ufos)
        {
            Assert.Single(last.Values, p => Vector3.Distance(p, u.transform.position) < 1);
            Assert.Equal("Leave", u.GetComponent<Animator>().LastTrigger);
        }

        Assert.Contains("Day 2", Play.Run("wait 1.2"));
        Assert.All(ufos, u => Assert.False(u.activeSelf));
    }

    /// <summary>
    /// On day 1 with two beds, one alien is present 6.2 seconds into the night. A hit of 30 shows
    /// HitMaterial and the splash and stops the agent, and 0.2 seconds later the material is gone
    /// and the speed is back to 3.5. Two more hits of 30 break it into one debris object whose
    /// pieces fly more than 3 units apart. The second alien dies from 100 damage, the wave ends,
    /// and the debris is gone after the day starts.
    /// </summary>
    [Fact]
    public void AHitAlienFlashesAndStopsAndAtZeroHealthBreaksOnceIntoDebris()
    {
        Play.Game();
        Plant(2);
        Play.Run("aim RockingChair", "press E", "wait 6.2");
        var alien = Aliens.Aliens.Single();
        var agent = alien.GetComponent<NavMeshAgent>();
        alien.TakeDamage(30, alien.transform.position + Vector3.up);
        var shown = Play.Run("show");
        Assert.Contains("material HitMaterial", shown);
        Assert.Contains("SfxSplashAlien(Clone)", shown);
        Assert.Equal(0, agent.speed);
        Assert.DoesNotContain("HitMaterial", Play.Run("wait 0.2", "show"));
        Assert.Equal(3.5f, agent.speed);

        alien.TakeDamage(30, alien.transform.position);
        alien.TakeDamage(30, alien.transform.position);
        Play.Run("wait 0.3");
        var broken = Assert.Single(All<AlienBroken>());
        Assert.Equal("BoomSound", broken.GetComponent<AudioSource>().LastPlayed.name);
        var pieces = broken.GetComponentsInChildren<Rigidbody>();
        Assert.True(Vector3.Distance(pieces[0].transform.position, pieces[3].transform.position) > 3);
        Assert.Empty(Aliens.Aliens);

        // Seven seconds are enough for the first debris to be removed and for the second alien to
        // spawn.
        Play.Run("wait 7");
        Assert.Empty(All<AlienBroken>());
        var second = Aliens.Aliens.Single();
        second.TakeDamage(100, second.transform.position);
        Play.Run("wait 0.1");
        Assert.Single(All<AlienBroken>());
        Assert.False(Aliens.WaveActive);
        Assert.Contains("Day started", Play.Run("wait 1.2"));
        Assert.Empty(All<AlienBroken>());
    }

    /// <summary>
    /// The first alien to dig is killed, and the test waits for another to start digging. The
    /// culture nearest that digger is taken to be the one being dug. Destroying the other culture
    /// leaves 1 of 2 beds planted, so attacks switch off: the dug culture gets "StopHitting", and
    /// the killed alien's audio keeps its digging clip.
    /// </summary>
    [Fact]
    public void SwitchingAttacksOffReleasesTheCropBeingDugAndLeavesAKilledAlienAlone()
    {
        Play.Game();
        Plant(2);
        Play.Run("aim RockingChair", "press E");
        bool Digging(AlienBase a) => a.GetComponent<Animator>().LastTrigger == "Digging";
        for (int i = 0; i < 300 && !Aliens.Aliens.Any(Digging); i++)
            Play.Run("wait 0.1");
        var killed = Aliens.Aliens.First(Digging);
        var audio = killed.GetComponent<AudioSource>();
        killed.TakeDamage(100, killed.transform.position);
        bool OtherDigging(AlienBase a) => a != killed && Digging(a);
        for (int i = 0; i < 300 && !Aliens.Aliens.Any(OtherDigging); i++)
            Play.Run("wait 0.1");

        var digger = Aliens.Aliens.First(OtherDigging).transform.position;
        var cultures = All<Culture>().OrderBy(c => Vector3.Distance(c.transform.position, digger)).ToList();
        var dug = cultures[0];
        cultures.Single(c => c != dug).Hit(100);
        Assert.False(Play.Resolve<BedService>().CanAttackBeds.CurrentValue);
        Assert.Equal("StopHitting", dug.GetComponent<Animator>().LastTrigger);
        Assert.Equal("DigingSound", audio.clip.name);
    }

    /// <summary>
    /// Day is reached by calling StartDay day - 1 times before planting and StartNight. A wave
    /// starts only with planted beds. The rows pin the counts; for example, day 3 with 4 beds gives
    /// 6 fleeing and no flying aliens, and day 5 with 4 beds adds 2 flying.
    /// </summary>
    [Theory]
    [InlineData(1, 2, 2, 0)]
    [InlineData(2, 2, 4, 0)]
    [InlineData(4, 3, 4, 0)]
    [InlineData(3, 4, 6, 0)]
    [InlineData(5, 4, 6, 2)]
    [InlineData(6, 2, 3, 1)]
    [InlineData(3, 0, 0, 0)]
    public void WaveSizeFollowsTheDayAndThePlantedBeds(int day, int beds, int fleeing, int flying)
    {
        Play.Game();
        var cycle = Play.Resolve<DayCycleService>();
        for (int d = 1; d < day; d++)
            cycle.StartDay();
        Plant(beds);
        cycle.StartNight();

        Assert.Equal(beds > 0, Aliens.WaveActive);
        Assert.Equal(fleeing, Aliens.CountFleeingAlienInWave);
        Assert.Equal(flying, Aliens.CountFlyingAlienInWave);
    }

    /// <summary>
    /// Each destroyed crop is subtracted from the beds planted at nightfall: 3 of 4 (75%) and 1 of
    /// 1 (100%) keep attacks on, while 2 of 4 and 1 of 2 (50%) switch them off.
    /// </summary>
    [Theory]
    [InlineData(4, 1, true)]
    [InlineData(4, 2, false)]
    [InlineData(2, 1, false)]
    [InlineData(1, 0, true)]
    public void AttacksGoOnWhileMoreThanSixtyPercentOfTheNightfallBedsArePlanted(int planted, int dug, bool canAttack)
    {
        Play.Game();
        Plant(planted);
        Play.Resolve<DayCycleService>().StartNight();
        for (int i = 1; i <= dug; i++)
            ((PlantedBedState)Play.Get<Bed>("Bed" + i).CurrentState).Culture.Hit(100);

        Assert.Equal(canAttack, Play.Resolve<BedService>().CanAttackBeds.CurrentValue);
    }

    /// <summary>
    /// On day 2 with two beds the wave plans 4 aliens. Each step takes the aliens present, waits
    /// 0.1 seconds and kills those not yet destroyed. The wave must stay active until the fourth is
    /// killed and be over one step later.
    /// </summary>
    [Fact]
    public void TheWaveIsOverOnlyWhenEveryPlannedAlienHasSpawnedAndGone()
    {
        Play.Game();
        var cycle = Play.Resolve<DayCycleService>();
        cycle.StartDay();
        Plant(2);
        cycle.StartNight();
        int killed = 0;
        for (int i = 0; i < 300 && killed < 4; i++)
        {
            Assert.True(Aliens.WaveActive);
            var spawned = Aliens.Aliens.ToList();
            Play.Run("wait 0.1");
            foreach (var a in spawned.Where(a => a != null))
            {
                a.TakeDamage(100, a.transform.position);
                killed++;
            }
        }
        Assert.Contains("Night over", Play.Run("wait 0.1"));
        Assert.Equal(4, killed);
        Assert.False(Aliens.WaveActive);
    }
}
