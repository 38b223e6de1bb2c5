/*
 * Drives the title menu. Start wires the buttons, restores the selected profile and routes the
 * back action to quitting. Play opens the profile popup, from which Continue launches the saved
 * map. New either asks to confirm overwriting a save or, for the second profile set, shows a mode
 * panel before loading the Settings scene. Stored profile numbers are the slot (0 to 2) plus an
 * offset taken from the pressed play button's data, so the online button's 3 addresses slots 3 to
 * 5. Each panel change reassigns GameSingleton.Instance.OnBackPressed so the back action undoes
 * the latest step.
 */
using UnityEngine;

public class MNU_Title : MNU_Common
{
    public enum PROFILE {
        /// <summary>
        /// Slot within the current profile set, added to m_nProfileStartId to form the stored
        /// profile number.
        /// </summary>
        P_A = 0,
        P_B = 1,
        P_C = 2
    };
    public enum SOUNDS {
        /// <summary>
        /// Indices passed to PlaySfx.
        /// </summary>
        S_OK = 0,
        S_QUIT = 1,
        S_SELECT = 2,
        S_BACK = 3
    };

	public PackedSprite m_titleSprite;
	public bool m_bFreemiumVersion = false;

	public UIActionBtn m_playBtn;
	public UIActionBtn m_successBtn;
	public UIActionBtn m_optionsBtn;
	public UIActionBtn m_quitBtn;
	public UIActionBtn m_FreemiumBtn;
    public UIActionBtn m_OnlineBtn;
    public UIActionBtn m_OnlineJoinBtn;
    public OnlineGamesPopup m_OnlinePopup;

	public UIPanel m_popupPanel;
	public UIButton m_profile1Btn;
	public UIButton m_profile2Btn;
	public UIButton m_profile3Btn;
	public UIButton m_continueBtn;
	public UIButton m_cancelBtn;
	public UIButton m_newBtn;
    public UIButton m_MultiHotseatBtn;
    public UIButton m_MulticancelBtn;
    public UIButton m_MultiLocalBtn;

	public SpriteText	m_statusLabel;
	public SpriteText	m_savedateLabel;
    public ServerItemList m_GameInfo;
    public PackedSprite[] m_MultiSpritesArray = new PackedSprite[0];

	/// <summary>
	/// Offset of the current profile set, copied from the data of the play button that was pressed.
	/// </summary>
	private int						m_nProfileStartId;
	
	public UIPanel m_confirmPanel;
	public UIPanel m_MultiPanel;

	private void Start(){
		GameSingleton.Instance.ManageResolution( true );

		if (m_titleSprite != null)
		{
			// Title animation follows the language: FR for French, EN for every other language.
			m_titleSprite.PlayAnim((LangManager.GetInstance().GetCurrentLanguageName() == "FR")?"FR":"EN");
		}
		// The offset is still 0 here, so the stored profile number is written back unchanged while
		// the labels refresh silently.
		ActivateProfile( (PROFILE)GameSingleton.Instance.saveData.m_OptionsInfo.nSelectedProfile,false);
        AssetHolder holder = GameSingleton.Instance.AssetHolder;
        GameSingleton.Instance.gameContext.PlayAmbiance(holder.GameAmbArray[4]);
		m_bFreemiumVersion = GameSingleton.IsFreemiumVersion();
		if (m_FreemiumBtn != null)
		{
			m_FreemiumBtn.gameObject.SetActiveRecursively(m_bFreemiumVersion);
			if (m_bFreemiumVersion)
			{
				m_FreemiumBtn.SetValueChangedDelegate(OnFreemiumBtn);
			}
		}

        if (m_OnlineBtn != null)
        {
            // The online entry is shown only when online play is the highest available mode.
            if (GameSingleton.Instance.GetMaxMultiModeAvailable() == MultiMode.Online)
            {
                // Online
                m_OnlineBtn.SetValueChangedDelegate(OnPlayButton);
                // The data value becomes the profile offset in OnPlayButton, selecting slots 3 to
                // 5.
                m_OnlineBtn.data = 3;
            }
            else {
                m_OnlineBtn.gameObject.SetActiveRecursively(false);
            }
        }

        if (m_OnlineJoinBtn != null)
        {
            m_OnlineJoinBtn.SetValueChangedDelegate(OnOnlineBtn);
        }
        if (m_playBtn != null)
        {
            m_playBtn.SetValueChangedDelegate(OnPlayButton);
            m_playBtn.data = 0; // Start at profile A (1)
        }
        if (m_OnlinePopup != null)
        {
            m_OnlinePopup.ShowHide(false);
        }

        if (m_MultiHotseatBtn != null)
        {
            // These data values are read back in OnMultiLaunch as the mode for the new game.
            m_MultiHotseatBtn.data = MultiMode.Local;
            m_MultiHotseatBtn.SetValueChangedDelegate(OnMultiLaunch);
        }
        if (m_MultiLocalBtn != null)
        {
            m_MultiLocalBtn.data = MultiMode.Online;
            m_MultiLocalBtn.SetValueChangedDelegate(OnMultiLaunch);
        }
        if (m_MulticancelBtn != null)
        {
            m_MulticancelBtn.SetValueChangedDelegate(OnMultiCancel);
        }


		GameSingleton.Instance.OnBackPressed = OnQuitButton;
	}

