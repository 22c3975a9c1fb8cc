/*
 * Manages the app's screens and a stack of panels inside the current screen. changeScreen plays a
 * transition animation. Its callback hides the old screen, deactivates the tracked panels, clears
 * the stack and shows the new screen. endTransition clears the transitionActive flag that blocks
 * overlapping screen changes. Within a screen, setBasePanel seeds the stack, goToPanel pushes a
 * panel after tweening out the top one, and backToPanel and backToStart pop. Touch input is turned
 * off while a tween runs and back on in its callback.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using System;
using UnityEngine.UI;

public class UserInterface : CustomUnitySingleton<UserInterface> {
	List<GameObject> panelList = new List<GameObject>();
	int panelIndex = 0;
	public GameObject[] screenObjects;
	public ScreenName defaultScreen;
	ScreenName currentScreen;
	GameObject screenFirstPanel;
	public GameObject levelSelect;
	internal AudioListener audioListener;
	EventSystem eventSystem;
	internal bool transitionActive = false;
	public TransitionAnim transitionPanel;
	public GameObject crosspromotionPanel;
	public GameObject storePanel;
	public GameObject transactionCompletePanel;

	/// <summary>
	/// Only the screen at defaultScreen's index starts active, since screenObjects is indexed by
	/// the ScreenName value; its order must match that enum.
	/// </summary>
	protected override void CustomAwake() {
		audioListener = GetComponent<AudioListener>();
		audioListener.enabled = false;
		for(int i = 0;i < screenObjects.Length;i++) {
			screenObjects[i].SetActive(i == (int)defaultScreen);
		}
		currentScreen = defaultScreen;
		eventSystem = EventSystem.current;
	}

	/// <summary>
	/// In the editor the event system is left alone, so input is never blocked there.
	/// </summary>
	public void setTouchInput(bool value) {
		if(!Application.isEditor) {
			eventSystem.enabled = value;
		}
	}

	public void changeScreen(ScreenName screen, GameObject firstPanel = null, Action endAction = null) {
		AnalyticsManager.Instance.changeScreen("_subscreen_" + screen);
		// A request made while transitionActive is set is dropped, though the analytics call above
		// still runs.
		if(!transitionActive) {
			// Kept until setBasePanel, which pushes it on top of the new screen's base panel.
			screenFirstPanel = firstPanel;
			setTouchInput(false);
			transitionActive = true;
			transitionPanel.startTransition(()=> {
				setTouchInput(true);
				screenObjects[(int)currentScreen].SetActive(false);
				currentScreen = screen;
				foreach(var item in panelList) {
					if(item != null) {
						item.SetActive(false);
					}
				}
				panelList = new List<GameObject>();
				panelIndex = 0;
				audioListener.enabled = false;
				screenObjects[(int)currentScreen].SetActive(true);
				if(endAction != null) {
					endAction();
				}
			});
		}
	}

	public void setPanelEnabled() {
		if(transitionActive) {
			transitionPanel.endTransitionAnim();
		}
	}

	public void setBasePanel(GameObject basePanel) {
		panelList = new List<GameObject> { basePanel };
		Utils.setVisibleTween(basePanel, true);
		panelIndex = 0;
		if(screenFirstPanel != null) {
			goToPanel(screenFirstPanel);
			screenFirstPanel = null;
		}
	}

	public void setNewBasePanel(GameObject basePanel, Action endAction = null) {
		Action endAnim = ()=> {
			panelList = new List<GameObject> { basePanel };
			panelIndex = 0;
			if(basePanel != null) {
				basePanel.playTween(true);
			}
			if(endAction != null) {
				endAction();
			}
		};
		// panelList must already hold an entry, for example from setBasePanel; indexing an empty
		// list throws.
		if(panelList[panelIndex] == null) {
			endAnim();
		} else {
			setTouchInput(true);
			panelList[panelIndex].SetActive(false);
			endAnim();
		}
	}

	public void endTransition() {
		transitionActive = false;
		MobileManager.Instance.rateThisApp();
	}

	public void goToPanel(GameObject panel) {
		Action endAnim = ()=> {
			panelList.Add(panel);
			panelIndex++;
			panel.playTween(true);
		};
		// A null top entry skips the outgoing tween; pushing the panel already on top does
		// nothing.
		if(panelList[panelIndex] == null) {
			endAnim();
		} else {
			if(panel != panelList[panelIndex]) {
				setTouchInput(false);
				panelList[panelIndex].playTween(false, (a)=> {
					setTouchInput(true);
					panelList[panelIndex].SetActive(false);
					endAnim();
				});
			}
		}
	}

	public void backToPanel() {
		setTouchInput(false);
		panelList[panelIndex].playTween(false, (a)=> {
			setTouchInput(true);
			panelList[panelIndex].SetActive(false);
			// With [base, A, B] and panelIndex 2, B is removed and A, at index 1, tweens back in.
			panelList.RemoveAt(panelIndex);
			panelIndex--;
			if(panelList[panelIndex] != null) {
				panelList[panelIndex].playTween(true);
			}
		});
	}

	public void backToStart() {
		setTouchInput(false);
		panelList[panelIndex].playTween(false, (a)=> {
			setTouchInput(true);
			panelList[panelIndex].SetActive(false);
			// Removes every entry above the base; with panelIndex 3 it drops entries 1 to 3.
			panelList.RemoveRange(1, panelIndex);
			panelIndex = 0;
			if(panelList[panelIndex] != null) {
				panelList[panelIndex].playTween(true);
			}
		});
	}

	public bool isPanelActive(GameObject panel) {
		return panelList[panelIndex] == panel;
	}

	public void completeTransaction(bool result) {
		goToPanel(transactionCompletePanel);
		transactionCompletePanel.GetComponent<CustomToggleElements>().value = result;
	}
}
