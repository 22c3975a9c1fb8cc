using System;
using System.Collections.Generic;

public class PersistentObjectData {

	public int diamonds;
	public bool analyticsUserType;
	public bool[] unlockLevels = new bool[DataManager.globalTotalLevels];
	public int[] starsLevels = new int[DataManager.globalTotalLevels];
	// A slot for each car of the garage.
	public bool[] boughtCars = new bool[20];
	// The last worksheets read from the sheet service, by worksheet index.
	public List<string> localDataStrings = new List<string>();

	public void resetProgress () {
		Array.Clear (unlockLevels, 0, unlockLevels.Length);
		Array.Clear (starsLevels, 0, starsLevels.Length);
	}
}
