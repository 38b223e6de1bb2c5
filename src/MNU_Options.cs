using UnityEngine;

/// <summary>
/// The options screen, opened from the title (m_FromScene From_Menu) or from the map's menu
/// (From_Options): music and effect volumes, full screen, language, help, and the credits. Back
/// saves the options and returns where it came from. Online, both players must press back, and
/// the help choice is shared, through NetworkOptInterface.
/// Each sprite beside a button shows its value as an animation: the volume in steps (0 to 4),
/// and 1 on / 0 off.
/// </summary>
public class MNU_Options : MNU_Common
{
	public enum SOUNDS {
		S_OK = 0,
		S_SELECT = 1,
		S_BACK = 2
	};

	private const float VOLUME_STEP = 0.25f;

	public PackedSprite m_MusicPs;
	public PackedSprite m_SfxPs;
	public PackedSprite m_FullScreenPs;
	public SpriteText m_LangLabel;
	public PackedSprite m_HelpPs;
	public UIActionBtn m_HelpBtn;
	public UIActionBtn m_BackBtn;

	public UIPanel m_CreditsPanel;
	public CreditsScript m_Credits;

	public NetworkOptInterface m_NetOpt;
	public MultiClickInfo m_MultiClickInfo;

	private bool m_bBackPressed = false;
	private bool m_bOtherBackPressed = false;

	private void Awake(){
		GameSingleton.Instance.ManageResolution( true );

		m_Credits.SetEndDelegate(OnCreditsEnd);
		if (m_MultiClickInfo != null && m_MultiClickInfo.BoxGroup != null)
		{
			m_MultiClickInfo.BoxGroup.SetActiveRecursively(false);
		}
		// Online, back and help wait until both players are in this scene (InitNetInfos).
		if (GameSingleton.Instance.m_bIsOnlineGame)
		{
			m_BackBtn.controlIsEnabled = false;
			m_HelpBtn.controlIsEnabled = false;
		}
		UpdateInfo();

		GameSingleton.Instance.OnBackPressed = OnBackButton;
	}

	// Sent once the network load is over: while the scene loads, sending is held.
	private void OnNetworkLoadedLevel(){
		GameSingleton gmlInstance = GameSingleton.Instance;
		if (gmlInstance.m_bIsOnlineGame && gmlInstance.m_bClientGame)
		{
			m_NetOpt.SendServeurImReady();
		}
	}

	private void UpdateInfo(){
		OptionsInfo options = GameSingleton.Instance.saveData.m_OptionsInfo;
		LangManager lang = LangManager.GetInstance();

		if (m_MusicPs != null)
		{
			m_MusicPs.PlayAnim(Mathf.RoundToInt(options.fMusicVolume / VOLUME_STEP));
		}
		if (m_SfxPs != null)
		{
			m_SfxPs.PlayAnim(Mathf.RoundToInt(options.fSfxVolume / VOLUME_STEP));
		}
		if (m_FullScreenPs != null)
		{
			m_FullScreenPs.PlayAnim(options.bFullScreen?1:0);
		}
		if (m_LangLabel != null)
		{
			lang.SetText(m_LangLabel, lang.GetCurrentLanguageName());
		}
		if (m_HelpPs != null)
		{
			m_HelpPs.PlayAnim(IsHelpShow()?1:0);
		}
	}

	// Each press lowers the volume by one step; from silence it goes back to full.
	private static float NextVolume(float fVolume){
		return (fVolume <= 0.0f)?1.0f:Mathf.Max(0.0f, fVolume - VOLUME_STEP);
	}

	private void OnMusicButton(){
		GameSingleton gmlInstance = GameSingleton.Instance;
		gmlInstance.SetMusicVolume(NextVolume(gmlInstance.saveData.m_OptionsInfo.fMusicVolume));
		PlaySfx( (int)SOUNDS.S_SELECT );
		UpdateInfo();
	}

	private void OnSfxButton(){
		OptionsInfo options = GameSingleton.Instance.saveData.m_OptionsInfo;
		options.fSfxVolume = NextVolume(options.fSfxVolume);
		// Played at the new volume.
		PlaySfx( (int)SOUNDS.S_SELECT );
		UpdateInfo();
	}

