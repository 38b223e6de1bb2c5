/*
 * State machine over PLAYER_ACTION that drives a CAP_Player. Action checks whether the requested
 * state may follow the current one, starts the matching animation, stamps the time and reports
 * state changes to the network. UpdateActions advances the state whenever the player's animation
 * ends. For example, SHOOT goes to RELOAD_BEGIN when bullets are out and to IDLE otherwise. It
 * also fires the shot callback partway into the shoot animation and updates the hide gauge.
 * Subclasses call base.UpdateActions every frame before reading input.
 */
using System;
using UnityEngine;

public class CAP_PlayerActions : PlayerActions
{
	public enum PLAYER_ACTION
	{
		PA_NONE = 0,
		PA_IDLE,
		PA_SHOW,
		PA_SHOOT,
		PA_HIDE,
		PA_HIT,
		PA_RELOAD_BEGIN,
		PA_RELOAD_LOOP,
		PA_RELOAD_END,
		PA_WIN,
		PA_LOSE,
	};

	protected PLAYER_ACTION							m_action;
	protected CAP_Player							m_player;
	/// <summary>
	/// Random wait after the last action before the idle animation plays, drawn between the
	/// engine's min and max idle delay.
	/// </summary>
	protected float									m_fNextIdleTime;

	/// <summary>
	/// Guards against firing the shot callback more than once per SHOOT state. Action clears it
	/// when a shot starts.
	/// </summary>
	protected bool									m_bHasPlayerShot = false;

	protected CAP_Engine.PlayerShootDelegate		m_playerShootCbk = null;
	protected Vector2								m_v2ShootPos = Vector2.zero;

	/// <summary>
	/// The hide gauge runs from 1 (full) to 0 (empty). It drains while hiding and refills
	/// otherwise, at the per-second speeds below.
	/// </summary>
	protected float									m_fHideGaugeValue = 1f;
	protected float									m_fHideGaugeEmptySpeed = CAP_Engine.Instance.Params.m_fPlayerHideEmptySpeed;
	protected float									m_fHideGaugeFullSpeed = CAP_Engine.Instance.Params.m_fPlayerHideFullSpeed;

	public CAP_PlayerActions(CAP_Player player) : base(player)
	{
		m_player = player;
		// m_action already defaults to PA_NONE here, so this only stamps m_fLastActionTime and
		// sends nothing to the network.
		Action(PLAYER_ACTION.PA_NONE);
		m_fNextIdleTime = UnityEngine.Random.Range(CAP_Engine.Instance.Params.m_fPlayerIdleDelayMin,
                                                   CAP_Engine.Instance.Params.m_fPlayerIdleDelayMax);
	}

	public override void	Destroy()
	{
		m_action = PLAYER_ACTION.PA_NONE;
		m_player = null;
		m_bHasPlayerShot = false;
		m_v2ShootPos = Vector2.zero;
		m_playerShootCbk = null;
	}

