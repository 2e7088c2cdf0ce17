using UnityEngine;
using Zenject;

/// <summary>
/// Binds the main menu scene's loading screen and audio.
/// </summary>
public class MainMenuInstaller : MonoInstaller
{
    [SerializeField] private LoadingScreen _loadingScreen;
    [SerializeField] private AudioService _audioService;

    public override void InstallBindings()
    {
        Container.Bind<LoadingScreen>().FromInstance(_loadingScreen).AsSingle();
        Container.Bind<AudioService>().FromInstance(_audioService).AsSingle();
    }
}
