/// <summary>
/// Two start-up flags, splash and debug menu, both off by default.
/// </summary>
public class GameSetting
{
	public bool bIsSplash = false;
	public bool bIsDebugMenu = false;
}