	public override void	UpdateActions()
	{
		// State transitions are taken only between animations. Each case decides what follows the
		// animation that just ended.
		if (false == m_player.IsAnimating())
        {
		    switch (m_action)
			{
			case PLAYER_ACTION.PA_NONE:
				// For example, a last action at 5 s with a next-idle delay of 3 s plays idle once
				// the time passes 8 s.
				if (Time.time > m_fLastActionTime + m_fNextIdleTime)
				{
					Action(PLAYER_ACTION.PA_IDLE);
					m_fNextIdleTime = UnityEngine.Random.Range(CAP_Engine.Instance.Params.m_fPlayerIdleDelayMin,
					                                           CAP_Engine.Instance.Params.m_fPlayerIdleDelayMax);
				}
				break;
			case PLAYER_ACTION.PA_IDLE:
				// Returning to NONE stamps a fresh action time, so the next idle waits another
				// random delay.
				Action(PLAYER_ACTION.PA_NONE);
				break;
			case PLAYER_ACTION.PA_SHOW:
				Action(PLAYER_ACTION.PA_IDLE);
				break;
			case PLAYER_ACTION.PA_SHOOT:
				if (CAP_Engine.Instance.GetBulletCount() == 0)
					Action(PLAYER_ACTION.PA_RELOAD_BEGIN);
				else
					Action(PLAYER_ACTION.PA_IDLE);
				break;
			case PLAYER_ACTION.PA_HIDE:
				if (CAP_Engine.Instance.GetBulletCount() == 0)
					Action(PLAYER_ACTION.PA_RELOAD_BEGIN);
				break;
			case PLAYER_ACTION.PA_HIT:
				if (m_player.GetHeartLifeCount() == 0)
					Action(PLAYER_ACTION.PA_LOSE);
				else if (CAP_Engine.Instance.GetBulletCount() == 0)
					Action(PLAYER_ACTION.PA_RELOAD_BEGIN);
				else
					Action(PLAYER_ACTION.PA_IDLE);

				// Finishing a hit animation refills the gauge, whatever state comes next.
				m_fHideGaugeValue = 1f;
				break;
			case PLAYER_ACTION.PA_RELOAD_BEGIN:
				Action(PLAYER_ACTION.PA_RELOAD_LOOP);
				break;
			case PLAYER_ACTION.PA_RELOAD_LOOP:
				// No transition is taken out of the reload loop here. It changes only when Action
				// is called with a state it accepts.
				break;
			case PLAYER_ACTION.PA_RELOAD_END:
				Action(PLAYER_ACTION.PA_SHOW);
				break;
			case PLAYER_ACTION.PA_WIN:
				Action(PLAYER_ACTION.PA_WIN);
				break;
			case PLAYER_ACTION.PA_LOSE:
				Action(PLAYER_ACTION.PA_LOSE);
				break;
			default:
				break;
			}
		}

		// The shot lands once the shoot animation is 10% through. Defenders only get the flag set
		// here, since their clicks go through TryShoot instead.
		if (m_action == PLAYER_ACTION.PA_SHOOT && false == m_bHasPlayerShot && m_player.GetAnimationRatio() >= 0.1f)
		{
			if (m_playerShootCbk != null && false == m_bIsDefender)
            {
				CAP_Engine eng = CAP_Engine.Instance;
				
				if (eng.m_NetBehavior == NetworkBehavior.Client)
					eng.m_NetInterface.ShootAtPosition(m_v2ShootPos, m_bIsDefender);
				
				// A true third argument marks a locally made shot. PlayShootDelegate passes false.
				m_playerShootCbk(m_v2ShootPos, m_bIsDefender, true);
			}
			
			m_bHasPlayerShot = true;
		}
		
		UpdateGauge();
	}

	public void	TryShoot()
	{
		if (m_playerShootCbk != null)
		{
			CAP_Engine eng = CAP_Engine.Instance;

			if (eng.m_NetBehavior == NetworkBehavior.Client)
				eng.m_NetInterface.ShootAtPosition(m_v2ShootPos, m_bIsDefender);

			m_playerShootCbk(m_v2ShootPos, m_bIsDefender, true);
		}
	}
	
	/// <summary>
	/// The gauge is clamped to [0, 1]. For example, an empty speed of 0.5 drains a full gauge in 2
	/// seconds of hiding.
	/// </summary>
	public void	UpdateGauge()
	{
		if (m_action == PLAYER_ACTION.PA_HIDE)
		{
			if (m_fHideGaugeValue > 0f)
				m_fHideGaugeValue -= m_fHideGaugeEmptySpeed * Time.deltaTime;
			if (m_fHideGaugeValue < 0f)
				m_fHideGaugeValue = 0f;
		}
		else
		{
			if (m_fHideGaugeValue < 1f)
				m_fHideGaugeValue += m_fHideGaugeFullSpeed * Time.deltaTime;
			if (m_fHideGaugeValue > 1f)
				m_fHideGaugeValue = 1f;
		}
	}

	public bool	Action(PLAYER_ACTION action)
	{
		return Action(action, true);
	}

