/*
 * Makes an object wander forever inside a rectangle that is fixed when it starts. It walks in a
 * straight line at constant speed to a random point, stops, idles one to three seconds, and
 * repeats. Start caches the Animator and runs LiveCycle once with the rectangle from GetRect, so
 * later moves never shift the area. Subclasses change the area or the point choice by overriding
 * GetRect and GetRandomPoint.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

namespace game
{
    public class BaseAnimal : MonoBehaviour
    {
        /// <summary>
        /// Units per second in local space; each walk takes its distance divided by this.
        /// </summary>
        public float speed = 0.33333334f;
        public float width;
        public float height;
        private Animator _animator;
        
        protected void Start(){
            _animator = GetComponent<Animator>();
            StartCoroutine(LiveCycle(GetRect()));
        }
        
        /// <summary>
        /// Centres a width by height box on the current local position, e.g. position (4, 2) with
        /// width 2 and height 1 gives corners (3, 1.5) and (5, 2.5).
        /// </summary>
        protected virtual Rect GetRect() 
            => new Rect((Vector2)transform.localPosition - new Vector2(width, height)*0.5f, new Vector2(width, height));
        
        /// <summary>
        /// Each parameter is set only when the Animator defines it. Scaling the unit direction by 2
        /// keeps both values within -2 to 2.
        /// </summary>
        private void SetOrientation(Vector3 from, Vector3 to) {
            var vec = (Vector2)(to - from);
            vec.Normalize();
            if (_animator != null && _animator.parameters.Any(p => p != null && p.name == "v_orientation")) {
                _animator.SetFloat("v_orientation", vec.y*2);    
            }
            if (_animator != null && _animator.parameters.Any(p => p != null && p.name == "h_orientation")) {
                _animator.SetFloat("h_orientation", vec.x*2);    
            }
        }

        private IEnumerator LiveCycle(Rect rectangle){
            while (true){
                var randomPoint = GetRandomPoint(rectangle);
                randomPoint.z = transform.localPosition.z;
                var startPos = transform.localPosition;
                SetOrientation(startPos, randomPoint);
                _animator.SetFloat("speed", speed);
                var t = 0f;
                // This is progress per second: speed / distance. E.g. speed 0.5
                // over 2 units gives 0.25, taking 4 seconds. A zero distance yields infinity and
                // ends the walk in one frame.
                var progressPerSecond = speed / (startPos - randomPoint).magnitude;
                while (t < 1)
                {
                    transform.localPosition = Vector3.Lerp(startPos, randomPoint, t);
                    yield return null;
                    t += Time.deltaTime*progressPerSecond;
                }
                // The loop exits on the first t not below 1, so the last lerp stops short of the
                // target; this snaps exactly onto it.
                transform.localPosition = randomPoint;
                _animator.SetFloat("speed", 0f);
                yield return new WaitForSeconds(Random.Range(1f, 3f));
            }
        }

        protected virtual Vector3 GetRandomPoint(Rect rectangle){
            var x = Random.Range(rectangle.min.x, rectangle.max.x);
            var y = Random.Range(rectangle.min.y, rectangle.max.y);
            return new Vector3(x, y);
        }
    }
}