	private void Update(){
		// Polled each frame so the freemium button disappears once the game stops reporting the
		// freemium version.
		if (m_bFreemiumVersion && !GameSingleton.IsFreemiumVersion())
		{
			m_bFreemiumVersion = false;
			if (m_FreemiumBtn != null)
			{
				m_FreemiumBtn.gameObject.SetActiveRecursively(false);
			}
		}

        // Pressing A logs every network view for debugging.
        if (Input.GetKeyDown(KeyCode.A))
        {
            TraceNetworkView();
        }
	}
	
	
	private void OnPlayButton(IUIObject obj){
		m_nProfileStartId = (int)((UIActionBtn)obj).data;
        UpdateMultiIcone();
		// The modulo keeps the slot within a set. Example: stored 4 with the solo play button
		// (offset 0) gives slot 1, so profile 1 becomes selected.
		int nSlot = GameSingleton.Instance.saveData.m_OptionsInfo.nSelectedProfile %3;
		ActivateProfile((PROFILE)nSlot,false);
        if (m_OnlineJoinBtn != null)
        {
            // The join button only appears for the online profile set.
            m_OnlineJoinBtn.gameObject.SetActiveRecursively(m_nProfileStartId > 0);
        }
		if (m_popupPanel != null)
		{
			
			m_popupPanel.BringIn();
			GameSingleton.Instance.OnBackPressed = OnPopupCrossButton;
		} else {
			// Without a popup panel the flow goes straight to the new-game path.
			OnPopupNewButton();
		}
		PlaySfx( (int)SOUNDS.S_OK );
	}
	
	private void OnProfile1Button(){
		ActivateProfile( PROFILE.P_A, true );
	}

	private void OnProfile2Button(){
		ActivateProfile( PROFILE.P_B, true );
	}

	private void OnProfile3Button(){
		ActivateProfile( PROFILE.P_C, true );
	}
	
	/// <summary>
	/// The chosen profile's button is disabled so it reads as selected. The other two stay
	/// clickable. The offset-combined number is then stored, and the save-date label, game info and
	/// Continue button are refreshed from the save queries.
	/// </summary>
	private void ActivateProfile(PROFILE profile, bool bPlaySound){
		GameSingleton gmlInstance = GameSingleton.Instance;

		if (m_profile1Btn != null)
		{
			m_profile1Btn.controlIsEnabled = profile != PROFILE.P_A;
		}
		if (m_profile2Btn != null)
		{
			m_profile2Btn.controlIsEnabled = profile != PROFILE.P_B;
		}
		if (m_profile3Btn != null)
		{
			m_profile3Btn.controlIsEnabled = profile != PROFILE.P_C;
		}
		
		int nProfile = (int)profile + m_nProfileStartId;
		gmlInstance.saveData.m_OptionsInfo.nSelectedProfile = nProfile;
		
		LangManager lang = LangManager.GetInstance();
		MapInfo mapInfo = GameSingleton.Instance.GetMapInfo();
		bool bIsProfilInProgress = gmlInstance.IsSavedGame();
		if (bIsProfilInProgress) {
			if (m_savedateLabel != null)
			{
				// A null or empty save date both give an empty label.
				if ((mapInfo.sSaveDate != null) && (mapInfo.sSaveDate != string.Empty))
                {
					lang.SetText( m_savedateLabel, mapInfo.sSaveDate );
				} else {
					lang.SetText( m_savedateLabel, string.Empty );
				}
			}
            if (m_GameInfo != null)
            {
                m_GameInfo.Show(true);
                m_GameInfo.SetInfo(mapInfo.GetEncodedString());
            }
		} else {
			if (m_savedateLabel != null)
			{
				lang.SetText( m_savedateLabel, string.Empty );
			}
            if (m_GameInfo != null)
            {
                m_GameInfo.Show(false);
            }

		}
		if(m_continueBtn != null)
		{
			m_continueBtn.gameObject.SetActiveRecursively( bIsProfilInProgress );
		}
		if (m_statusLabel != null)
		{
			string sStatusTextId = bIsProfilInProgress?"str_profiles_inprogress":"str_profiles_empty_game";
			lang.SetText( m_statusLabel, lang.GetString(sStatusTextId) );
		}
		
		if (bPlaySound)
		{
			PlaySfx( (int)SOUNDS.S_SELECT );
		}
	}

