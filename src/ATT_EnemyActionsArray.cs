using UnityEngine;

/// <summary>
/// The actions of every enemy of the train, by id (the enemy's index).
/// </summary>
public class ATT_EnemyActionsArray : EnemyActionsArray
{
	protected ATT_EnemyActions[] m_actionArray;

	public ATT_EnemyActionsArray(ATT_Enemy[] enemies, float fPlayerPosX)
	{
		m_nEnemyCount = enemies.Length;
		m_actionArray = new ATT_EnemyActions[m_nEnemyCount];
		for (int i = 0; i < m_nEnemyCount; ++i)
			m_actionArray[i] = new ATT_EnemyActions(enemies[i], fPlayerPosX);
	}

	public override void Destroy()
	{
		for (int i = 0; i < m_nEnemyCount; ++i)
			m_actionArray[i].Destroy();
		m_actionArray = null;
		base.Destroy();
	}

	/// <summary>
	/// bClient: the enemies only play what the server sends.
	/// </summary>
	public virtual void UpdateActions(bool bClient)
	{
		for (int i = 0; i < m_nEnemyCount; ++i)
			m_actionArray[i].UpdateActions(bClient);
	}

	public ATT_EnemyActions Get(int nId)
	{
		return m_actionArray[nId];
	}

	public void UpdatePlayer(float fPlayerSpeed, float fPlayerPosY)
	{
		for (int i = 0; i < m_nEnemyCount; ++i)
		{
			m_actionArray[i].UpdatePlayerSpeed(fPlayerSpeed);
			m_actionArray[i].UpdatePlayerPosY(fPlayerPosY);
		}
	}

	public void SetObstacleDelegate(ATT_Engine.ObstacleDelegate cbk)
	{
		for (int i = 0; i < m_nEnemyCount; ++i)
			m_actionArray[i].SetObstacleDelegate(cbk);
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

	/// <summary>
	/// Brings back the first enemy waiting out of sight.
	/// </summary>
	public bool WakeUp()
	{
		for (int i = 0; i < m_nEnemyCount; ++i)
		{
			if (m_actionArray[i].WakeUp())
				return true;
		}
		return false;
	}

	/// <summary>
	/// The first live enemy on screen whose shape holds the position, or null.
	/// </summary>
	public ATT_EnemyActions GetEnemyAt(Vector2 v2Pos)
	{
		for (int i = 0; i < m_nEnemyCount; ++i)
		{
			ATT_EnemyActions actions = m_actionArray[i];
			if (actions.m_enemy.IsVisible() && !actions.m_enemy.IsDead() && actions.Contains(v2Pos))
				return actions;
		}
		return null;
	}

	/// <summary>
	/// The first live enemy on the screen that can be shot (watching, jumping or fallen), or null.
	/// </summary>
	public ATT_EnemyActions GetTarget()
	{
		for (int i = 0; i < m_nEnemyCount; ++i)
		{
			ATT_EnemyActions actions = m_actionArray[i];
			if (actions.m_enemy.IsVisible() && !actions.m_enemy.IsDead() && actions.m_enemy.GetX() < Tools.GetSuperCameraScreenWidth()
			    && actions.m_action != ATT_EnemyActions.ENEMY_ACTION.EA_IDLE
			    && actions.m_action != ATT_EnemyActions.ENEMY_ACTION.EA_ROOF_IDLE && actions.m_action != ATT_EnemyActions.ENEMY_ACTION.EA_NONE)
				return actions;
		}
		return null;
	}
}
