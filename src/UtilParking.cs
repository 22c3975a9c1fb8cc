using UnityEngine;

public static class UtilParking {

	/// <summary>
	/// "m:ss" of the whole seconds, never below "0:00": 90 gives "1:30".
	/// </summary>
	public static string FormatSeconds(float seconds)
	{
		int wholeSeconds = Mathf.Max(0, (int)seconds);
		return (wholeSeconds / 60) + ":" + (wholeSeconds % 60).ToString("00");
	}
}
