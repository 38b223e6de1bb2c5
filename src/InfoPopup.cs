/*
 * Shows a modal text popup with either a single OK button or a Yes/No pair, resizing its collider
 * and panel skin to fit the text. SetText/SetTextId and OpenYesNoPopup/OpenYesNoPopupWithTxtId
 * fill the text, measure it and lay out the buttons. Button presses go through OnPress and
 * OnCancel. Offline they invoke the confirm or cancel delegate at once. Online they report the
 * choice to GameSingleton, show the multi-click marker and disable the buttons instead. m_PopType
 * records which layout was last built, and ShowHide reads it.
 */
using System;
using UnityEngine;

public class InfoPopup : MonoBehaviour
{
	/// <summary>
	/// Displayed message, measured through its line count, character size and total width to size
	/// the popup.
	/// </summary>
	public SpriteText m_InfoText = null;
	public BoxCollider m_BoxCollider = null;
	public PanelSkin m_PanelSkin = null;
	public UIActionBtn m_PopupButton = null;
	public UIActionBtn m_CancelButton = null;
	
	/// <summary>
	/// Invoked by PlayPressAction(true); this class never invokes it on the online press path.
	/// </summary>
	public DelegateOnInfoBtnPress	OnInfoPopDlg = null;
	public DelegateOnInfoBtnPress	OnCancelInfoPopDlg = null;
	
	public PopupType m_PopType = PopupType.Pop_Ok;
	
	/// <summary>
	/// Applied in Start, and overwritten by every later ShowHide call, so it holds the last
	/// requested visibility.
	/// </summary>
	public bool m_bShowAtStart = true;
	public bool m_bShowBtnStart = true;
	
	public MultiClickInfo m_MultiClickInfo;

	
	// Use this for initialization
	void Start ()
    {
		if(m_PopupButton != null)
		{
			// Both buttons route through the same value-changed hook, and the delegate chosen
			// decides confirm versus cancel.
			m_PopupButton.SetValueChangedDelegate( OnPress );
		}
		
		if(m_CancelButton != null )
		{
			m_CancelButton.SetValueChangedDelegate( OnCancel );
		}
		
        ShowHide( m_bShowAtStart);
		ShowOkButton(m_bShowBtnStart);
	}
	
	// Update is called once per frame
	void Update ()
    {
		
	}
	
	void OnDestroy()
    {
		m_InfoText = null;
		
		m_BoxCollider = null;

		m_PanelSkin = null;

		m_PopupButton = null;
		
		OnInfoPopDlg = null;
		
		// Clears references and destroys the host object as well as this component.
		if(this.gameObject != null)
        {
			Destroy( this.gameObject);
		}
	}
	
	public void SetTextAlignement(SpriteText.Alignment_Type Alignment)
    {
		m_InfoText.SetAlignment(Alignment);
	}
	
	/// <summary>
	/// Always switches to the OK layout, whatever m_PopType held before.
	/// </summary>
	public void SetTextId(string sId)
    {
		m_PopType = PopupType.Pop_Ok;
		
		SetText(  LangManager.GetInstance().GetString(sId));
	}
	
