using R3;
using UnityEngine;

/// <summary>
/// Plays music, game sounds and UI sounds on separate sources. Game sounds follow GameTimeScale
/// through their pitch; UI sounds and music do not.
/// </summary>
public class AudioService : MonoBehaviour
{
    [SerializeField] private AudioSource _musicSource;
    [SerializeField] private AudioSource _gameSource;
    [SerializeField] private AudioSource _uiSource;

    public ReactiveProperty<float> GameTimeScale { get; } = new ReactiveProperty<float>(1f);

    private void Awake()
    {
        GameTimeScale.Subscribe(scale => _gameSource.pitch = scale);
    }

    public void PlayMusic(AudioClip clip)
    {
        _musicSource.clip = clip;
        _musicSource.loop = true;
        _musicSource.Play();
    }

    public void StopMusic()
    {
        _musicSource.Stop();
    }

    public void PlaySfx(AudioClip clip, float volume)
    {
        if (clip != null)
        {
            _gameSource.PlayOneShot(clip, volume);
        }
    }

    public void PlayUiSfx(AudioClip clip)
    {
        if (clip != null)
        {
            _uiSource.PlayOneShot(clip);
        }
    }
}
