// The start: builds the game's scene and plays it from typed commands, one a line:
//   click NAME   clicks the active button of that name
//   drive X Z    holds the throttle and puts the player's car at (X, 0, Z)
//   wait SECONDS runs frames of 1/30 s for that long
// After each command it prints what the screen shows; at the end of the input the game quits,
// which saves the progress.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

public static class Program
{
	public static void Main()
	{
		GameScene.Build();
		var progress = DataManager.Instance.persistentObject;
		Console.WriteLine("Diamonds: " + progress.diamonds + ", stars by level: " + string.Join(" ", progress.starsLevels.Take(DataManager.Instance.totalLevels)));
		Console.Write(GameScene.Show());
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			float x = 0, z = 0;
			bool number(int i, out float value) => float.TryParse(words[i], NumberStyles.Float, CultureInfo.InvariantCulture, out value);
			if (words.Length == 2 && words[0] == "click")
			{
				if (!GameScene.Click(words[1]))
					Console.WriteLine("No active button " + words[1]);
			}
			else if (words.Length == 3 && words[0] == "drive" && number(1, out x) && number(2, out z))
				GameScene.Drive(x, z);
			else if (words.Length == 2 && words[0] == "wait" && number(1, out x))
				GameScene.Wait(x);
			else
			{
				Console.WriteLine("Not a command: " + line + " (click NAME, drive X Z, wait SECONDS)");
				continue;
			}
			Console.WriteLine("-- " + line);
			Console.Write(GameScene.Show());
		}
		Application.Quit();
	}
}
