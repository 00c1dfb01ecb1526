/*
 * Coroutines that move a transform from its current position to endPosition at a given speed. Each
 * takes distance/speed seconds and snaps exactly to the end at the finish; the caller starts them.
 * Parabola adds an arc on top of the straight-line path.
 */
namespace game
{
    public class MoveCurves : UnityEngine.MonoBehaviour
    {
        /// <summary>
        /// Moves movedObject along an arc to endPosition at roughly constant ground speed; the caller
        /// runs it with StartCoroutine.
        /// </summary>
        public static System.Collections.IEnumerator Parabola(UnityEngine.Transform movedObject, UnityEngine.Vector3 endPosition, float speed)
        {
            UnityEngine.Vector3 horizontal = endPosition - movedObject.position;
            // A fixed offset direction scaled by the travel distance, so longer moves arc higher.
            UnityEngine.Vector3 vertical = new UnityEngine.Vector3(0, 0.8120834f, -0.5835414f);
            vertical *= horizontal.magnitude;
            UnityEngine.Vector3 startPosition = movedObject.position;

            float fullTime = horizontal.magnitude/speed;
            // With zero distance the step is infinite, so the loop ends after one frame and the
            // final snap places the object.
            for (float t = 0f; t < 1f; t += UnityEngine.Time.deltaTime / fullTime)
            {
                // H is 0 at t = 0 and t = 1 and peaks at 0.25 when t = 0.5, so the peak offset is
                // a quarter of the scaled vertical vector.
                float H = -(t - 0.5f) * (t - 0.5f) + 0.25f;
                movedObject.position = startPosition + horizontal * t + vertical * H;
                yield return null;
            }


            movedObject.position = startPosition + horizontal;
        }

        public static System.Collections.IEnumerator Line(UnityEngine.Transform movedObject, 
            UnityEngine.Vector3 endPosition, float speed)
        {
            
            UnityEngine.Vector3 horizontal = endPosition - movedObject.position;
            UnityEngine.Vector3 startPosition = movedObject.position;

            var fullTime = horizontal.magnitude / speed;
            var t = 0f;
            while (t < 1)
            {
                // t advances before it is used, so the object already moves on the first frame.
                t+= UnityEngine.Time.deltaTime / fullTime;
                movedObject.position = startPosition + horizontal * t;
                yield return null;
            }


            movedObject.position = startPosition + horizontal;
        }
    }
}
