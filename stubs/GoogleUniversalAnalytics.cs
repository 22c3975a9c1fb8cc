// Stand-in for the Google Universal Analytics asset, whose server can't be reached here: each hit is
// built as a Measurement Protocol query string and, with no server, appended as one line to the
// offline queue file given to initialize.
using System;
using System.IO;
using System.Text;
using UnityEngine;

public class GoogleUniversalAnalytics
{
	public enum HitType
	{
		Screenview,
		Event,
		Exception,
	}

	public static readonly GoogleUniversalAnalytics Instance = new GoogleUniversalAnalytics();

	public bool analyticsDisabled;
	private string trackingID, clientID, appName, appVersion;
	private StreamWriter offlineQueue;
	private StringBuilder hit;

	/// <summary>No analytics server is reachable from here.</summary>
	public bool internetReachable
	{
		get { return false; }
	}

	public void initialize(MonoBehaviour analyticsComponent, string trackingID, string clientID, string appName, string appVersion, bool useHTTPS, string offlineFile)
	{
		this.trackingID = trackingID;
		this.clientID = clientID;
		this.appName = appName;
		this.appVersion = appVersion;
		analyticsDisabled = false;
		closeOfflineCacheFile();
		if (!string.IsNullOrEmpty(offlineFile))
		{
			Directory.CreateDirectory(Path.GetDirectoryName(offlineFile));
			offlineQueue = new StreamWriter(new FileStream(offlineFile, FileMode.Append, FileAccess.Write, FileShare.ReadWrite)) { AutoFlush = true };
		}
	}

	public void beginHit(HitType type)
	{
		hit = new StringBuilder("v=1");
		add("tid", trackingID);
		add("cid", clientID);
		add("t", type.ToString().ToLowerInvariant());
	}

	private void add(string key, object value)
	{
		hit.Append('&').Append(key).Append('=').Append(Uri.EscapeDataString(value?.ToString() ?? string.Empty));
	}

	public void addScreenResolution(int width, int height)
	{
		add("sr", width + "x" + height);
	}

	public void addViewportSize(int width, int height)
	{
		add("vp", width + "x" + height);
	}

	public void addScreenName(string name)
	{
		add("cd", name);
	}

	public void addEventCategory(string category)
	{
		add("ec", category);
	}

	public void addEventAction(string action)
	{
		add("ea", action);
	}

	public void addEventLabel(string label)
	{
		add("el", label);
	}

	public void addEventValue(int value)
	{
		add("ev", value);
	}

	public void addNonInteractionHit()
	{
		add("ni", 1);
	}

	public void cancelHit()
	{
		hit = null;
	}

	public void sendHit()
	{
		if (hit != null && !analyticsDisabled)
		{
			add("an", appName);
			add("av", appVersion);
			offlineQueue?.WriteLine(hit.ToString());
		}
		hit = null;
	}

	public void sendAppScreenHit(string screenName)
	{
		beginHit(HitType.Screenview);
		addScreenName(screenName);
		sendHit();
	}

	public void sendExceptionHit(string description, bool isNonFatal)
	{
		beginHit(HitType.Exception);
		add("exd", description);
		add("exf", isNonFatal ? 0 : 1);
		sendHit();
	}

	public void closeOfflineCacheFile()
	{
		offlineQueue?.Dispose();
		offlineQueue = null;
	}
}
