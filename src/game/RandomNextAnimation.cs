/*
 * Picks a weighted random transition whenever its animator state is entered and writes index+1 to
 * the "transitionIndex" parameter. Awake turns the weights into running sums. With an empty list
 * nothing is written.
 */
namespace game
{
	using System.Collections.Generic;
	using UnityEngine;

	public class RandomNextAnimation : UnityEngine.StateMachineBehaviour
	{
		public List<float> TransitionProbabilities = new List<float>();
		private float[] _probabilitiesSum;
		private int _count;
		
		private void Awake()
		{
			_count = this.TransitionProbabilities.Count;

			if (_count <= 0)
			{
				return;
			}
			
			_probabilitiesSum = new float[_count];
			_probabilitiesSum[0] = this.TransitionProbabilities[0];
			
			for (int i = 1; i < _count; i++)
			{
				_probabilitiesSum[i] = _probabilitiesSum[i-1] + this.TransitionProbabilities[i];
			}
		}
		
		override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			this.OnState(animator);
		}

		private void OnState(Animator animator)
		{
			if (_count <= 0)
			{
				return;
			}
			
			// Weights need not sum to 1 because the range is their total. E.g. weights [0.2, 0.3,
			// 0.5] give sums [0.2, 0.5, 1.0]; a roll of 0.35 selects index 1, so transitionIndex
			// becomes 2.
			float rnd = UnityEngine.Random.Range(0,_probabilitiesSum[_count - 1]);
			int index = 0;
			for (int i = 0; i < _count; i++)
			{
				if (rnd < _probabilitiesSum[i])
				{
					index = i;
					break;
				}
			}
			
			animator.SetInteger("transitionIndex", index+1);
		}
	}
}
