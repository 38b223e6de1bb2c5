using UnityEngine;

/// <summary>
/// Base of the mini-game controllers (ATT_Engine, CAP_Engine): the running instance, the game state
/// and the pause. A pause keeps Time.time running; on resume every action object moves its timings
/// by GetPauseTime().
/// </summary>
public abstract class Engine : MonoBehaviour
{
	public enum GAME_STATE
	{
		GS_INIT = 0,
		GS_PLAY,
		GS_PAUSE,
		GS_WIN,
		GS_LOSE,
		GS_END
	}

	public static Engine Instance;

	public NetworkBehavior m_NetBehavior = NetworkBehavior.None;
	public bool m_bNetInitialized = false;

	protected GAME_STATE m_State = GAME_STATE.GS_INIT;
	protected float m_fPauseStartTime = -1f;
	protected float m_fPauseTime = 0f;

	public GAME_STATE GetState()
	{
		return m_State;
	}

	public bool IsPaused()
	{
		return m_fPauseStartTime >= 0f;
	}

	/// <summary>
	/// Length in seconds of the last pause.
	/// </summary>
	public float GetPauseTime()
	{
		return m_fPauseTime;
	}

	public virtual void SetPause(bool bPause)
	{
		if (bPause == IsPaused())
			return;

		if (bPause)
		{
			m_fPauseStartTime = Time.time;
			OnPause();
		}
		else
		{
			m_fPauseTime = Time.time - m_fPauseStartTime;
			m_fPauseStartTime = -1f;
			OnResume();
		}
	}

	// The help closed: the game goes on.
	public void OnHelpPress()
	{
		SetPause(false);
	}

	protected abstract void OnPause();
	protected abstract void OnResume();

	/// <summary>
	/// The hearts of a side's player: the base count plus its SI_LiveUp bonuses.
	/// </summary>
	protected int GetHeartLifeCount(ARMY_SIDE As)
	{
		GameSingleton pGame = GameSingleton.Instance;
		return pGame.gameConfig.MiniGameHeartCount + pGame.GetBonusCount(As, ShopItemList.SI_LiveUp);
	}

	// Shows the first nCount sprites of a row (hearts, bullets).
	protected void ShowSprites(PackedSprite[] spriteArray, int nCount)
	{
		if (spriteArray == null)
			return;
		for (int i = 0; i < spriteArray.Length; ++i)
			spriteArray[i].gameObject.active = i < nCount;
	}
}
