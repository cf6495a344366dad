/// <summary>
/// Nine named values, from Unknown and Temp through Network and Social to GameEngine.
/// </summary>
public enum DSct
{
	Unknown,
	Temp,
	Starting,
	Network,
	Social,
	Dialogs,
	DialogsController,
	GameController,
	GameEngine
}
