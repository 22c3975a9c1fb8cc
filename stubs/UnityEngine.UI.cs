// Stand-in for Unity's UI and event system (UnityEngine.UI, UnityEngine.EventSystems): labels that
// hold their text, buttons whose clicks the host invokes, and the event system's on/off switch.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
	public class Text : MonoBehaviour
	{
		public string text = string.Empty;
	}

	public class Button : MonoBehaviour
	{
		public class ButtonClickedEvent
		{
			readonly List<Action> listeners = new List<Action>();

			public void AddListener(Action call)
			{
				listeners.Add(call);
			}

			public void Invoke()
			{
				foreach (var call in listeners.ToArray())
					call();
			}
		}

		public ButtonClickedEvent onClick = new ButtonClickedEvent();
	}
}

namespace UnityEngine.EventSystems
{
	public class EventSystem : MonoBehaviour
	{
		public static EventSystem current { get; private set; }

		void Awake()
		{
			current = this;
		}
	}

	public class PointerEventData
	{
		public readonly EventSystem eventSystem;

		public PointerEventData(EventSystem eventSystem)
		{
			this.eventSystem = eventSystem;
		}
	}

	public interface IPointerDownHandler
	{
		void OnPointerDown(PointerEventData eventData);
	}
}
