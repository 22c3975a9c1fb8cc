// Stand-in for the ads service (UnityEngine.Advertisements), which can't be reached here: no ad is
// shown; Show answers at once with the result that a test sets, Finished otherwise.
using System;

namespace UnityEngine.Advertisements
{
	public enum ShowResult
	{
		Failed,
		Skipped,
		Finished,
	}

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback;
	}

	public static class Advertisement
	{
		/// <summary>The game id given to Initialize; ads are ready once it is set.</summary>
		public static string gameId;
		/// <summary>The result the next shown ads report.</summary>
		public static ShowResult result = ShowResult.Finished;

		public static bool isSupported
		{
			get { return true; }
		}

		public static void Initialize(string gameId, bool testMode)
		{
			Advertisement.gameId = gameId;
		}

		public static bool IsReady()
		{
			return !string.IsNullOrEmpty(gameId);
		}

		public static void Show(string placementId, ShowOptions options)
		{
			options.resultCallback(result);
		}
	}
}
