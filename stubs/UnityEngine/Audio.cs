// Stand-in for UnityEngine audio: named clips and sources that remember what they play; no sound.
using System;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; }
        public AudioClip(string name, float length = 1f) { this.name = name; this.length = length; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        [NonSerialized] float _left;
        public bool isPlaying { get; private set; }
        public AudioClip LastPlayed { get; private set; }

        public void Play()
        {
            if (!isActiveAndEnabled || clip is null) return;
            LastPlayed = clip;
            isPlaying = true;
            _left = clip.length;
        }

        public void Stop() => isPlaying = false;
        /// <summary>
        /// Pause acts as Stop here. Unity keeps the playback position so that playback can resume.
        /// </summary>
        public void Pause() => isPlaying = false;

        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
            if (!isActiveAndEnabled || clip is null) return;
            LastPlayed = clip;
        }

        internal void Tick()
        {
            if (!isActiveAndEnabled) { isPlaying = false; return; }
            if (!isPlaying || loop) return;
            _left -= Time.unscaledDeltaTime * MathF.Abs(pitch);
            if (_left <= 0) isPlaying = false;
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object { }
}
