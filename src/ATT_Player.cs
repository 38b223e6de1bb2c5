/*
 * Controls the runner sprite by playing named animations for running, shooting, crouching,
 * jumping, hits and end states, and tracks the remaining hearts. The run, shoot, crouch, get-up
 * and jump methods start their animation only when forced or when the current animation has
 * finished, and they return whether it started. Each hit stops the current animation, costs one
 * heart and reports the new count through the matching delegate. Offsets are applied relative to
 * the position captured in Init, so Init must run before AddOffsetX or AddOffsetY.
 */
using UnityEngine;

public class ATT_Player : Player
{
	public enum PLAYER_ANIM
	{
		PA_RUN = 0,
		PA_BEND_DOWN,
		PA_GET_UP,
		PA_JUMP,
	};

	// Settings
	private PackedSprite[]	m_spritesArray = null;
	/// <summary>
	/// Number of animations on the sprite, used to size m_spritesArray.
	/// </summary>
	private int				m_nAnimationCount = 0;
	/// <summary>
	/// Sprite position captured in Init; AddOffsetX and AddOffsetY set the position relative to
	/// these values, not to the current position.
	/// </summary>
	private float			m_fInitialPosX = 0f;
	private float			m_fInitialPosY = 0f;

	// Stumble
	protected	ATT_Engine.StumbleDelegate	m_onStumbleCbk	= null;
	protected	ATT_Engine.TreeDelegate		m_onTreeCbk		= null;
	protected	ATT_Engine.FallDelegate		m_onFallCbk		= null;
	protected	ATT_Engine.RunDelegate		m_onRunCbk		= null;

	/// <summary>
	/// Caches the first frame of each animation as a PackedSprite, sets the sprite's z to 200,
	/// starts the run animation, and applies the shoot delay from the engine parameters.
	/// </summary>
	public void		Init(int nHeartLifeCount)
	{
		m_sprites = GetComponent<SuperSprite>();
		if (m_sprites != null) {
			m_nAnimationCount = m_sprites.animations.Length;
			m_spritesArray = new PackedSprite[m_nAnimationCount];
			for (int i = 0; i < m_nAnimationCount; ++i)
				m_spritesArray[i] = m_sprites.GetAnim(i).spriteAnims[0].sprite as PackedSprite;

			Vector3 pos = m_sprites.transform.localPosition;
			m_fInitialPosX = pos.x;
			m_fInitialPosY = pos.y;

			pos.z = 200f;
			m_sprites.transform.localPosition = pos;
			m_sprites.PlayAnim("Run");
		}

		m_nHeartLifeCount = nHeartLifeCount;
		UpdateShootDelayWithBonus(ATT_Engine.Instance.Params.m_fPlayerShootDelay);
	}

	/// <summary>
	/// Drops the cached sprites and all four delegates, so no hit or run callback fires afterwards.
	/// </summary>
	public	void	Destroy()
	{
		m_spritesArray = null;
		m_onStumbleCbk = null;
		m_onTreeCbk = null;
		m_onFallCbk = null;
		m_onRunCbk = null;
	}

	// Callback setter
	public	void	SetOnStumbleDelegate(ATT_Engine.StumbleDelegate cbk)	{ m_onStumbleCbk = cbk; }
	public	void	SetOnTreeDelegate(ATT_Engine.TreeDelegate cbk)			{ m_onTreeCbk = cbk; }
	public	void	SetOnFallDelegate(ATT_Engine.FallDelegate cbk)			{ m_onFallCbk = cbk; }
	public	void	SetOnRunDelegate(ATT_Engine.RunDelegate cbk)			{ m_onRunCbk = cbk; }

	public			float	GetX()											{ return this.transform.localPosition.x	+ Tools.GetSuperCameraScreenWidth() * 0.5f; }
	public			float	GetY()											{ return this.transform.localPosition.y	+ Tools.GetSuperCameraScreenHeight() * 0.5f; }

	/// <summary>
	/// Absolute, not cumulative: calling AddOffsetX(30) twice leaves X at its initial value + 30.
	/// </summary>
	public	void	AddOffsetX(float fOffsetX)								{ Vector3 localPos = this.transform.localPosition; localPos.x = m_fInitialPosX + fOffsetX; this.transform.localPosition = localPos; }

	public	void	AddOffsetY(float fOffsetY)								{ Vector3 localPos = this.transform.localPosition; localPos.y = m_fInitialPosY + fOffsetY; this.transform.localPosition = localPos; }

