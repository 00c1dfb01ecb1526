using UnityEngine;

public class MapRakPosition : MonoBehaviour {


	public Vector2[] pos;
	private int index = 0;

	public void nextPosition()
	{
		// index starts at 0, so the first call moves to pos[1]. With three entries the order is 1,
		// 2, 0, 1.
		index = (index +1) % pos.Length;

		this.gameObject.GetComponent<RectTransform>().anchoredPosition = pos[index];
	}
}
