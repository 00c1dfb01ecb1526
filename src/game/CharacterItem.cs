/*
 * Asset describing a character: localization keys for its name and description, and its sprite.
 */
using UnityEngine;

namespace game
{
    [CreateAssetMenu(fileName = "CharacterItem", menuName = "CharacterItem", order = 59)]
    public class CharacterItem : ScriptableObject
    {
        [SerializeField]
        public string NameKey;
        [SerializeField]
        public string DescKey;
        [SerializeField]
        public Sprite CharacterSprite;
    }
}
