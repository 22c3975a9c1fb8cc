/*
 * Plays the game scene that SceneTest builds, through its own buttons. Each test clicks named
 * objects, drives the car with GameScene.Drive and moves time on with GameScene.Wait. It then
 * checks which objects are active, the labels, the shared progress and data state, and the
 * analytics hits sent so far. Tests about saving or settings call newScene to start again and
 * check what is read back.
 */
using System;
using System.IO;
using System.Linq;
using EVP;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

/// <summary>One test for each thing the game does, played through the start's scene.</summary>
public class GameplayTests : SceneTest
{
	[Fact]
	public void GarageLeftAndRightMoveThroughTheCarsAndLockThoseFromMaxCars()
	{
		// The garage opens on car 0, so there is no car to its left, and car 0 can be played
		// without buying it.
		Assert.False(active("Left"));
		Assert.True(active("Play"));
		for (int i = 0; i < 11; i++)
			click("Right");
		// Eleven clicks from car 0 land on car 11, and only that car's model shows. Car 11 is
		// expected to be locked, so Right hides and neither Play nor Buy appears.
		Assert.Equal(11, data.currentCar);
		Assert.True(active("GarageCar11"));
		Assert.False(active("GarageCar10"));
		Assert.False(active("Right"));
		Assert.True(active("LockedCar"));
		Assert.False(active("Play") || active("Buy"));
		// Two steps back reach car 9. It is not locked but not owned, so Buy shows its price of
		// 60.
		click("Left", "Left");
		Assert.False(active("LockedCar"));
		Assert.True(active("Buy"));
		Assert.Equal("Buy for 60", label("BuyLabel"));
	}

	[Fact]
	public void GarageBuyTakesThePriceOrOpensTheStore()
	{
		// Car 1 is not owned. Four diamonds do not cover its price, so Buy opens the store and
		// leaves the diamonds as they were.
		click("Right");
		progress.diamonds = 4;
		click("Buy");
		Assert.True(active("Store"));
		Assert.False(active("Menu"));
		Assert.Equal(4, progress.diamonds);
		click("Back");
		Assert.True(active("Menu"));

		// With 7 diamonds the purchase goes through and 2 remain, so car 1 costs 5. The analytics
		// event names the car by its index.
		progress.diamonds = 7;
		click("Buy");
		Assert.Equal(2, progress.diamonds);
		Assert.True(progress.boughtCars[1]);
		Assert.True(active("Play"));
		Assert.False(active("Buy"));
		Assert.Contains(hits(), hit => hit.Contains("ec=BuyNewCar&ea=BuyNewCar_Type1"));
	}

	[Fact]
	public void GaragePlayStartsTheLevelAndTheTimerWaitsForTheThrottle()
	{
		// Play moves from the garage to the game screen and puts skin Car0 exactly on the level's
		// start point, with only the first spot lit.
		click("Play");
		Assert.True(onScreen(ScreenName.Game));
		Assert.False(onScreen(ScreenName.Garage));
		var car = hud.playercar.currentSkin;
		Assert.Equal("Car0", car.name);
		Assert.Equal(0f, Vector3.Distance(car.transform.position, hud.currentLevel.startPoint.transform.position));
		Assert.True(active("Spot0"));
		Assert.False(active("Spot1"));

		// A second with no throttle leaves the clock at 1:30. Once driving, 1.5 s takes it from 90
		// to 88.5 s, which is shown as 1:28.
		GameScene.Wait(1);
		Assert.Equal("1:30", label("TimeLabel"));
		GameScene.Drive(0, 50);
		GameScene.Wait(1.5f);
		Assert.Equal("1:28", label("TimeLabel"));
	}

	[Fact]
	public void DrivingToEachSpotWinsTheLevel()
	{
		click("Play");
		// The first drive reaches Spot0, which then hides and lights Spot1. The second drive
		// reaches Spot1 and completes the level.
		GameScene.Drive(0, 100);
		GameScene.Wait(0.1f);
		Assert.False(active("Spot0"));
		Assert.True(active("Spot1"));
		Assert.False(active("Complete"));
		GameScene.Drive(100, 100);
		GameScene.Wait(0.1f);

		Assert.True(active("Complete"));
		Assert.False(active("HUD"));
		// A finish well under 30 seconds earns 3 stars and unlocks level 1. The stars are sent as
		// the event value.
		Assert.Equal(3, progress.starsLevels[0]);
		Assert.True(progress.unlockLevels[1]);
		Assert.Contains(hits(), hit => hit.Contains("ec=LevelComplete&ea=Pack0&el=Level0&ev=3"));

		// A slower replay keeps the best stars.
		click("Restart");
		// Setting the clock to 45 s makes the finish worth 2 stars, and 2 is what is sent. The
		// stored best of 3 stays.
		hud.levelTime = 45;
		GameScene.Drive(0, 100);
		GameScene.Wait(0.1f);
		GameScene.Drive(100, 100);
		GameScene.Wait(0.1f);
		Assert.Contains(hits(), hit => hit.Contains("el=Level0&ev=2"));
		Assert.Equal(3, progress.starsLevels[0]);
	}

