using System;

[Serializable]
public class LocalDataObject {

	public int gameUpdateLevel;
	public string googleAnalyticsId;
	public AdCode unityAdsId;
	public ExternalLink rateLink;
	public LocalItemsSettings localItemsSettings;

	public string getUnityAdsId {
		get {
			// value1 is the Android id, value2 the iOS one.
			return CustomUnitySingletonPersistent<GameManager>.Instance.gameType == GameManager.GameType.iOS ? unityAdsId.value2 : unityAdsId.value1;
		}
	}

	[Serializable]
	public class ExternalLink {
		public string googlePlay;
		public string iTunes;
	}

	[Serializable]
	public class CrossPromotionSettings {
		[Serializable]
		public class GameThumb {
			public string name;
			public string thumb;
			public ExternalLink link;
		}
	}

	[Serializable]
	public class LocalItemsSettings {
		public ItemPrices[] carSkinsPrices;

		[Serializable]
		public class ItemPrices {
			public string name;
			public int priceCoins;
			public int priceDiamonds;
		}
	}

	[Serializable]
	public class AdCode {
		public string value1;
		public string value2;
	}
}
