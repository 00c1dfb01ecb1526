/*
 * Defines award data as a ScriptableObject asset: a translation key, award type, sprite,
 * collectable type, a collectors-edition flag and extra integer parameters. It also defines two
 * value-type equality comparers that compare those enums directly and hash each value as its
 * underlying int.
 */
using System.Collections.Generic;
using Interactable;
using UnityEngine;

namespace game
{
    [CreateAssetMenu(fileName = "Award", menuName = "Award Data", order = 54)]
    public class AwardInfo : ScriptableObject
    {
        public string TranslationKey;
        public AwardType Name;
        public Sprite AwardSprite;
        public AwardCollectableType AwardCollectableType;
        public bool OnlyCE;
        
        [Header("Additional int param")]
        public int IntParam = 0;
        public int CollectableAmount = 1;
    }

    public struct AwardTypeComparer : IEqualityComparer<AwardType>
    {
        public bool Equals(AwardType x, AwardType y)
        {
            return x == y;
        }

        /// <summary>
        /// The hash is the enum's integer value, so two members collide only if they share a value.
        /// </summary>
        public int GetHashCode(AwardType obj)
        {
            return (int)obj;
        }
    }

    public struct AwardCollectableTypeComparer : IEqualityComparer<AwardCollectableType>
    {
        public bool Equals(AwardCollectableType x, AwardCollectableType y)
        {
            return x == y;
        }

        public int GetHashCode(AwardCollectableType obj)
        {
            return (int)obj;
        }
    }
}