	private void OnFullScreenButton(){
		GameSingleton gmlInstance = GameSingleton.Instance;
		gmlInstance.saveData.m_OptionsInfo.bFullScreen = !gmlInstance.saveData.m_OptionsInfo.bFullScreen;
		gmlInstance.ManageResolution( true );
		PlaySfx( (int)SOUNDS.S_SELECT );
		UpdateInfo();
	}

	private void OnLangButton(){
		LangManager.GetInstance().ChangeCurrentLanguage(true);
		PlaySfx( (int)SOUNDS.S_SELECT );
		UpdateInfo();
	}

	private bool IsHelpShow(){
		return GameSingleton.Instance.GetMapInfo().nHelpMask != 0;
	}

	private void OnHelpButton(){
		bool bShowHelp = !IsHelpShow();
		UpdateShowHelp(bShowHelp);
		m_NetOpt.ShowHelp(bShowHelp);
		PlaySfx( (int)SOUNDS.S_SELECT );
	}

	/// <summary>
	/// The help of every scene on or off, for every profile; online the other player's choice
	/// comes here too.
	/// </summary>
	public void UpdateShowHelp(bool bShowHelp){
		GameSingleton.Instance.SetHelpMask(bShowHelp?-1:0);
		UpdateInfo();
	}

	private void OnCreditsButton(){
		PlaySfx( (int)SOUNDS.S_OK );
		m_CreditsPanel.BringIn();
		m_Credits.StartScrolling();
		GameSingleton.Instance.OnBackPressed = OnCreditsEnd;
	}

	// At the end of the scroll, or on back while the credits show.
	private void OnCreditsEnd(){
		m_Credits.StopScrolling();
		m_CreditsPanel.Dismiss();
		GameSingleton.Instance.OnBackPressed = OnBackButton;
	}

	private void OnBackButton(){
		if (m_bBackPressed)
		{
			return;
		}
		PlaySfx( (int)SOUNDS.S_BACK );
		// Both calls return at once outside an online game.
		m_NetOpt.SendBackPress();
		m_NetOpt.TellClientIPress();
		SendBackPress(true);
	}

	/// <summary>
	/// Counts a back press, made here (bLocal) or by the other player. The screen closes once every
	/// player has pressed: the one player offline, both online.
	/// </summary>
	public void SendBackPress(bool bLocal){
		GameSingleton gmlInstance = GameSingleton.Instance;

		if (bLocal)
		{
			m_bBackPressed = true;
		} else {
			m_bOtherBackPressed = true;
		}

		if (!gmlInstance.m_bIsOnlineGame)
		{
			Leave();
		} else if (m_bBackPressed && m_bOtherBackPressed) {
			Leave();
		} else if (bLocal) {
			m_BackBtn.controlIsEnabled = false;
			ShowMultiInfo(true);
		}
	}

	private void Leave(){
		GameSingleton gmlInstance = GameSingleton.Instance;
		gmlInstance.Save(false);

		if (gmlInstance.gameContext.m_FromScene == SceneFrom.From_Menu)
		{
			gmlInstance.LoadScene("Title");
		} else if (!gmlInstance.m_bIsOnlineGame) {
			gmlInstance.LoadScene("Map");
		} else if (gmlInstance.m_UDPServer.IsServer()) {
			// Online scenes are loaded by the server, on both machines.
			gmlInstance.LoadNetworkScene("Map");
		}
	}

	/// <summary>
	/// Both players are in the scene (the client's ready call runs on both): back and help work.
	/// </summary>
	public void InitNetInfos(){
		m_BackBtn.controlIsEnabled = !m_bBackPressed;
		m_HelpBtn.controlIsEnabled = true;
	}

	/// <summary>
	/// Marks a back press, this player's (bIsMe) or the other's, with the pressing side's frame.
	/// </summary>
	public void ShowMultiInfo(bool bIsMe){
		if (m_MultiClickInfo != null)
		{
			m_MultiClickInfo.Show(bIsMe);
		}
	}
}
