/*
 * Animates an image each frame in one endless coroutine. It pulses the tint alpha, turns the
 * object toward one of three z angles, and moves a shader rotation value toward one of three
 * targets. It also sways the object on a small circle and keeps both children facing points above
 * two sibling buttons. SetFirstState and SetSecondState pick the targets by index.
 */
using System.Collections;
using UnityEngine;

namespace game
{
    public class MiddleImageAnimator : MonoBehaviour
    {
        [SerializeField]
        private float RotationSpeed;

        readonly Quaternion[] firstImageStates = new Quaternion[]{
            Quaternion.Euler(0, 0,  45),
            Quaternion.Euler(0, 0,   0),
            Quaternion.Euler(0, 0, -45)
        };
        readonly float[] secondImageStates = new float[]{
            Mathf.PI*1.75f,
            Mathf.PI*1.25f,
            Mathf.PI*0.75f
        };

        private void Start()
        {
            StartCoroutine(CircleMove());
        }

        private IEnumerator CircleMove()
        {
            Vector3 centrPosition = transform.position;
            Transform leftChild = transform.GetChild(0);
            Transform rightChild = transform.GetChild(1);

            // The sibling buttons are found by name once; the targets sit 0.8 above them, at each
            // child's own depth.
            Vector3 leftDirection = transform.parent.Find("Button<").position;
            leftDirection.z = leftChild.position.z;
            leftDirection.y += 0.8f;

            Vector3 rightDirection = transform.parent.Find("Button|").position;
            rightDirection.z = rightChild.position.z;
            rightDirection.y += 0.8f;

            int rotation = Shader.PropertyToID("_R");
            int color = Shader.PropertyToID("_TintColor");
            Material mat = transform.GetComponent<SpriteRenderer>().material;

            float startR = transform.rotation.eulerAngles.z;
            startR = startR > 180 ? startR - 360 : startR;
            while (true)
            {
                // A triangle wave with a 7 second period: at time 0, t is 1 (alpha 1), and at 3.5
                // it is 0 (alpha 0.4).
                float t = Time.time / 7;
                t -= (int)t;
                t *= 2;
                t--;
                t = Mathf.Abs(t);

                mat.SetColor(color, new Color(1, 1, 1, Mathf.Lerp(0.4f, 1, t)));

                // Compares quaternion z components, which for z-only rotations are the sine of
                // half the angle, not degrees. The lerp fraction grows as the gap shrinks and is
                // capped at 1.
                float diftR = transform.rotation.z - firstImageStates[firstState].z;
                if (diftR != 0)
                {
                    float tr = RotationSpeed * Time.deltaTime / Mathf.Abs(diftR);
                    if (tr > 1)
                        tr = 1;
                    transform.rotation = Quaternion.Lerp(transform.rotation, firstImageStates[firstState], tr);
                }

                float angel = transform.rotation.eulerAngles.z; 
                angel = angel > 180 ? angel - 360 : angel;
                // The object's turn since start, in radians within -180 to 180 degrees, is
                // subtracted from the shader target.
                angel = Mathf.Deg2Rad * (angel - startR);
                float difR = mat.GetFloat(rotation) - (secondImageStates[secondState]-angel);
                if (difR != 0)
                {
                    // Steps 2 * RotationSpeed radians per second toward the target and snaps onto
                    // it once within one step.
                    float tValue = RotationSpeed * Time.deltaTime * 2;
                    if (tValue < Mathf.Abs(difR))
                        mat.SetFloat(rotation, mat.GetFloat(rotation) - tValue * Mathf.Sign(difR));
                    else
                        mat.SetFloat(rotation, secondImageStates[secondState] - angel);
                }

                // A circle of radius 0.1 around the start position.
                transform.position = centrPosition + new Vector3(Mathf.Sin(Time.time * RotationSpeed), Mathf.Cos(Time.time * RotationSpeed)) / 10;

                leftChild.LookAt(leftDirection, Vector3.up);
                rightChild.LookAt(rightDirection, Vector3.up);

                yield return null;
            }
        }

        private int firstState = 1;
        /// <summary>
        /// Indices outside the array are ignored, keeping the last valid state; the default of 1 is
        /// the middle entry.
        /// </summary>
        public void SetFirstState(int s)
        {
            if (s < 0)
                return;
            if(s >= firstImageStates.Length)
                return;
            firstState = s;
        }

        private int secondState = 1;
        public void SetSecondState(int s)
        {
            if (s < 0)
                return;
            if (s >= secondImageStates.Length)
                return;
            secondState = s;
        }
    }
}
