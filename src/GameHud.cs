/*
 * Runs the in-game HUD for one parking level. On enable it hides all child panels, resets health,
 * timer and state, and activates the map and level chosen through LevelContainer and DataManager.
 * Each frame, Update drives a ParkingState machine, advances the level timer and ticks the level
 * through mUpdate. Fail, continue, win and navigation handlers, called from UI buttons or level
 * code, change the state and swap base panels through UserInterface. Several of them also change
 * Time.timeScale, and the navigation handlers put it back to 1 before changing screens.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Xml.Serialization;

public class GameHud : CustomUnitySingleton<GameHud> {

	/// <summary>
	/// Update moves Init to Game on the first throttle or reverse input, and toggles Game and Pause
	/// with the HUD panel's visibility. End is entered by a time-out, setContinueFailPanel,
	/// clickAbandonLevel or winGame.
	/// </summary>
	public enum ParkingState
    {
		Pause,
		Init,
		Game,
		End,
    }

	public GameObject hudPanel;
	public GameObject gameContainer;
	public GameObject tutorialPanel;
	public GameObject hitContinuePanel;
	public GameObject failPanel;
	public GameObject completePanel;
	public GameObject[] starsObjects;
	public PlayerCar playercar;
    public Text timeLabel;
	/// <summary>
	/// Seconds taken off the elapsed time when the player continues after a fail other than a
	/// time-out.
	/// </summary>
	private const int BONUS_TIME = 10;
    /// <summary>
    /// Selects the title in HitContinuePanel and the time rule in continueLevelFromFail; Update
    /// sets it to 1 for a time-out.
    /// </summary>
    internal int failReasonIndex;
    internal LevelClass currentLevel;
    /// <summary>
    /// Elapsed seconds spent in Game state, accumulated from the scaled Time.deltaTime and compared
    /// against currentLevel.timeLevel.
    /// </summary>
    internal float levelTime;
    internal ParkingState currentState;
    internal int health;
    /// <summary>
    /// Set once the player continues after a fail, which rules out three stars for the rest of the
    /// attempt.
    /// </summary>
    private bool hasGameContinued;
	
	/// <summary>
	/// timeLevel[0] and timeLevel[1] are the three-star and two-star limits. With timeLevel {30,
	/// 60, 90}, 25 s without a continue gives 3, while 25 s after a continue or 45 s gives 2, and
	/// 70 s gives 1.
	/// </summary>
	public int finalStars
    {
        get { return (levelTime < currentLevel.timeLevel[0] && !hasGameContinued) ? 3 : ((levelTime < currentLevel.timeLevel[1]) ? 2 : 1); }
    }

    void OnEnable()
    {
        // Restored first because the Pause and End states leave time slowed.
        Time.timeScale = 1;  
        // Hides every child panel so that only the base panel registered next is shown.
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(false);
        }
			
        CustomUnitySingleton<UserInterface>.Instance.setPanelEnabled();
        CustomUnitySingleton<UserInterface>.Instance.setBasePanel(hudPanel);

        gameContainer.SetActive(true);

        hasGameContinued = false;
        health = DataManager.Instance.maxHealth;
        levelTime = 0;

        currentState = ParkingState.Init;

        // Cached here and read every frame by Update, finalStars and continueLevelFromFail.
        currentLevel = CustomUnitySingleton<LevelContainer>.Instance.currentLevel;

        print(currentLevel);
        print(DataManager.Instance.currentLevelNormal);
        CustomUnitySingleton<LevelContainer>.Instance.setActiveMap(currentLevel.mapObject);
        CustomUnitySingleton<LevelContainer>.Instance.setActiveLevel(DataManager.Instance.currentLevelNormal);
        
        currentLevel.initialize();
		
		// Stars start hidden, and Update then tweens them in according to finalStars.
		foreach(GameObject star in starsObjects)
        {
			star.SetActive(false);
		}
    }

    void OnDisable()
    {
        // Guards against the container already being destroyed when this component is disabled.
        if (gameContainer != null)
        {
            gameContainer.SetActive(false);
        }
        StopAllCoroutines();
    }

    public void endTutorial()
    {
    }

    public void startGame()
    {
        currentState = ParkingState.Game;
    }

    void Update()
    {
        // Shows the remaining time: the limit timeLevel[2] minus the elapsed time.
        timeLabel.text = UtilParking.FormatSeconds(currentLevel.timeLevel[2] - levelTime);
		
		for(int i = 0; i < starsObjects.Length; i++)
        {
			// Star i stays visible while i is below finalStars, so the row shrinks from three
			// stars toward one as time passes.
			Utils.setVisibleTween(starsObjects[i], i < finalStars);
		}

        // The level waits in Init, with the timer stopped, until throttle or reverse is pressed.
        if (currentState == ParkingState.Init && (CustomUnitySingleton<GameController>.Instance.throttle > 0 || CustomUnitySingleton<GameController>.Instance.reverse > 0))
        {
            currentState = ParkingState.Game;
        }
        // Another panel covering the HUD pauses play by nearly stopping time rather than setting
        // it to zero.
        if (currentState == ParkingState.Game && !CustomUnitySingleton<UserInterface>.Instance.isPanelActive(hudPanel)) //pause
        {
            Time.timeScale = 0.005f;
            currentState = ParkingState.Pause;
        }
        if (currentState == ParkingState.Pause && CustomUnitySingleton<UserInterface>.Instance.isPanelActive(hudPanel))
        {
            Time.timeScale = 1;
            currentState = ParkingState.Game;
        }

        // The timer runs only while the level reports that the car is not parking.
        if (currentState == ParkingState.Game && !currentLevel.isParking)
        {

            levelTime += Time.deltaTime;
            // Reaching the limit is fail reason 1; the base panel is cleared and the continue
            // panel is tweened in.
            if (levelTime >= currentLevel.timeLevel[2])
            {
                failReasonIndex = 1;
                currentState = ParkingState.End;
                CustomUnitySingleton<UserInterface>.Instance.setNewBasePanel(null, delegate()
                {
                    Utils.playTween(hitContinuePanel, true, delegate(GameObject target)
                    {
                    });
                });
            }
        }
        // In End the game keeps running at one fifth speed until a handler resets timeScale.
        if (currentState == ParkingState.End)
        {
            Time.timeScale = 0.2f;
        }


        if (currentState == ParkingState.Game)
        {

            // Level logic runs only in Game, so it is frozen in Init, Pause and End.
            currentLevel.mUpdate();

        }
    }

    /// <summary>
    /// Entry point for fails raised outside the timer; reason selects the fail title and the time
    /// rule used when continuing.
    /// </summary>
    public void setContinueFailPanel(int reason)
    {
        failReasonIndex = reason;
        currentState = ParkingState.End;
        CustomUnitySingleton<UserInterface>.Instance.setNewBasePanel(hitContinuePanel);
    }
    /// <summary>
    /// Gives up after a fail: it restores normal time, tweens in the fail panel and hides the
    /// continue panel.
    /// </summary>
    public void clickAbandonLevel()
    {
        Time.timeScale = 1;
        currentState = ParkingState.End;
        CustomUnitySingletonPersistent<AnalyticsManager>.Instance.SendEventHit("Abandon", "HitContinueForFree", "HitContinueForFree", 1);
        CustomUnitySingleton<UserInterface>.Instance.setNewBasePanel(null, delegate()
        {
            Utils.playTween(failPanel, true, delegate(GameObject target)
            {
            });
        });
        hitContinuePanel.SetActive(false);
    }
    /// <summary>
    /// Continues by spending one diamond; with no diamonds the store opens instead. The continue
    /// panel is hidden in both cases.
    /// </summary>
    public void clickContinueFor1()
    {
        CustomUnitySingletonPersistent<AnalyticsManager>.Instance.SendEventHit("HitContinueForDiamond", "HitContinueForDiamond", "HitContinueForDiamond", 1);

        if (DataManager.Instance.persistentObject.diamonds > 0)
        {
            DataManager.Instance.persistentObject.diamonds -= 1;
            CustomUnitySingletonPersistent<AnalyticsManager>.Instance.SendEventHit("ContinueForDiamond", "ContinueForDiamond", "ContinueForDiamond", 1);
            continueLevelFromFail();
			Time.timeScale = 1;
        }
        else
        {
            CustomUnitySingleton<UserInterface>.Instance.goToPanel(CustomUnitySingleton<UserInterface>.Instance.storePanel);
           
        }
        hitContinuePanel.SetActive(false);
    }
    public void clickContinueForFree()
    {
        CustomUnitySingletonPersistent<AnalyticsManager>.Instance.SendEventHit("HitContinueForFree", "HitContinueForFree", "HitContinueForFree", 1);

        // The continue happens only in the ad callback, but the panel is hidden at once.
        CustomUnitySingletonPersistent<GlobalAdManager>.Instance.showVideoAds(delegate
        {
            CustomUnitySingletonPersistent<AnalyticsManager>.Instance.SendEventHit("ContinueForFree", "ContinueForFree", "ContinueForFree", 1);
            continueLevelFromFail();
            Time.timeScale = 1;
        }, GlobalAdManager.VideoAdsPlacement.continuePlay);
        hitContinuePanel.SetActive(false);
    }
    public void continueLevelFromFail()
    {
        // A time-out restarts the clock from zero. Other fails subtract BONUS_TIME, floored at 0,
        // so 25 s becomes 15 s and 7 s becomes 0.
        if (failReasonIndex == 1)
        {
            levelTime = 0;
        }
        else
        {
            levelTime = levelTime >= BONUS_TIME ? levelTime - BONUS_TIME : 0;   
        }

        health = DataManager.Instance.maxHealth;
        hasGameContinued = true;
        currentState = ParkingState.Game;
        CustomUnitySingleton<UserInterface>.Instance.setNewBasePanel(hudPanel);
    }

    public void winGame()
    {
		currentState = ParkingState.End;

		// Stars are read from the elapsed time at the moment of winning and passed to DataManager.
		DataManager.Instance.levelComplete(finalStars);

        CustomUnitySingleton<UserInterface>.Instance.setNewBasePanel(null, delegate()
        {
            Utils.playTween(completePanel, true, delegate(GameObject target)
            {
            });
        });
    }
    public void freezePosition()
    {
        // The first assignment replaces any earlier constraints, and the next two add the Y and Z
        // position locks.
        playercar.currentSkin.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezePositionX;
        playercar.currentSkin.GetComponent<Rigidbody>().constraints |= RigidbodyConstraints.FreezePositionY;
        playercar.currentSkin.GetComponent<Rigidbody>().constraints |= RigidbodyConstraints.FreezePositionZ;
    }

    public void restartClick()
    {
        Time.timeScale = 1;
        // Reloads the Game screen at normal speed, requesting an interstitial ad in the change
        // callback.
        CustomUnitySingleton<UserInterface>.Instance.changeScreen(ScreenName.Game, null, delegate()
        {            
            CustomUnitySingletonPersistent<GlobalAdManager>.Instance.showInterstitialAds(1);
        });
    }

    public void clickContinueFromWin()
    {
        // Advances DataManager to the next level before returning to the garage.
        DataManager.Instance.setNextLevel();
        CustomUnitySingleton<UserInterface>.Instance.changeScreen(ScreenName.Garage, null, delegate()
        {
            CustomUnitySingletonPersistent<GlobalAdManager>.Instance.showInterstitialAds(0);
        });
    }


    public void levelClick()
    {
        // levelClick, menuClick and garageClick each reset the state and timeScale before changing
        // screens; this one also opens the level select panel.
        currentState = GameHud.ParkingState.Init;
        Time.timeScale = 1;
        CustomUnitySingleton<UserInterface>.Instance.changeScreen(ScreenName.Titlescreen, CustomUnitySingleton<UserInterface>.Instance.levelSelect, delegate()
        {
            CustomUnitySingletonPersistent<GlobalAdManager>.Instance.showInterstitialAds(0);
        });
    }

    public void menuClick()
    {
        currentState = GameHud.ParkingState.Init;
        Time.timeScale = 1;
        CustomUnitySingleton<UserInterface>.Instance.changeScreen(ScreenName.Titlescreen, null, delegate()
        {
            CustomUnitySingletonPersistent<GlobalAdManager>.Instance.showInterstitialAds(0);
        });
    }
    public void garageClick()
    {
        currentState = GameHud.ParkingState.Init;
        Time.timeScale = 1;
        CustomUnitySingleton<UserInterface>.Instance.changeScreen(ScreenName.Garage,null, delegate ()
        {
            CustomUnitySingletonPersistent<GlobalAdManager>.Instance.showInterstitialAds(0);
        });
    }

    
    public void hitCheckPoint()
    {

    }
    public void resetProgress()
    {
        DataManager.Instance.resetProgress();
    }
}
