// The host's part of the game's scene file: creates the objects, adds the scripts, fills their
// inspector fields and wires the buttons, then sets the scene active, the managers first. It also
// plays the scene as the engine's input would: clicks, the car's movement and frames.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using EVP;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class GameScene
{
	public const float frameSeconds = 1f / 30;
	public const int carCount = 12;
	public const int levelCount = 24;

	// The inspector's price in diamonds of each car.
	static readonly int[] carPrices = { 0, 5, 10, 15, 20, 25, 30, 40, 50, 60, 80, 100 };

	// The bundled worksheets, as the sheet service sends them.
	public const string settingsJson = "[{\"key\":\"gameUpdateLevel\",\"value\":\"0\"},{\"key\":\"googleAnalyticsId\",\"value\":\"UA-00000000-1\"}]";
	public const string adCodesJson = "[{\"key\":\"unityAdsId\",\"value1\":\"1000001\",\"value2\":\"1000002\"}]";
	public static string itemPricesJson
	{
		get { return "[" + string.Join(",", carPrices.Select((price, i) => "{\"key\":\"Car" + i + "\",\"value1\":\"0\",\"value2\":\"" + price + "\"}")) + "]"; }
	}

	static readonly List<GameObject> activeAtStart = new List<GameObject>();

	/// <summary>Builds the scene, sets it active and runs its first frame.</summary>
	public static void Build()
	{
		activeAtStart.Clear();

		add<DataManager>("DataManager");
		var localDataManager = add<LocalDataManager>("LocalDataManager");
		localDataManager.bundleId = "com.example.carparking";
		localDataManager.bundleVersion = "1.0";
		localDataManager.spreadsheetId = string.Empty;
		localDataManager.spreadsheetPass = string.Empty;
		localDataManager.localData = new LocalDataObject
		{
			gameUpdateLevel = 0,
			googleAnalyticsId = "UA-00000000-1",
			unityAdsId = new LocalDataObject.AdCode { value1 = "1000001", value2 = "1000002" },
			rateLink = new LocalDataObject.ExternalLink { googlePlay = "market://details?id=com.example.carparking", iTunes = "itms-apps://itunes.apple.com/app/id000000000" },
			localItemsSettings = new LocalDataObject.LocalItemsSettings
			{
				carSkinsPrices = carPrices.Select((price, i) => new LocalDataObject.LocalItemsSettings.ItemPrices { name = "Car" + i, priceDiamonds = price }).ToArray(),
			},
		};
		localDataManager.localDataStrings = new[] { settingsJson, adCodesJson, itemPricesJson };
		add<GameManager>("GameManager").gameType = GameManager.GameType.Android;
		add<AnalyticsManager>("AnalyticsManager");
		add<SeltetorGoogleAnalytics>("SeltetorGoogleAnalytics");
		add<UnityAdsManager>("UnityAdsManager");
		add<GlobalAdManager>("GlobalAdManager");
		var soundManager = add<SoundManager>("SoundManager");
		soundManager.music = soundManager.gameObject.AddComponent<AudioSource>();
		add<MobileManager>("MobileManager");
		add<EventSystem>("EventSystem");

		// The garage screen and its world.
		var ui = add<UserInterface>("UserInterface");
		ui.gameObject.AddComponent<AudioListener>();
		var titleScreen = obj("Titlescreen", ui.transform, false);
		var garage = add<Garage>("GarageScreen", ui.transform, false);
		garage.menuPanel = obj("Menu", garage.transform, false);
		garage.playButton = button("Play", garage.menuPanel);
		garage.buyButton = button("Buy", garage.menuPanel);
		garage.buyLabel = text("BuyLabel", garage.buyButton, string.Empty);
		garage.leftButton = button("Left", garage.menuPanel);
		garage.rightButton = button("Right", garage.menuPanel);
		garage.lockedCarPanel = obj("LockedCar", garage.menuPanel.transform);
		text("LockedLabel", garage.lockedCarPanel, "Locked");
		garage.garageObject = obj("GarageWorld", null, false);
		garage.carsArray = Enumerable.Range(0, carCount).Select(i => obj("GarageCar" + i, garage.garageObject.transform, false)).ToArray();
		garage.camera = add<VehicleCameraController>("GarageCamera", garage.garageObject.transform);

		// The game screen: the HUD and its panels, each button wired to its handler.
		var hud = add<GameHud>("GameScreen", ui.transform, false);
		hud.hudPanel = obj("HUD", hud.transform);
		hud.timeLabel = text("TimeLabel", hud.hudPanel, string.Empty);
		hud.starsObjects = Enumerable.Range(1, 3).Select(i => text("Star" + i, hud.hudPanel, "*").gameObject).ToArray();
		button("Repair", hud.hudPanel).AddComponent<RepairBtn>();
		var hitContinue = add<HitContinuePanel>("HitContinue", hud.transform);
		hud.hitContinuePanel = hitContinue.gameObject;
		hitContinue.titleLabel = text("Title", hud.hitContinuePanel, string.Empty);
		button("ContinueForDiamond", hud.hitContinuePanel, hud.clickContinueFor1);
		hitContinue.adsButton = button("ContinueForFree", hud.hitContinuePanel, hud.clickContinueForFree);
		button("Abandon", hud.hitContinuePanel, hud.clickAbandonLevel);
		hud.failPanel = obj("Fail", hud.transform);
		hud.completePanel = obj("Complete", hud.transform);
		button("Continue", hud.completePanel, hud.clickContinueFromWin);
		foreach (var panel in new[] { hud.failPanel, hud.completePanel })
		{
			button("Restart", panel, hud.restartClick);
			button("Menu", panel, hud.menuClick);
			button("Levels", panel, hud.levelClick);
			button("Garage", panel, hud.garageClick);
		}

		// The game world: the player's cars, the controller, the arrow and the levels.
		hud.gameContainer = obj("GameContainer", null, false);
		var playerCar = add<PlayerCar>("PlayerCar", hud.gameContainer.transform);
		playerCar.camera = add<VehicleCameraController>("CarCamera", hud.gameContainer.transform);
		playerCar.cars = Enumerable.Range(0, carCount).Select(i => car(i, playerCar.transform)).ToArray();
		hud.playercar = playerCar;
		add<GameController>("GameController", hud.gameContainer.transform);
		var parkingManager = add<ParkingManager>("ParkingManager", hud.gameContainer.transform);
		parkingManager.playerCar = playerCar;
		parkingManager.arrowCarPrefab = obj("Arrow", null, false);
		var levelContainer = add<LevelContainer>("LevelContainer", hud.gameContainer.transform);
		levelContainer.maps = new[] { obj("Map0", hud.gameContainer.transform), obj("Map1", hud.gameContainer.transform) };
		levelContainer.levels = Enumerable.Range(0, levelCount).Select(i => level(i, levelContainer)).ToArray();

		// The rest of the interface, over the screens.
		ui.screenObjects = new[] { titleScreen, garage.gameObject, hud.gameObject };
		ui.defaultScreen = ScreenName.Garage;
		ui.levelSelect = obj("LevelSelect", ui.transform, false);
		ui.storePanel = obj("Store", ui.transform, false);
		button("Back", ui.storePanel, ui.backToPanel);
		ui.crosspromotionPanel = obj("CrossPromotion", ui.transform, false);
		ui.transactionCompletePanel = obj("TransactionComplete", ui.transform, false);
		var toggle = ui.transactionCompletePanel.AddComponent<CustomToggleElements>();
		toggle.onElement = text("PurchaseComplete", ui.transactionCompletePanel, "Purchase complete").gameObject;
		toggle.offElement = text("PurchaseFailed", ui.transactionCompletePanel, "Purchase failed").gameObject;
		ui.transitionPanel = add<TransitionAnim>("Transition", ui.transform, false);

		foreach (var go in activeAtStart)
			go.SetActive(true);
		Engine.Frame(frameSeconds);
	}

	static CarSkinElement car(int index, Transform parent)
	{
		var car = add<CarSkinElement>("Car" + index, parent, false);
		car.gameObject.AddComponent<Rigidbody>();
		car.gameObject.AddComponent<VehicleAudio>();
		car.gameObject.AddComponent<VehicleDamage>();
		add<CarShadow>("Shadow", car.transform);
		return car;
	}

	static LevelClass level(int index, LevelContainer container)
	{
		var level = add<LevelClass>("Level" + index, container.transform, false);
		level.mapObject = container.maps[index % container.maps.Length];
		level.timeLevel = new float[] { 30, 60, 90 };
		level.startPoint = obj("Start", level.transform);
		level.parkingSpotArray = new[] { spot("Spot0", level, new Vector3(0, 0, 100)), spot("Spot1", level, new Vector3(100, 0, 100)) };
		return level;
	}

	static ParkingSpot spot(string name, LevelClass level, Vector3 position)
	{
		var spot = add<ParkingSpot>(name, level.transform, false);
		spot.transform.position = position;
		spot.gameObject.AddComponent<AlphaCollector>();
		var material = new Material();
		material.SetColor("_Color", new Color(0, 1, 0, 0.8f));
		spot.gameObject.AddComponent<Renderer>().materials = new[] { material };
		return spot;
	}

	/// <summary>A new object, inactive until the scene is set active; active then unless said otherwise.</summary>
	static GameObject obj(string name, Transform parent = null, bool active = true)
	{
		var go = new GameObject(name);
		go.SetActive(false);
		go.transform.SetParent(parent);
		if (active)
		{
			// Roots last, so that children are set before their root wakes them.
			if (parent == null)
				activeAtStart.Add(go);
			else
				activeAtStart.Insert(0, go);
		}
		return go;
	}

	static T add<T>(string name, Transform parent = null, bool active = true) where T : Component
	{
		return obj(name, parent, active).AddComponent<T>();
	}

	static GameObject button(string name, GameObject panel, Action onClick = null)
	{
		var button = add<Button>(name, panel.transform);
		if (onClick != null)
			button.onClick.AddListener(onClick);
		return button.gameObject;
	}

	static Text text(string name, GameObject panel, string value)
	{
		var label = add<Text>(name, panel.transform);
		label.text = value;
		return label;
	}

	/// <summary>Clicks the active button of that name while input is on, as the engine's input does.</summary>
	public static bool Click(string name)
	{
		if (!EventSystem.current.enabled)
			return false;
		var target = Engine.AllObjects().FirstOrDefault(go => go.name == name && go.activeInHierarchy && (go.GetComponent<Button>() != null || go.GetComponent<IPointerDownHandler>() != null));
		if (target == null)
			return false;
		Engine.Run(() =>
		{
			target.GetComponent<IPointerDownHandler>()?.OnPointerDown(new PointerEventData(EventSystem.current));
			target.GetComponent<Button>()?.onClick.Invoke();
		});
		return true;
	}

	/// <summary>Holds the throttle and puts the player's car at (x, 0, z): the vehicle physics' part.</summary>
	public static void Drive(float x, float z)
	{
		Input.SetAxis("Vertical", 1);
		GameHud.Instance.playercar.currentSkin.transform.position = new Vector3(x, 0, z);
	}

	public static void Wait(float seconds)
	{
		for (int frames = (int)Math.Round(seconds / frameSeconds); frames > 0; frames--)
			Engine.Frame(frameSeconds);
	}

	/// <summary>What the screen shows: every active object that holds a button or a label.</summary>
	public static string Show()
	{
		var screen = new StringBuilder();
		foreach (var go in Engine.AllObjects().Where(go => go.activeInHierarchy))
		{
			if (go.GetComponent<Button>() != null)
				screen.AppendLine("[" + go.name + "]");
			if (go.GetComponent<Text>() != null)
				screen.AppendLine(go.name + ": " + go.GetComponent<Text>().text);
		}
		return screen.ToString();
	}
}
