/*
 * Holds the game's progress state as a singleton: which car, pack and level are current, and how
 * those map onto the persisted star and unlock arrays. Levels are addressed either as a pack and
 * level pair or as one flat index, pack times levelsPerPack plus level. The number of playable
 * packs comes from the local update level, starting at two and capped at four. Completing a level
 * records its best result, unlocks the next flat index and reports the result to analytics.
 * setNextLevel and setLastLevel move the current position across pack boundaries.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class DataManager : BaseDataManager {
    
	public const int globalMaxPacks = 4;
	public const int levelsPerPack = 6;
	public const int globalTotalLevels = 24; 

	internal int currentCar = 0;
	internal int currentLevel = 0;
	internal int currentPack = 0;

	public static DataManager Instance {
		get {
			return (DataManager)_instance;
		}
	}

	public int maxPacks {
		get {
			// Update level 0 gives 2 packs (12 levels); level 5 gives 7, clamped to 4 packs (24
			// levels).
			return Mathf.Clamp(2 + LocalDataManager.Instance.localData.gameUpdateLevel, 0, globalMaxPacks);
		}
	}

	public int totalLevels {
		get {
			return (maxPacks * levelsPerPack);
		}
	}

	internal List<System.Object> sceneParams = new List<System.Object>();

	public new PersistentObjectData persistentObject {
		get { return base.persistentObject as PersistentObjectData; }
	}

	public int maxHealth {
		get { return 3; }
	}

	internal bool isMenuActive = false;
	internal bool isMoreGamesActive = false;

	public int currentLevelNormal {
		get {
			// Flat index, for example pack 1, level 2 gives 2 + 6 = 8.
			return currentLevel + (levelsPerPack*currentPack);
		}
	}

	public void resetProgress () {
		persistentObject.resetProgress ();
	}

	public decimal totalStars {
		get {
			int stars = 0;
			// Only unlocked levels count, and level 0 of pack 0 always does.
			for (int i = 0; i < totalLevels; i++) {
				if (isLevelActive (i / levelsPerPack, i % levelsPerPack))
					stars += persistentObject.starsLevels [i];
			}

			return stars;
		}
	}

	public void levelComplete (int place) {
		// Keeps the higher of the new and stored result, so replaying a level never lowers it.
		persistentObject.starsLevels [currentLevelNormal] = Mathf.Max (place, persistentObject.starsLevels [currentLevelNormal]);
		// Unlocks the next flat index, which is the first level of the next pack after a pack's
		// last level; the last level of the last pack has none.
		if (currentLevelNormal + 1 < globalTotalLevels)
			persistentObject.unlockLevels [currentLevelNormal + 1] = true;

		AnalyticsManager.Instance.SendEventHit ("LevelComplete", "Pack" + currentPack, "Level"+currentLevel, place);
	}

	public void setNextLevel () {

		// From the last level of a pack that is not the final one, moving to the next pack sets
		// the level to -1, so the increment below lands on 0. For example, pack 0, level 5 with 2
		// packs becomes pack 1, level 0. On the final level of the final pack neither branch
		// changes anything.
		if (currentPack < maxPacks-1 && currentLevel == levelsPerPack-1) {
			currentPack ++;
			currentLevel = -1;
		}

		if (currentLevel < levelsPerPack-1)
			currentLevel ++;
	}

	public bool isLastLevel {
		get {
			return currentLevel == levelsPerPack-1 && currentPack == maxPacks-1;
		}
	}

	public bool isPackActive (int pack) {
		return pack < maxPacks;
	}

	public bool isLevelActive (int pack, int level) {

		// The very first level is always playable, whatever the unlock array holds.
		if (pack == 0 && level == 0)
			return true;

		return persistentObject.unlockLevels [(pack*levelsPerPack)+level];
	}

	public void buyNewCar (int index) {
		string str = "BuyNewCar_Type" + index;
		AnalyticsManager.Instance.SendEventHit ("BuyNewCar", str, str);

		persistentObject.boughtCars [index] = true;
	}

	public void setLastLevel () {

		// From the highest active pack down, the last unlocked level becomes the current one.
		for (int i = maxPacks-1; i >= 0; i --) {
			if (isPackActive (i)) {
				
				for (int ii = levelsPerPack-1; ii >= 0; ii --) {
					if (isLevelActive (i, ii)) {
						currentPack = i;
						currentLevel = ii;
						return;
					}
				}
			}
		}

	}
	
	public void onPurchase () {
		// The persisted flag means the paid-user event is sent once per saved profile.
		if (!persistentObject.analyticsUserType) {
			persistentObject.analyticsUserType = true;

			AnalyticsManager.Instance.SendEventHit ("UserType", "UserPaid", "UserPaid");
		}
	}

	public int getLevelNormal (int i) {
		return (currentPack * levelsPerPack)+i;
	}
	public void unlockLevel (int pack, int level) {
		// Unlocking also clears any stored result for that level.
		persistentObject.starsLevels[(pack*levelsPerPack)+level] = 0;
		persistentObject.unlockLevels[(pack*levelsPerPack)+level] = true;
	}
	public void unlockAllLevels () {
		for (int i = 0; i < totalLevels; i++) {
			persistentObject.unlockLevels[i] = true;
		}
	}
}
