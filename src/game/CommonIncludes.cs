using System;
using System.Collections;
using UnityEngine;

namespace game
{
    /// <summary>
    /// Shared constants and small helpers of the level scenes.
    /// </summary>
    public static class CommonIncludes
    {
        // The level plane is tilted: depth follows height, z = y * PlaneAngle.
        public static float PlaneAngle = 0.72f;
        // Into the scene along the tilted plane; characters face back along it towards the camera.
        public static Vector3 PlaneForwardDirection = new Vector3(0f, 1f, PlaneAngle);

        // Frame of the last handled click or hover, so one mouse action reaches only one object.
        public static int LastClickFrameNumber = -1;
        public static int LastMouseEnterFrameNumber = -1;

        public static Color ConvertColor(int r, int g, int b, int a)
        {
            return new Color(r / 255f, g / 255f, b / 255f, a / 255f);
        }

        /// <summary>
        /// Turn of a character model about its up axis so that it looks along the given screen direction.
        /// </summary>
        public static Quaternion DirectionByVector2(Vector2 direction)
        {
            return Quaternion.Euler(0f, Mathf.Atan2(direction.y, -direction.x) * Mathf.Rad2Deg, 0f);
        }

        /// <summary>
        /// A job for a gremlin may also be done by an enlarged gremlin.
        /// </summary>
        public static bool IsPeopleTypesEqual(E_PEOPLE_TYPE required, E_PEOPLE_TYPE actual)
        {
            return required == actual ||
                   required == E_PEOPLE_TYPE.E_GREMLIN && actual == E_PEOPLE_TYPE.E_GREMLIN_BIG;
        }

        public static IEnumerator DoAfterSeconds(float seconds, Action action)
        {
            yield return new WaitForSeconds(seconds);
            action();
        }

        /// <summary>
        /// Passes a value going from `from` to `to` over `time` unscaled seconds to the setter, once a frame, ending at `to`.
        /// </summary>
        public static IEnumerator UniversalTimeLerp(float from, float to, float time, Action<float> setter)
        {
            var passed = 0f;
            while (passed < time)
            {
                setter(Mathf.Lerp(from, to, passed / time));
                yield return null;
                passed += Time.unscaledDeltaTime;
            }
            setter(to);
        }

        /// <summary>
        /// Goes from `from` to `to` and back, each way over `time` seconds; once, or again and again.
        /// </summary>
        public static IEnumerator UniversalPingPongLerp(float from, float to, float time, bool once, Action<float> setter)
        {
            do
            {
                yield return UniversalTimeLerp(from, to, time, setter);
                yield return UniversalTimeLerp(to, from, time, setter);
            } while (!once);
        }
    }
}
