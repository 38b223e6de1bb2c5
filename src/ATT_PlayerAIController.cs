/*
 * Drives an AI player by issuing actions to the ATT_PlayerActions base on each update. Obstacle
 * and enemy information arrives through the setters. When a reported obstacle X falls inside a
 * randomized limit near mid-screen, the AI jumps over rocks and cracks or crouches under trees. It
 * then waits a fixed time before getting up if still crouched and picking a new limit. While an
 * enemy position is set, it shoots at that position with random spread after random delays.
 */
using UnityEngine;

public class ATT_PlayerAIController : ATT_PlayerActions
{
	/// <summary>
	/// Zero means no obstacle is pending; it is cleared after each avoidance, so one report
	/// triggers at most one action.
	/// </summary>
	private float					m_fObstaclePosX = 0f;
	private ATT_Obstacle.OBSTACLE_TYPE	m_obstacleType = ATT_Obstacle.OBSTACLE_TYPE.OT_NONE;
	private float					m_fNextShootTime = 0f;
	/// <summary>
	/// Zero when no avoidance is running; otherwise, the Time.time at which the current avoidance
	/// ends.
	/// </summary>
	private float					m_fAvoidObstacleTime = 0f;
	private float					m_fAvoidObstacleLimitX = 0f;
	/// <summary>
	/// Vector2.zero means no enemy, so an enemy located exactly at the origin is ignored.
	/// </summary>
	private Vector2					m_v2EnemyPos = Vector2.zero;

	public ATT_PlayerAIController(ATT_Player player) : base(player) { SetAvoidObstacleLimitX(); }

	public override void	Destroy()					{ base.Destroy(); }

	public override void	UpdateActions() {
		// Call base
		base.UpdateActions();

		// Check obstacle
		if (m_fAvoidObstacleTime == 0f) {
			// The limit is set in SetAvoidObstacleLimitX: for example, a screen width of 1024 and
			// a jump range of 50 give a limit between 462 and 562.
			if (m_fObstaclePosX > 0f && m_fObstaclePosX < m_fAvoidObstacleLimitX) {
				m_fAvoidObstacleTime = Time.time;
				switch (m_obstacleType) {
				case ATT_Obstacle.OBSTACLE_TYPE.OT_ROCK_0:
				case ATT_Obstacle.OBSTACLE_TYPE.OT_ROCK_1:
				case ATT_Obstacle.OBSTACLE_TYPE.OT_ROCK_2:
				case ATT_Obstacle.OBSTACLE_TYPE.OT_CRACK_0:
					m_fAvoidObstacleTime += 2f;
					Action(PLAYER_ACTION.PA_JUMP);
					break;
				case ATT_Obstacle.OBSTACLE_TYPE.OT_TREE_0:
				case ATT_Obstacle.OBSTACLE_TYPE.OT_TREE_1:
				case ATT_Obstacle.OBSTACLE_TYPE.OT_TREE_2:
					m_fAvoidObstacleTime += 1.5f;
					Action(PLAYER_ACTION.PA_BEND_DOWN);
					break;
				}
				m_fObstaclePosX = 0f;
			}
		} else if (Time.time > m_fAvoidObstacleTime) {
			// Gets up only if the player is still crouched; the avoidance state then resets and a
			// new random limit is drawn.
			if (IsBendingDown())
				Action(PLAYER_ACTION.PA_GET_UP);
			m_fAvoidObstacleTime = 0f;
			SetAvoidObstacleLimitX();
		}

		// Check enemies
		if (m_v2EnemyPos != Vector2.zero) {
			// The first shot after an enemy appears waits 0.1 s plus a random extra; later shots
			// use the configured delay plus a random extra.
			if (m_fNextShootTime == 0f) {
				float fDelay = 0.1f + Random.Range(0f, ATT_Engine.Instance.Params.m_fAiShootRandom);
				m_fNextShootTime = Time.time + fDelay;
			} else if (Time.time > m_fNextShootTime) {
				// Target enemy position
				Vector2 v2Random = Vector2.zero;
				float fShootRange = ATT_Engine.Instance.Params.m_fAiShootRange;
				// The spread is a square of side 2 × range, centred on the enemy position.
				v2Random.x = Random.Range(-fShootRange, fShootRange);
				v2Random.y = Random.Range(-fShootRange, fShootRange);
				ShootAtPosition(m_v2EnemyPos + v2Random);
				Action(PLAYER_ACTION.PA_SHOOT);

				float fDelay = ATT_Engine.Instance.Params.m_fAiShootDelay + Random.Range(0f, ATT_Engine.Instance.Params.m_fAiShootRandom);
				m_fNextShootTime = Time.time + fDelay;
			}
		} else {
			// Resetting this makes the next enemy sighting start again with the short initial
			// delay.
			m_fNextShootTime = 0f;
		}
	}

	public			void	SetAvoidObstacleLimitX() { 
		float fAvoidObstacleJumpRange = ATT_Engine.Instance.Params.m_fAiJumpRange;
		float fRandomX = UnityEngine.Random.Range (-fAvoidObstacleJumpRange, fAvoidObstacleJumpRange);
		m_fAvoidObstacleLimitX = Tools.GetSuperCameraScreenWidth() * 0.5f + fRandomX; }
	public	override void	SetObstaclePosX(float fPosX)					{ m_fObstaclePosX = fPosX; }
	public	override void	SetObstacleType(ATT_Obstacle.OBSTACLE_TYPE type){ m_obstacleType = type; }
	public	override void	SetEnemyPos(Vector2 v2Pos)						{ m_v2EnemyPos = v2Pos; }
	public	override void	OnResume() {
		// Call base
		base.OnResume();

		float fPauseTime = ATT_Engine.Instance.GetPauseTime();
		// Shifts the avoidance end time by the pause length so the action isn't cut short on
		// resume; a zero time, no avoidance running, stays zero.
		if (m_fAvoidObstacleTime != 0f)
			m_fAvoidObstacleTime += fPauseTime;
	}
}
