using System;
using System.Linq;
using RotaryHeart.Lib.SerializableDictionary;
using UnityEngine;

namespace game
{
    /// <summary>
    /// Resource sprite to count. A count never goes below zero: adding a negative amount or removing
    /// more than is held leaves zero.
    /// </summary>
    [Serializable]
    public class ResourceList : SerializableDictionaryBase<Sprite, int>
    {
        // Sprites whose name starts with this are kept for the level's logic but never shown.
        private const string HiddenResourcePrefix = "hidden";

        /// <summary>
        /// The level's base resources (food, wood, gold, mana, in this order), set by CLevelController.
        /// </summary>
        public static Sprite[] BaseResources;

        public ResourceList()
        {
        }

        /// <summary>
        /// An entry for every base resource, with the counts in the order of BaseResources; missing
        /// counts are zero.
        /// </summary>
        public ResourceList(int[] counts)
        {
            if (BaseResources == null)
                return;
            for (var i = 0; i < BaseResources.Length; i++)
            {
                AddResource(BaseResources[i], i < counts.Length ? counts[i] : 0);
            }
        }

        public static bool IsBase(Sprite resource)
        {
            return BaseResources != null && BaseResources.Contains(resource);
        }

        public static bool IsNeedShow(Sprite resource)
        {
            return resource != null && !resource.name.StartsWith(HiddenResourcePrefix);
        }

        public ResourceList Copy()
        {
            var copy = new ResourceList();
            foreach (var pair in this)
            {
                copy.Add(pair.Key, pair.Value);
            }
            return copy;
        }

        /// <summary>
        /// Adds the resource if absent (a zero count keeps it listed); the count stops at zero.
        /// </summary>
        public void AddResource(Sprite resource, int count)
        {
            var sum = (ContainsKey(resource) ? this[resource] : 0) + count;
            this[resource] = sum < 0 ? 0 : sum;
        }

        /// <summary>
        /// Takes the other list's counts off the resources held; none drops below zero.
        /// </summary>
        public void RemResourceList(ResourceList other)
        {
            foreach (var pair in other)
            {
                if (ContainsKey(pair.Key))
                {
                    AddResource(pair.Key, -pair.Value);
                }
            }
        }

        public bool IsEmpty()
        {
            return Values.All(count => count == 0);
        }

        public ResourceList GetVisibleResources()
        {
            var visible = new ResourceList();
            foreach (var pair in this.Where(pair => IsNeedShow(pair.Key)))
            {
                visible.Add(pair.Key, pair.Value);
            }
            return visible;
        }
    }
}
