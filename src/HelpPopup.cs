/*
 * Both buttons lead to OnPress. Offline, a press hides the popup and calls the matching delegate
 * at once. Online, the popup disables its buttons, shows the waiting box and hands the choice to
 * GameSingleton. PlayPressAction is public and does the hiding and the delegate call.
 */
using UnityEngine;

public delegate void DelegateOnHelpPress();

/// <summary>
/// The help of a scene. OK runs m_OnHelpDlg, quit runs m_OnQuitDlg; online, both players' presses
/// are counted by GameSingleton first.
/// </summary>
public class HelpPopup : MonoBehaviour
{
	public UIButton m_OkButton = null;
	public UIButton m_QuitButton = null;
	public MultiClickInfo m_MultiClickInfo;

	public SceneFrom m_SceneFrom = SceneFrom.From_Menu;
	public DelegateOnHelpPress m_OnHelpDlg = null;
	public DelegateOnHelpPress m_OnQuitDlg = null;

	void Start()
	{
		if (m_OkButton != null)
		{
			m_OkButton.SetValueChangedDelegate(OnOkPress);
		}

		if (m_QuitButton != null)
		{
			m_QuitButton.SetValueChangedDelegate(OnQuitPress);
		}
	}

	public void ShowHide(bool bShow, SceneFrom Sce)
	{
		m_SceneFrom = Sce;

		gameObject.SetActiveRecursively(bShow);

		// The waiting box is hidden after the whole popup has been activated, so showing the popup
		// never shows the box as well.
		if (m_MultiClickInfo != null && m_MultiClickInfo.BoxGroup != null)
		{
			m_MultiClickInfo.BoxGroup.SetActiveRecursively(false);
		}
	}

	public void EnableQuitButton(bool bEnable)
	{
		if (m_QuitButton != null)
		{
			m_QuitButton.gameObject.SetActiveRecursively(bEnable);
		}
	}

	void OnOkPress(IUIObject obj)
	{
		OnPress(true);
	}

	void OnQuitPress(IUIObject obj)
	{
		OnPress(false);
	}

	void OnPress(bool bConfirm)
	{
		MapSpec.PlaySfx(MapAudio.Aud_Btn, false);

		GameSingleton gs = GameSingleton.Instance;

		if (gs.m_bIsOnlineGame)
		{
			if (m_OkButton != null)
				m_OkButton.gameObject.SetActiveRecursively(false);
			EnableQuitButton(false);

			ShowMultiInfo(true);
			gs.m_NetLvlLoad.SetInfoMultiClick(true);
			gs.CheckOnePressOnHelpPopup(bConfirm);
		}
		else
		{
			PlayPressAction(bConfirm);
		}
	}

	public void PlayPressAction(bool bConfirm)
	{
		// The popup is hidden before the delegate runs, so a delegate that reopens it is not
		// undone afterwards.
		ShowHide(false, m_SceneFrom);

		if (bConfirm)
		{
			if (m_OnHelpDlg != null)
				m_OnHelpDlg();
		}
		else
		{
			if (m_OnQuitDlg != null)
				m_OnQuitDlg();
		}
	}

	public void ShowMultiInfo(bool bIsMe)
	{
		if (m_MultiClickInfo != null)
		{
			m_MultiClickInfo.Show(bIsMe);
		}
	}
}