    /// <summary>
    /// Shows a mode icon for each slot of the current set. Solo hides it, Local plays animation 0
    /// and Online plays animation 1. Other modes leave the icon unchanged.
    /// </summary>
    private void UpdateMultiIcone()
    {
        if (m_MultiSpritesArray != null)
        {
            for (int i = 0; i < m_MultiSpritesArray.Length; i++)
            {
                if (m_MultiSpritesArray[i] != null)
                {
                    // Icon i corresponds to profile number offset plus i.
                    MapInfo info = GameSingleton.Instance.GetMapInfo(m_nProfileStartId + i);
                    MultiMode multitype = info.GetMultiMode();
                    switch (multitype)
                    {
                        case MultiMode.Solo:
                            m_MultiSpritesArray[i].gameObject.SetActiveRecursively(false);
                            break;
                        case MultiMode.Local:
                            m_MultiSpritesArray[i].gameObject.SetActiveRecursively(true);
                            m_MultiSpritesArray[i].PlayAnim(0);
                            break;
                        case MultiMode.Online:
                            m_MultiSpritesArray[i].gameObject.SetActiveRecursively(true);
                            m_MultiSpritesArray[i].PlayAnim(1);
                            break;
                    }
                }
            }
        }
    }

	void LaunchMap()
	{
		GameSingleton gmlInstance = GameSingleton.Instance;
		PlaySfx( (int)SOUNDS.S_OK );
		ResetGameContext();
		MapInfo mapInfo = GameSingleton.Instance.GetMapInfo();
        // An online save restarts through StartOnlineGame with the stored profile number. Every
        // other mode loads the Map scene.
        if (mapInfo.GetMultiMode() == MultiMode.Online)
        {
			gmlInstance.StartOnlineGame(gmlInstance.saveData.m_OptionsInfo.nSelectedProfile, false);
        }else{
		  gmlInstance.LoadScene("Map");
        }
	}
	
	/// <summary>
	/// Closing the popup returns the back action to quitting.
	/// </summary>
	public void OnPopupCrossButton(){
		PlaySfx( (int)SOUNDS.S_BACK );
		if (m_popupPanel != null)
		{
			m_popupPanel.Dismiss();
		}
		GameSingleton.Instance.OnBackPressed = OnQuitButton;
	}

	private void OnPopupYesButton(){
		LaunchMap();
	}

	private void OnConfirmValidateButton(){
		PlaySfx( (int)SOUNDS.S_OK );
		if (m_confirmPanel != null)
		{
			m_confirmPanel.Dismiss();
		}
		// In the online profile set a new game first needs a mode choice, so the mode panel opens
		// instead of starting solo.
		if (m_nProfileStartId > 0)
		{
            if (m_MultiPanel != null)
            {
                m_MultiPanel.BringIn();
            }
            GameSingleton.Instance.OnBackPressed = OnMultiCancel;
		} else {
			NewGame(MultiMode.Solo);
		}
	}
	
	void ResetGameContext()
	{
		GameSingleton gmlInstance = GameSingleton.Instance;
		gmlInstance.gameContext.m_FromScene = SceneFrom.From_Menu;
		gmlInstance.gameContext.m_nStartDate = 0;
		gmlInstance.m_bDirtyGame = false;
	}

