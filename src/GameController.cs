using UnityEngine;

public class GameController : CustomUnitySingleton<GameController> {

	internal float throttle;
	internal float reverse;

	void Update()
	{
		// The positive part of the axis is the throttle, the negative part the reverse.
		float vertical = Input.GetAxis("Vertical");
		throttle = Mathf.Max(vertical, 0);
		reverse = Mathf.Max(-vertical, 0);
	}
}
