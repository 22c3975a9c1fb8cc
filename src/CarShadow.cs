using UnityEngine;

public class CarShadow : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// A 90 degree pitch lays the shadow flat, and it follows only the parent's heading.
		transform.rotation = Quaternion.Euler(90, transform.parent.rotation.eulerAngles.y, 0);
	}
}