	/// <summary>
	/// Returns false without playing anything when an animation is still running and the call is
	/// not forced; the run callback fires only when the run animation actually starts.
	/// </summary>
	public	bool	Run(bool bForceAnim) {
		if (m_sprites != null) {
			if (bForceAnim || !m_sprites.IsAnimating ()) {
				if (bForceAnim)
					m_sprites.StopAnim();
				m_sprites.PlayAnim("Run");
				if (m_onRunCbk != null)
					m_onRunCbk.Invoke ();
				return (true);
			}
		}
		return (false);
	}

	public	bool	Shoot(bool bForceAnim) {
		// A zero last-shot time means the player has never shot, so the first shot skips the
		// delay; otherwise, a last shot at 10 s with a 0.5 s delay allows the next one after 10.5
		// s.
		if (m_fLastShootTime == 0f || Time.time > m_fLastShootTime + m_fShootDelay) {
			if (m_sprites != null) {
				if (bForceAnim || !m_sprites.IsAnimating ()) {
					// Clears any vertical offset, so the shot plays from the initial Y.
					AddOffsetY(0f);

					if (bForceAnim)
						m_sprites.StopAnim();
					m_sprites.PlayAnim("Shoot");
					m_fLastShootTime = Time.time;
					return (true);
				}
			}
		}
		return (false);
	}


	public	bool	BendDown(bool bForceAnim) {
		if (m_sprites != null) {
			if (bForceAnim || !m_sprites.IsAnimating ()) {
				if (bForceAnim)
					m_sprites.StopAnim();
				m_sprites.PlayAnim("Crouch");
				ATT_Engine.Instance.PlaySfx(ATT_Engine.SFX_TYPE.SFX_CROUCH);
				return (true);
			}
		}
		return (false);
	}

	/// <summary>
	/// Plays the same animation as Run but does not invoke the run callback.
	/// </summary>
	public	bool	GetUp(bool bForceAnim) {
		if (m_sprites != null) {
			if (bForceAnim || !m_sprites.IsAnimating ()) {
				if (bForceAnim)
					m_sprites.StopAnim();
				m_sprites.PlayAnim("Run");
				return (true);
			}
		}
		return (false);
	}

	public	bool	Jump(bool bForceAnim) {
		if (m_sprites != null) {
			if (bForceAnim || !m_sprites.IsAnimating ()) {
				if (bForceAnim)
					m_sprites.StopAnim();

				ATT_Engine.Instance.PlaySfx(ATT_Engine.SFX_TYPE.SFX_JUMP);
				m_sprites.PlayAnim("Jump");
				return (true);
			}
		}
		return (false);
	}

	/// <summary>
	/// Always interrupts the current animation, then decrements the hearts and passes the new count
	/// to the fall callback; HitRock and HitTree do the same with their own animation and delegate.
	/// </summary>
	public	void	HitFall()								{ AddOffsetY(0f);
															  if (m_sprites != null) { m_sprites.StopAnim(); m_sprites.PlayAnim("HitFall"); }
															  m_nHeartLifeCount--; if (m_onFallCbk != null) { m_onFallCbk.Invoke(m_nHeartLifeCount); } }

	public	void	HitRock()								{ AddOffsetY(0f);
															  if (m_sprites != null) { m_sprites.StopAnim(); m_sprites.PlayAnim("HitRock"); }
															  m_nHeartLifeCount--; if (m_onStumbleCbk != null) { m_onStumbleCbk.Invoke(m_nHeartLifeCount); } }

	public	void	HitTree()								{ AddOffsetY(0f);
															  if (m_sprites != null) { m_sprites.StopAnim(); m_sprites.PlayAnim("HitTree"); }
															  m_nHeartLifeCount--; if (m_onTreeCbk != null) { m_onTreeCbk.Invoke(m_nHeartLifeCount); } }

	/// <summary>
	/// Unlike the hit and end-state methods, it leaves the vertical offset unchanged.
	/// </summary>
	public	void	Reload()								{ if (m_sprites != null) { m_sprites.StopAnim(); m_sprites.PlayAnim("Reload"); } }

	public	void	Win()									{ AddOffsetY(0f);
															  if (m_sprites != null) { m_sprites.StopAnim(); m_sprites.PlayAnim("Win"); } }

	/// <summary>
	/// The knock-out sound plays only when a sprite exists.
	/// </summary>
	public	void	Lose()									{ AddOffsetY(0f);
															  if (m_sprites != null) { m_sprites.StopAnim(); ATT_Engine.Instance.PlaySfx(ATT_Engine.SFX_TYPE.SFX_KNOCK_OUT);  m_sprites.PlayAnim("Lose"); } }
}
