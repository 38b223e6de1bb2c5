using UnityEngine;

/// <summary>
/// The map's pause menu: resume, the options (back to the map), or quit to the title with the
/// game saved. Online, only the player who opened it can use it.
/// </summary>
public class MenuPopup : MonoBehaviour {
	public UIActionBtn m_ResumeBtn;
	public UIActionBtn m_OptionsBtn;
	public UIActionBtn m_QuitBtn;

	private MapSpec m_MapSpec;

	public void SetMapSpec(MapSpec map)
	{
		m_MapSpec = map;
		ShowHide(false);
	}

	public void ShowHide(bool bShow)
	{
		gameObject.SetActiveRecursively(bShow);
	}

	public void SetButtonAvailable(bool bIsMeTheOwner)
	{
		m_ResumeBtn.controlIsEnabled = bIsMeTheOwner;
		m_OptionsBtn.controlIsEnabled = bIsMeTheOwner;
		m_QuitBtn.controlIsEnabled = bIsMeTheOwner;
	}

	void OnResumeButton()
	{
		m_MapSpec.Resume();
	}

	void OnOptionsButton()
	{
		GameSingleton.Instance.gameContext.m_FromScene = SceneFrom.From_Options;
		GameSingleton.Instance.LoadScene("Options");
	}

	void OnQuitButton()
	{
		m_MapSpec.CheckSaveBeforeExit();
		GameSingleton.Instance.Save(true);
		GameSingleton.Instance.LoadScene("Title");
	}
}