	/// <summary>
	/// Returns false and leaves the state untouched when the transition is refused or the animation
	/// cannot start. PA_NONE is always accepted.
	/// </summary>
	public bool	Action(PLAYER_ACTION action, bool bIsMyOwnDecision)
	{
		if (m_player != null)
		{
			switch (action)
			{
			case PLAYER_ACTION.PA_NONE:
				break;
			case PLAYER_ACTION.PA_IDLE:
				if (false == m_player.Idle(false))
					return false;
				break;

			case PLAYER_ACTION.PA_SHOOT:
				if (m_action == PLAYER_ACTION.PA_HIDE || m_action == PLAYER_ACTION.PA_LOSE ||
				    m_action == PLAYER_ACTION.PA_RELOAD_BEGIN || m_action == PLAYER_ACTION.PA_RELOAD_LOOP || m_action == PLAYER_ACTION.PA_RELOAD_END ||
				    false == m_player.Shoot(m_action != PLAYER_ACTION.PA_HIT))
					return false;

				m_bHasPlayerShot = false;
				break;

			case PLAYER_ACTION.PA_HIDE:
				if (m_action == PLAYER_ACTION.PA_HIDE ||
				    m_action == PLAYER_ACTION.PA_SHOOT || m_action == PLAYER_ACTION.PA_LOSE ||
				    m_action == PLAYER_ACTION.PA_RELOAD_BEGIN || m_action == PLAYER_ACTION.PA_RELOAD_LOOP || m_action == PLAYER_ACTION.PA_RELOAD_END ||
				    false == m_player.Hide(m_action != PLAYER_ACTION.PA_HIT))
					return false;
				break;

			case PLAYER_ACTION.PA_SHOW:
				// Showing is only allowed out of HIDE or at the end of a reload.
				if ((m_action != PLAYER_ACTION.PA_HIDE && m_action != PLAYER_ACTION.PA_RELOAD_END) ||
				    false == m_player.Show(true))
					return false;
				break;

			case PLAYER_ACTION.PA_HIT:
				if (m_action == PLAYER_ACTION.PA_HIT)
					return false;
				m_player.Hit();
				break;

			case PLAYER_ACTION.PA_RELOAD_BEGIN:
				if (m_action == PLAYER_ACTION.PA_LOSE ||
				    m_action == PLAYER_ACTION.PA_RELOAD_BEGIN || m_action == PLAYER_ACTION.PA_RELOAD_LOOP || m_action == PLAYER_ACTION.PA_RELOAD_END ||
				    false == m_player.ReloadBegin(m_action != PLAYER_ACTION.PA_HIT))
					return false;
				
				// Starts the engine's reload timer with the configured reload time at the same
				// moment the reload animation begins.
				CAP_Engine.Instance.Reload(CAP_Engine.Instance.Params.m_fBulletReloadTime);
				break;
			case PLAYER_ACTION.PA_RELOAD_LOOP:
				if ((m_action != PLAYER_ACTION.PA_RELOAD_BEGIN && m_action != PLAYER_ACTION.PA_RELOAD_LOOP) ||
				    false == m_player.Reload(true))
					return false;
				break;
			case PLAYER_ACTION.PA_RELOAD_END:
				if (m_action != PLAYER_ACTION.PA_RELOAD_LOOP ||
				    false == m_player.ReloadEnd(true))
					return false;
				break;

			case PLAYER_ACTION.PA_WIN:
				if (m_action == PLAYER_ACTION.PA_WIN)
					return false;
				m_player.Win();
				break;

			case PLAYER_ACTION.PA_LOSE:
				if (m_action == PLAYER_ACTION.PA_LOSE)
					return false;
				m_player.Lose();
				break;
			default:
				break;
			}
			
			// Only real state changes reach the network. The action time is stamped even when the
			// state repeats, e.g. RELOAD_LOOP to RELOAD_LOOP.
			if (m_action != action)
				SendNetworkAction(action, bIsMyOwnDecision);

			m_action = action;
			m_fLastActionTime = Time.time;

			return true;
		}

		return false;
	}

    public void SendNetworkAction(PLAYER_ACTION action, bool bIsMyOwnDecision)
    {
        CAP_Engine eng = CAP_Engine.Instance;
        
        // The enum is sent as its integer value, so reordering PLAYER_ACTION changes what peers
        // receive.
        if (bIsMyOwnDecision && eng.m_NetBehavior != NetworkBehavior.None)
            eng.m_NetInterface.SetNetworkPlayerAction((int)action);
    }
	
	public void	SetPlayerShootDelegate(CAP_Engine.PlayerShootDelegate cbk)
	{
		m_playerShootCbk = cbk;
	}

	public void	PlayShootDelegate(Vector2 vPos, bool bIsDefender)
	{
		if (m_playerShootCbk != null)
			m_playerShootCbk(vPos, bIsDefender, false);
	}

	public void	SetPlayerHitDelegate(CAP_Engine.PlayerHitDelegate cbk)
	{
		if (m_player != null)
			m_player.SetPlayerHitDelegate(cbk);
	}

	public void	ShootAtPosition(Vector2 v2ShootPos)
	{
		m_v2ShootPos = v2ShootPos;
	}

	public bool	IsHidden()
	{
		// The reload states also count as hidden, as does HIDE.
		return m_action == PLAYER_ACTION.PA_HIDE || m_action == PLAYER_ACTION.PA_RELOAD_BEGIN || m_action == PLAYER_ACTION.PA_RELOAD_LOOP || m_action == PLAYER_ACTION.PA_RELOAD_END;
	}

	public bool	IsHit()
	{
		return m_action == PLAYER_ACTION.PA_HIT;
	}
	
	public override void	OnResume()
	{
		base.OnResume();
		
		float fPauseTime = CAP_Engine.Instance.GetPauseTime();
		
		// Moves the idle deadline later by the engine's reported pause length.
		m_fNextIdleTime += fPauseTime;
	}
}
