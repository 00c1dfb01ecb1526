/*
 * Asset holding the audio mixer, the menu and map themes, and two string-keyed sound dictionaries.
 * SfxDictionary is a serializable dictionary, so those clip lookups can be edited in the
 * inspector.
 */
using RotaryHeart.Lib.SerializableDictionary;
using System;
using UnityEngine;
using UnityEngine.Audio;

namespace game
{
    [CreateAssetMenu(fileName = "SoundManagerConfig", menuName = "SoundManager Config", order = 51)]
    public class SoundManagerConfig : ScriptableObject
    {
        [SerializeField]
        public AudioMixer AudioMixer;
        [SerializeField]
        public AudioClip MainMenuTheme;
        [SerializeField]
        public AudioClip MapTheme;
        [SerializeField]
        public SfxDictionary LevelsSounds;
        [SerializeField]
        public SfxDictionary SoundEffects;
    }

    [Serializable]
    public class SfxDictionary : SerializableDictionaryBase<string, AudioClip> { }

}
