using UnityEngine;

/// <summary>
/// Makes at most one visible enemy per update jump, once it passes its own threshold of 60 to 70%
/// of the screen width.
/// </summary>
public class ATT_EnemyAIController : ATT_EnemyActionsArray {
	
	private float[] m_fJumpPosXArray;

	public ATT_EnemyAIController (ATT_Enemy[] enemies, float fPlayerPosX) : base (enemies, fPlayerPosX)
	{
		m_fJumpPosXArray = new float[m_nEnemyCount];

		for (int i = 0; i < m_nEnemyCount; ++i)
		{
			// Each enemy gets its own random threshold so that they do not all jump at once.
			m_fJumpPosXArray[i] = Tools.GetSuperCameraScreenWidth ()*Random.Range (0.6f, 0.7f);
		}
	}

	public override void Destroy ()
	{
		base.Destroy ();
		m_fJumpPosXArray = null;
	}

	// Appelee par Engine
	public override void UpdateActions (bool unused)
	{
		base.UpdateActions (false);
		UpdateActions ();
	}
	
	// Appelee par Network
	public override void UpdateActions ()
	{
		for (int i = 0; i < m_nEnemyCount; ++i)
		{
			ATT_Enemy enemy = m_actionArray[i].m_enemy;
			if (enemy.IsVisible() && enemy.GetX() < m_fJumpPosXArray[i])
			{
				// The break limits this to one jump per update, and lower indices get priority;
				// an enemy whose jump is refused (already jumping, falling or grounded) leaves the
				// turn to the next one.
				if (m_actionArray[i].Action (!enemy.IsInWagonWithoutWindows () ? ATT_EnemyActions.ENEMY_ACTION.EA_JUMP : ATT_EnemyActions.ENEMY_ACTION.EA_ROOF_JUMP))
					break;
			}
		}
	}
}
