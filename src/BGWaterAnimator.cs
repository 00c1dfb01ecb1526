/*
 * Passes the Speed field to the Animator's "Speed" float parameter once, at start.
 */
using UnityEngine;

public class BGWaterAnimator : MonoBehaviour
{
    private Animator _animator;

    public float Speed = 0.6f;

    void Start()
    {
        _animator = GetComponent<Animator>();
        _animator.SetFloat("Speed", Speed);
    }
}
