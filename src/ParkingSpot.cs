using UnityEngine;

public class ParkingSpot : MonoBehaviour {

	/// <summary>
	/// A focused spot shows at full alpha; an unfocused one fades out and is deactivated.
	/// </summary>
	public void setFocus(bool focus)
	{
		gameObject.playTween(focus, (target) => {
			target.SetActive(focus);
		}, true);
	}
}
