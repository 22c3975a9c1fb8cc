using UnityEngine;

public class MobileManager : CustomUnitySingletonPersistent<MobileManager> {

	private const string ratedKey = "MobileManager_rated";

	// The store page opens on this screen change, once per install.
	public int rateAfterTransitions = 10;

	private int transitions = 0;

	public void rateThisApp()
	{
		transitions++;
		if (transitions != rateAfterTransitions || PlayerPrefs.HasKey(ratedKey))
			return;

		PlayerPrefs.SetInt(ratedKey, 1);
		PlayerPrefs.Save();

		LocalDataObject.ExternalLink rateLink = CustomUnitySingletonPersistent<LocalDataManager>.Instance.localData.rateLink;
		Application.OpenURL(CustomUnitySingletonPersistent<GameManager>.Instance.gameType == GameManager.GameType.iOS ? rateLink.iTunes : rateLink.googlePlay);
	}
}
