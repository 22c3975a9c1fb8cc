/*
 * Holds one ScriptableObject of type T per closed type, made by CreateInstance during static
 * initialization.
 */
using UnityEngine;

public abstract class CustomSingleton< T > : ScriptableObject where T : ScriptableObject {
    protected static readonly T _instance = CreateInstance< T > ();

	public static bool hasInstance = true;

	public static T Instance{
		get{ return _instance; }
	}

    protected CustomSingleton()
    {
    }
}
