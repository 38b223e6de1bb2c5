using UnityEngine;

/// <summary>
/// Settings of a new game, loaded by MNU_Title.NewGame once the profile is reset: who plays each
/// side, each side's difficulty and the map options, then start (Map, or hosting online) or back.
/// Each sprite beside a button shows its value as an animation: the ControllerMode or the
/// GameDifficulty, and 1 on / 0 off for the options.
/// </summary>
public class MNU_Settings : MNU_Common
{
	public enum SOUNDS {
		S_OK = 0,
		S_SELECT = 1,
		S_BACK = 2
	};

	// Indexed by ARMY_SIDE: North, then South.
	public UIActionBtn[] m_CtrlBtnArray = new UIActionBtn[0];
	public PackedSprite[] m_CtrlPsArray = new PackedSprite[0];
	public UIActionBtn[] m_DiffBtnArray = new UIActionBtn[0];
	public PackedSprite[] m_DiffPsArray = new PackedSprite[0];

	// Button i toggles bit (1 << i) of nEnvironmentMask: attacks, weather, reinforcements and
	// mini-games, as ServerItemList reads them.
	public UIActionBtn[] m_EnvBtnArray = new UIActionBtn[0];
	public PackedSprite[] m_EnvPsArray = new PackedSprite[0];

	public PackedSprite m_HelpPs;
	public PackedSprite m_TransitionPs;

	// Wired in Awake, as MapSpec does, so the buttons work from the scene's first frame.
	private void Awake(){
		GameSingleton.Instance.ManageResolution( true );

		for (int i = 0; i < m_CtrlBtnArray.Length; i++)
		{
			m_CtrlBtnArray[i].data = i;
			m_CtrlBtnArray[i].SetValueChangedDelegate(OnCtrlButton);
		}
		for (int i = 0; i < m_DiffBtnArray.Length; i++)
		{
			m_DiffBtnArray[i].data = i;
			m_DiffBtnArray[i].SetValueChangedDelegate(OnDiffButton);
		}
		for (int i = 0; i < m_EnvBtnArray.Length; i++)
		{
			m_EnvBtnArray[i].data = 1 << i;
			m_EnvBtnArray[i].SetValueChangedDelegate(OnEnvButton);
		}
		UpdateInfo();

		GameSingleton.Instance.OnBackPressed = OnBackButton;
	}

	private void UpdateInfo(){
		GameSingleton gmlInstance = GameSingleton.Instance;
		MapInfo mapInfo = gmlInstance.GetMapInfo();

		for (int i = 0; i < m_CtrlPsArray.Length; i++)
		{
			m_CtrlPsArray[i].PlayAnim((int)gmlInstance.GetArmyController((ARMY_SIDE)i));
		}
		for (int i = 0; i < m_DiffPsArray.Length; i++)
		{
			m_DiffPsArray[i].PlayAnim((int)mapInfo.GetDifficulty((ARMY_SIDE)i));
		}
		for (int i = 0; i < m_EnvPsArray.Length; i++)
		{
			m_EnvPsArray[i].PlayAnim(((mapInfo.nEnvironmentMask & (1 << i)) != 0)?1:0);
		}
		if (m_HelpPs != null)
		{
			m_HelpPs.PlayAnim((mapInfo.nHelpMask != 0)?1:0);
		}
		if (m_TransitionPs != null)
		{
			m_TransitionPs.PlayAnim(mapInfo.IsTransitionShow()?1:0);
		}
	}

	private void OnChanged(){
		PlaySfx( (int)SOUNDS.S_SELECT );
		UpdateInfo();
	}

	// Human (Ctrl_P1, the map's player controller) or computer.
	private void OnCtrlButton(IUIObject obj){
		ARMY_SIDE side = (ARMY_SIDE)(int)obj.Data;
		MapInfo mapInfo = GameSingleton.Instance.GetMapInfo();
		ControllerMode ctrl = (GameSingleton.Instance.GetArmyController(side) == ControllerMode.Ctrl_IA)?ControllerMode.Ctrl_P1:ControllerMode.Ctrl_IA;

		if (side == ARMY_SIDE.AS_North)
		{
			mapInfo.NorthCtrl = ctrl;
		} else {
			mapInfo.SouthCtrl = ctrl;
		}
		OnChanged();
	}

	// Easy, medium, hard, then easy again.
	private void OnDiffButton(IUIObject obj){
		ARMY_SIDE side = (ARMY_SIDE)(int)obj.Data;
		MapInfo mapInfo = GameSingleton.Instance.GetMapInfo();
		GameDifficulty diff = (GameDifficulty)(((int)mapInfo.GetDifficulty(side) + 1) % (int)GameDifficulty.GDiff_Count);

		if (side == ARMY_SIDE.AS_North)
		{
			mapInfo.NorthDifficulty = diff;
		} else {
			mapInfo.SouthDifficulty = diff;
		}
		OnChanged();
	}

	private void OnEnvButton(IUIObject obj){
		GameSingleton.Instance.GetMapInfo().nEnvironmentMask ^= (int)obj.Data;
		OnChanged();
	}

	// The help of every scene of this game, on or off.
	private void OnHelpButton(){
		MapInfo mapInfo = GameSingleton.Instance.GetMapInfo();
		mapInfo.SetHelpMask((mapInfo.nHelpMask != 0)?0:-1);
		OnChanged();
	}

	private void OnTransitionButton(){
		MapInfo mapInfo = GameSingleton.Instance.GetMapInfo();
		mapInfo.bIsTransitionShow = !mapInfo.bIsTransitionShow;
		OnChanged();
	}

	/// <summary>
	/// Saves the settings into the profile, then Solo and Local load the map; Online hosts the new
	/// game and the map loads once a player has joined.
	/// </summary>
	private void OnStartButton(){
		GameSingleton gmlInstance = GameSingleton.Instance;
		PlaySfx( (int)SOUNDS.S_OK );
		gmlInstance.Save(false);
		if (gmlInstance.GetMapInfo().GetMultiMode() == MultiMode.Online)
		{
			gmlInstance.StartOnlineGame(gmlInstance.saveData.m_OptionsInfo.nSelectedProfile, true);
		} else {
			gmlInstance.LoadScene("Map");
		}
	}

	private void OnBackButton(){
		GameSingleton gmlInstance = GameSingleton.Instance;
		// While hosting, the waiting popup is open: back cancels it, as its button does.
		if (gmlInstance.IsInfoPopupOpen())
		{
			gmlInstance.OnCancelOnlinePress();
			return;
		}
		PlaySfx( (int)SOUNDS.S_BACK );
		gmlInstance.LoadScene("Title");
	}
}
