using UnityEngine;

/// <summary>
/// On the GameSingleton object: the back key (Escape) runs the current screen's back handler.
/// </summary>
public class OrientationScript : MonoBehaviour
{
	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			GameSingleton gs = GameSingleton.Instance;
			if (gs.OnBackPressed != null)
			{
				gs.OnBackPressed();
			}
		}
	}
}
