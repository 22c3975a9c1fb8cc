/*
 * Checks the rules behind gameplay by calling the objects' methods directly on the scene from
 * SceneTest. It covers level and pack order, stars and continue time, the web garage, the panel
 * history, spreadsheet parsing and loading, alpha scaling and singletons. Most tests set state by
 * hand and then read the result rather than playing through the buttons.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

/// <summary>The rules that gameplay rests on.</summary>
public class RuleTests : SceneTest
{
	[Fact]
	public void DataManagerLevels()
	{
		// The bundled settings give two packs of six levels. The next level after level 5 of pack
		// 0 is level 0 of pack 1. At the last level of the last pack, setNextLevel stays put.
		Assert.Equal(2, data.maxPacks);
		data.currentLevel = 5;
		data.setNextLevel();
		Assert.Equal((1, 0), (data.currentPack, data.currentLevel));
		data.currentLevel = 5;
		Assert.True(data.isLastLevel);
		data.setNextLevel();
		Assert.Equal((1, 5), (data.currentPack, data.currentLevel));

		// Only level 0 of pack 0 starts unlocked. After level 2 of pack 1 is unlocked,
		// setLastLevel moves there.
		Assert.True(data.isLevelActive(0, 0));
		Assert.False(data.isLevelActive(0, 1));
		data.unlockLevel(1, 2);
		data.setLastLevel();
		Assert.Equal((1, 2), (data.currentPack, data.currentLevel));

		// Stars are stored flat at pack × 6 + level, so index 8 is pack 1, level 2. Unlocking that
		// level again clears its stars.
		progress.starsLevels[8] = 3;
		progress.starsLevels[0] = 3;
		progress.starsLevels[1] = 2;
		Assert.Equal(6, data.totalStars);
		data.unlockLevel(1, 2);
		Assert.Equal(0, progress.starsLevels[8]);
	}

	[Fact]
	public void DataManagerCompletesTheLastLevelOfTheLastPack()
	{
		// gameUpdateLevel 2 allows pack 3. Its level 5 sits at index 3 × 6 + 5 = 23.
		LocalDataManager.Instance.localData.gameUpdateLevel = 2;
		data.currentPack = 3;
		data.currentLevel = 5;
		Assert.True(data.isLastLevel);
		data.levelComplete(2);
		Assert.Equal(2, progress.starsLevels[23]);
		Assert.Contains(hits(), hit => hit.Contains("ec=LevelComplete&ea=Pack3&el=Level5&ev=2"));
	}

	[Fact]
	public void DataManagerSendsThePaidUserOnce()
	{
		// The paid user type is sent on the first purchase only.
		data.onPurchase();
		data.onPurchase();
		Assert.Single(hits(), hit => hit.Contains("ec=UserType"));
	}

	[Fact]
	public void GameHudStarsAndTheTimeGivenBack()
	{
		click("Play");
		// Stars are 3 under 30 seconds, 2 from 30 up to 60, and 1 from 60 on.
		var expected = new Dictionary<float, int> { { 29.9f, 3 }, { 30, 2 }, { 59.9f, 2 }, { 60, 1 } };
		foreach (var pair in expected)
		{
			hud.levelTime = pair.Key;
			Assert.Equal(pair.Value, hud.finalStars);
		}

		// Reason 0 gives back 10 seconds, so 37 becomes 27, and it stops at zero, so 6 becomes 0.
		// A continued level then scores 2 stars even at 0 seconds. Reason 1 resets the clock to 0.
		hud.failReasonIndex = 0;
		hud.levelTime = 37;
		hud.continueLevelFromFail();
		Assert.Equal(27, hud.levelTime);
		hud.levelTime = 6;
		hud.continueLevelFromFail();
		Assert.Equal(0, hud.levelTime);
		Assert.Equal(2, hud.finalStars);
		hud.failReasonIndex = 1;
		hud.levelTime = 80;
		hud.continueLevelFromFail();
		Assert.Equal(0, hud.levelTime);
	}

	[Fact]
	public void GarageOnTheWebHasEveryCarFreeBelowMaxCars()
	{
		// On the web, car 1 plays without a Buy. At car 10, Play is gone.
		GameManager.Instance.gameType = GameManager.GameType.Web;
		click("Right");
		Assert.True(active("Play"));
		Assert.False(active("Buy"));
		for (int i = 1; i < 10; i++)
			click("Right");
		Assert.False(active("Play"));
	}

	[Fact]
	public void UserInterfacePanels()
	{
		// While a transition runs, changeScreen leaves the screen as it is and input stays
		// enabled.
		ui.transitionActive = true;
		ui.changeScreen(ScreenName.Game);
		Assert.True(UnityEngine.EventSystems.EventSystem.current.enabled);
		Assert.True(onScreen(ScreenName.Garage));
		Assert.False(onScreen(ScreenName.Game));
		ui.transitionActive = false;

		// goToPanel keeps a history. backToPanel returns to the store, and backToStart returns to
		// the menu and hides the panels opened on the way.
		ui.goToPanel(find("Menu"));
		Assert.True(active("Menu"));
		ui.goToPanel(ui.storePanel);
		ui.goToPanel(ui.crosspromotionPanel);
		ui.backToPanel();
		Assert.True(active("Store"));
		Assert.False(active("CrossPromotion"));
		ui.goToPanel(ui.crosspromotionPanel);
		ui.backToStart();
		Assert.True(active("Menu"));
		Assert.False(active("Store") || active("CrossPromotion"));

		// A failed transaction shows the failure panel instead of the menu.
		ui.completeTransaction(false);
		Assert.True(active("PurchaseFailed"));
		Assert.False(active("PurchaseComplete") || active("Menu"));
	}

	[Fact]
	public void SpreadsheetParsing()
	{
		var thumbs = new[] { new LocalDataObject.CrossPromotionSettings.GameThumb { name = "old" } };
		// Parsing replaces the array's contents, and malformed JSON leaves it as it was.
		GoogleSpreadsheetUtils.parseArrayDataToList(ref thumbs, "[{\"name\":\"A\",\"thumb\":\"a.png\",\"googlePlay\":\"gp\",\"iTunes\":\"it\"}]");
		Assert.Equal(("A", "a.png", "gp", "it"), (thumbs[0].name, thumbs[0].thumb, thumbs[0].link.googlePlay, thumbs[0].link.iTunes));
		GoogleSpreadsheetUtils.parseArrayDataToList(ref thumbs, "[{\"name\":");
		Assert.Equal("A", thumbs.Single().name);
		var prices = new[] { new LocalDataObject.LocalItemsSettings.ItemPrices { priceDiamonds = 5 } };
		// An empty value1 keeps the price already there.
		GoogleSpreadsheetUtils.parseArrayDataToPriceList(ref prices, "[{\"key\":\"Car0\",\"value1\":\"\",\"value2\":\"2\"}]");
		Assert.Equal(5, prices.Single().priceDiamonds);

		var dictionary = new Dictionary<string, Dictionary<string, string>>();
		// The dictionary is keyed by column, then by row key. A row with an empty key adds
		// nothing.
		GoogleSpreadsheetUtils.parseArrayDataToDictionary(dictionary, "[{\"Key\":\"\",\"en\":\"\",\"de\":\"\"},{\"Key\":\"play\",\"en\":\"Play\",\"de\":\"Spielen\"}]");
		Assert.Equal(new[] { "Key", "en", "de" }, dictionary.Keys);
		Assert.Equal("Spielen", dictionary["de"]["play"]);
		Assert.Empty(dictionary["Key"]);

		// onEndLoadData waits for every request of the queue; with no server each ends in an error.
		for (int i = 0; i < 400 && GoogleSpreadsheetUtils.loadQueue.Any(www => !www.isDone); i++)
			System.Threading.Thread.Sleep(100);
		// The wait above lasts at most 400 × 100 ms = 40 seconds. The callback then reports ERROR
		// and empties the queue.
		GoogleSpreadsheetUtils.GetDataResult result = null;
		GoogleSpreadsheetUtils.onEndLoadData(LocalDataManager.Instance, r => result = r);
		GameScene.Wait(0.1f);
		Assert.Equal(GoogleSpreadsheetUtils.GetDataResult.EndStatus.ERROR, result.status);
		Assert.Empty(GoogleSpreadsheetUtils.loadQueue);
	}

	[Fact]
	public void AlphaCollectorScalesEachBaselineAndDestroysItsCopies()
	{
		click("Play");
		var spot = find("Spot0");
		var material = spot.GetComponent<Renderer>().materials[0];
		spot.GetComponent<AlphaCollector>().alpha = 0.5f;
		// The spot's own alpha of 0.8 is multiplied by the collector's: 0.5 gives 0.4 and 1 gives
		// 0.8. Destroying the spot also destroys its material copy.
		Assert.Equal(0.4f, material.GetColor("_Color").a);
		spot.GetComponent<AlphaCollector>().alpha = 1;
		Assert.Equal(0.8f, material.GetColor("_Color").a);
		Object.DestroyImmediate(spot);
		Assert.True(material == null);
	}

	[Fact]
	public void Singletons()
	{
		click("Play");
		var first = GameController.Instance;
		// A second controller leaves Instance unchanged but still reads input: a vertical axis of
		// -1 sets its reverse to 1. Destroying it leaves the first one in place.
		var second = new GameObject("SecondController").AddComponent<GameController>();
		Assert.Same(first, GameController.Instance);
		Input.SetAxis("Vertical", -1);
		GameScene.Wait(0.1f);
		Assert.Equal(1, second.reverse);
		Object.DestroyImmediate(second.gameObject);
		Assert.Same(first, GameController.Instance);

		var dataManager = data;
		// A second DataManager destroys itself, which Unity's null comparison reports as true.
		var copy = new GameObject("SecondDataManager").AddComponent<DataManager>();
		Assert.True(copy == null);
		Assert.Same(dataManager, DataManager.Instance);
	}
}
