using UnityEngine;

/// <summary>
/// A persistent singleton whose setup waits for Start, when every manager has run its Awake.
/// </summary>
public abstract class PersistentLocalSingleton<T> : CustomUnitySingletonPersistent<T> where T : Component
{
	void Start()
	{
		CustomStart();
	}

	protected virtual void CustomStart()
	{

	}
}
