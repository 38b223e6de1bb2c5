/*
 * Player sprite driven by named animations. Each action method plays its animation only when
 * forced or when nothing is animating, and returns whether it started. The one-argument overloads
 * pass bIsMyOwnDecision as true. SetClientAction replays an action with it set to false. Hit
 * counts hearts down and reports the remaining count through the delegate set by
 * SetPlayerHitDelegate.
 */
using UnityEngine;

public class CAP_Player : Player
{
	/// <summary>
	/// Receives the heart count left after each successful Hit; null means no one is told.
	/// </summary>
	CAP_Engine.PlayerHitDelegate	m_hitCbk = null;

	/// <summary>
	/// Converts screen coordinates to a centre-relative local position, e.g. fPosX 512 on a
	/// 1024-wide camera gives x 0. The depth is fixed at 100.
	/// </summary>
	public void	Init(float fPosX, float fPosY, int nHeartLifeCount)
	{
		m_sprites = GetComponent<SuperSprite>();
		if (m_sprites != null)
		{
			Vector3 v3Pos = Vector3.zero;
			v3Pos.x = fPosX - Tools.GetSuperCameraScreenWidth() * 0.5f;
			v3Pos.y = fPosY - Tools.GetSuperCameraScreenHeight() * 0.5f;
			v3Pos.z = 100f;
			m_sprites.transform.localPosition = v3Pos;
			
			m_sprites.PlayAnim("Idle");
		}
		
		m_nHeartLifeCount = nHeartLifeCount;
		
		// The base shoot delay from the engine parameters is handed to UpdateShootDelayWithBonus,
		// which sets the delay that Shoot checks.
		UpdateShootDelayWithBonus(CAP_Engine.Instance.Params.m_fPlayerShootDelay);
	}

	public void	SetPlayerHitDelegate(CAP_Engine.PlayerHitDelegate cbk)
	{
		m_hitCbk = cbk;
	}

	public bool	Idle(bool bForceAnim)
	{
		return Idle(bForceAnim, true);
	}

	/// <summary>
	/// With bForceAnim false this only succeeds once the current animation has finished. With it
	/// true the running animation is stopped so the new one restarts from the beginning. The other
	/// start-style actions follow this same pattern.
	/// </summary>
	public bool	Idle(bool bForceAnim, bool bIsMyOwnDecision)
	{
		if (m_sprites != null)
		{
			if (bForceAnim || false == m_sprites.IsAnimating())
			{
				if (bForceAnim)
					m_sprites.StopAnim();

				m_sprites.PlayAnim("Idle");

				SendClientAction(CapPlayerAction.Idle, bForceAnim, bIsMyOwnDecision);
				
				return true;
			}
		}
		
		return false;
	}

	public bool	Shoot(bool bForceAnim)
	{
		return Shoot(bForceAnim, true);
	}

	public bool	Shoot(bool bForceAnim, bool bIsMyOwnDecision)
	{
		// A zero last-shot time lets the first shot through at once. After that the delay must
		// pass, e.g. a last shot at 10.0 with a delay of 0.5 allows the next one only after 10.5.
		if (m_fLastShootTime == 0f || Time.time > m_fLastShootTime + m_fShootDelay)
		{
			if (m_sprites != null)
			{
				if (bForceAnim || false == m_sprites.IsAnimating())
				{
					if (bForceAnim)
						m_sprites.StopAnim();

					m_sprites.PlayAnim("Attack");

					// The timer is stamped only when the animation actually starts, so a refused
					// shot does not consume the delay.
					m_fLastShootTime = Time.time;

					SendClientAction(CapPlayerAction.Shoot, bForceAnim, bIsMyOwnDecision);

					return true;
				}
			}
		}
		
		return false;
	}

	public bool	Hide(bool bForceAnim)
	{
		return Hide(bForceAnim, true);
	}

	public bool	Hide(bool bForceAnim, bool bIsMyOwnDecision)
	{
		if (m_sprites != null)
		{
			if (bForceAnim || false == m_sprites.IsAnimating())
			{
				if (bForceAnim)
					m_sprites.StopAnim();

				m_sprites.PlayAnim("Hide");

				// Unlike Idle, Shoot and the reload animations, Hide and Show also play a sound
				// effect.
				CAP_Engine.Instance.PlaySfx(CAP_Engine.SFX_HIDE);

				SendClientAction(CapPlayerAction.Hide, bForceAnim, bIsMyOwnDecision);
				
				return true;
			}
		}
		
		return false;
	}

	public bool	Show(bool bForceAnim)
	{
		return Show(bForceAnim, true);
	}

