using UnityEngine;
using UnityEngine.EventSystems;

public abstract class BaseUIButtonScript : MonoBehaviour, IPointerDownHandler {

	public GameHud game {
		get { return GameHud.Instance; }
	}

	public abstract void OnPointerDown(PointerEventData eventData);
}
