// The host's builders of the menu scenes (Settings, Loading, Success, Options).
using UnityEngine;

public static partial class Scenes
{
	static void RegisterMenus()
	{
	}
}
