/*
 * Shows only the car skin picked in DataManager and points the camera at it when enabled. It also
 * switches that skin's engine audio on or off every frame, following the sound setting.
 */
using UnityEngine;

public class PlayerCar : MonoBehaviour {

	public EVP.VehicleCameraController camera;

	public CarSkinElement[] cars;
	internal CarSkinElement currentSkin;

	private void Update () {
		if (SoundManager.Instance.soundEnabled) {
			currentSkin.GetComponent<EVP.VehicleAudio>().enabled = true;
			currentSkin.GetComponent<EVP.VehicleAudio>().isActive = true;
		} else {
			currentSkin.GetComponent<EVP.VehicleAudio>().enabled = false;
			currentSkin.GetComponent<EVP.VehicleAudio>().isActive = false;
		}
	}

	void OnEnable () {

		currentSkin = cars[DataManager.Instance.currentCar];

		for (int i = 0; i < cars.Length; i++) {
			// Activates only the chosen skin; every other skin is deactivated.
			cars[i].gameObject.SetActive(i == DataManager.Instance.currentCar);
		}

		camera.SetTarget (currentSkin.transform);
	}
}
