/*
 * Gives each component type T one static instance. The first object to run Awake registers itself
 * and runs CustomAwake, and otherwise Instance looks for one in the scene.
 */
using UnityEngine;

public abstract class CustomUnitySingleton<T> : MonoBehaviour where T : Component
{
    protected static T _instance;
	
    public static bool hasInstance = false;

    public static T Instance
    {
		get{
			// Unity's overloaded null check treats destroyed objects as null.
			if (_instance == null)
			{
				_instance = FindObjectOfType<T>();
			}
			return _instance;
		}
    }

	public virtual void Awake()
    {
		if (_instance == null)
		{
			_instance = this as T;
			hasInstance = true;
			CustomAwake();
		}
    }

    protected virtual void CustomAwake()
	{

	}

    protected CustomUnitySingleton()
    {
    }

	void OnDestroy()
	{
		// Cleared so that the next Instance call searches the scene again.
		_instance = null;
		hasInstance = false;
	}
}
