/*
 * Picks one random speed between minSpeed and maxSpeed per instance at Awake and sets the
 * animator's "speed" on state entry. It also writes 1 to "transitionIndex" on every update frame
 * of the state.
 */
namespace game
{
	using UnityEngine;

	public class StartRandomSetting : UnityEngine.StateMachineBehaviour
	{
		public float minSpeed = 0.9f;
		public float maxSpeed = 1.2f;

		private float _speed;
		
		private void Awake()
		{
			_speed = Random.Range(this.minSpeed, this.maxSpeed);
		}

		override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			 
			animator.SetFloat("speed", _speed);
		}
		
		override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			animator.SetInteger("transitionIndex", 1);
		}
	}
}