	[Fact]
	public void TimeOverOffersTheContinuesAndAbandon()
	{
		click("Play");
		GameScene.Drive(0, 50);
		GameScene.Wait(0.1f);
		// 89.9 s plus 0.2 s passes the 90 s limit, so the game stops on the continue panel titled
		// Time over.
		hud.levelTime = 89.9f;
		GameScene.Wait(0.2f);
		Assert.True(active("HitContinue"));
		Assert.Equal("Time over", label("Title"));
		Assert.True(active("ContinueForFree"));
		// The free continue is offered only while an ads game id is set. The id is put back so
		// that the free continue further down can be clicked.
		Advertisement.gameId = null;
		GameScene.Wait(0.1f);
		Assert.False(active("ContinueForFree"));
		Advertisement.gameId = "1000001";
		GameScene.Wait(0.1f);

		progress.diamonds = 1;
		// One diamond buys a continue: it is spent, the clock restarts at zero and time runs at
		// normal speed again.
		click("ContinueForDiamond");
		Assert.Equal(0, progress.diamonds);
		Assert.True(active("HUD"));
		Assert.False(active("HitContinue"));
		Assert.Equal(0, hud.levelTime);
		Assert.Equal(1, Time.timeScale);

		hud.levelTime = 89.9f;
		GameScene.Wait(0.2f);
		click("ContinueForFree");
		Assert.True(active("HUD"));
		Assert.Contains(hits(), hit => hit.Contains("ec=ContinueForFree"));

		hud.levelTime = 89.9f;
		GameScene.Wait(0.2f);
		// Abandoning ends the level on the fail panel instead of going back to the HUD.
		click("Abandon");
		Assert.True(active("Fail"));
		Assert.False(active("HitContinue") || active("HUD"));
	}

	[Fact]
	public void AnotherPanelOverTheHudPausesTheGame()
	{
		click("Play");
		GameScene.Drive(0, 50);
		GameScene.Wait(0.1f);
		// The store over the HUD slows time to 0.005 rather than stopping it. Going back restores
		// full speed and the Game state.
		ui.goToPanel(ui.storePanel);
		GameScene.Wait(0.1f);
		Assert.Equal(0.005f, Time.timeScale);
		click("Back");
		GameScene.Wait(0.1f);
		Assert.Equal(1, Time.timeScale);
		Assert.Equal(GameHud.ParkingState.Game, hud.currentState);
	}

	[Theory]
	[InlineData("Restart", ScreenName.Game)]
	[InlineData("Continue", ScreenName.Garage)]
	[InlineData("Menu", ScreenName.Titlescreen)]
	[InlineData("Levels", ScreenName.Titlescreen)]
	[InlineData("Garage", ScreenName.Garage)]
	public void AfterALevelEachButtonChangesTheScreenThenShowsAnInterstitial(string button, ScreenName screen)
	{
		// winLevel completes level 0 first, so each button is pressed from the complete panel.
		winLevel();
		click(button);
		Assert.True(onScreen(screen));
		Assert.False(onScreen(ScreenName.Game) && screen != ScreenName.Game);
		// The title screen, which would end the transition, is not part of this code.
		Assert.Equal(screen == ScreenName.Titlescreen, active("Transition"));
		// Each button shows exactly one interstitial. Only Continue moves on to level 1, and
		// Restart replays the same level with the clock at zero.
		Assert.Equal(1, interstitials);
		Assert.Equal(button == "Continue" ? 1 : 0, data.currentLevel);
		if (screen == ScreenName.Game)
		{
			Assert.True(active("HUD"));
			Assert.Equal(0, hud.levelTime);
		}
	}

