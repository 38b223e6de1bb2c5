using UnityEngine;

/// <summary>
/// Sent over the network as an int: keep the order.
/// </summary>
public enum CapEnemyAction
{
	None = 0,
	Appear,
	Aim,
	Shoot,
	Hide,
	Hit
}

/// <summary>
/// A defender run by the computer: out of sight for a random delay, it appears with a warning,
/// aims, shoots the attacker (only when no human defender shoots instead), hides and moves to
/// another hiding place. Shot, it dies.
/// </summary>
public class CAP_EnemyActions : EnemyActions
{
	public CAP_Enemy m_enemy;
	public CapEnemyAction m_action = CapEnemyAction.None;
	protected float m_fNextDelay;

	public CAP_EnemyActions(CAP_Enemy enemy) : base(enemy)
	{
		m_enemy = enemy;
		m_fActionStartTime = Time.time;
		ResetHiddenDelay();
	}

	public override void Destroy()
	{
		base.Destroy();
		m_enemy = null;
	}

	void ResetHiddenDelay()
	{
		CAP_EngineParams p = CAP_Engine.Instance.Params;
		m_fNextDelay = Random.Range(p.m_fEnemyHiddenDelayMin, p.m_fEnemyHiddenDelayMax);
	}

	/// <summary>
	/// bClient: the enemy only plays what the server sends.
	/// </summary>
	public void UpdateActions(bool bClient)
	{
		CAP_Engine eng = CAP_Engine.Instance;
		bool bAnimEnd = !m_enemy.IsAnimating();
		if (m_action == CapEnemyAction.Hit)
		{
			if (bAnimEnd)
				m_enemy.Disappear(false);
			return;
		}
		if (bClient || m_enemy.IsDead())
			return;

		float fTime = Time.time - m_fActionStartTime;
		switch (m_action)
		{
			case CapEnemyAction.None:
				if (fTime > m_fNextDelay)
					Action(CapEnemyAction.Appear);
				break;
			case CapEnemyAction.Appear:
				if (bAnimEnd)
					Action(CapEnemyAction.Aim);
				break;
			case CapEnemyAction.Aim:
				if (fTime > eng.Params.m_fEnemyAimTime)
					Action(eng.IsDefenderHuman() ? CapEnemyAction.Hide : CapEnemyAction.Shoot);
				break;
			case CapEnemyAction.Shoot:
				if (bAnimEnd)
					Action(CapEnemyAction.Hide);
				break;
			case CapEnemyAction.Hide:
				if (bAnimEnd)
				{
					Action(CapEnemyAction.None);
					eng.MoveEnemy(m_enemy.GetID());
				}
				break;
		}
	}

	public bool Action(CapEnemyAction action)
	{
		return Action(action, true);
	}

	/// <summary>
	/// An action the enemy decided itself is sent to the client; a shot is fired only then.
	/// </summary>
	public bool Action(CapEnemyAction action, bool bIsMyOwnDecision)
	{
		CAP_Engine eng = CAP_Engine.Instance;
		int nId = m_enemy.GetID();
		switch (action)
		{
			case CapEnemyAction.None:
				m_enemy.Disappear(false);
				ResetHiddenDelay();
				break;
			case CapEnemyAction.Appear:
				m_enemy.Appear(false);
				if (!m_enemy.Play("Appear"))
					return false;
				eng.ShowHideWarningPs(nId, true);
				break;
			case CapEnemyAction.Aim:
				if (!m_enemy.Play("Aim"))
					return false;
				break;
			case CapEnemyAction.Shoot:
				eng.ShowHideWarningPs(nId, false);
				if (!m_enemy.Play("Shoot"))
					return false;
				if (bIsMyOwnDecision)
					eng.EnemyShoot();
				break;
			case CapEnemyAction.Hide:
				eng.ShowHideWarningPs(nId, false);
				if (!m_enemy.Play("Hide"))
					return false;
				break;
			case CapEnemyAction.Hit:
				eng.ShowHideWarningPs(nId, false);
				if (!m_enemy.Hit())
					return false;
				break;
		}

		if (bIsMyOwnDecision && eng.m_NetBehavior == NetworkBehavior.Server)
			eng.m_NetInterface.SetClientEnemyAction(nId, action, true);

		m_action = action;
		m_fActionStartTime = Time.time;
		return true;
	}

	/// <summary>
	/// A defender can be shot while it shows itself.
	/// </summary>
	public bool Contains(Vector2 v2Pos)
	{
		return m_action != CapEnemyAction.None && m_action != CapEnemyAction.Hit && m_enemy.Contains(v2Pos);
	}
}

/// <summary>
/// The fort's defenders, by id.
/// </summary>
public class CAP_EnemyActionsArray : EnemyActionsArray
{
	protected CAP_EnemyActions[] m_actionArray;

	public CAP_EnemyActionsArray(CAP_Enemy[] enemies)
	{
		m_nEnemyCount = enemies.Length;
		m_actionArray = new CAP_EnemyActions[m_nEnemyCount];
		for (int i = 0; i < m_nEnemyCount; ++i)
			m_actionArray[i] = new CAP_EnemyActions(enemies[i]);
	}

	public override void Destroy()
	{
		for (int i = 0; i < m_nEnemyCount; ++i)
			m_actionArray[i].Destroy();
		m_actionArray = null;
		base.Destroy();
	}

	public override void UpdateActions()
	{
		UpdateActions(false);
	}

	public void UpdateActions(bool bClient)
	{
		for (int i = 0; i < m_nEnemyCount; ++i)
			m_actionArray[i].UpdateActions(bClient);
	}

	public CAP_EnemyActions Get(int nId)
	{
		return m_actionArray[nId];
	}

	public int GetAliveCount()
	{
		int nCount = 0;
		for (int i = 0; i < m_nEnemyCount; ++i)
			nCount += m_actionArray[i].m_enemy.IsDead() ? 0 : 1;
		return nCount;
	}

	public CAP_EnemyActions GetEnemyAt(Vector2 v2Pos)
	{
		for (int i = 0; i < m_nEnemyCount; ++i)
		{
			if (m_actionArray[i].Contains(v2Pos))
				return m_actionArray[i];
		}
		return null;
	}

	public void OnPause()
	{
		for (int i = 0; i < m_nEnemyCount; ++i)
			m_actionArray[i].OnPause();
	}

	public void OnResume()
	{
		for (int i = 0; i < m_nEnemyCount; ++i)
			m_actionArray[i].OnResume();
	}
}
