/*
 * Drives one scrolling ground obstacle (a rock, a tree or a crack) as a two-state machine. It sits
 * idle until a random timer expires, is then launched off-screen to the right, moves left on each
 * update, and returns to idle once it is past the left edge. UpdateObstacle is the per-frame entry
 * point, and Init must run first because it caches the sprite, the player's X and the first launch
 * time. While the obstacle is active, it invokes the obstacle callback whenever the player is
 * inside a hit zone whose size depends on the type. On the server, it also sends each launch and
 * position over the network.
 */
using UnityEngine;

public class ATT_Obstacle : MonoBehaviour
{
	public enum OBSTACLE_STATE
	{
		OS_NONE = 0,
		OS_ACTIVATED,
	}

	public enum OBSTACLE_TYPE
	{
		OT_NONE = 0,
		OT_ROCK_0,
		OT_ROCK_1,
		OT_ROCK_2,
		OT_TREE_0,
		OT_TREE_1,
		OT_TREE_2,
		OT_CRACK_0,

		OT_COUNT
	}

	private OBSTACLE_TYPE m_type = OBSTACLE_TYPE.OT_NONE;
	private OBSTACLE_STATE m_state = OBSTACLE_STATE.OS_NONE;

	private SuperSprite m_sprites = null;

	/// <summary>
	/// Time.time after which an idle obstacle may launch; ResetNextLaunchTime sets it.
	/// </summary>
	private float m_fNextLaunchTime = 0f;
	private float m_fAccumulatedTime = 0f;
	/// <summary>
	/// Player X in this object's local space: Init subtracts half the screen width, which undoes
	/// the offset GetX adds.
	/// </summary>
	private float m_fPlayerPosX = 0f;
	/// <summary>
	/// X at launch time; the current X is recomputed from this value and m_fAccumulatedTime on each
	/// update, rather than being stepped from the last frame.
	/// </summary>
	private float m_fInitialPosX = 0f;

	ATT_Engine m_engine = null;
	int m_nId = 0;

	private ATT_Engine.ObstacleDelegate m_onObstacleCbk = null;

	/// <summary>
	/// Parks the obstacle off-screen to the right, so an idle obstacle starts out of view.
	/// </summary>
	public void		Init(float fPlayerPosX, ATT_Engine.ObstacleDelegate cbk)				{ m_fPlayerPosX = fPlayerPosX - Tools.GetSuperCameraScreenWidth() * 0.5f; m_onObstacleCbk = cbk;
																							  m_sprites = GetComponent<SuperSprite>(); m_type = OBSTACLE_TYPE.OT_NONE; ResetNextLaunchTime(); MoveObstacleInFrontOfPlayer(); }
	public void		SetNetworkInfos(ATT_Engine engine, int nID)								{ m_engine = engine; m_nId = nID; }
	public void		Launch(OBSTACLE_TYPE type, float fPosX)									{ Launch(type, fPosX, false); }
	public void		Launch(OBSTACLE_TYPE type, float fPosX, bool bForceLaunch)				{
		// bForceLaunch relaunches the obstacle even when it is already active.
		if (m_sprites != null && m_state == OBSTACLE_STATE.OS_NONE || bForceLaunch) {
			MoveObstacleInFrontOfPlayer(); m_sprites.StopAnim();
			Vector3 v3Scale = this.transform.localScale;
			v3Scale.x = 1f;
			Vector3 v3LocalPos = this.transform.localPosition;
			v3LocalPos.x = fPosX;
			v3LocalPos.y = -315;
			m_fInitialPosX = fPosX;
			switch (type) {
				case OBSTACLE_TYPE.OT_ROCK_0: v3LocalPos.y += 45; v3LocalPos.z = 190; m_sprites.PlayAnim("Rock_0"); break;
				case OBSTACLE_TYPE.OT_ROCK_1: v3LocalPos.y += 45; v3LocalPos.z = 190; m_sprites.PlayAnim("Rock_1"); break;
				case OBSTACLE_TYPE.OT_ROCK_2: v3LocalPos.y += 45; v3LocalPos.z = 190; m_sprites.PlayAnim("Rock_2"); break;
				case OBSTACLE_TYPE.OT_TREE_0: v3LocalPos.z = 190; m_sprites.PlayAnim("Tree_0"); break;
				case OBSTACLE_TYPE.OT_TREE_1: v3LocalPos.z = 190; m_sprites.PlayAnim("Tree_1"); break;
				case OBSTACLE_TYPE.OT_TREE_2: v3LocalPos.z = 190; m_sprites.PlayAnim("Tree_2"); break;
				// The crack's width is scaled by the horse speed ratio; UpdateObstacle widens the
				// crack's hit zone with the same ratio.
				case OBSTACLE_TYPE.OT_CRACK_0: v3LocalPos.y -= 20; v3LocalPos.z = 210; v3Scale.x = ATT_Engine.Instance.Params.m_fHorseSpeedRatio; m_sprites.PlayAnim("Crack_0"); break;
			}
			this.transform.localPosition = v3LocalPos; this.transform.localScale = v3Scale; m_state = OBSTACLE_STATE.OS_ACTIVATED; m_type = type; ATT_Engine.Instance.ActiveWarning(m_type);
		}
	}

