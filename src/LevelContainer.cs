using UnityEngine;

public class LevelContainer : CustomUnitySingleton<LevelContainer> {

	// By flat level index.
	public LevelClass[] levels;
	public GameObject[] maps;

	public LevelClass currentLevel {
		get { return levels[DataManager.Instance.currentLevelNormal]; }
	}

	public void setActiveMap(GameObject map)
	{
		foreach (GameObject item in maps)
		{
			item.SetActive(item == map);
		}
	}

	public void setActiveLevel(int index)
	{
		for (int i = 0; i < levels.Length; i++)
		{
			levels[i].gameObject.SetActive(i == index);
		}
	}
}
