/*
 * Holds an editable Probability value on an animator state, 0.5 by default.
 */
namespace game
{
	using UnityEngine;

	public class TransitionProbability : UnityEngine.StateMachineBehaviour
	{
		public float Probability = 0.5f;
	}
}
