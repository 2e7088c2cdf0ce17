/*
 * Main menu that starts its music, sends the play button to the loading screen and quits on the
 * quit button. Decorative buttons make the chicken play its death animation once, and turn on
 * gravity for each of three UFO rigidbodies so they drop. The music and listeners added here are
 * removed in OnDestroy.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Zenject;

public class MainMenu : MonoBehaviour
{
    [SerializeField] private Button _playButton;
    [SerializeField] private Button _quitButton;

    [SerializeField] private Button _chickenButton;
    [SerializeField] private Button _ufoButton1;
    [SerializeField] private Button _ufoButton2;
    [SerializeField] private Button _ufoButton3;
    [SerializeField] private Animator _chickenAnimator;
    [SerializeField] private Rigidbody _rbUfo1;
    [SerializeField] private Rigidbody _rbUfo2;
    [SerializeField] private Rigidbody _rbUfo3;

    [SerializeField] private AudioClip _audioClip;

    private LoadingScreen _loadingScreen;
    private AudioService _audioService;
    /// <summary>
    /// Set after the first chicken click so the Die trigger fires only once.
    /// </summary>
    private bool _dieChicken;

    [Inject]
    private void Initialize(LoadingScreen loadingScreen, AudioService audioService)
    {
        _loadingScreen = loadingScreen;
        _audioService = audioService;
        // Listeners for the decorative buttons are added at injection and removed in OnDestroy.
        _chickenButton.onClick.AddListener(DieChicken);
        _ufoButton1.onClick.AddListener(Ufo1Fall);
        _ufoButton2.onClick.AddListener(Ufo2Fall);
        _ufoButton3.onClick.AddListener(Ufo3Fall);
    }

    private void Start()
    {
        _audioService.PlayMusic(_audioClip);
        _quitButton.onClick.AddListener(Application.Quit);
        _playButton.onClick.AddListener(() => { _loadingScreen.ShowAndLoadNext(); });
    }

    private void DieChicken()
    {
        if (_dieChicken)
        {
            return;
        }

        _dieChicken = true;
        _chickenAnimator.SetTrigger("Die");
    }

    private void Ufo1Fall()
    {
        // Enabling gravity lets physics pull this UFO down, and further clicks change nothing.
        _rbUfo1.useGravity = true;
    }

    private void Ufo2Fall()
    {
        _rbUfo2.useGravity = true;
    }

    private void Ufo3Fall()
    {
        _rbUfo3.useGravity = true;
    }

    private IEnumerator LoadGameSceneRoutine()
    {
        // Loads the scene after the active one in build order, for example index 0 then index 1.
        yield return SceneManager.LoadSceneAsync(SceneManager.GetActiveScene().buildIndex + 1);
    }

    private void OnDestroy()
    {
        _chickenButton.onClick.RemoveListener(DieChicken);
        _ufoButton1.onClick.RemoveListener(Ufo1Fall);
        _ufoButton2.onClick.RemoveListener(Ufo2Fall);
        _ufoButton3.onClick.RemoveListener(Ufo3Fall);
        // Stops the menu music so it does not carry into the next scene.
        _audioService.StopMusic();
    }
}
