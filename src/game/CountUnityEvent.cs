/*
 * Concrete UnityEvent with one int argument, usable as a serializable event field type.
 */
namespace game
{
	using UnityEngine.Events;

	public class CountUnityEvent : UnityEvent<int>
	{
		
	}
}
