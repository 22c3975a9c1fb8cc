public class AnalyticsManager : CustomUnitySingletonPersistent<AnalyticsManager> {

	public void SendEventHit(string category, string action, string label, int value = -1)
	{
		GoogleUniversalAnalytics gua = SeltetorGoogleAnalytics.gua;
		if (null == gua || gua.analyticsDisabled)
			return;

		gua.beginHit(GoogleUniversalAnalytics.HitType.Event);
		gua.addEventCategory(category);
		gua.addEventAction(action);
		gua.addEventLabel(label);
		// Negative means no value.
		if (value >= 0)
			gua.addEventValue(value);
		gua.sendHit();
	}

	public void changeScreen(string screenName)
	{
		SeltetorGoogleAnalytics.changeScreen(screenName);
	}
}
