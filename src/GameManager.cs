public class GameManager : CustomUnitySingletonPersistent<GameManager> {

	public enum GameType {
		Android,
		iOS,
		Web,
	}

	public GameType gameType;

	public string gameTypeName {
		get { return gameType.ToString(); }
	}
}
