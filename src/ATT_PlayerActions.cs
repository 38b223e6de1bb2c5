using UnityEngine;

/// <summary>
/// The runner's actions: a jump follows an arc of JUMP_TIME seconds through AddOffsetY, a crouch is
/// held until PA_GET_UP, and a shot, a reload or a hit go back to running when their clip ends.
/// </summary>
public class ATT_PlayerActions : PlayerActions
{
	public enum PLAYER_ACTION
	{
		PA_NONE = 0,
		PA_RUN,
		PA_JUMP,
		PA_BEND_DOWN,
		PA_GET_UP,
		PA_SHOOT,
		PA_RELOAD,
		PA_HIT_ROCK,
		PA_HIT_TREE,
		PA_HIT_FALL,
		PA_WIN,
		PA_LOSE
	};

	public const float JUMP_TIME = 1f;
	public const float JUMP_HEIGHT = 150f;

	protected PLAYER_ACTION		m_action = PLAYER_ACTION.PA_NONE;
	protected ATT_Player		m_player;
	protected Vector2			m_v2ShootPos = Vector2.zero;

	public ATT_PlayerActions(ATT_Player player) : base(player)
	{
		m_player = player;
		m_action = PLAYER_ACTION.PA_RUN;
	}

	public override void Destroy()
	{
		base.Destroy();
		m_player = null;
	}

	public override void UpdateActions()
	{
		switch (m_action)
		{
		case PLAYER_ACTION.PA_JUMP:
			float fRatio = (Time.time - m_fLastActionTime) / JUMP_TIME;
			if (fRatio < 1f)
				m_player.AddOffsetY(4f * JUMP_HEIGHT * fRatio * (1f - fRatio));
			else
			{
				m_player.AddOffsetY(0f);
				Action(PLAYER_ACTION.PA_RUN);
			}
			break;
		case PLAYER_ACTION.PA_SHOOT:
			if (!m_player.IsAnimating())
				Action(PLAYER_ACTION.PA_RELOAD);
			break;
		case PLAYER_ACTION.PA_RELOAD:
		case PLAYER_ACTION.PA_HIT_ROCK:
		case PLAYER_ACTION.PA_HIT_TREE:
		case PLAYER_ACTION.PA_HIT_FALL:
			if (!m_player.IsAnimating())
				Action(PLAYER_ACTION.PA_RUN);
			break;
		}
	}

	/// <summary>
	/// Returns false when the action is refused: nothing follows a win or a loss, a hit stops the
	/// jump, crouch and shot, and a jump or a crouch is not cut by a shot.
	/// </summary>
	public bool Action(PLAYER_ACTION action)
	{
		if (m_player == null || m_action == PLAYER_ACTION.PA_WIN || m_action == PLAYER_ACTION.PA_LOSE)
			return false;

		bool bIsBusy = IsHit() || m_action == PLAYER_ACTION.PA_JUMP || m_action == PLAYER_ACTION.PA_BEND_DOWN;
		switch (action)
		{
		case PLAYER_ACTION.PA_RUN:
			if (!m_player.Run(true))
				return false;
			break;
		case PLAYER_ACTION.PA_JUMP:
			if (bIsBusy || !m_player.Jump(true))
				return false;
			break;
		case PLAYER_ACTION.PA_BEND_DOWN:
			if (bIsBusy || !m_player.BendDown(true))
				return false;
			break;
		case PLAYER_ACTION.PA_GET_UP:
			if (m_action != PLAYER_ACTION.PA_BEND_DOWN || !m_player.GetUp(true))
				return false;
			action = PLAYER_ACTION.PA_RUN;
			break;
		case PLAYER_ACTION.PA_SHOOT:
			if (bIsBusy || !m_player.Shoot(true))
				return false;
			ATT_Engine.Instance.ResolveShot(m_v2ShootPos);
			break;
		case PLAYER_ACTION.PA_RELOAD:
			m_player.Reload();
			break;
		case PLAYER_ACTION.PA_HIT_ROCK:
			m_player.HitRock();
			break;
		case PLAYER_ACTION.PA_HIT_TREE:
			m_player.HitTree();
			break;
		case PLAYER_ACTION.PA_HIT_FALL:
			m_player.HitFall();
			break;
		case PLAYER_ACTION.PA_WIN:
			m_player.Win();
			break;
		case PLAYER_ACTION.PA_LOSE:
			m_player.Lose();
			break;
		default:
			return false;
		}

		m_action = action;
		m_fLastActionTime = Time.time;
		return true;
	}

	public PLAYER_ACTION GetAction()
	{
		return m_action;
	}

	public bool IsJumping()
	{
		return m_action == PLAYER_ACTION.PA_JUMP;
	}

	public bool IsBendingDown()
	{
		return m_action == PLAYER_ACTION.PA_BEND_DOWN;
	}

	public bool IsHit()
	{
		return m_action == PLAYER_ACTION.PA_HIT_ROCK || m_action == PLAYER_ACTION.PA_HIT_TREE || m_action == PLAYER_ACTION.PA_HIT_FALL;
	}

	public void ShootAtPosition(Vector2 v2ShootPos)
	{
		m_v2ShootPos = v2ShootPos;
	}

	// What the engine reports each frame; only the computer runner uses it.
	public virtual void SetObstaclePosX(float fPosX)					{ }
	public virtual void SetObstacleType(ATT_Obstacle.OBSTACLE_TYPE type)	{ }
	public virtual void SetEnemyPos(Vector2 v2Pos)						{ }
}
