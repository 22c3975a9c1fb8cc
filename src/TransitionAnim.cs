using System;
using UnityEngine;

public class TransitionAnim : MonoBehaviour {

	/// <summary>
	/// Covers the screen, then runs the change behind it.
	/// </summary>
	public void startTransition(Action endAction)
	{
		gameObject.playTween(true, (target) => {
			endAction();
		});
	}

	public void endTransitionAnim()
	{
		gameObject.playTween(false, (target) => {
			target.SetActive(false);
			CustomUnitySingleton<UserInterface>.Instance.endTransition();
		});
	}
}
