/*
 * Repairs the current car's damage at Start and again on each press.
 */
using UnityEngine;

public class RepairBtn : BaseUIButtonScript {
	
	// Use this for initialization
	void Start () {
			game.playercar.currentSkin.GetComponent<EVP.VehicleDamage>().Repair(); 
	}

	public override void OnPointerDown (UnityEngine.EventSystems.PointerEventData eventData) {
		game.playercar.currentSkin.GetComponent<EVP.VehicleDamage>().Repair(); 
	}

	
}
