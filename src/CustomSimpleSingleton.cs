/// <summary>
/// Holds one shared T per closed type, built with new T() during static initialization.
/// </summary>
public abstract class CustomSimpleSingleton<T> where T : class, new() {
    protected static readonly T _instance = new T();

	public static bool hasInstance = true;

	public static T Instance{
		get{ return _instance; }
	}
	protected CustomSimpleSingleton()
	{
	}
}
