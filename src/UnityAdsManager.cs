/*
 * Sets up Unity Ads at start with the id from LocalDataManager, and shows ads on demand by passing
 * each show result to the caller's optional callbacks.
 */
using System;
using UnityEngine;
using UnityEngine.Advertisements;

public class UnityAdsManager : PersistentLocalSingleton<UnityAdsManager>
{
	// Use this for initialization
	protected override void CustomStart()
	{
		Debug.Log("UNITY ADS CUSTOM: start");

		if (Advertisement.isSupported)
		{
			// The false argument leaves test mode off.
			Advertisement.Initialize(CustomUnitySingletonPersistent<LocalDataManager>.Instance.localData.getUnityAdsId, false);
			Debug.Log("UNITY ADS CUSTOM: try initialized "+CustomUnitySingletonPersistent<GameManager>.Instance.gameTypeName + "  / " + CustomUnitySingletonPersistent<LocalDataManager>.Instance.localData.getUnityAdsId);
		}
		else
			Debug.Log("UNITY ADS CUSTOM: Platform not supported!");
	}

	public bool isReady { 
		get { return Advertisement.IsReady(); }
	}

	public void ShowAds(Action onFinished = default(Action), Action onSkipped = default(Action), Action onFailed = default(Action))
		{
		// When no ad is ready, nothing is shown and no callback runs.
		if (Advertisement.IsReady())
		{
			ShowOptions options = new ShowOptions();
			options.resultCallback = result => {
				Debug.Log("Unity Ads : " + result);
				switch (result)
				{
				case ShowResult.Finished:
					if (null != onFinished)
						onFinished();
					break;
				case ShowResult.Skipped:
					if (null != onSkipped)
						onSkipped();
					break;
				case ShowResult.Failed:
					if (null != onFailed)
						onFailed();
					break;
				default:
					// Any other result throws before the music restart below.
					throw new ArgumentOutOfRangeException("result");
				}
				// Runs after every handled result, whether the ad finished, was skipped or failed.
				CustomUnitySingletonPersistent<SoundManager>.Instance.restartMusic();
			};

			Advertisement.Show(null, options);
		}
	}

}
