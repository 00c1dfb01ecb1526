/*
 * nextPosition moves the RectTransform to a random height between min_value and max_value, keeping
 * its x.
 */
using UnityEngine;

public class MapCloudPosition : MonoBehaviour {

	public float max_value,min_value;

	public void nextPosition()
	{
        Vector2 v = this.gameObject.GetComponent<RectTransform>().anchoredPosition;
		v.y = Random.Range(min_value, max_value);
		this.gameObject.GetComponent<RectTransform>().anchoredPosition = v;
	}
}
