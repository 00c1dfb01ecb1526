using System;
using UnityEngine;
using Random = UnityEngine.Random;

namespace game
{
    public class BaseBird : BaseAnimal
    {
        /// <summary>
        /// Starts on the rectangle edge so the bird enters from the border.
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
            var num = Random.Range(0.0f, (rectangle.width + rectangle.height) * 2f);
            if ((double) num < rectangle.width)
                return new Vector3(rectangle.xMin + num, rectangle.yMax);
            num -= rectangle.width;
            if ((double) num < rectangle.height)
                return new Vector3(rectangle.xMax, rectangle.yMin + num);
            num -= rectangle.height;
            if ((double) num < (double) rectangle.width)
                return new Vector3(rectangle.xMin + num, rectangle.yMin);
            num -= rectangle.width;
            return new Vector3(rectangle.xMin, rectangle.yMin + num);
        }
    }
}
