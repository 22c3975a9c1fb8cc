/*
 * Keeps the first T alive across scene loads and destroys the whole GameObject of any later copy
 * in its Awake, so CustomAwake runs only for the kept instance.
 */
using UnityEngine;

public abstract class CustomUnitySingletonPersistent<T> : MonoBehaviour where T : Component
{
    protected static T _instance;
	
    public static bool hasInstance = false;

	public static T Instance
    {
		get{
			if (_instance == null)
			{
				_instance = FindObjectOfType<T>();
			}
			return _instance;
		}
    }

	public virtual void Awake(){
		DontDestroyOnLoad(gameObject);

		if (_instance == null)
		{
			_instance = this as T;
			hasInstance = true;
			CustomAwake();
		}
		else
		{
			DestroyImmediate (gameObject);
		}
    }

    protected virtual void CustomAwake()
	{

	}

	protected CustomUnitySingletonPersistent()
	{
	}
}
