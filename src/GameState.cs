/// <summary>
/// The game's six phases: loading, play, menu, dialog, pause and level end.
/// </summary>
public enum GameState
{
	Loading,
	Action,
	Menu,
	Dialog,
	Pause,
	LevelEnd
}
