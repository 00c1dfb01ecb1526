/*
 * Swaps this object's SpriteRenderer sprite for the one mapped to a ground type in an
 * Inspector-editable dictionary. A type with no entry logs an error and leaves the sprite
 * unchanged.
 */
using System;
using UnityEngine;
using RotaryHeart.Lib.SerializableDictionary;

namespace game
{
    public class BuildingGround : MonoBehaviour
    {
        public enum GroundTypes
        {
            GINGER,
            GREEN,
            YELLOW,
            BLUE,
            VIOLET
        }

        [SerializeField] private GroundTypeToSpriteDict _groundTypeToSprite = new GroundTypeToSpriteDict();

        public void SetGroundSprite(GroundTypes type)
        {
            if (!_groundTypeToSprite.ContainsKey(type))
            {
                Debug.LogError($"{gameObject.name} does not contains ground sprite for type {type}.");
                return;
            }
            GetComponent<SpriteRenderer>().sprite = _groundTypeToSprite[type];
        }
    }

    /// <summary>
    /// A non-generic subclass, so Unity can serialize the dictionary and show it in the Inspector.
    /// </summary>
    [Serializable]
    public class GroundTypeToSpriteDict : SerializableDictionaryBase<BuildingGround.GroundTypes, Sprite>
    {
    }
}
