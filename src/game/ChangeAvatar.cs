/*
 * Sets the Animator's avatar to avatar_death whenever the animator state holding this behaviour is
 * entered.
 */
using UnityEngine;

namespace game
{
    public class ChangeAvatar : StateMachineBehaviour
    {
        public Avatar avatar_walk, avatar_death;

        override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            animator.avatar = avatar_death;
        }
    }
}
