using System.IO;
using System.Xml.Serialization;
using UnityEngine;

public class BaseDataManager : CustomUnitySingletonPersistent<BaseDataManager> {

	private const string persistentObjectKey = "PersistentObjectData";
	private static readonly XmlSerializer serializer = new XmlSerializer(typeof(PersistentObjectData));

	public object persistentObject;

	protected override void CustomAwake()
	{
		// The stored profile, or a new one on the first run.
		if (PlayerPrefs.HasKey(persistentObjectKey))
		{
			persistentObject = serializer.Deserialize(new StringReader(PlayerPrefs.GetString(persistentObjectKey)));
		}
		else
		{
			persistentObject = new PersistentObjectData();
		}
	}

	void OnApplicationPause(bool paused)
	{
		if (paused)
		{
			savePersistentObject();
		}
	}

	void OnApplicationQuit()
	{
		savePersistentObject();
	}

	private void savePersistentObject()
	{
		var writer = new StringWriter();
		serializer.Serialize(writer, persistentObject);
		PlayerPrefs.SetString(persistentObjectKey, writer.ToString());
		PlayerPrefs.Save();
	}
}
