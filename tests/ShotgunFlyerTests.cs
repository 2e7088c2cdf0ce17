/*
 * Drives the day-five flying alien and the shotgun through typed commands and engine steps. For
 * the flyer, it covers the path from its UFO to a bed, chasing and shooting the player, and the
 * retreat. For the shotgun, it covers pellets, damage falloff, spread, zoom, recoil and reload.
 * The helpers find spawned clones by name, read an alien's private health by reflection, and wait
 * in 0.02 s slices, failing the test if anything printed mentions an error or the condition never
 * holds. DayFiveFlyer and Alien each reset the game and bring the scene to a fixed start first.
 */
using System;
using System.Linq;
using Unity.Cinemachine;
using UnityEngine;
using UnityEngine.AI;
using Xunit;

public class ShotgunFlyerTests
{
    /// <summary>
    /// Spawned objects carry Unity's "(Clone)" suffix; destroyed ones compare equal to null and are
    /// skipped.
    /// </summary>
    static GameObject Named(string name) => EngineHost.SceneObjects.FirstOrDefault(g => g != null && g.name == name + "(Clone)");
    static Transform Player => Play.Find("Player").transform;
    static Transform Cam => Play.Find("CinCam").transform;
    static float Fov => Play.Get<CinemachineCamera>("CinCam").Lens.FieldOfView;
    static int Shells => Play.Get<Shotgun>("WeaponBehaviour").CurrentCountPatron.CurrentValue;
    /// <summary>
    /// Reads the private _health field of AlienBase, which the falloff test expects to start at 50.
    /// </summary>
    static float Health(GameObject alien) => (float)typeof(AlienBase).GetField("_health", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(alien.GetComponent<AlienBase>());
    static float Distance(GameObject a) => Vector3.Distance(a.transform.position, Player.position);
    /// <summary>
    /// The agent counts as chasing once its destination lies within 0.2 m of the player.
    /// </summary>
    static bool Chasing(NavMeshAgent agent) => Vector3.Distance(agent.destination, Player.position) < 0.2f;
    /// <summary>
    /// The garden box is on the ground, with |x| up to 7 and z from 1 to 9.
    /// </summary>
    static bool InGarden(Vector3 p) => p.y == 0 && Mathf.Abs(p.x) <= 7 && p.z >= 1 && p.z <= 9;

    /// <summary>
    /// Unlike the quota tests' Until, this one fails at once if any output contains "rror", which
    /// catches both capitalisations. It also asserts the final result instead of returning it.
    /// </summary>
    static void Until(Func<bool> done, float seconds = 10)
    {
        for (float t = 0; !done() && t < seconds; t += EngineHost.FrameTime)
            Assert.DoesNotContain("rror", Play.Run("wait 0.02"));
        Assert.True(done());
    }

    /// <summary>Carrots through the beds, the shotgun through the tools menu, the chair's night.</summary>
    static void Night(params string[] beds)
    {
        var selection = Play.Resolve<CulturesSelection>();
        foreach (var name in beds)
        {
            // Each bed is plowed and planted with carrots by direct calls rather than by typed
            // input.
            Play.Get<Bed>(name).Use(ToolType.Hoe);
            Play.Get<Bed>(name).Interact();
            selection.Select(CultureType.Carrot);
            selection.Hide();
        }
        // The pointer at 800 539 lies just past 90° from up, in the Weapons slice, so releasing Q
        // takes the shotgun before the chair starts the night.
        Play.Run("key Q down", "mouse 800 539", "wait 0.1", "key Q up", "aim RockingChair", "press E", "wait 1.1");
    }

    /// <summary>Four chair nights with nothing planted end at once; day 5's with three beds brings one flyer.</summary>
    static (GameObject, NavMeshAgent) DayFiveFlyer(params string[] walk)
    {
        Play.Game();
        for (int i = 0; i < 4; i++)
            Play.Run("aim RockingChair", "press E", "wait 2.2");
        // Nights with nothing planted end at once, so four chair uses bring day 5.
        Assert.Equal(5, Play.Resolve<DayService>().Day);
        Night("Bed2", "Bed3", "Bed4");
        Play.Run(walk);
        GameObject flyer = null;
        Until(() => (flyer = Named("FlyingAlien")) != null);
        Play.Run("wait 0.02");
        // One extra 0.02 s wait lets the flyer be placed; it must start within 0.2 m of Ufo3.
        Assert.True(Vector3.Distance(flyer.transform.position, Play.Find("Ufo3").transform.position) < 0.2f);
        return (flyer, flyer.GetComponent<NavMeshAgent>());
    }

    [Fact]
    public void FlyerFliesToABedWandersChasesAndShootsThePlayerThenLeavesForItsUfo()
    {
        var (flyer, agent) = DayFiveFlyer("aim NextQuotaStand", "key W down", "wait 2.4", "key W up");
        // Single finds the planted bed the flyer is headed for, and fails unless exactly one bed
        // matches.
        var bed = Play.Resolve<BedService>().GetBedsByState<PlantedBedState>().Single(b => b.transform.position == agent.destination);
        // When the flyer leaves the bed, it must have come within 1.5 m of it and chosen its next
        // point inside the garden.
        Until(() => agent.destination != bed.transform.position);
        Assert.True(Vector3.Distance(flyer.transform.position, bed.transform.position) <= 1.5f);
        Assert.True(InGarden(agent.destination));

        // Walking at the flyer makes it chase; backing off with S sends it back to the garden;
        // walking in again restores the chase.
        Play.Run("aim FlyingAlien(Clone)", "key W down");
        Until(() => Chasing(agent));
        Play.Run("key W up", "key S down");
        Until(() => InGarden(agent.destination));
        Play.Run("key S up", "key W down");
        Until(() => Chasing(agent));
        Play.Run("key W up");
        GameObject shot = null;
        Until(() => (shot = Named("Projectile")) != null);
        // On firing, the flyer faces the player (dot above 0.95) and the projectile's velocity
        // points toward the player.
        Assert.True(Vector3.Dot(flyer.transform.forward, (Player.position - flyer.transform.position).normalized) > 0.95f);
        Assert.True(Vector3.Dot(shot.GetComponent<Rigidbody>().linearVelocity, Player.position - shot.transform.position) > 0);
        Assert.Equal("Attack", flyer.GetComponent<Animator>().LastTrigger);
        Assert.Equal("Attack2Sound", flyer.GetComponent<AudioSource>().LastPlayed.name);
        Until(() => shot == null, 3);

        var ufo = Play.Find("Ufo3").transform.position;
        Until(() => agent.destination == ufo);
        Play.Run("aim FlyingAlien(Clone)", "key W down");
        bool near = false;
        // near latches true once the player has been within 12 m. The wait ends when the flyer is
        // gone or heads anywhere but its UFO, and the assert requires it gone, so coming close
        // never turned it back. The null check comes first, so a destroyed flyer's agent is never
        // read.
        Until(() => (near |= flyer != null && Distance(flyer) < 12) && (flyer == null || agent.destination != ufo));
        Assert.True(flyer == null);
    }

    [Fact]
    public void AfterTwoShotsAnOutOfRangePlayerIsChasedAgain()
    {
        var (flyer, agent) = DayFiveFlyer();
        Until(() => Chasing(agent));
        Until(() => Named("Projectile") != null);
        // first marks the first projectile's time. After the player backs off for 0.6 s, the flyer
        // resumes the chase about 3 s later (to one decimal), with the third attack sound and the
        // Fly trigger.
        float first = Time.time;
        Play.Run("aim FlyingAlien(Clone)", "key S down", "wait 0.6", "key S up");
        Assert.False(Chasing(agent));
        Until(() => Chasing(agent));
        Assert.Equal(3f, Time.time - first, 1);
        Assert.Equal("Attack3Sound", flyer.GetComponent<AudioSource>().LastPlayed.name);
        Assert.Equal("Fly", flyer.GetComponent<Animator>().LastTrigger);
    }

    [Fact]
    public void AKilledFlyerTakesNoPartInTheRetreat()
    {
        var (flyer, _) = DayFiveFlyer();
        flyer.GetComponent<AlienBase>().TakeDamage(100, flyer.transform.position);
        // A flyer killed at once must still let the beds' attack state end within 40 s, with no
        // error printed.
        Until(() => !Play.Resolve<BedService>().CanAttackBeds.CurrentValue, 40);
    }

    /// <summary>Day 1 with Bed2 planted: the wave's first alien, aimed at within the distance (walking up to it).</summary>
    static GameObject Alien(float metres, string key = "")
    {
        Play.Game();
        Night("Bed2");
        GameObject alien = null;
        // Waits for the first fleeing alien within max(metres, 6). For 18 or 11 m that is the
        // requested distance; for 2.5 it is 6 m, and the walk forward then closes the gap.
        Until(() => (alien = Named("FleeingAlien")) != null && Distance(alien) < Math.Max(metres, 6));
        Play.Run("aim FleeingAlien(Clone)/MeshRenderer", "key W down");
        Until(() => Distance(alien) < metres);
        // An empty key yields an empty command; otherwise the key is held, and after 0.6 s the aim
        // is set on the alien again.
        Play.Run("key W up", key == "" ? "" : $"key {key} down", "wait 0.6", "aim FleeingAlien(Clone)/MeshRenderer");
        return alien;
    }

    /// <summary>Shoots; each pellet's hit point (its splash, taken before a dead alien goes) and the alien hit.</summary>
    static (Vector3 point, GameObject alien)[] Shoot()
    {
        var old = EngineHost.SceneObjects.ToHashSet();
        (Vector3, GameObject)[] hits = null;
        // ??= assigns only once, so the first tick after the press sets hits, even to an empty
        // array. It reads each new splash's position and its parent, the alien hit, before a
        // killed alien is removed. If no tick runs, hits stays null.
        Action grab = () => hits ??= EngineHost.SceneObjects.Where(g => !old.Contains(g) && g.name == "SfxSplashAlien(Clone)")
            .Select(g => (g.transform.position, g.transform.parent.gameObject)).ToArray();
        EngineHost.Ticked += grab;
        Play.Run("press Mouse0");
        EngineHost.Ticked -= grab;
        return hits;
    }

    [Fact]
    public void ZoomedShotgunHurtsTheAlienWithEightPelletsShowsTheHitMarkerKicksTheViewAndReloads()
    {
        var alien = Alien(6, "Mouse1");
        var look = Play.Get<CinemachineInputAxisController>("CinCam").Controllers;
        // Holding Mouse1 narrows the field of view to 40° and scales both look gains to 0.6.
        Assert.Equal((40, 0.6f, -0.6f), (Mathf.Round(Fov), look[0].Input.Gain, look[1].Input.Gain));
        float tilt = Cam.eulerAngles.x;
        Assert.Equal(8, Shoot().Length);
        // Eight pellets land, and one of six shells is spent.
        Assert.Equal(5, Shells);
        Assert.InRange(Health(alien), 1, 40);
        // Recoil pitches the camera up by more than 1°, which lowers eulerAngles.x.
        Assert.True(Cam.eulerAngles.x < tilt - 1);
        // A second press within 0.1 s fires nothing, so 5 shells remain, while the hit marker
        // shows.
        Play.Run("press Mouse0", "wait 0.1");
        Assert.Equal((5, true), (Shells, Play.Find("HitImage").activeSelf));
        Play.Run("wait 0.1", "key S down", "wait 1");
        Assert.False(Play.Find("HitImage").activeSelf);
        // After 1 s the marker hides and the pitch is back to one decimal; walking backwards while
        // zoomed moves at 2.5 m/s.
        Assert.Equal(tilt, Cam.eulerAngles.x, 1);
        Assert.Equal(2.5f, Play.Get<PlayerMovement>("Player").Velocity.magnitude, 2);

        // Releasing zoom and reloading for 1.6 s restore 60°, gains of 1 and six shells.
        Play.Run("key S up", "key Mouse1 up", "press R", "wait 1.6");
        Assert.Equal((60, 1f, -1f), (Mathf.Round(Fov), look[0].Input.Gain, look[1].Input.Gain));
        Assert.Equal(6, Shells);
    }

    [Theory]
    [InlineData(18f)]
    [InlineData(11f)]
    [InlineData(6f)]
    public void PelletDamageFallsOffToNothingAtFifteenMetres(float metres)
    {
        var alien = Alien(metres);
        var from = Cam.position;
        var hits = Shoot().Where(h => h.alien == alien).Select(h => Vector3.Distance(from, h.point)).ToArray();
        Assert.NotEmpty(hits);
        // Each pellet deals 12 × (1 − d/15)², clamped at 0. At 6 m that is 12 × 0.6² = 4.32 per
        // pellet, at 11 m about 0.85, and at 18 m nothing, so health stays 50 even though pellets
        // still land.
        Assert.Equal(hits.Sum(d => 12 * Mathf.Pow(Mathf.Clamp01(1 - d / 15), 2)), 50 - Health(alien), 0.05);
    }

    [Fact]
    public void PelletsSpreadUpAndDownWhenFiringAlongTheWorldX()
    {
        Play.Game();
        var alien = Play.Resolve<FleeingAlien.Factory>().Create();
        alien.SetSpawnPoint(new GameObject("Spawn").transform);
        alien.GetComponent<NavMeshAgent>().Warp(new Vector3(2.5f, 0, 0));
        alien.GetComponent<NavMeshAgent>().speed = 0;
        Play.Run("key Q down", "mouse 800 539", "wait 0.1", "key Q up", "wait 0.1", "aim FleeingAlien(Clone)/MeshRenderer");
        // Firing along world x, the pellets must still vary in height by more than 0.1 m.
        Assert.True(Cam.forward.x > 0.9f);
        var heights = Shoot().Select(h => h.point.y).ToArray();
        Assert.True(heights.Max() - heights.Min() > 0.1f);
    }

    [Theory]
    [InlineData("", 60, 10)]
    [InlineData("Mouse1", 40, 7)]
    [InlineData("LeftShift", 60, 16)]
    public void ZoomNarrowsAndSprintWidensTheSpread(string key, float fov, float spread)
    {
        Alien(2.5f, key);
        var (from, forward) = (Cam.position, Cam.forward);
        // The widest pellet angle must fall between 90% and 100% of the spread: 10° normally, 7°
        // zoomed at 40°, and 16° sprinting at 60°.
        Assert.InRange(Shoot().Max(h => Vector3.Angle(forward, h.point - from)), spread * 0.9f, spread);
        Assert.Equal(fov, Fov, 0);
    }

    [Fact]
    public void EmptyMagazineClicksAndReloadsShellByShellUntilAShotCancelsIt()
    {
        Play.Game();
        Play.Run("key Q down", "mouse 800 539", "wait 0.1", "key Q up");
        // Six shots empty the magazine; the seventh clicks with NoAmmoSound and starts a reload.
        for (int i = 0; i < 7; i++)
            Play.Run("wait 1", "press Mouse0");
        Assert.Equal("NoAmmoSound", Play.Get<AudioSource>("WeaponBehaviour").LastPlayed.name);
        Assert.Equal("StartReload", Play.Get<Animator>("Shotgun").LastTrigger);
        Assert.Equal(0, Shells);
        // Reloading adds one shell after 1.6 s and another 0.5 s later. A shot then fires one
        // shell and cancels the reload, so one shell remains 2 s later.
        Play.Run("wait 1.6");
        Assert.Equal(1, Shells);
        Play.Run("wait 0.5");
        Assert.Equal(2, Shells);
        Play.Run("press Mouse0", "wait 2");
        Assert.Equal(1, Shells);
    }
}
