/*
 * Asset describing one music track: its audio clip, a title translation key and a StreamingAssets
 * path.
 */
using UnityEngine;

namespace game
{
    [CreateAssetMenu(fileName = "MusicTrackItem", menuName = "MusicTrackItem", order = 57)]
    public class MusicTrackItem : ScriptableObject
    {
        [SerializeField]
        public AudioClip MusicTrack;
        [SerializeField]
        public string TitleKey;
        [SerializeField]
        public string StreamingAssetsPath;
    }
}
