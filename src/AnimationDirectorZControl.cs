/*
 * Each LateUpdate, in edit mode too, derives the object's z from its y through
 * CommonIncludes.PlaneAngle. It also rotates ModelTransform from the 2D step since the previous
 * frame.
 */
using game;
using UnityEngine;

[ExecuteInEditMode]
public class AnimationDirectorZControl: MonoBehaviour
{
    
    public Transform ModelTransform;
    public bool InitialRotationSign=true;
    private Vector2 _previousPos=Vector3.zero;
    
    void LateUpdate()
    {
        
        Vector3 t = transform.position;
        t.z = t.y * CommonIncludes.PlaneAngle;
        transform.position = t;

        // Skipped on the first frame, and whenever the last position was exactly the origin.
        if (_previousPos != Vector2.zero)
        {
            // Previous minus current, so the vector points back along the movement.
            Vector2 delta= _previousPos-(Vector2)transform.position;

            int sign = InitialRotationSign ? 1 : -1;
            
            ModelTransform.rotation =Quaternion.Euler(0,-90*sign,35.7f*sign)  * CommonIncludes.DirectionByVector2(delta);
            
        }
        
        _previousPos = transform.position;
    }
}