	public void		UpdateObstacle(bool bCanLaunch, float fSpeedX, bool bIsCrackEnable) {
		switch (m_state) {
			case OBSTACLE_STATE.OS_NONE:
			{
				if (bCanLaunch && Time.time > m_fNextLaunchTime) {
					int nMinEnum = (int)OBSTACLE_TYPE.OT_ROCK_0;
					int nMaxEnum = (int)(bIsCrackEnable? OBSTACLE_TYPE.OT_CRACK_0 : OBSTACLE_TYPE.OT_TREE_2);

					// Random.Range with int arguments excludes its upper bound, hence the +1: the
					// pick is types 1 to 6 (rocks and trees), or 1 to 7 when cracks are enabled.
					OBSTACLE_TYPE type = (OBSTACLE_TYPE)UnityEngine.Random.Range(nMinEnum, nMaxEnum + 1);
					// Spawns two screen widths right of the local origin, so the obstacle scrolls
					// in from off-screen.
					float fPosX = Tools.GetSuperCameraScreenWidth() * 2.0f;
					Launch (type, fPosX);
					ResetNextLaunchTime();

					// Only Server : send launch obstacle by network
					if (m_engine != null && 
						m_engine.m_NetBehavior == NetworkBehavior.Server) {
						m_engine.m_NetInterface.LaunchObstacle(m_nId, (int)type, fPosX);
					}
				}
			} break;
			case OBSTACLE_STATE.OS_ACTIVATED:
			{
				m_fAccumulatedTime += Time.deltaTime;
				Vector3 v3LocalPos = gameObject.transform.localPosition;
				// Absolute formula: for example, an initial X of 1600 at speed 400 gives 800 after
				// 2 s of accumulated time.
				v3LocalPos.x = m_fInitialPosX - fSpeedX * m_fAccumulatedTime;
				gameObject.transform.localPosition = v3LocalPos;

				float fPosX = v3LocalPos.x;
				float fHitZone = 50f;
				switch (m_type) {
					// For example, with a ratio of 0.8 the zone is 50 + 75 - 0.2 * 250 = 75, and
					// the tested point is shifted 50 left; trees instead shift their tested point
					// 100 left.
					case OBSTACLE_TYPE.OT_CRACK_0: { fHitZone += 75f - (1f - ATT_Engine.Instance.Params.m_fHorseSpeedRatio) * 250f; fPosX -= 50; } break;
					case OBSTACLE_TYPE.OT_TREE_0: case OBSTACLE_TYPE.OT_TREE_1: case OBSTACLE_TYPE.OT_TREE_2: fPosX -= 100; break;
				}

				// Fires on every update while the obstacle is inside the zone, not once per
				// obstacle.
				if (m_onObstacleCbk != null && Mathf.Abs (fPosX - m_fPlayerPosX) < fHitZone) {
					m_onObstacleCbk.Invoke(m_type);
				}

				// Returns to idle once the obstacle is a full screen width past the origin; the
				// next launch still waits for the timer.
				if (v3LocalPos.x < -Tools.GetSuperCameraScreenWidth())
					m_state = OBSTACLE_STATE.OS_NONE;

				// Only Server : send launch obstacle position by network
				if (m_engine != null && 
					m_engine.m_NetBehavior == NetworkBehavior.Server) {
					m_engine.m_NetInterface.UpdateObstaclePos(m_nId, v3LocalPos);
				}
			} break;
		}
	}

	/// <summary>
	/// Rebases the movement formula on the current position, so the next update continues from
	/// there instead of jumping back along the old path.
	/// </summary>
	public void		FixInitialPosX()
	{
		m_fInitialPosX = gameObject.transform.localPosition.x; 
		m_fAccumulatedTime = 0f;
	}

	private	void	MoveObstacleInFrontOfPlayer()										{
		Vector3 v3LocalPos = gameObject.transform.localPosition;
		v3LocalPos.x = Tools.GetSuperCameraScreenWidth() + 500f;
		gameObject.transform.localPosition = v3LocalPos;
	}
	
	/// <summary>
	/// Also zeroes the elapsed move time; UpdateObstacle calls this right after Launch, so a
	/// self-launched obstacle starts moving from its launch X.
	/// </summary>
	private void ResetNextLaunchTime() { 
		m_fNextLaunchTime = Time.time + UnityEngine.Random.Range(
			ATT_Engine.Instance.Params.m_fObstacleMinTime,
			ATT_Engine.Instance.Params.m_fObstacleMaxTime); 
		m_fAccumulatedTime = 0f;
	}

	public bool				IsActivated()					{ return m_state == OBSTACLE_STATE.OS_ACTIVATED; }
	/// <summary>
	/// Converts local X into the half-screen-shifted coordinate, the inverse of the offset applied
	/// in Init.
	/// </summary>
	public float			GetX()							{ return gameObject.transform.localPosition.x + Tools.GetSuperCameraScreenWidth() * 0.5f; }
	public OBSTACLE_TYPE	GetObstacleType()				{ return m_type; }
}
