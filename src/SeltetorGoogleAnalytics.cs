using System;
using UnityEngine;

/// <summary>
/// Lives for the whole app through PersistentLocalSingleton; the static gua is shared, so the
/// opt-out setter works before or without an instance.
/// </summary>
public class SeltetorGoogleAnalytics : PersistentLocalSingleton<SeltetorGoogleAnalytics> {
	[NonSerialized]
	internal static GoogleUniversalAnalytics gua;

	//Please specify your own fors GoogleUniversalAnalytics.
	//You can specify the same ID or other ID for the test, Unity Editor and web builds.
	private string trackingIDWeb = "UA-WEB-TRACKING-ID";

	//This ID is for test, Unity Editor and both builds.
	private string trackingIDTest = "UA-TEST-TRACKING-ID";
	//-------

	//Enable upload method (true - on, false - off)
	private bool useHTTPS = false; // by default we use a bit unsecure and very old HTTP/1.1 just for speed 

	//Use the offline cache method (true - on, false - off)
	private bool useOfflineCache = true;

	//Send information to Google Analytics about the device/platform to track (useful for sorting statistics)
	private bool sendSystemInfo = true;

	//Send exceptions (errors) information to Google Analytics 
	private bool sendExceptions = true;
    //------

    //Prefix for screenView/new scene events on Page Views
    private const string newLevelAnalyticsEventPrefix = "Scene-";

	private string sceneName = string.Empty;

	//The name of the offline storage file
	private string offlineCacheFileName = "GUA-offline-queue.dat";

	//PlayerPrefs key for analyticsDisabled (opt-out user local setting)
	private const string disableAnalyticsByUserOptOutPrefKey = "GoogleUniversalAnalytics_optOut";

	// error cache
	private string prevExceptionLogString = string.Empty;
	private string prevExceptionStackTrace = string.Empty;

	//get UTC timestamp (Unix time)
	private int getPOSIXTime()
	{
		// Whole seconds since the Unix epoch in UTC, cast to int; for example 1.7e9 seconds fits,
		// since int holds up to about 2.1e9.
		return (int)(System.DateTime.UtcNow - new System.DateTime(1970, 1, 1)).TotalSeconds;
	}

	/// <summary>
	/// Updates the live tracker at once when one exists and always persists the choice, so the next
	/// CustomStart reads it back.
	/// </summary>
	public static void setPlayerPref_disableAnalyticsByUserOptOut(bool analyticsDisabled)
	{
		// update active analytics static obj
		if (null != gua)
			gua.analyticsDisabled = analyticsDisabled;
		//
		PlayerPrefs.SetInt(disableAnalyticsByUserOptOutPrefKey, analyticsDisabled ? 1 : 0);
		PlayerPrefs.Save();
	}

