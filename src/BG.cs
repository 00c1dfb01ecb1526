using UnityEngine;

public class BG : MonoBehaviour {

	// Use this for initialization
	void Start ()
	{
	    // Needs a child named bg_3d; Find returns null and this throws without one.
	    transform.Find("bg_3d").gameObject.SetActive(true);
	}
}
