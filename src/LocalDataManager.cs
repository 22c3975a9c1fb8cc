using UnityEngine;

public class LocalDataManager : CustomUnitySingletonPersistent<LocalDataManager> {

	public LocalDataObject localData;
	// The bundled copy of each worksheet's JSON, by worksheet index.
	public string[] localDataStrings;

	public string bundleId;
	public string bundleVersion;

	public string spreadsheetId;
	public string spreadsheetPass;

	protected override void CustomAwake()
	{
		// Each worksheet is parsed into localData as its result comes.
		GoogleSpreadsheetUtils.getDataFromSpreadsheet(this, 0, "Settings", spreadsheetId, spreadsheetPass, result =>
		{
			GoogleSpreadsheetUtils.parseArrayDataToObject(localData, result.responseString);
		});
		GoogleSpreadsheetUtils.getDataFromSpreadsheet(this, 1, "AdCodes", spreadsheetId, spreadsheetPass, result =>
		{
			GoogleSpreadsheetUtils.parseArrayDataToAdCodes(localData, result.responseString);
		});
		GoogleSpreadsheetUtils.getDataFromSpreadsheet(this, 2, "ItemPrices", spreadsheetId, spreadsheetPass, result =>
		{
			GoogleSpreadsheetUtils.parseArrayDataToPriceList(ref localData.localItemsSettings.carSkinsPrices, result.responseString);
		});
	}
}
