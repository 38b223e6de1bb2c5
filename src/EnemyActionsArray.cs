/*
 * Base for a group of enemy actions, holding only a count.
 */
using UnityEngine;

public class EnemyActionsArray
{
	protected int m_nEnemyCount;

	public int GetCount()
	{
		return m_nEnemyCount;
	}

	public virtual void Destroy()
	{
		m_nEnemyCount = 0;
	}

	public virtual void UpdateActions()
	{
	}
}
