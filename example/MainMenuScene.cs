/*
 * Builds the menu scene: a canvas with a hidden loading screen, a chicken animator, three floating
 * UFO bodies and six buttons, all handed to MainMenu. The installer gets only the loading screen
 * and the audio service.
 */
using UnityEngine;

public static partial class Scenes
{
    /// <summary>Scene 0: the menu buttons, the clickable chicken and UFOs, the menu music and the
    /// loading screen.</summary>
    static void BuildMainMenu()
    {
        var canvas = Add<Canvas>(Go("Canvas"));
        var audio = AudioServiceObject();
        // The loading screen starts inactive, with its text already in place.
        var loading = Add<LoadingScreen>(Go("LoadingScreen", canvas, active: false));
        Text("LoadingText", loading, "Загрузка...");

        var chicken = Go("ChickenAnimator", null, P(-3, 0, 4));
        Add<Animator>(chicken);
        Rigidbody Ufo(string field, float x, float y)
        {
            var rb = Add<Rigidbody>(Go(Name(field), null, P(x, y, 12)));
            // Gravity is off, so each UFO body stays at its set height 12 units ahead rather than
            // falling.
            rb.useGravity = false;
            Box(rb, P(3, 1, 3));
            return rb;
        }

        // Play and quit sit 100 above and below the canvas centre; the chicken and UFO buttons lie
        // around them near their scene objects.
        Add<MainMenu>(Go("MainMenu"),
            "_playButton", Btn("_playButton", canvas, P(0, 100, 0)),
            "_quitButton", Btn("_quitButton", canvas, P(0, -100, 0)),
            "_chickenButton", Btn("_chickenButton", canvas, P(-300, -200, 0)),
            "_ufoButton1", Btn("_ufoButton1", canvas, P(-400, 400, 0)),
            "_ufoButton2", Btn("_ufoButton2", canvas, P(0, 450, 0)),
            "_ufoButton3", Btn("_ufoButton3", canvas, P(400, 400, 0)),
            "_chickenAnimator", chicken,
            "_rbUfo1", Ufo("_rbUfo1", -6, 6),
            "_rbUfo2", Ufo("_rbUfo2", 0, 7),
            "_rbUfo3", Ufo("_rbUfo3", 6, 6),
            "_audioClip", Clip("_audioClip"));

        var ctx = Go("SceneContext");
        Context(Add<MainMenuInstaller>(ctx, "_loadingScreen", loading, "_audioService", audio));
    }
}