	public bool	Show(bool bForceAnim, bool bIsMyOwnDecision)
	{
		if (m_sprites != null)
		{
			if (bForceAnim || false == m_sprites.IsAnimating())
			{
				if (bForceAnim)
					m_sprites.StopAnim();

				m_sprites.PlayAnim("Show");

				CAP_Engine.Instance.PlaySfx(CAP_Engine.SFX_SHOW);

				SendClientAction(CapPlayerAction.Show, bForceAnim, bIsMyOwnDecision);
				
				return true;
			}
		}
		
		return false;
	}

	public bool	Reload(bool bForceAnim)
	{
		return Reload(bForceAnim, true);
	}

	public bool	Reload(bool bForceAnim, bool bIsMyOwnDecision)
	{
		if (m_sprites != null)
		{
			if (bForceAnim || false == m_sprites.IsAnimating())
			{
				if (bForceAnim)
					m_sprites.StopAnim();

				m_sprites.PlayAnim("Reload");

				SendClientAction(CapPlayerAction.Reload, bForceAnim, bIsMyOwnDecision);
				
				return true;
			}
		}
		
		return false;
	}

	public bool	ReloadBegin(bool bForceAnim)
	{
		return ReloadBegin(bForceAnim, true);
	}

	public bool	ReloadBegin(bool bForceAnim, bool bIsMyOwnDecision)
	{
		if (m_sprites != null)
		{
			if (bForceAnim || false == m_sprites.IsAnimating())
			{
				if (bForceAnim)
					m_sprites.StopAnim();

				m_sprites.PlayAnim("ReloadBegin");

				SendClientAction(CapPlayerAction.ReloadBegin, bForceAnim, bIsMyOwnDecision);
				
				return true;
			}
		}
		
		return false;
	}

	public bool	ReloadEnd(bool bForceAnim)
	{
		return ReloadEnd(bForceAnim, true);
	}

	public bool	ReloadEnd(bool bForceAnim, bool bIsMyOwnDecision)
	{
		if (m_sprites != null)
		{
			if (bForceAnim || false == m_sprites.IsAnimating())
			{
				if (bForceAnim)
					m_sprites.StopAnim();

				m_sprites.PlayAnim("ReloadEnd");

				SendClientAction(CapPlayerAction.ReloadEnd, bForceAnim, bIsMyOwnDecision);
				
				return true;
			}
		}
		
		return false;
	}

	public void	Hit()
	{
		Hit(true);
	}

	/// <summary>
	/// This ignores whether an animation is running and does nothing once hearts reach zero. For
	/// example, 3 hearts become 2 and the callback receives 2.
	/// </summary>
	public void	Hit(bool bIsMyOwnDecision)
	{
		if (m_nHeartLifeCount > 0)
		{
			if (m_sprites != null)
				m_sprites.PlayAnim("Hit");

			--m_nHeartLifeCount;

			if (m_hitCbk != null)
				m_hitCbk(m_nHeartLifeCount);

			SendClientAction(CapPlayerAction.Hit, true, bIsMyOwnDecision);
		}
	}

	public void	Win()
	{
		Win(true);
	}

	/// <summary>
	/// Win and Lose play unconditionally whenever a sprite exists and return nothing, so they
	/// cannot be refused the way start-style actions can.
	/// </summary>
	public void	Win(bool bIsMyOwnDecision)
	{
		if (m_sprites != null)
		{
			m_sprites.PlayAnim("Win");

			SendClientAction(CapPlayerAction.Win, true, bIsMyOwnDecision);
		}
	}

	public void	Lose()
	{
		Lose(true);
	}

	public void	Lose(bool bIsMyOwnDecision)
	{
		if (m_sprites != null)
		{
			m_sprites.PlayAnim("Lose");

			SendClientAction(CapPlayerAction.Lose, true, bIsMyOwnDecision);
		}
	}

	public void	SendClientAction(CapPlayerAction action, bool bForceAnim, bool bIsMyOwnDecision)
	{
	}

	/// <summary>
	/// Every case passes false for bIsMyOwnDecision. Hit, Win and Lose ignore bForceAnim because
	/// their own overloads always play.
	/// </summary>
	public void	SetClientAction(CapPlayerAction action, bool bForceAnim)
	{
		switch (action)
		{
		case CapPlayerAction.Hide:
			Hide(bForceAnim, false);
			break;
		case CapPlayerAction.Hit:
			Hit(false);
			break;
		case CapPlayerAction.Idle:
			Idle(bForceAnim, false);
			break;
		case CapPlayerAction.Lose:
			Lose(false);
			break;
		case CapPlayerAction.Reload:
			Reload(bForceAnim, false);
			break;
		case CapPlayerAction.ReloadBegin:
			ReloadBegin(bForceAnim, false);
			break;
		case CapPlayerAction.ReloadEnd:
			ReloadEnd(bForceAnim, false);
			break;
		case CapPlayerAction.Shoot:
			Shoot(bForceAnim, false);
			break;
		case CapPlayerAction.Show:
			Show(bForceAnim, false);
			break;
		case CapPlayerAction.Win:
			Win(false);
			break;
		}
	}
}
