using UnityEngine;

/// <summary>
/// Shared sprite, life and shot-delay helpers of the mini-games' players (the twin of Enemy).
/// </summary>
public class Player : MonoBehaviour
{
	protected SuperSprite		m_sprites;
	protected int				m_nHeartLifeCount = 0;
	// 0 means the player has not shot yet.
	protected float				m_fLastShootTime = 0f;
	protected float				m_fShootDelay = 0f;
	protected int				m_nShootBonusCount = 0;

	public bool IsAnimating()
	{
		if (m_sprites != null)
			return m_sprites.IsAnimating();
		return false;
	}

	/// <summary>
	/// Progress of the current animation from 0 up to 1, as Enemy.GetAnimationRatio.
	/// </summary>
	public float GetAnimationRatio()
	{
		if (m_sprites != null && m_sprites.GetCurAnim() != null)
		{
			PackedSprite pSprite = m_sprites.CurrentSprite as PackedSprite;
			if (pSprite != null)
			{
				if (pSprite.IsAnimating())
					return (float)(pSprite.GetCurAnim().GetCurPosition())/(float)pSprite.GetCurAnim().GetFrameCount();
				else
					return 1f;
			}
		}
		return 0;
	}

	public int GetHeartLifeCount()
	{
		return m_nHeartLifeCount;
	}

	public void SetHeartLifeCount(int nHeartLifeCount)
	{
		m_nHeartLifeCount = nHeartLifeCount;
	}

	public void SetShootBonusCount(int nCount)
	{
		m_nShootBonusCount = nCount;
	}

	/// <summary>
	/// Each SI_ShootSpeed bonus takes ShootSpeedBonusRatio of the base delay off.
	/// </summary>
	protected void UpdateShootDelayWithBonus(float fBaseDelay)
	{
		float fRatio = 1f - m_nShootBonusCount * GameSingleton.Instance.gameConfig.ShootSpeedBonusRatio;
		m_fShootDelay = fBaseDelay * Mathf.Max(fRatio, 0f);
	}

	public void OnPause()
	{
		if (m_sprites != null)
			m_sprites.PauseAnim();
	}

	public void OnResume()
	{
		if (m_sprites != null)
			m_sprites.UnpauseAnim();
	}
}