	[Fact]
	public void RepairArrowShadowAndEngineAudioFollowTheCar()
	{
		click("Play");
		var car = hud.playercar.currentSkin;
		// Repair clears the current car's damage.
		car.GetComponent<VehicleDamage>().damage = 5;
		click("Repair");
		Assert.Equal(0, car.GetComponent<VehicleDamage>().damage);

		// With the car turned to 45° yaw, the arrow keeps a heading of 0. The car's first child is
		// tilted 90° about x but keeps the car's 45° yaw.
		car.transform.eulerAngles = new Vector3(0, 45, 0);
		GameScene.Drive(0, 50);
		GameScene.Wait(0.1f);
		var arrow = find("Arrow(Clone)");
		Assert.True(arrow.activeSelf);
		Assert.Equal(54f, arrow.transform.position.y + arrow.transform.position.z);
		Assert.Equal(0f, arrow.transform.eulerAngles.y);
		Assert.Equal(new Vector3(90, 45, 0), car.transform.GetChild(0).eulerAngles);

		Assert.True(car.GetComponent<VehicleAudio>().isActive);
		// Turning sound off in SoundManager stops and disables the car's engine audio by the next
		// check.
		SoundManager.Instance.soundEnabled = false;
		GameScene.Wait(0.1f);
		Assert.False(car.GetComponent<VehicleAudio>().isActive);
		Assert.False(car.GetComponent<VehicleAudio>().enabled);
	}

	[Fact]
	public void ProgressIsSavedAtQuitAndReadBack()
	{
		// 12 diamonds less car 1's price of 5 leaves the 7 read back after the reload. winLevel
		// adds the stars and the unlock that are read back too.
		progress.diamonds = 12;
		click("Right");
		click("Buy");
		click("Left");
		winLevel();
		Application.Quit();

		newScene();
		Assert.Equal(7, progress.diamonds);
		Assert.True(progress.boughtCars[1]);
		Assert.Equal(3, progress.starsLevels[0]);
		Assert.True(progress.unlockLevels[1]);

		// resetProgress clears every unlock and all stars.
		data.resetProgress();
		Assert.DoesNotContain(true, progress.unlockLevels);
		Assert.Equal(0, progress.starsLevels.Sum());
	}

	[Fact]
	public void SettingsComeFromTheBundledStringsWithNoServer()
	{
		var localData = LocalDataManager.Instance.localData;
		// Three values are spoiled so the load must refill them from the bundled strings:
		// gameUpdateLevel goes from 5 back to 0, and the ads ids and car prices are restored, with
		// Car3 at 15 diamonds.
		localData.gameUpdateLevel = 5;
		localData.unityAdsId = null;
		localData.localItemsSettings.carSkinsPrices = null;
		GameScene.Wait(21);
		Assert.Equal(0, localData.gameUpdateLevel);
		Assert.Equal("1000001", localData.unityAdsId.value1);
		Assert.Equal("1000002", localData.unityAdsId.value2);
		Assert.Equal(15, localData.localItemsSettings.carSkinsPrices[3].priceDiamonds);
		Assert.Equal("Car3", localData.localItemsSettings.carSkinsPrices[3].name);
	}

	[Fact]
	public void SettingsComeFromTheStoredStringsWhenThereAreSome()
	{
		// Stored strings are taken one per worksheet, in order. An unknown key is skipped, and the
		// price sheet replaces the whole list with its single row, whose value2 of "2" becomes the
		// price.
		progress.localDataStrings.AddRange(new[] {
			"[{\"key\":\"gameUpdateLevel\",\"value\":\"1\"},{\"key\":\"noSuchField\",\"value\":\"x\"}]",
			"[{\"key\":\"unityAdsId\",\"value1\":\"7\",\"value2\":\"8\"}]",
			"[{\"key\":\"Car0\",\"value1\":\"1\",\"value2\":\"2\"}]" });
		GameScene.Wait(21);
		var localData = LocalDataManager.Instance.localData;
		Assert.Equal(1, localData.gameUpdateLevel);
		// gameUpdateLevel 1 gives 3 packs, one more than the 2 that the bundled settings give.
		Assert.Equal(3, data.maxPacks);
		Assert.Equal("7", localData.getUnityAdsId);
		Assert.Equal(2, localData.localItemsSettings.carSkinsPrices.Single().priceDiamonds);

		// Fewer stored strings than worksheets: the others come from the bundled ones.
		newScene();
		// Only the first worksheet is stored this time, so the ads id falls back to the bundled
		// one.
		progress.localDataStrings.Add("[{\"key\":\"gameUpdateLevel\",\"value\":\"1\"}]");
		LocalDataManager.Instance.localData.unityAdsId = null;
		GameScene.Wait(21);
		Assert.Equal(3, data.maxPacks);
		Assert.Equal("1000001", LocalDataManager.Instance.localData.getUnityAdsId);
	}

