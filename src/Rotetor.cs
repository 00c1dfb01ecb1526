using UnityEngine;

public class Rotetor : MonoBehaviour {
	
	public float speed = 10f;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		// Spins about local Z at speed degrees per second on scaled time.
		transform.localRotation *= Quaternion.Euler(0,0,speed * Time.deltaTime);
	}
}