	/// <summary>
	/// Cancelling the overwrite returns to the profile popup, and back closes that popup.
	/// </summary>
	private void OnConfirmCancelButton(){
		if (m_confirmPanel != null)
		{
			m_confirmPanel.Dismiss();
		}
		if (m_popupPanel != null)
		{
			m_popupPanel.BringIn();
		}
		GameSingleton.Instance.OnBackPressed = OnPopupCrossButton;
	}

    void OnMultiCancel(IUIObject obj)
    {
        if (m_MultiPanel != null)
        {
            m_MultiPanel.Dismiss();
        }
        if (m_popupPanel != null)
        {
            m_popupPanel.BringIn();
        }
        GameSingleton.Instance.OnBackPressed = OnPopupCrossButton;
    }
    /// <summary>
    /// Parameterless overload so OnBackPressed can point at the same cancel logic.
    /// </summary>
    void OnMultiCancel()
    {
        OnMultiCancel(null);
    }

	private void OnPopupNewButton(){
		GameSingleton gmlInstance = GameSingleton.Instance;
		PlaySfx( (int)SOUNDS.S_OK );
		// An existing save needs confirmation before being overwritten, and back then cancels the
		// confirmation.
		if (gmlInstance.IsSavedGame()) {
			if (m_popupPanel != null)
			{
				m_popupPanel.Dismiss();
			}
			if (m_confirmPanel != null)
			{
				m_confirmPanel.BringIn();
			}
			GameSingleton.Instance.OnBackPressed = OnConfirmCancelButton;
		} else {
            if (m_nProfileStartId > 0)
            {
                if (m_popupPanel != null)
                {
                    m_popupPanel.Dismiss();
                }
                if (m_MultiPanel != null)
                {
                    m_MultiPanel.BringIn();
                }
                GameSingleton.Instance.OnBackPressed = OnMultiCancel;
            }
            else
            {
                NewGame(MultiMode.Solo);
            }
		}
	}

	void NewGame(MultiMode multi)
	{
		GameSingleton gmlInstance = GameSingleton.Instance;
		
		// Order here: reset the save, clear the menu context, set the mode on the fresh map info,
		// then load Settings.
		gmlInstance.SetNewGame();
		ResetGameContext();
		MapInfo mapInfo = GameSingleton.Instance.GetMapInfo();
		mapInfo.SetMultiMode(multi);
		Application.LoadLevel("Settings");
	}
	
	private void OnSuccessButton(){
		GameSingleton gmlInstance = GameSingleton.Instance;
		// The Success screen is reached through the Loading scene, which reads sNextScene.
		gmlInstance.sNextScene = "Success";
		PlaySfx( (int)SOUNDS.S_OK );
		Application.LoadLevel("Loading");
	}
	
	private void OnOptionsButton(){
		GameSingleton gmlInstance = GameSingleton.Instance;
		PlaySfx( (int)SOUNDS.S_OK );
		gmlInstance.gameContext.m_FromScene = SceneFrom.From_Menu;
		Application.LoadLevel("Options");
	}
	
	private void OnQuitButton(){
		Debug.Log( "QUIT" );
		PlaySfx( (int)SOUNDS.S_QUIT );
		Application.Quit();
	}
	
	private void OnFreemiumBtn(IUIObject obj){
		GameSingleton.Instance.OpenInAppPopup(true);
	}

    private void OnOnlineBtn(IUIObject obj)
    {
        // The back action is cleared while the online games popup is open.
        GameSingleton.Instance.OnBackPressed = null;
        if (m_OnlinePopup != null)
        {
            m_OnlinePopup.ShowHide(true);
        }
    }

    private void OnMultiLaunch(IUIObject obj)
    {
        // The button data holds a MultiMode set in Start and is cast back through int.
        MultiMode multi = (MultiMode)(int)obj.Data;
        MapInfo mapInfo = GameSingleton.Instance.GetMapInfo();
        mapInfo.SetMultiMode(multi);
        NewGame(multi);
    }

    private void TraceNetworkView()
    {
        // FindObjectsOfTypeAll also returns inactive objects, so views on hidden objects are
        // logged too.
        NetworkView[] nva = Resources.FindObjectsOfTypeAll(typeof(NetworkView)) as NetworkView[];
        foreach (NetworkView nv in nva)
        {
            Debug.Log("#### NV : " + nv.name + " ID : " + nv.viewID);
        }

    }

}
