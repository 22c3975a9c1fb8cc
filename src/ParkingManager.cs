/*
 * Keeps a guide arrow over the player's car that points at the current parking spot. The arrow is
 * created on the first Update. Positioning starts on the following frame.
 */
using UnityEngine;

public class ParkingManager : MonoBehaviour {

	public PlayerCar playerCar;

	public GameObject arrowCarPrefab;
	private GameObject arrowCar;

	private Vector3 ARROW_OFFSET = new Vector3(0, 4, 0);

		// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		updateArrow ();
		}

		private void updateArrow () {

		if (arrowCar != null) {
			// Hidden when the car is within 5 units of the spot.
			arrowCar.SetActive (Vector3.Distance (playerCar.currentSkin.transform.position
				, LevelContainer.Instance.currentLevel.currentSpot.transform.position) > 5);
			arrowCar.transform.position = playerCar.currentSkin.transform.position + ARROW_OFFSET;
			arrowCar.transform.LookAt(LevelContainer.Instance.currentLevel.currentSpot.transform.position);
			} else {
			if (arrowCarPrefab != null) {
			arrowCar = Instantiate (arrowCarPrefab) as GameObject;  
			}

			}

	}
}
