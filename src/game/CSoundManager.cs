using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace game
{
    /// <summary>
    /// Plays the music and the sounds. Sound sources attached to scene objects follow the sound volume.
    /// </summary>
    public class CSoundManager : MonoBehaviour
    {
        public SoundManagerConfig Config;

        private AudioSource _musicSource;
        private AudioSource _sfxSource;
        private readonly List<AudioSource> _sfxSources = new List<AudioSource>();
        private float _soundVolume = 1f;

        private void Awake()
        {
            _musicSource = gameObject.AddComponent<AudioSource>();
            _musicSource.loop = true;
            _sfxSource = AttachSfxAudioSource(gameObject);
        }

        public AudioSource AttachSfxAudioSource(GameObject go)
        {
            var source = go.AddComponent<AudioSource>();
            source.volume = _soundVolume;
            _sfxSources.Add(source);
            return source;
        }

        /// <summary>
        /// Plays the music clip of that name from the config's LevelsSounds; "random" picks one of them. The clip
        /// already playing goes on, and an unknown name leaves the music as it is.
        /// </summary>
        public void StartMusicClip(string clipName)
        {
            var clips = Config.LevelsSounds;
            AudioClip clip;
            if (clipName == "random")
            {
                clip = clips.Values.ElementAt(Random.Range(0, clips.Count));
            }
            else if (!clips.TryGetValue(clipName ?? "", out clip))
            {
                return;
            }

            if (_musicSource.clip == clip && _musicSource.isPlaying)
            {
                return;
            }

            _musicSource.clip = clip;
            _musicSource.Play();
        }

        public void PlayOneShotSound(string soundName)
        {
            if (Config.SoundEffects.TryGetValue(soundName, out var clip))
            {
                PlayOneShotSound(clip);
            }
        }

        public void PlayOneShotSound(AudioClip clip)
        {
            if (clip != null)
            {
                _sfxSource.PlayOneShot(clip);
            }
        }

        /// <summary>
        /// Plays the clip on the owner's source with the music stopped until it ends; the wait runs on the owner, so
        /// it ends with the owner's scene.
        /// </summary>
        public void StartSound(MonoBehaviour owner, AudioSource source, AudioClip clip)
        {
            source.clip = clip;
            source.Play();
            owner.StartCoroutine(StopMusicWhilePlaying(source));
        }

        private IEnumerator StopMusicWhilePlaying(AudioSource source)
        {
            _musicSource.Stop();
            while (source.isPlaying)
            {
                yield return null;
            }

            _musicSource.Play();
        }

        public void SetMusicVolume(float volume)
        {
            _musicSource.volume = volume;
        }

        public void SetSoundVolume(float volume)
        {
            _soundVolume = volume;
            _sfxSources.RemoveAll(source => source == null);
            _sfxSources.ForEach(source => source.volume = volume);
        }
    }
}
