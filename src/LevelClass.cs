/*
 * Runs one level as an ordered chain of parking spots. initialize focuses the first spot and puts
 * the car at the start point. mUpdate, called from outside, checks the distance to the current
 * spot. Reaching the last spot wins the game; reaching any earlier one advances to the next and
 * reports a checkpoint.
 */
using UnityEngine;

public class LevelClass : MonoBehaviour {

	readonly float MAX_DISTANCE_CHECK = 20;

	public GameObject mapObject;
	public float[] timeLevel;
	public GameObject startPoint;
	public ParkingSpot[] parkingSpotArray;

	internal int currentSpotIndex = 0;

	internal bool isParking = false;

	private float winTimer = 0;


	public void initialize () {
		
		currentSpotIndex = 0;
		for (int i = 0; i < parkingSpotArray.Length; i++) {
			parkingSpotArray[i].setFocus (i == 0);
		}

		// Sets normal time speed, as the time scale may have been changed before the level starts.
		Time.timeScale = 1;

		Transform posTrans = startPoint.transform;
		game.playercar.currentSkin.transform.position = posTrans.position;
		game.playercar.currentSkin.transform.eulerAngles = posTrans.eulerAngles;
	}

	public ParkingSpot currentSpot {
		get {
			return parkingSpotArray [currentSpotIndex];
		}
	}
	public GameHud game {
		get {
			return GameHud.Instance;
		}
	}
	public void mUpdate () {
				float distance = Vector3.Distance (game.playercar.currentSkin.transform.position, currentSpot.transform.position);
				if (distance < MAX_DISTANCE_CHECK) {
						if (currentSpotIndex == parkingSpotArray.Length - 1) {
								game.winGame ();
						} else {
								goNextSpot ();
								game.hitCheckPoint ();
						}
				}
		}

		public void goNextSpot () {
		// Keeps the reached spot before the index moves, so the tween callback hides that spot and
		// not the newly focused one.
		GameObject reachedSpot = currentSpot.gameObject;
		Utils.playTween(reachedSpot, false, (e) => {
			reachedSpot.SetActive(false);
		}, true);
		currentSpotIndex++;
		currentSpot.setFocus (true);
	}
}
