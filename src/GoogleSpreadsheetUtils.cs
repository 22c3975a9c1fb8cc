/*
 * Fetches worksheet data from a web script as JSON and turns it into game settings.
 * getDataFromSpreadsheet starts a coroutine that polls a WWW request with a time limit. On success
 * it stores the response, and on failure it falls back to earlier stored strings, then calls the
 * caller's action. Every request also goes into loadQueue, which onEndLoadData drains so a caller
 * can wait for all of them. The parse methods wrap a JSON array so Json.NET can fill
 * ContainerDataCollection, and they log errors instead of throwing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public static class GoogleSpreadsheetUtils
{
	// Local Variables  
	public static readonly List<WWW> loadQueue = new List<WWW>();

	private const string webServiceUrl = "https://script.google.com/macros/s/YOUR_SCRIPT_ID/exec";
	private const bool isDebugMode = false;
	/// <summary>
	/// The limit is in seconds of summed Time.deltaTime, so it follows Time.timeScale rather than
	/// wall-clock time.
	/// </summary>
	private static float maxWaitTime = 20;

	// Helper Methods  
	private static bool checkLoadedWWW(GetDataResult result, WWW www, float elapsedTime)
	{
        // These all count as failure: a request that is not done (as after a timeout), a transport
        // error, or a reply whose text starts with an HTML doctype instead of JSON.
        if (!www.isDone || !string.IsNullOrEmpty(www.error) || www.text.IndexOf("<!DOCTYPE html>", System.StringComparison.Ordinal) == 0)
        {
            result.status = GetDataResult.EndStatus.ERROR;
            Debug.Log("Connection error after" + elapsedTime + "seconds: " + www.error);
        }
		else if (www.text == "\"Incorrect Password.\"")
		{
			result.status = GetDataResult.EndStatus.ERROR;
			Debug.Log("Connection error: Incorrect Password.");
		}
		else
		{
			result.status = GetDataResult.EndStatus.SUCCESS;
			result.responseString = www.text;
		}
		// responseString is set only on success, so a failure leaves it as it was.
		return result.status == GetDataResult.EndStatus.SUCCESS;
	}

	public class ContainerData
	{
		/// <summary>
		/// Fields start empty, so properties absent from a row stay empty rather than null.
		/// </summary>
		public string key = string.Empty;
		public string value = string.Empty;

		public string value1 = string.Empty;
		public string value2 = string.Empty;

		public string name = string.Empty;
		public string thumb = string.Empty;
		public string googlePlay = string.Empty;
		public string iTunes = string.Empty;
	}

	[System.Serializable]
	public class ContainerDataCollection
	{
		/// <summary>
		/// Empty by default, so when the wrapped JSON lacks this property the loops run zero times.
		/// </summary>
		public ContainerData[] container = new ContainerData[] { };
		public Dictionary<string, string>[] dictionary = new Dictionary<string, string>[] { };
	}

	public static void parseArrayDataToList(ref LocalDataObject.CrossPromotionSettings.GameThumb[] array, string arrayData)
	{
		if (!string.IsNullOrEmpty(arrayData))
		{
			try
			{
				// Wrapping the bare array as {"container":[...]} lets PopulateObject fill the
				// container field. Any failure lands in the catch, which only logs.
				arrayData = "{\"container\":" + arrayData + "}";

				var containerDataCollection = new ContainerDataCollection();

				Newtonsoft.Json.JsonConvert.PopulateObject(arrayData, containerDataCollection);

				array = new LocalDataObject.CrossPromotionSettings.GameThumb[containerDataCollection.container.Length];

				for (int i = 0; i < containerDataCollection.container.Length; i++)
				{

					array[i] = new LocalDataObject.CrossPromotionSettings.GameThumb()
					{
						name = containerDataCollection.container[i].name,
						thumb = containerDataCollection.container[i].thumb,
						link = new LocalDataObject.ExternalLink()
						{
							googlePlay = containerDataCollection.container[i].googlePlay,
							iTunes = containerDataCollection.container[i].iTunes
						}
					};
				}
			}
			catch
			{
				Debug.Log("Data error: could not parse retrieved data as json.");
			}
		}
		else
		{
			Debug.Log("Null string data");
		}
	}

	public static void parseArrayDataToPriceList(ref LocalDataObject.LocalItemsSettings.ItemPrices[] array, string arrayData)
	{
		if (!string.IsNullOrEmpty(arrayData))
		{
			try
			{
				arrayData = "{\"container\":" + arrayData + "}";

				var containerDataCollection = new ContainerDataCollection();

				Newtonsoft.Json.JsonConvert.PopulateObject(arrayData, containerDataCollection);

				// Filled apart and only then handed on, so a cell that is not a number keeps the old prices.
				var prices = new LocalDataObject.LocalItemsSettings.ItemPrices[containerDataCollection.container.Length];

				for (int i = 0; i < containerDataCollection.container.Length; i++)
				{

					// Example: the row {"key":"sword","value1":"100","value2":"5"} becomes name
					// sword, 100 coins and 5 diamonds.
					prices[i] = new LocalDataObject.LocalItemsSettings.ItemPrices()
					{
						name = containerDataCollection.container[i].key,
						priceCoins = int.Parse(containerDataCollection.container[i].value1),
						priceDiamonds = int.Parse(containerDataCollection.container[i].value2)
					};
				}
				array = prices;
			}
			catch
			{
				Debug.Log("Data error: could not parse retrieved data as json.");
			}
		}
		else
		{
			Debug.Log("Null string data");
		}
	}

	public static void parseArrayDataToObject(object mObject, string arrayData)
	{
		if (!string.IsNullOrEmpty(arrayData))
		{
			try
			{
				arrayData = "{\"container\":" + arrayData + "}";

				var containerDataCollection = new ContainerDataCollection();

				Newtonsoft.Json.JsonConvert.PopulateObject(arrayData, containerDataCollection);

				foreach (var containerData in containerDataCollection.container)
				{
					// Each row's key names a member of mObject and its value goes to
					// Utils.SetField. A throw stops the loop, and rows already applied stay
					// applied.
					Utils.SetField(mObject, containerData.key, containerData.value);
				}
			}
			catch
			{
				Debug.Log("Data error: could not parse retrieved data as json.");
			}

		}
		else
		{
			Debug.Log("Null string data");
		}
	}
	public static void parseArrayDataToAdCodes(object mObject, string arrayData)
	{
		if (!string.IsNullOrEmpty(arrayData))
		{
			try
			{
				arrayData = "{\"container\":" + arrayData + "}";

				var containerDataCollection = new ContainerDataCollection();

				Newtonsoft.Json.JsonConvert.PopulateObject(arrayData, containerDataCollection);

				foreach (var containerData in containerDataCollection.container)
				{
					// Uses the same key lookup as above, but the value is an AdCode built from
					// value1 and value2.
					Utils.SetField(mObject, containerData.key, new LocalDataObject.AdCode
					{
						value1 = containerData.value1,
						value2 = containerData.value2,
					});
				}
			}
			catch
			{
				Debug.Log("Data error: could not parse retrieved data as json.");
			}

		}
		else
		{
			Debug.Log("Null string data");
		}
	}

	public static void parseArrayDataToDictionary(Dictionary<string, Dictionary<string, string>> dictionary, string arrayData)
	{
		if (!string.IsNullOrEmpty(arrayData))
		{
			try
			{
				// Here each array element is read as a map from column to cell, so it fills the
				// dictionary field.
				arrayData = "{\"dictionary\":" + arrayData + "}";

				var containerDataCollection = new ContainerDataCollection();
				Newtonsoft.Json.JsonConvert.PopulateObject(arrayData, containerDataCollection);

				for (int i = 0; i < containerDataCollection.dictionary.Length; i++)
				{
					var lineDictionary = containerDataCollection.dictionary[i];

					// Row 0 is the header. Each column name gets a fresh inner dictionary, which
					// replaces any earlier one, and the header's cell values are not stored.
					if (i == 0)
					{
						foreach (var key in lineDictionary.Keys)
						{
							dictionary[key] = new Dictionary<string, string>();
						}
					}
					else
					{
						foreach (var key in lineDictionary.Keys)
						{
							// Example: the rows
							// [{Key:"Key",en:"English"},{Key:"hello",en:"Hello"}] give
							// dictionary["en"]["hello"] = "Hello". A column that is not in the
							// header, or a row with no "Key", throws and ends the fill midway.
							if (key != "Key")
							{
								dictionary[key][lineDictionary["Key"]] = lineDictionary[key];
							}
						}
					}

				}
			}
			catch
			{
				Debug.Log("Data error: could not parse retrieved data as json.");
			}

		}
		else
		{
			Debug.Log("Null string data");
		}
	}

	// GetData
	public class GetDataResult
	{
		public enum EndStatus
		{
			SUCCESS,
			ERROR
		};

		/// <summary>
		/// Defaults to SUCCESS as the first enum value, which onEndLoad relies on.
		/// </summary>
		public EndStatus status;
		public string responseString = string.Empty;
	}

	public static void getDataFromSpreadsheet(MonoBehaviour monoBehaviour, int indexString, string worksheetName, string spreadsheetId, string spreadsheetPass, System.Action<GetDataResult> endAction)
	{
		// Append Web Service URL
		GetDataResult result = new GetDataResult();
		string connectionString = webServiceUrl 
		                          + "?ssid=" + spreadsheetId
		                          + "&sheet=" + worksheetName
		                          + "&pass=" + spreadsheetPass
		                          + "&action=" + "GetData";
		// Start WWW Connection  
		if (Application.isPlaying)
		{
			// The coroutine runs on the given behaviour, so that behaviour must stay active for
			// the request to finish.
			monoBehaviour.StartCoroutine(loadDataFromWWW(indexString, connectionString, result, endAction));
		}
		else
		{
			loadDataFromWWWonEditor(monoBehaviour, indexString, connectionString, result, endAction);
		}
	}

	private static void loadDataFromWWWonEditor(MonoBehaviour monoBehaviour, int indexString, string connectionString, GetDataResult result, System.Action<GetDataResult> endAction)
	{
	}

	private static IEnumerator loadDataFromWWW(int indexString, string connectionString, GetDataResult result, System.Action<GetDataResult> endAction)
	{
		float elapsedTime = 0.0f;

		WWW www = new WWW(connectionString);
		loadQueue.Add(www);

		// Polls once per frame. On timeout the loop breaks with the request still not done, so
		// checkLoadedWWW reports ERROR and the fallback below is used.
		while (!www.isDone) 
		{
			elapsedTime += Time.deltaTime;
			if (elapsedTime >= maxWaitTime)
			{
				Debug.Log("Max wait time reached, connection aborted.");
				result.status = GetDataResult.EndStatus.ERROR;
				break; 
			}
			yield return null;
		}

		if (checkLoadedWWW(result, www, elapsedTime))
		{
			// A fresh response is stored under indexString through AddAt, so later failed loads
			// can reuse it.
			DataManager.Instance.persistentObject.localDataStrings.AddAt(indexString, result.responseString);
		}
		else
		if (null != DataManager.Instance.persistentObject.localDataStrings && DataManager.Instance.persistentObject.localDataStrings.Count > indexString)
		{
			// The persistent copy is used when the list has this index. Example: with index 2 and
			// a Count of 2, the LocalDataManager copy is read instead, and that copy must have the
			// index.
			result.responseString = DataManager.Instance.persistentObject.localDataStrings[indexString];
		}
		else
		{
			result.responseString = CustomUnitySingletonPersistent<LocalDataManager>.Instance.localDataStrings[indexString];
		}

		// Called on success and on failure alike; status tells whether the string came from the
		// network.
		endAction(result);
	}

	public static void onEndLoadData(MonoBehaviour monoBehaviour, System.Action<GetDataResult> endAction)
	{
		if (Application.isPlaying)
		{
			monoBehaviour.StartCoroutine(onEndLoad(endAction));
		}
		else
		{
			onEndLoadEditor(endAction);
		}
	}

	private static void onEndLoadEditor(System.Action<GetDataResult> endAction)
	{
	}

	/// <summary>
	/// Polls each frame until every queued request is done and removed; the result keeps the first
	/// error, if any.
	/// </summary>
	private static IEnumerator onEndLoad(System.Action<GetDataResult> endAction)
	{
		// With an empty queue, this ends after one frame with SUCCESS.
		GetDataResult result = new GetDataResult();

		bool isLoading = true;
		while (isLoading)
		{
			isLoading = false;

			// Walks from the end so that RemoveAt does not shift entries not yet visited. The
			// first unfinished request ends the walk, and it and every earlier entry wait for the
			// next frame.
			for (int i = loadQueue.Count - 1; i >= 0; i--)
			{
				if (!loadQueue[i].isDone)
				{
					isLoading = true;
					break;
				}
                else if (result.status == GetDataResult.EndStatus.SUCCESS)
                {
                    // Checked only until one fails, so the first error is kept while the rest are waited for.
                    checkLoadedWWW(result, loadQueue[i], 0.0f);
                }
                loadQueue.RemoveAt(i);
			}
			yield return null;
		}

		// responseString holds the body of the last successful check made before any error.
		endAction(result);
    }
}
