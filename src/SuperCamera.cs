using UnityEngine;

/// <summary>
/// The game is laid out for a 1024 x 768 screen, windowed or full screen as the options say.
/// </summary>
public class SuperCamera : MonoBehaviour
{
	public static Resolution ScreenSize = new Resolution { width = 1024, height = 768 };

	public static void CheckFullScreen(bool bFullScreen)
	{
		if (Screen.fullScreen != bFullScreen)
		{
			Screen.fullScreen = bFullScreen;
		}
	}

	/// <summary>
	/// A web player draws the game into the Facebook screen's texture instead.
	/// </summary>
	public static void CheckResolution(bool bFullScreen)
	{
		if (Application.platform == RuntimePlatform.WindowsWebPlayer || Application.platform == RuntimePlatform.OSXWebPlayer)
		{
			FacebookScreen.CheckResolution();
		}
		else
		{
			Screen.SetResolution(ScreenSize.width, ScreenSize.height, bFullScreen);
		}
	}
}
