/*
 * Turns local input into actions for one player. Holding the hide button or Fire3/Fire2 hides, and
 * releasing shows. A left click in the middle band of the screen shoots or begins a reload. When
 * the hide gauge empties, the player is forced to show, and hiding again then needs a fresh
 * release. The controller also drives the gauge slider and the engine's nop-cursor flag, and
 * defenders never hide.
 */
using System;
using UnityEngine;

public class CAP_PlayerHumanController : CAP_PlayerActions
{
	private UIButton							m_hideButton;
	private UIButton.CONTROL_STATE				m_nOldHideButtonState;
	private UISlider							m_gaugeSlider;

	private bool								m_bHasReleasedKey = true;
	private bool								m_bHasReleasedButton = true;

	public CAP_PlayerHumanController(CAP_Player player, UIButton hideButton, UISlider gaugeSlider, bool bIsMouseCtrl) : base(player)
	{
		m_hideButton = hideButton;
		m_gaugeSlider = gaugeSlider;

		// m_bIsDefender here holds whatever the base constructor left. SetDefender updates the
		// button later.
		if (m_bIsDefender && m_hideButton != null)
			m_hideButton.gameObject.SetActiveRecursively(false);
	}
	
	public override void	SetDefender(bool bDefender)
	{
		m_bIsDefender = bDefender;
		
		if (m_hideButton != null)
			m_hideButton.gameObject.SetActiveRecursively(!m_bIsDefender);
	}

	public override void	Destroy()
	{
		base.Destroy();
		m_hideButton = null;
		m_gaugeSlider = null;
		m_nOldHideButtonState = UIButton.CONTROL_STATE.NORMAL;
	}

	public override void	UpdateActions()
	{
		base.UpdateActions();

		Vector3 v3MousePos = Tools.GetMousePosition();

		// The cursor margin scales with screen height, e.g. 100 at 768 pixels and 200 at 1536.
		float fCursorBorder = 100f * Screen.height / 768f;
		bool bShowNopCursor = (v3MousePos.y <= Tools.GetSuperCameraScreenHeight() - fCursorBorder && v3MousePos.y >= fCursorBorder);
		bShowNopCursor &= (false == m_bIsDefender);

		if (IsHit())
			m_nOldHideButtonState = UIButton.CONTROL_STATE.NORMAL;
		
		if (false == m_bIsDefender)
		{
			if (m_hideButton != null)
			{
				if (m_hideButton.controlState == UIButton.CONTROL_STATE.ACTIVE)
				{
					// Hiding starts on a fresh press. A held button can also restore hiding after
					// leaving HIDE, unless the gauge emptied and no release has happened since.
					if (m_nOldHideButtonState != UIButton.CONTROL_STATE.ACTIVE || (m_action != PLAYER_ACTION.PA_HIDE && m_bHasReleasedButton))
						if (m_action != PLAYER_ACTION.PA_HIT)
						{
							CAP_Engine.Instance.PlaySfx(CAP_Engine.SFX_HIDE_BUTTON);
							Action(PLAYER_ACTION.PA_HIDE);
						}
					bShowNopCursor = false;
				}
				else
				{
					if (m_nOldHideButtonState == UIButton.CONTROL_STATE.ACTIVE)
					{
						Action(PLAYER_ACTION.PA_SHOW);
						m_bHasReleasedButton = true;
					}
					if (m_hideButton.controlState == UIButton.CONTROL_STATE.OVER)
					{
						bShowNopCursor = false;
					}
				}
				
				m_nOldHideButtonState = m_hideButton.controlState;
			}

			// Fire3 is tested first in this else-if chain, so Fire2 only counts on frames where
			// Fire3 has no press, hold or release.
			if (Input.GetButtonDown("Fire3"))
				Action(PLAYER_ACTION.PA_HIDE);
			else if (Input.GetButton("Fire3"))
			{
				if (m_action != PLAYER_ACTION.PA_HIDE && m_bHasReleasedKey)
					Action(PLAYER_ACTION.PA_HIDE);
			}
			else if (Input.GetButtonUp("Fire3"))
			{
				Action(PLAYER_ACTION.PA_SHOW);
				m_bHasReleasedKey = true;
			}
			else if (Input.GetButtonDown("Fire2"))
				Action(PLAYER_ACTION.PA_HIDE);
			else if (Input.GetButton("Fire2"))
			{
				if (m_action != PLAYER_ACTION.PA_HIDE && m_bHasReleasedKey)
					Action(PLAYER_ACTION.PA_HIDE);
			}
			else if (Input.GetButtonUp("Fire2"))
			{
				Action(PLAYER_ACTION.PA_SHOW);
				m_bHasReleasedKey = true;
			}
		}

		if (Input.GetMouseButtonDown(0))
		{
			float fScreenHeight = Tools.GetSuperCameraScreenHeight();

			// The ignored click band is a fixed 150 pixels at the top and bottom, unlike the
			// scaled cursor margin.
			if (v3MousePos.y <= fScreenHeight - 150f && v3MousePos.y >= 150f)
			{
				if (false == m_bIsDefender && CAP_Engine.Instance.GetBulletCount() == 0)
					Action(PLAYER_ACTION.PA_RELOAD_BEGIN);
				else
				{
					ShootAtPosition(v3MousePos);
					
					if (false == m_bIsDefender)
						Action(PLAYER_ACTION.PA_SHOOT);
					else
						TryShoot();
				}
			}
		}
		
		if (m_gaugeSlider != null)
		{
			// The slider shows only while the gauge is below full and the player is not a
			// defender.
			bool bActive = (m_fHideGaugeValue < 1f && false == m_bIsDefender);
			m_gaugeSlider.gameObject.SetActiveRecursively(bActive);

			if (bActive)
				m_gaugeSlider.Value = m_fHideGaugeValue;
		}

		// The clamp in UpdateGauge makes an exact 0 reachable. The release flags are cleared so a
		// held key or button cannot hide again until released.
		if (m_fHideGaugeValue == 0f)
		{
			Action(PLAYER_ACTION.PA_SHOW);
			m_bHasReleasedKey = false;
			m_bHasReleasedButton = false;
			CAP_Engine.Instance.PlaySfx(CAP_Engine.SFX_GAUGE_EMPTY);
		}

		CAP_Engine.Instance.ShowNopCursor = bShowNopCursor;
	}
}
