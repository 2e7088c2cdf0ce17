/*
 * Covers the main menu and the player. The menu part checks the music, the chicken and UFO
 * buttons, loading the game, quitting and the button sounds. In the game it checks the start
 * fader, the pause blur, the alien materials, the "+N" popups, walking and sprinting, mouse look,
 * the pause menu, a destroyed player, and the sensitivity slider with the zoom. Each test starts a
 * fresh scene with Play.Menu or Play.Game and drives it with Play.Run commands. Where a test
 * pauses, the assertions on timeScale and the cursor show which effects keep running on unscaled
 * time.
 */
using System.Linq;
using Unity.Cinemachine;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class MenuAndPlayerTests
{
    /// <summary>
    /// The player's world position; a new game starts it at (0, 1, 0), as the pause test asserts.
    /// </summary>
    static Vector3 PlayerAt => Play.Find("Player").transform.position;
    /// <summary>
    /// Input gain of look controller i on the camera. Index 0 drives pan and index 1 drives tilt,
    /// and the default gains are 1 and -1, so "look 10 5" gives pan 10 and tilt -5.
    /// </summary>
    static float Gain(int i) => Play.Get<CinemachineInputAxisController>("CinCam").Controllers[i].Input.Gain;

    /// <summary>
    /// The music plays from the start. The first chicken click sets the "Die" trigger, and a second
    /// click after resetting the trigger to "Idle" changes nothing. Each UFO button drops its UFO
    /// by more than 0.2 within 0.3 seconds. Play shows the loading screen, loads scene 1 "Game" and
    /// stops the music.
    /// </summary>
    [Fact]
    public void MenuPlaysMusicKillsTheChickenOnceDropsUfosAndLoadsTheGame()
    {
        Play.Menu();
        var music = Play.Get<AudioSource>("MusicSource");
        var chicken = Play.Get<Animator>("ChickenAnimator");
        Assert.True(music.isPlaying);

        Play.Run("click ChickenButton");
        Assert.Equal("Die", chicken.LastTrigger);
        chicken.SetTrigger("Idle");
        Play.Run("click ChickenButton");
        // The chicken dies only once: the Idle set by hand is still the last trigger.
        Assert.Equal("Idle", chicken.LastTrigger);

        foreach (var n in new[] { 1, 2, 3 })
        {
            var ufo = Play.Find("RbUfo" + n).transform;
            float y = ufo.position.y;
            Play.Run("click UfoButton" + n, "wait 0.3");
            Assert.True(ufo.position.y < y - 0.2f);
        }

        Play.Run("click PlayButton");
        Assert.True(Play.Find("LoadingScreen").activeInHierarchy);
        Assert.Contains("scene 1 Game", Play.Run("wait 0.1", "show"));
        Assert.False(music.isPlaying);
    }

    /// <summary>
    /// The menu's QuitButton and the pause menu's ExitButton, reached by pressing Escape in the
    /// game, should both make Commands.Run return false for the click.
    /// </summary>
    [Theory]
    [InlineData(false, "QuitButton")]
    [InlineData(true, "ExitButton")]
    public void QuitAndExitEndTheProgram(bool inGame, string button)
    {
        if (inGame) { Play.Game(); Play.Run("press Escape"); } else Play.Menu();
        Assert.False(Commands.Run("click " + button));
    }

    /// <summary>
    /// The handler on QuitButton plays the hover, down and up clips on UiSource, even with null
    /// event data. In a fresh menu, clicking PlayButton after it is made non-interactable plays
    /// nothing at all.
    /// </summary>
    [Fact]
    public void ButtonsPlayTheirSoundsOnlyWhileInteractable()
    {
        Play.Menu();
        var ui = Play.Get<AudioSource>("UiSource");
        var sounds = Play.Get<UISoundHandler>("QuitButton");
        foreach (var (act, clip) in new (System.Action<PointerEventData>, string)[] { (sounds.OnPointerEnter, "HoverSound"), (sounds.OnPointerDown, "DownSound"), (sounds.OnPointerUp, "UpSound") })
        {
            act(null);
            Assert.Equal(clip, ui.LastPlayed.name);
        }

        Play.Menu();
        Play.Get<Button>("PlayButton").interactable = false;
        Play.Run("click PlayButton");
        Assert.Null(Play.Get<AudioSource>("UiSource").LastPlayed);
    }

    /// <summary>
    /// The fader's alpha is mid-range right after loading, above 0.9 after 1 second, falling after
    /// 2.5 seconds, and destroyed by 3.1 seconds. The paused variant gives the same numbers at
    /// timeScale 0, so the fade runs on unscaled time.
    /// </summary>
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void StartFaderRisesFallsAndGoesAfterFourSeconds(bool paused)
    {
        Play.Game();
        var fader = Play.Get<CanvasGroup>("StartFader");
        Assert.InRange(fader.alpha, 0.3f, 0.7f);
        if (paused) Play.Run("press Escape");
        Play.Run("wait 1");
        Assert.True(fader.alpha > 0.9f);
        Play.Run("wait 1.5");
        Assert.InRange(fader.alpha, 0.01f, 0.5f);
        Play.Run("wait 0.6");
        // Comparing with null uses Unity's equality, which is true once the object is destroyed.
        Assert.True(fader == null);
    }

    /// <summary>
    /// Pausing raises _Blur on the shared material: 0.5–1 after 0.2 seconds and exactly 2 after 1.2
    /// seconds, although timeScale is 0. Closing and reopening the pause menu starts it again from
    /// near 0.
    /// </summary>
    [Fact]
    public void FadeBlurRisesOnUnscaledTimeAndRestartsWhenShown()
    {
        Play.Game();
        var blur = Scenes.Mat("_material");
        Play.Run("press Escape", "wait 0.2");
        Assert.InRange(blur.GetFloat("_Blur"), 0.5f, 1f);
        Play.Run("wait 1");
        Assert.Equal(2f, blur.GetFloat("_Blur"));
        Play.Run("press Escape", "press Escape");
        Assert.True(blur.GetFloat("_Blur") < 0.2f);
    }

    /// <summary>
    /// Six aliens from the factory each wear one of three materials, and more than one material
    /// turns up among them. Adding 3 carrots spawns a "+3" popup, which stays opaque up to 2.9
    /// seconds, is fading at 3.5 and is destroyed by 4.1.
    /// </summary>
    [Fact]
    public void AliensWearOneOfTheirMaterialsAndPopupsFadeAndGo()
    {
        Play.Game();
        var aliens = Enumerable.Range(0, 6).Select(_ => Play.Resolve<FleeingAlien.Factory>().Create()).ToArray();
        Play.Run("wait 0.02");
        var worn = aliens.Select(a => a.GetComponentInChildren<MeshRenderer>().material.name).ToArray();
        Assert.All(worn, m => Assert.Contains(m, new[] { "AlienGreen", "AlienPurple", "AlienBlue" }));
        Assert.True(worn.Distinct().Count() > 1);

        Play.Resolve<PlayerCultures>().Add(CultureType.Carrot, 3);
        var popup = Play.Find("PlusNotification(Clone)");
        Assert.Equal("+3", popup.GetComponentInChildren<TMPro.TMP_Text>().text);
        var alpha = popup.GetComponent<CanvasGroup>();
        Play.Run("wait 2.9");
        Assert.True(alpha.alpha > 0.9f);
        Play.Run("wait 0.6");
        Assert.InRange(alpha.alpha, 0.1f, 0.9f);
        Play.Run("wait 0.6");
        Assert.True(popup == null);
    }

    /// <summary>
    /// The camera is turned 90 degrees in pan and also tilted. After 0.06 seconds the speed is
    /// still between 1 and 4, so it eases up. After 1 second the offset from (0, 1, 0), divided by
    /// 4.7 and rounded, is a unit axis; for example W gives (1, 0, 0). The height offset must be
    /// exactly 0, so the camera's tilt never lifts the player.
    /// </summary>
    [Theory]
    [InlineData("W", 1, 0)]
    [InlineData("S", -1, 0)]
    [InlineData("A", 0, 1)]
    [InlineData("D", 0, -1)]
    public void KeysWalkAlongTheFlattenedCameraAndEaseUp(string key, float x, float z)
    {
        Play.Game();
        Play.Run("look 90 -30", $"key {key} down", "wait 0.06");
        Assert.InRange(Play.Get<PlayerMovement>("Player").Velocity.magnitude, 1f, 4f);
        Play.Run("wait 0.94", $"key {key} up");
        var moved = (PlayerAt - new Vector3(0, 1, 0)) / 4.7f;
        Assert.Equal((x, 0f, z), ((float)System.Math.Round(moved.x, 1), moved.y, (float)System.Math.Round(moved.z, 1)));
    }

    /// <summary>
    /// With LeftShift held, W reaches 8 after 1 second, while S stays at 5, the plain walking
    /// speed.
    /// </summary>
    [Theory]
    [InlineData("W", 8f)]
    [InlineData("S", 5f)]
    public void SprintSpeedsUpOnlyForward(string key, float speed)
    {
        Play.Game();
        Play.Run("key LeftShift down", $"key {key} down", "wait 1");
        Assert.Equal(speed, Play.Get<PlayerMovement>("Player").Velocity.magnitude, 2);
    }

    /// <summary>
    /// Mouse (10, 5) gives pan 10 and tilt -5 through gains 1 and -1, and the camera then looks
    /// upward (forward.y &gt; 0).
    /// </summary>
    [Fact]
    public void LookTurnsByMouseTimesGainAndMouseUpLooksUp()
    {
        Play.Game();
        Play.Run("look 10 5");
        var cam = Play.Get<CinemachinePanTilt>("CinCam");
        Assert.Equal((10f, -5f), (cam.PanAxis.Value, cam.TiltAxis.Value));
        Assert.True(cam.transform.forward.y > 0);
    }

    /// <summary>
    /// After walking forward, each of Escape, ContinueButton and StuckButton closes the pause menu.
    /// Each restores timeScale 1 and hides and locks the cursor, and Escape reopens the menu for
    /// the next try. The player stays beyond z = 4 through the first two, and only StuckButton puts
    /// it back at (0, 1, 0).
    /// </summary>
    [Fact]
    public void PauseFreesTheCursorAndContinueBackOrStuckResume()
    {
        Play.Game();
        Play.Run("key W down", "wait 1", "key W up", "wait 0.5", "press Escape");
        Assert.True(Play.Find("PauseMenu").activeSelf);
        Assert.Equal((0f, true, CursorLockMode.None), (Time.timeScale, Cursor.visible, Cursor.lockState));
        foreach (var resume in new[] { "press Escape", "click ContinueButton", "click StuckButton" })
        {
            Assert.True(PlayerAt.z > 4);
            Play.Run(resume);
            Assert.False(Play.Find("PauseMenu").activeSelf);
            Assert.Equal((1f, false, CursorLockMode.Locked), (Time.timeScale, Cursor.visible, Cursor.lockState));
            Play.Run("press Escape");
            Assert.True(Play.Find("PauseMenu").activeSelf);
        }
        Assert.Equal(new Vector3(0, 1, 0), PlayerAt);
    }

    /// <summary>
    /// After the player is destroyed (the 0.02-second wait lets the destruction happen), the stale
    /// transform keeps its last position. StuckButton does not move it, and setting the slider to 3
    /// leaves the pan gain at its default of 1.
    /// </summary>
    [Fact]
    public void ADestroyedPlayerNoLongerAnswersTheStuckButtonOrTheSensitivity()
    {
        Play.Game();
        var player = Play.Find("Player").transform;
        var look = Play.Get<CinemachineInputAxisController>("CinCam").Controllers;
        Play.Run("key W down", "wait 1", "key W up");
        Object.Destroy(player.gameObject);
        Play.Run("wait 0.02");
        var at = player.position;
        Play.Run("press Escape", "slider Slider 3", "click StuckButton");
        Assert.Equal((at, 1f), (player.position, look[0].Input.Gain));
    }

    /// <summary>
    /// The slider value sets the label to two decimals and the gains to (value, -value). With the
    /// Shotgun, holding Mouse1 lowers them: 2.5 becomes 1.5 (0.6 times), while 0.1 stays 0.1 rather
    /// than dropping to 0.06. Releasing Mouse1 restores the full gains.
    /// </summary>
    [Theory]
    [InlineData(2.5f, "2.50", 2.5f, 1.5f)]
    [InlineData(0.1f, "0.10", 0.1f, 0.1f)]
    public void SensitivitySetsBothGainsAndZoomScalesThem(float value, string text, float gain, float zoomed)
    {
        Play.Game();
        Play.Resolve<PlayerTools>().Take(ToolType.Shotgun);
        Play.Run("press Escape", $"slider Slider {value}");
        Assert.Equal(text, Play.Get<TMPro.TMP_Text>("CountSensitivity").text);
        Play.Run("click ContinueButton");
        Assert.Equal((gain, -gain), (Gain(0), Gain(1)));
        Play.Run("key Mouse1 down", "wait 0.1");
        Assert.Equal(zoomed, Gain(0), 4);
        Assert.Equal(-zoomed, Gain(1), 4);
        Play.Run("key Mouse1 up", "wait 0.1");
        Assert.Equal((gain, -gain), (Gain(0), Gain(1)));
    }
}
