/*
 * Makes the wandering animal walk between random spots on the border of a fixed 20 by 11.2 box
 * centred on the origin, starting from such a spot, so a walk may cut across the interior.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

namespace game
{
    public class BaseBird : BaseAnimal
    {
        /// <summary>
        /// LiveCycle reads the start position before its first yield, so the bird must be placed
        /// before base.Start.
        /// </summary>
        private void Start() {
            transform.localPosition = GetRandomPoint(GetRect());
            base.Start();
        }

        protected override Rect GetRect() {
            return new Rect(-10, -5.6f, 20, 11.2f);
        }

        /// <summary>
        /// Picks a uniform spot along the perimeter: top, right, bottom, then left edge.
        /// </summary>
        protected override Vector3 GetRandomPoint (Rect rectangle) {
            // For this box the perimeter is 62.4. For example, 25 is past the 20-wide top, leaving
            // 5 up the right edge: (10, -0.6).
            var distance = Random.Range(0.0f, (rectangle.width + rectangle.height) * 2f);
            if (distance < rectangle.width)
                return new Vector3(rectangle.xMin + distance, rectangle.yMax);
            distance -= rectangle.width;
            if (distance < rectangle.height)
                return new Vector3(rectangle.xMax, rectangle.yMin + distance);
            distance -= rectangle.height;
            if (distance < rectangle.width)
                return new Vector3(rectangle.xMin + distance, rectangle.yMin);
            distance -= rectangle.width;
            return new Vector3(rectangle.xMin, rectangle.yMin + distance);
        }
    }
}