	protected override void CustomStart()
	{
		//Get the unique userId
		string userId = string.Empty;
		if (PlayerPrefs.HasKey("GoogleUniversalAnalytics_clientID"))
		{
			userId = PlayerPrefs.GetString("GoogleUniversalAnalytics_clientID");
		}

		//Create a unique user identifier if empty
		if (userId.Length < 8 || !PlayerPrefs.HasKey("GoogleUniversalAnalytics_clientID"))
		{
			//Message with system information for the hash (tune to taste). Device info could changed with OS updates, so it may be better not to use it for long-term tracking that has to be kept private (if possible)
			int sysDataHash = SystemInfo.graphicsDeviceName.GetHashCode() ^ SystemInfo.graphicsDeviceVersion.GetHashCode() 
				^ SystemInfo.operatingSystem.GetHashCode() ^ SystemInfo.processorType.GetHashCode();

			// Three hex fields of 8 digits each; X8 pads, so a time of 0x65A0BC00 gives
			// "65A0BC00". Random.Range excludes int.MaxValue, so the middle field stays at 8
			// digits.
			userId = getPOSIXTime().ToString("X8") + UnityEngine.Random.Range(0, int.MaxValue).ToString("x8") + sysDataHash.ToString("X8");
			PlayerPrefs.SetString("GoogleUniversalAnalytics_clientID", userId); //user identifier. Generated once on the first game launch and saved along with the game (for right user count). But it could be removed with the game reinstall and then the same user will generate as a new one. We recommend using a long-term tracking information stored in an external file for that purpose.
			PlayerPrefs.Save();
		}

		//Specify a file to save the cache for offline sending
		string offline_gua_queue_file = string.Empty;
		// An empty path passed to initialize means no offline queue file.
		if (useOfflineCache && !string.IsNullOrEmpty(offlineCacheFileName))
		{
			offline_gua_queue_file = Application.persistentDataPath + "/" + offlineCacheFileName;
		}
		//Start GoogleUniversalAnalytics
		if (null == gua)
			gua = GoogleUniversalAnalytics.Instance;

		string trackingId = CustomUnitySingletonPersistent<LocalDataManager>.Instance.localData.googleAnalyticsId;
		// Later overrides win: a Web game type beats the debug test id, which beats the configured
		// id.
		if (Debug.isDebugBuild)
			trackingId = trackingIDTest; // always test for all kind of non-final application
		if (GameManager.GameType.Web == CustomUnitySingletonPersistent<GameManager>.Instance.gameType)
			trackingId = trackingIDWeb;
		string appName = CustomUnitySingletonPersistent<LocalDataManager>.Instance.bundleId;
		string appVersion = CustomUnitySingletonPersistent<LocalDataManager>.Instance.bundleVersion;
		gua.initialize(this, trackingId
			, userId, appName, appVersion
			, useHTTPS, offline_gua_queue_file
			);
		
		// other lazy initialization
		{
			// Applied after initialize so the stored opt-out overrides whatever initialize set.
			if (PlayerPrefs.HasKey(disableAnalyticsByUserOptOutPrefKey))
				gua.analyticsDisabled = 0 != PlayerPrefs.GetInt(disableAnalyticsByUserOptOutPrefKey, 0);
		}
		// track some values
		if (!gua.analyticsDisabled)
		{
			//Example of sending events (for any platform and build type ......
			gua.beginHit(GoogleUniversalAnalytics.HitType.Screenview);
			gua.addScreenResolution(Screen.currentResolution.width, Screen.currentResolution.height);
			gua.addViewportSize(Screen.width, Screen.height);
			// Application.loadedLevelName is the scene at startup; later scenes are reported from
			// OnLevelWasLoaded.
			gua.addScreenName(newLevelAnalyticsEventPrefix + Application.loadedLevelName);
			gua.sendHit();

			string sysDataAnalyticsTitle = appName + " game";
            // The key depends on the app name only, so system info goes once per install and app
            // name, not once per launch.
            string sysDataAnalyticsKey = "GoogleUniversalAnalytics_" + sysDataAnalyticsTitle;
            
			if (sendSystemInfo)
			{
				// With an offline cache, hits queue for later, so reachability is only required
				// without one.
				if (useOfflineCache || gua.internetReachable)
				{
					// once for any new executable version. Otherwise after opt out setting it gets resend the same session time as another session start event
					if (!PlayerPrefs.HasKey(sysDataAnalyticsKey))
					{
						sendSystemInfoEvent(sysDataAnalyticsTitle, "ScreenResolution", string.Empty+Screen.currentResolution.width+"x"+Screen.currentResolution.height);
						sendSystemInfoEvent(sysDataAnalyticsTitle, "ViewportSize", string.Empty+Screen.width+"x"+Screen.height);
						sendSystemInfoEvent(sysDataAnalyticsTitle, "ScreenDPI", ((int)Screen.dpi).ToString(), (int)Screen.dpi);

						sendSystemInfoEvent(sysDataAnalyticsTitle, "operatingSystem", SystemInfo.operatingSystem);
						sendSystemInfoEvent(sysDataAnalyticsTitle, "processorType", SystemInfo.processorType);
						sendSystemInfoEvent(sysDataAnalyticsTitle, "processorCount", SystemInfo.processorCount.ToString(), SystemInfo.processorCount);
						// Rounded down to a multiple of 128 for the label, e.g. 3999 gives 3968,
						// while the exact value goes as the event value.
						sendSystemInfoEvent(sysDataAnalyticsTitle, "systemMemorySize", (128 * (SystemInfo.systemMemorySize / 128)).ToString(), SystemInfo.systemMemorySize);
						// Label rounded down to 16; e.g. 1000 gives 992.
						sendSystemInfoEvent(sysDataAnalyticsTitle, "graphicsMemorySize", (16 * (SystemInfo.graphicsMemorySize / 16)).ToString(), SystemInfo.graphicsMemorySize);
						sendSystemInfoEvent(sysDataAnalyticsTitle, "graphicsDeviceName", SystemInfo.graphicsDeviceName);
						sendSystemInfoEvent(sysDataAnalyticsTitle, "graphicsDeviceVendor", SystemInfo.graphicsDeviceVendor);
						sendSystemInfoEvent(sysDataAnalyticsTitle, "graphicsDeviceID", SystemInfo.graphicsDeviceID.ToString(), SystemInfo.graphicsDeviceID);
						sendSystemInfoEvent(sysDataAnalyticsTitle, "graphicsDeviceVendorID", SystemInfo.graphicsDeviceVendorID.ToString(), SystemInfo.graphicsDeviceVendorID);
						sendSystemInfoEvent(sysDataAnalyticsTitle, "graphicsDeviceVersion", SystemInfo.graphicsDeviceVersion);
						sendSystemInfoEvent(sysDataAnalyticsTitle, "graphicsShaderLevel", SystemInfo.graphicsShaderLevel.ToString(), SystemInfo.graphicsShaderLevel);
						sendSystemInfoEvent(sysDataAnalyticsTitle, "graphicsMultiThreaded", SystemInfo.graphicsMultiThreaded?"yes":"no", SystemInfo.graphicsMultiThreaded?1:0);

						sendSystemInfoEvent(sysDataAnalyticsTitle, "deviceType", SystemInfo.deviceType.ToString());
						// Label rounded down to 512; e.g. 16384 stays 16384, 5000 gives 4608.
						sendSystemInfoEvent(sysDataAnalyticsTitle, "maxTextureSize", (512 * (SystemInfo.maxTextureSize / 512)).ToString(), SystemInfo.maxTextureSize);
						sendSystemInfoEvent(sysDataAnalyticsTitle, "supports3DTextures", SystemInfo.supports3DTextures?"yes":"no", SystemInfo.supports3DTextures?1:0);
						sendSystemInfoEvent(sysDataAnalyticsTitle, "supportsComputeShaders", SystemInfo.supportsComputeShaders?"yes":"no", SystemInfo.supportsComputeShaders?1:0);
						sendSystemInfoEvent(sysDataAnalyticsTitle, "supportsInstancing", SystemInfo.supportsInstancing?"yes":"no", SystemInfo.supportsInstancing?1:0);
						sendSystemInfoEvent(sysDataAnalyticsTitle, "npotSupport", SystemInfo.npotSupport.ToString());
						sendSystemInfoEvent(sysDataAnalyticsTitle, "supportsShadows", SystemInfo.supportsShadows?"yes":"no", SystemInfo.supportsShadows?1:0);
						sendSystemInfoEvent(sysDataAnalyticsTitle, "supportsRenderTextures", SystemInfo.supportsRenderTextures?"yes":"no", SystemInfo.supportsRenderTextures?1:0);
						sendSystemInfoEvent(sysDataAnalyticsTitle, "supportedRenderTargetCount", SystemInfo.supportedRenderTargetCount.ToString(), SystemInfo.supportedRenderTargetCount);

						sendSystemInfoEvent(sysDataAnalyticsTitle, "deviceModel", SystemInfo.deviceModel);
						sendSystemInfoEvent(sysDataAnalyticsTitle, "supportsAccelerometer", SystemInfo.supportsAccelerometer?"yes":"no", SystemInfo.supportsAccelerometer?1:0);
						sendSystemInfoEvent(sysDataAnalyticsTitle, "supportsGyroscope", SystemInfo.supportsGyroscope?"yes":"no", SystemInfo.supportsGyroscope?1:0);
						sendSystemInfoEvent(sysDataAnalyticsTitle, "supportsLocationService", SystemInfo.supportsLocationService?"yes":"no", SystemInfo.supportsLocationService?1:0);
						sendSystemInfoEvent(sysDataAnalyticsTitle, "supportsVibration", SystemInfo.supportsVibration?"yes":"no", SystemInfo.supportsVibration?1:0);
						sendSystemInfoEvent(sysDataAnalyticsTitle, "supportsImageEffects", SystemInfo.supportsImageEffects?"yes":"no", SystemInfo.supportsImageEffects?1:0);

						// Stores the send time; only the presence of the key gates resending.
						PlayerPrefs.SetInt(sysDataAnalyticsKey, getPOSIXTime());
						PlayerPrefs.Save();
					}
				}
			}
		}

		//Send errors to Google Analytics
		if (sendExceptions)
		{
			// Unsubscribed in OnDisable with the same sendExceptions flag, so the two must stay
			// paired.
			Application.logMessageReceived += Callback_HandleLog;
		}
	}

