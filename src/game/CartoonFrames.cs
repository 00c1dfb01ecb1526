/*
 * Asset types for a cartoon scene: an ordered list of frames, each with an image, a translation
 * key and a serializable dictionary that maps normalized bubble positions to bubble types.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace game
{
    [Serializable]
    public class Vector2ToBubbleTypeDictionary : RotaryHeart.Lib.SerializableDictionary.SerializableDictionaryBase<Vector2, CCartoonScene.BubbleType> { }

    [Serializable]
    public class CartoonFrame
    {
        public Sprite Image;
        public string TranslationKey;

        [Tooltip("Dictionary key should be a normalized bubble position relative to images top left corner.")]
        public Vector2ToBubbleTypeDictionary Bubbles;
    }

    [CreateAssetMenu(fileName = "CartoonFrames", menuName = "CartoonFrames", order = 60)]
    public class CartoonFrames : ScriptableObject
    {
        public List<CartoonFrame> Frames;
    }
}
