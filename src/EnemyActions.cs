/*
 * Base for per-enemy behaviour bound to one Enemy. Pause records whether the enemy was animating,
 * so resume only restarts animations it stopped. Resume also shifts the action start time forward
 * by the pause duration, so elapsed action time excludes the pause.
 */
using UnityEngine;

public class EnemyActions
{
	protected float m_fActionStartTime;
	protected bool m_bWasAnimating;
	protected Enemy m_enemyBase;

	public EnemyActions(Enemy enemy)
	{
		m_enemyBase = enemy;
	}

	public virtual void Destroy()
	{
		m_fActionStartTime = 0;
		m_bWasAnimating = false;
		m_enemyBase = null;
	}

    public virtual void UpdateActions()
    {
    }
    public virtual void OnPause()
    {
        if (m_enemyBase != null && m_enemyBase.IsAnimating())
        {
            m_bWasAnimating = true;
            m_enemyBase.OnPause();
        }
    }

    public virtual void OnResume()
    {
        if (m_enemyBase != null && m_bWasAnimating)
        {
            m_bWasAnimating = false;
            m_enemyBase.OnResume();
        }
        m_fActionStartTime += Engine.Instance.GetPauseTime();
    }
}