	public void SetText(string sText)
    {
		bool bNeedHuge = false;
		
		// Only text containing '#' is passed through Tools.DecodeText before display.
		if(sText.Contains("#"))
        {
			sText = Tools.DecodeText(sText);
		}
		
		m_PopType = PopupType.Pop_Ok;
		
		if( m_InfoText != null )
        {
			if(bNeedHuge)
            {
				AssetHolder asset = GameSingleton.Instance.AssetHolder;
				m_InfoText.SetFont(asset.Font3GS, asset.Font3GSMat);
				m_InfoText.maxWidth = 700;
			}
			m_InfoText.pixelPerfect = true;
			LangManager.GetInstance().SetText( m_InfoText, sText);
			
			if( m_BoxCollider != null )
            {
				// Height comes from the rendered line count, so LangManager.SetText must run
				// first. Example: 3 lines, characterSize 20, scale 1 gives 60.
				float fSizeY = Mathf.RoundToInt(m_InfoText.GetDisplayLineCount() * m_InfoText.characterSize * m_InfoText.transform.localScale.y );
				
				if(bNeedHuge)
                {
					fSizeY *= 1.2f;
				}
				
				if(m_PopupButton != null)
                {
					// Room for the button below and matching space above. With a button height of
					// 30, 60 becomes 120, the button sits at y = -60 + 30 = -30, and the text
					// moves up to y = 30.
					fSizeY +=m_PopupButton.height * 2;

					m_PopupButton.transform.localPosition = new Vector3(0, -fSizeY / 2 + m_PopupButton.height, -1);
					
					m_InfoText.transform.localPosition = new Vector3(0, m_PopupButton.height, -1);
				}
				
				// Width is 1.5 times the text width, capped at maxWidth. TotalWidth 200 with
				// maxWidth 400 gives 300.
				float fNewWidth = Mathf.Min(m_InfoText.maxWidth, m_InfoText.TotalWidth * 1.5f);
				
				if(m_MultiClickInfo != null && m_MultiClickInfo.BoxGroup != null)
                {
					// Pins the multi-click marker near the bottom-left corner. Width 300 and
					// height 120 give (-140, -45).
					Vector3 vPos = new Vector3(-fNewWidth / 2 + 10, -fSizeY / 2 + 15, -1);
					m_MultiClickInfo.BoxGroup.transform.localPosition = vPos;
				}
				
				m_BoxCollider.size = new Vector3(fNewWidth, fSizeY, m_BoxCollider.size.z);
				
				if( m_PanelSkin != null )
                {
					Vector3 vNewSize = m_PanelSkin.GetSize();
					
					vNewSize.x = fNewWidth;
					vNewSize.y = fSizeY;
					
					m_PanelSkin.SetSize(vNewSize);
					
					m_PanelSkin.Skin();
				}
			}
		}

		// Order matters: activateButton shows both buttons, then the cancel button is hidden again
		// for the OK layout.
		activateButton(true);
		ShowCancelButton(false);
	}

	public void OpenYesNoPopupWithTxtId(string sTextId)
    {
		OpenYesNoPopup(  LangManager.GetInstance().GetString(sTextId));
	}
	
	public void OpenYesNoPopup(string sText)
	{
		bool bNeedHuge = false;
		m_PopType = PopupType.Pop_YesNo;
		
		if( m_InfoText != null )
        {
			if(bNeedHuge)
            {
				AssetHolder asset = GameSingleton.Instance.AssetHolder;
				m_InfoText.SetFont(asset.Font3GS, asset.Font3GSMat);
				m_InfoText.maxWidth = 700;
			}
			LangManager.GetInstance().SetText(m_InfoText, sText);
			
			if( m_BoxCollider != null )
            {
				float fSizeY = Mathf.RoundToInt(m_InfoText.GetDisplayLineCount() * m_InfoText.characterSize * m_InfoText.transform.localScale.y);
				
				if(bNeedHuge)
                {
					fSizeY *= 1.2f;
				}
				
				if(m_PopupButton != null)
                {
					fSizeY += m_PopupButton.height * 2;
				
					// The two buttons sit symmetrically at x = ±width·3/5. A 100-wide button gives
					// -60 and +60.
					m_PopupButton.transform.localPosition = new Vector3(-m_PopupButton.width * 3 / 5, -fSizeY / 2 + m_PopupButton.height, -1);
					
					m_InfoText.transform.localPosition = new Vector3(0, m_PopupButton.height, -1);
				}
				
				if(m_CancelButton != null)
                {
					m_CancelButton.transform.localPosition = new Vector3(m_CancelButton.width * 3 / 5, -fSizeY / 2 + m_CancelButton.height, -1);
					ShowCancelButton(true);
				}
				
				// Width is never below 2.4 button widths, so both side-by-side buttons fit. A
				// 100-wide button forces at least 240 even for short text.
				float fNewWidth = Mathf.Max(m_PopupButton.width * 2.4f, Mathf.Min(m_InfoText.maxWidth, m_InfoText.TotalWidth * 1.5f));
				
				if(m_MultiClickInfo != null && m_MultiClickInfo.BoxGroup != null)
                {
					Vector3 vPos = new Vector3(-fNewWidth / 2 + 10, -fSizeY / 2 + 15, -1);
					m_MultiClickInfo.BoxGroup.transform.localPosition = vPos;
				}
				
				m_BoxCollider.size = new Vector3(fNewWidth, fSizeY, m_BoxCollider.size.z);
				
				if( m_PanelSkin != null )
                {
					Vector3 vNewSize = m_PanelSkin.GetSize();
					
					vNewSize.x = fNewWidth;
					vNewSize.y = fSizeY;
					
					m_PanelSkin.SetSize(vNewSize);
					
					m_PanelSkin.Skin();
				}

				// Buttons are re-enabled only when a collider exists to lay them out.
				activateButton(true);
			}
		}
	}