	void Callback_HandleLog(string logString, string stackTrace, LogType type)
	{
		if (type == LogType.Log || type == LogType.Warning)
			return;

		// Only Error is reported as fatal; Exception and Assert go as non-fatal.
		if (LogType.Error == type || LogType.Exception == type || LogType.Assert == type) {
			bool nonFinal = LogType.Error != type;

			// Drops any hit being built so the exception hit does not mix with its fields.
			gua.cancelHit();

			// next is equal message cache check
			if (!prevExceptionLogString.Equals(logString) || !prevExceptionStackTrace.Equals(stackTrace))
				gua.sendExceptionHit ("(" + type.ToString() + ")"+ logString + ":\n" + stackTrace, nonFinal);

			// Stored with null mapped to empty so the Equals calls above never run on null.
			prevExceptionLogString = (logString ?? string.Empty);
			prevExceptionStackTrace = (stackTrace ?? string.Empty);

		}
	}

	void OnLevelWasLoaded()
	{
		// Ignores reloading the same scene.
		if (!sceneName.Equals(Application.loadedLevelName))
		{
			sceneName = Application.loadedLevelName;
			gua.sendAppScreenHit(newLevelAnalyticsEventPrefix + sceneName);
		}
	}

	void OnDisable()
	{
		// gua is static and may never have been created.
		if (null != gua) // could be null in case of opt-out
			gua.closeOfflineCacheFile();
		//
		if (sendExceptions)
		{
			Application.logMessageReceived -= Callback_HandleLog;
		}
	}

	/// <summary>
	/// Needs gua already set by CustomStart; otherwise this throws.
	/// </summary>
	public static void changeScreen(string newScreenName) {
		gua.sendAppScreenHit (newScreenName);
	}

	public void sendSystemInfoEvent(string eventCategory, string eventAction, string eventLabel = null, int eventValue = -1)
	{
		// Every system-info event checks opt-out itself, so callers need not.
		if (gua.analyticsDisabled)
			return;

		gua.beginHit(GoogleUniversalAnalytics.HitType.Event);
        gua.addEventCategory(eventCategory);
        gua.addEventAction(eventAction);
		if (eventLabel != null)
		    gua.addEventLabel(eventLabel);
		// Negative means no value; -1 is the default, so a real value must be 0 or more.
		if (eventValue >= 0)
			gua.addEventValue(eventValue);
		// Marked non-interaction so these events do not affect bounce rate.
		gua.addNonInteractionHit();
		gua.sendHit();
	}

}
