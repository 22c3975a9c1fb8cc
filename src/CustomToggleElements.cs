using UnityEngine;

public class CustomToggleElements : MonoBehaviour {

	public GameObject onElement;
	public GameObject offElement;

	private bool _value;

	public bool value {
		get { return _value; }
		set {
			_value = value;
			onElement.SetActive(value);
			offElement.SetActive(!value);
		}
	}
}