	public void ShowHide(bool bShow)
	{
		m_bShowAtStart = bShow;
		
		if(bShow)
		{
			GameObject CamGO = GameObject.Find("Main Camera");
			
			if(CamGO != null)
				Tools.SetParentCamera(this.gameObject, CamGO);
		}
		
		// SetActiveRecursively(true) also reactivates the cancel button and the marker, so the
		// lines below hide them again where needed.
		this.gameObject.SetActiveRecursively(bShow);
		
		switch(m_PopType)
		{
			case PopupType.Pop_Ok:
				ShowCancelButton(false);
				break;
		}
		
		// The multi-click marker always starts hidden; only ShowMultiInfo turns it on.
		if(m_MultiClickInfo.BoxGroup != null )
			m_MultiClickInfo.BoxGroup.SetActiveRecursively(false);
	}
	
	void ShowCancelButton(bool bShow)
	{
		if(m_CancelButton != null )
			m_CancelButton.gameObject.SetActiveRecursively(bShow);
	}
	
	void ShowOkButton(bool bShow)
	{
		// Records the requested state so it survives into Start's ShowOkButton(m_bShowBtnStart)
		// call.
		m_bShowBtnStart = bShow;
		
		if(m_PopupButton != null)
			m_PopupButton.gameObject.SetActiveRecursively(bShow);
	}
	
	public void OnPress(IUIObject obj)
	{
		MapSpec.PlaySfx(MapAudio.Aud_Btn, false);
	
        GameSingleton GameInstance = GameSingleton.Instance;
		
		// Online, the press is only reported and both buttons are disabled so the player cannot
		// answer twice; the delegates are not invoked here.
		if( GameInstance.m_bIsOnlineGame )
		{
			ManageMultiInfoClick();
			GameInstance.CheckOnePressOnInfoPopup( true);
			activateButton(false);
		}
        else
        {
			PlayPressAction( true);
		}
	}
	
	public void OnCancel(IUIObject obj)
	{
		MapSpec.PlaySfx(MapAudio.Aud_Btn, false);
		
	    GameSingleton GameInstance = GameSingleton.Instance;
		
		if( GameInstance.m_bIsOnlineGame )
		{
			ManageMultiInfoClick();
			GameInstance.CheckOnePressOnInfoPopup( false);
			activateButton(false);
		}
        else
        {
			PlayPressAction( false);
		}
	}
	
	/// <summary>
	/// Goes through ShowOkButton for the OK button, so m_bShowBtnStart is updated too.
	/// </summary>
	public void activateButton( bool bActive)
	{
            if(m_PopupButton != null)
			    ShowOkButton(bActive);

            if(m_CancelButton != null)
			    m_CancelButton.gameObject.SetActiveRecursively(bActive);
	}
	
	public void PlayPressAction( bool bConfirm)
	{
		if(bConfirm)
		{
			if(OnInfoPopDlg != null )
				OnInfoPopDlg.Invoke();
		}
		else
		{
			if(OnCancelInfoPopDlg != null )
				OnCancelInfoPopDlg.Invoke();
		}
	}
	
	public void ManageMultiInfoClick()
	{
		GameSingleton gs = GameSingleton.Instance;
		
		// Shows the local player's marker and reports through SetInfoMultiClick(false) unless
		// GetPressToMaskPopup returns 1.
		if( gs.GetPressToMaskPopup() != 1 )
		{
			ShowMultiInfo(true);
			gs.m_NetLvlLoad.SetInfoMultiClick(false);
		}
	}
	
	public void ShowMultiInfo(bool bIsMe)
	{
		if(m_MultiClickInfo.BoxGroup != null )
        {
			m_MultiClickInfo.BoxGroup.SetActiveRecursively(true);

			if(m_MultiClickInfo.TooglePs != null)
            {
                GameSingleton gs = GameSingleton.Instance;
                // Frame 0 when exactly one of bClient and bServerNorth holds, else frame 1.
                // Example: bIsMe true on a client gives bClient true; with the server on the North
                // side the frame is 1.
                bool bClient = bIsMe == gs.m_bClientGame;
                bool bServerNorth = gs.gameContext.m_NetInfo.GetServerSide() == ARMY_SIDE.AS_North;
                int nFrame = bClient != bServerNorth ? 0 : 1;
                
				m_MultiClickInfo.TooglePs.PlayAnim(nFrame);
			}
		}
	}
	
	public void ChangeBtnText(string sTxt)
	{
		if( m_PopupButton != null)
		{
			// The value is stored as the translation script's TextID rather than written to the
			// label directly.
			TranslationScript TS = m_PopupButton.gameObject.GetComponentInChildren<TranslationScript>();
			
			if(TS != null)
			TS.TextID = sTxt;
		}
	}
}
