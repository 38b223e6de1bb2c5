/*
 * Subclasses override UpdateActions. OnPause records whether the player was animating, so OnResume
 * resumes only a player that was paused mid-animation.
 */
using UnityEngine;

/// <summary>
/// Base of a player's controllers (the twin of EnemyActions).
/// </summary>
public class PlayerActions
{
	protected float m_fLastActionTime;
	protected bool m_bIsDefender;
	protected bool m_bWasAnimating;
	protected Player m_playerBase;

	public PlayerActions(Player player)
	{
		m_playerBase = player;
	}

	public virtual void Destroy()
	{
		m_fLastActionTime = 0;
		m_bWasAnimating = false;
		m_playerBase = null;
	}

	public virtual void UpdateActions()
	{
	}

	public virtual void SetDefender(bool bDefender)
	{
		m_bIsDefender = bDefender;
	}

	public bool IsDefender()
	{
		return m_bIsDefender;
	}

	public virtual void OnPause()
	{
		if (m_playerBase != null && m_playerBase.IsAnimating())
		{
			m_bWasAnimating = true;
			m_playerBase.OnPause();
		}
	}

	public virtual void OnResume()
	{
		if (m_playerBase != null && m_bWasAnimating)
		{
			m_bWasAnimating = false;
			m_playerBase.OnResume();
		}
		// Shifts the last action time by the pause length Engine reports, so delays measured from
		// it skip the pause. This runs even when nothing was animating.
		m_fLastActionTime += Engine.Instance.GetPauseTime();
	}
}
