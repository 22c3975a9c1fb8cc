using System;

public class GlobalAdManager : CustomUnitySingletonPersistent<GlobalAdManager> {

	public enum VideoAdsPlacement {
		continuePlay,
	}

	public bool hasVideoAds {
		get { return CustomUnitySingletonPersistent<UnityAdsManager>.Instance.isReady; }
	}

	/// <summary>
	/// onFinished runs only when the ad was watched to the end.
	/// </summary>
	public void showVideoAds(Action onFinished, VideoAdsPlacement placement)
	{
		CustomUnitySingletonPersistent<UnityAdsManager>.Instance.ShowAds(onFinished);
	}

	public void showInterstitialAds(int index)
	{
		CustomUnitySingletonPersistent<UnityAdsManager>.Instance.ShowAds();
	}
}
