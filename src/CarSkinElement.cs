using UnityEngine;

/// <summary>
/// Marks each car of PlayerCar.cars.
/// </summary>
public class CarSkinElement : MonoBehaviour {
}