	[Fact]
	public void AnalyticsSendsTheStartScreensAndSystemInfoOnceAndObeysOptOut()
	{
		// The first hits include the start screen view with the screen size, and the operating
		// system event is sent once. Every hit carries the tracking id and a 24-character client
		// id kept in PlayerPrefs.
		Assert.Contains(hits(), hit => hit.Contains("t=screenview&sr=1280x720&vp=1280x720&cd=Scene-Main"));
		Assert.Single(hits(), hit => hit.Contains("ea=operatingSystem"));
		string clientId = PlayerPrefs.GetString("GoogleUniversalAnalytics_clientID");
		Assert.Equal(24, clientId.Length);
		Assert.All(hits(), hit => Assert.StartsWith("v=1&tid=UA-00000000-1&cid=" + clientId + "&t=", hit));
		click("Play");
		// A screen change sends a screen view with the app name and version.
		Assert.EndsWith("t=screenview&cd=_subscreen_Game&an=com.example.carparking&av=1.0", hits().Last());

		// A new scene keeps the same client id and does not send the system info again.
		newScene();
		Assert.Single(hits(), hit => hit.Contains("ea=operatingSystem"));
		Assert.Equal(clientId, PlayerPrefs.GetString("GoogleUniversalAnalytics_clientID"));

		// After the user opts out, nothing more is sent, even across a new scene.
		SeltetorGoogleAnalytics.setPlayerPref_disableAnalyticsByUserOptOut(true);
		int sent = hits().Length;
		click("Play");
		newScene();
		click("Play");
		Assert.Equal(sent, hits().Length);
	}

	[Fact]
	public void AnExceptionInAFrameIsSentOnce()
	{
		click("Play");
		// Clearing the time label makes the HUD throw a NullReferenceException. Only one exception
		// hit is expected for it, marked non-fatal by exf=0.
		hud.timeLabel = null;
		GameScene.Wait(0.1f);
		var exceptions = hits().Where(hit => hit.Contains("&t=exception&")).ToArray();
		Assert.Single(exceptions);
		Assert.Contains("exd=%28Exception%29NullReferenceException", exceptions[0]);
		Assert.Contains("&exf=0&", exceptions[0]);
	}

	[Fact]
	public void AdsUseThePlatformsIdAndAnswerWithTheResult()
	{
		Assert.Equal("1000001", Advertisement.gameId);
		// On iOS the ads id comes from value2 of the unityAdsId setting rather than value1.
		GameManager.Instance.gameType = GameManager.GameType.iOS;
		Assert.Equal("1000002", LocalDataManager.Instance.localData.getUnityAdsId);

		string called = null;
		// A skipped ad calls only the skipped callback, and the music is playing afterwards.
		Advertisement.result = ShowResult.Skipped;
		UnityAdsManager.Instance.ShowAds(() => called = "finished", () => called = "skipped", () => called = "failed");
		Assert.Equal("skipped", called);
		Assert.True(SoundManager.Instance.music.isPlaying);

		// With no game id, no callback is called.
		Advertisement.gameId = null;
		called = null;
		UnityAdsManager.Instance.ShowAds(() => called = "finished");
		Assert.Null(called);
	}

	[Fact]
	public void TheRatePageOpensOnceAfterTheSetScreenChanges()
	{
		// OpenURL shows up only as console output, so the output is captured. The previous writer
		// is put back in finally even if an assertion throws.
		var output = new StringWriter();
		var console = Console.Out;
		Console.SetOut(output);
		try
		{
			// Play alone does not open the rate page. The count is set to 2 again after newScene,
			// and across both rounds exactly one OpenURL line may appear.
			MobileManager.Instance.rateAfterTransitions = 2;
			click("Play");
			Assert.DoesNotContain("OpenURL", output.ToString());
			ui.changeScreen(ScreenName.Garage);
			ui.changeScreen(ScreenName.Game);
			newScene();
			MobileManager.Instance.rateAfterTransitions = 2;
			winLevel();
			click("Garage");
		}
		finally
		{
			Console.SetOut(console);
		}
		Assert.Single(output.ToString().Split('\n'), line => line.StartsWith("OpenURL market://details?id=com.example.carparking"));
	}
}
