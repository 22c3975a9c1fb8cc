/// <summary>
/// The order of UserInterface.screenObjects.
/// </summary>
public enum ScreenName {
	Titlescreen,
	Garage,
	Game,
}
