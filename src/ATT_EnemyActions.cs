/*
 * Runs a state machine for one enemy each frame. Action enters a state by playing the matching
 * ATT_Enemy animation, records the state and its start time, and on a server broadcasts the
 * change. UpdateBasicActions moves between states: while an animation runs, idle turns to watch
 * after a random delay and a fall follows a parabola while growing. When an animation ends, watch
 * picks a new window and idles again, a jump starts a fall aimed at the player, and a hit makes
 * the enemy disappear. With bClient true those transitions come from server messages applied
 * through Action, SetFixPosX and SendTransformChange.
 */
using UnityEngine;

public class ATT_EnemyActions : EnemyActions {

	/// <summary>
	/// A fall starts at scale .75 and grows by .5 per second up to 1.25, reached after one second.
	/// </summary>
	private static float SCALE_AT_START = .75f;
	private static float SCALE_GROWING_FACTOR = .5f;
	private static float SCALE_AT_END = 1.25f;

	public ENEMY_ACTION m_action;

	public ATT_Enemy m_enemy;

	/// <summary>
	/// Seconds an idle lasts before turning to watch, drawn again after each watch starts.
	/// </summary>
	protected float m_fNextIdleDelay;

	protected float m_fPlayerPosX;
	protected float m_fPlayerPosY;

	/// <summary>
	/// Extra horizontal speed added to the relative train speed during a fall, fixed when the jump
	/// ends.
	/// </summary>
	protected float m_fDeltaSpeedX;

	/// <summary>
	/// Subtracted from the train speed to give motion relative to the player.
	/// </summary>
	protected float m_fPlayerSpeed;

	/// <summary>
	/// Called with OT_COUNT when the enemy touches the player.
	/// </summary>
	protected ATT_Engine.ObstacleDelegate m_onObstacleCbk;
	
	/// <summary>
	/// A hidden enemy starts in EA_NONE; a visible one idles, on the roof when the wagon has no
	/// windows.
	/// </summary>
	public ATT_EnemyActions (ATT_Enemy enemy, float fPlayerPosX) : base (enemy)
	{
		m_enemy = enemy;
		
		m_fPlayerPosX = fPlayerPosX;
		
		Action ( enemy.IsVisible() 
		        ? (!m_enemy.IsInWagonWithoutWindows () 
		        ? ENEMY_ACTION.EA_IDLE
			    : ENEMY_ACTION.EA_ROOF_IDLE)
		        : ENEMY_ACTION.EA_NONE);
		
		m_fNextIdleDelay = Random.Range (ATT_Engine.m_fEnemyIdleDelayMin, ATT_Engine.m_fEnemyIdleDelayMax);
	
		m_enemy.SetScale (SCALE_AT_START);
	}

	public override void Destroy ()
	{
		m_action = ENEMY_ACTION.EA_NONE;
		m_enemy = null;
		m_fNextIdleDelay = 0;
		m_fPlayerPosX = 0;
		m_fPlayerPosY = 0;
		m_fDeltaSpeedX = 0;
	}

	public void UpdatePlayerSpeed (float fPlayerSpeed)
	{
		m_fPlayerSpeed = fPlayerSpeed;
	}
	
	public void UpdatePlayerPosY (float fPlayerPosY)
	{
		m_fPlayerPosY = fPlayerPosY;
	}

	public void UpdateBasicActions (bool bClient)
	{
		if (!m_enemy.IsVisible())
		{
			return;
		}

		ATT_Engine eng = ATT_Engine.Instance;
		
		// fRoundTime counts from the last base set, fTime from the current state's start; falls
		// and ground moves use both.
		float fRoundTime = Time.time - m_enemy.GetInitialTime();

		float fTime = Time.time - m_fActionStartTime;

		float fTrainSpeed = ATT_Engine.m_fTrainSpeed*ATT_Engine.Instance.Params.m_fTrainSpeedRatio - m_fPlayerSpeed;

		// Utilis√© pour les mouvements rectilignes
		float fPosX = 0;
		float fPosY = 0;

		bool bTransformUpdate = false;
		bool bFallEnding = false;
		
		float fScale = -1;
		
		bool bIsAnimating = m_enemy.IsAnimating();
		
		if (bIsAnimating)
		{
			switch (m_action)
			{
				case ENEMY_ACTION.EA_IDLE:
				case ENEMY_ACTION.EA_ROOF_IDLE :
					if (!bClient && Time.time > m_fActionStartTime + m_fNextIdleDelay)
					{
						Action ( (m_action == ENEMY_ACTION.EA_IDLE)
						        ?	ENEMY_ACTION.EA_WATCH
						        : ENEMY_ACTION.EA_ROOF_WATCH);

						m_fNextIdleDelay = Random.Range (ATT_Engine.m_fEnemyIdleDelayMin, ATT_Engine.m_fEnemyIdleDelayMax);
					}
					break;

				case ENEMY_ACTION.EA_FALL:
					// Offset x grows with time since the base was fixed at jump end, y drops as
					// -200t²: after 0.5 s y is -50 and scale is 1.0.
					fPosX = (fTrainSpeed + m_fDeltaSpeedX)*fRoundTime;
					fPosY = -200*fTime*fTime;
					m_enemy.SetPosX (fPosX);
					m_enemy.SetPosY (fPosY);
					fScale = Mathf.Min (SCALE_AT_START + fTime*SCALE_GROWING_FACTOR, SCALE_AT_END);
					m_enemy.SetScale (fScale);
		
					float fHiPosY = m_enemy.GetY();
					
					bTransformUpdate = true;
					
					// Below 280 a collision is checked first and handles its own disappearance;
					// otherwise, below 220, the enemy lands. At 250 only the collision test runs.
					if (fHiPosY<(280) && TestAnyCollisionWithPlayer ())
					{
					}
					else if (fHiPosY<(220))
					{
						// Rebases x at landing so the ground slide starts here; bFallEnding keeps
						// the ground block from also running this frame.
						m_enemy.FixInitialPosX ();
						bFallEnding = true;
						Action (ENEMY_ACTION.EA_GROUND);
						
						if (eng.m_NetBehavior != NetworkBehavior.NetworkOff)
						{
							eng.m_NetInterface.SentFixPosX (m_enemy.GetID(), m_enemy.GetInitialPosX (), m_fDeltaSpeedX);
						}
					}
					
					break;
			}
		}
		else
		{
			switch (m_action)
			{
				case ENEMY_ACTION.EA_NONE :
					break;
				
				case ENEMY_ACTION.EA_IDLE :
					break;
				
				case ENEMY_ACTION.EA_ROOF_IDLE :
					break;
				
				case ENEMY_ACTION.EA_WATCH :
					if (!bClient)
					{
						m_enemy.ChangeInitialPosition ();
						Action (ENEMY_ACTION.EA_IDLE);
					}
					break;
					
				case ENEMY_ACTION.EA_ROOF_WATCH :
					if (!bClient)
					{
						m_enemy.ChangeInitialPosition ();
						Action (ENEMY_ACTION.EA_ROOF_IDLE);
					}
					break;
				
				case ENEMY_ACTION.EA_JUMP :		
				case ENEMY_ACTION.EA_ROOF_JUMP :
					
					if (!bClient)
					{
						m_enemy.FixInitialPosX ();
						
						// Aims at 100 past the player, clamped so the fall speed fTrainSpeed plus
						// delta stays at or below 100: player at 200 and enemy at 500 give -200,
						// raised to -100.
						m_fDeltaSpeedX = Mathf.Clamp (m_fPlayerPosX - m_enemy.GetX() + 100, -100,-fTrainSpeed+100);
						if (eng.m_NetBehavior != NetworkBehavior.NetworkOff)
						{
							eng.m_NetInterface.SentFixPosX (m_enemy.GetID(), m_enemy.GetInitialPosX (), m_fDeltaSpeedX);
						}

						Action (ENEMY_ACTION.EA_FALL);
						
					}
					break;
				
				case ENEMY_ACTION.EA_FALL :					
					break;
				
				case ENEMY_ACTION.EA_GROUND :					
					break;
					
				// Runs once the Hit animation has finished.
				case ENEMY_ACTION.EA_HIT :
					m_enemy.Disappear (true);
					break;					
			}
		}
		
		// Updates de position en x, y et scale
		if (m_action == ENEMY_ACTION.EA_GROUND && !m_enemy.IsDead() && !bFallEnding)
		{
			fScale = SCALE_AT_END;
			bTransformUpdate = true;

			m_enemy.SetScale (SCALE_AT_END);

			fPosX = (-m_fPlayerSpeed)*fRoundTime;
			m_enemy.SetPosX (fPosX);

			if (!TestAnyCollisionWithPlayer ())
			{
				if (fPosX < (-Tools.GetSuperCameraScreenWidth ()))
				{
					m_enemy.Disappear (true);  
					Action (ENEMY_ACTION.EA_NONE);
				}
			}
		}
		
		// S'il fallait actu
		if (bTransformUpdate && eng.m_NetBehavior == NetworkBehavior.Server)
		{
			eng.m_NetInterface.SendTransformChange (m_enemy.GetID(), fPosX, fPosY, fScale);
		}
	}	
	
	/// <summary>
	/// Applies the base and delta sent with SentFixPosX.
	/// </summary>
	public void SetFixPosX (float fX, float fDeltaSpeedX)
	{
		m_enemy.FixInitialPosX (fX);
		m_fDeltaSpeedX = fDeltaSpeedX;
	}
	
	/// <summary>
	/// A zero Y is skipped, so ground updates, which send 0, keep the current height.
	/// </summary>
	public void SendTransformChange (float fPosX, float fPosY, float fScale)
	{
		if (fPosY != 0)
			m_enemy.SetPosY (fPosY);
		
		m_enemy.SetPosX (fPosX);
		
		m_enemy.SetScale (fScale);
	}
	
	public void EnemyDisappear ()
	{
		m_enemy.Disappear (true);
	}

	public override void UpdateActions ()
	{
		UpdateActions (false);
	}
	
	/// <summary>
	/// For an attacker, also shows the hit cursor while the pointer is over this enemy.
	/// </summary>
	public void UpdateActions (bool bClient)
	{
		if (!m_enemy.IsVisible())
		{
			return;
		}
		
		UpdateBasicActions (bClient);
		
		ATT_Engine eng = ATT_Engine.Instance;

		// On test pour l'attaquant
		if (eng.m_attackerCtrl != null && !eng.IsDefender ())
		{
			ATT_Engine.Instance.ShowHitCursor = Contains (Tools.GetMousePosition ());
		}
	}
	
	/// <summary>
	/// Only an enemy that is in EA_NONE and not dead is woken; it takes a window and idles.
	/// </summary>
	public bool WakeUp ()
	{
		if (m_action == ENEMY_ACTION.EA_NONE && !m_enemy.IsDead ())
		{
			m_enemy.WakeUp ();
			Action (!m_enemy.IsInWagonWithoutWindows () 
			        ? ENEMY_ACTION.EA_IDLE
					: ENEMY_ACTION.EA_ROOF_IDLE);
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Hit when both axes are within 100: enemy at x 350 and player at 300 differ by 50. Clients
	/// keep their state after the disappearance.
	/// </summary>
	public bool TestAnyCollisionWithPlayer ()
	{
		float fX = m_enemy.GetX();
		float fY = m_enemy.GetY();
		
		if ( Mathf.Abs (fX - m_fPlayerPosX) < 100 &&
		    Mathf.Abs (fY - m_fPlayerPosY) < 100 )
		{
			if (m_onObstacleCbk != null)
				m_onObstacleCbk (ATT_Obstacle.OBSTACLE_TYPE.OT_COUNT);
			m_enemy.Disappear (true);
			ATT_Engine eng = ATT_Engine.Instance;
			if (eng.m_NetBehavior != NetworkBehavior.Client)// chien de l enfer passe hors criter pour eviter le decalage client server
				Action (ENEMY_ACTION.EA_NONE);
			return true;
		}
		
		return false;
	}

	public bool Action (ENEMY_ACTION action)
	{
		return Action(action, true);
	}

	/// <summary>
	/// Returns false and leaves the state unchanged when the animation refuses. Watch forces only
	/// from idle, fall only from jump, ground only from fall. Changes with bIsMyOwnDecision false
	/// are applied without being rebroadcast.
	/// </summary>
	public bool Action (ENEMY_ACTION action, bool bIsMyOwnDecision)
	{
		if(m_enemy == null)
			return false;

		switch (action)
		{
			// Stop is called without checks, so EA_NONE always succeeds.
			case ENEMY_ACTION.EA_NONE :
				m_enemy.Stop ();
				break;

			case ENEMY_ACTION.EA_IDLE :
				if ( !m_enemy.Idle(true) )
				{
					return false;
				}
			
				break;
				
			case ENEMY_ACTION.EA_ROOF_IDLE :
				if ( !m_enemy.RoofIdle(true) )
				{
					return false;
				}
				
				break;

			case ENEMY_ACTION.EA_WATCH :
				if ( !m_enemy.Watch(m_action == ENEMY_ACTION.EA_IDLE) ) 
				{
					return false;
				}
				break;
					
			case ENEMY_ACTION.EA_ROOF_WATCH :
				if ( !m_enemy.RoofWatch(m_action == ENEMY_ACTION.EA_ROOF_IDLE) ) 
				{
					return false;
				}
				break;

			case ENEMY_ACTION.EA_JUMP :
				
				// Refused while already jumping, falling or grounded, which lets the AI controller
				// pass the turn on.
				if ( m_action == ENEMY_ACTION.EA_JUMP ||
					 m_action == ENEMY_ACTION.EA_FALL ||
					 m_action == ENEMY_ACTION.EA_GROUND 
					|| !m_enemy.Jump(true) )
					
				{
					return false;
				}
				break;
				
			case ENEMY_ACTION.EA_ROOF_JUMP :
				
				if ( m_action == ENEMY_ACTION.EA_ROOF_JUMP ||
				    m_action == ENEMY_ACTION.EA_FALL ||
				    m_action == ENEMY_ACTION.EA_GROUND 
				    || !m_enemy.RoofJump(true) )
					
				{
					return false;
				}
				break;

			case ENEMY_ACTION.EA_FALL :	
				if ( !m_enemy.Fall(m_action == ENEMY_ACTION.EA_JUMP) )
				{
					return false;
				}
				break;
				
			case ENEMY_ACTION.EA_GROUND :	
				if ( !m_enemy.Ground(m_action == ENEMY_ACTION.EA_FALL) )
				{
					return false;
				}
				break;
				
			case ENEMY_ACTION.EA_HIT :	
				if ( !m_enemy.Hit() )
				{
					return false;
				}
				break;
		}

		if (m_action != action && bIsMyOwnDecision)
		{
			SendNetworkAction (action, bIsMyOwnDecision);	
		}

		m_action = action;

		m_fActionStartTime = Time.time;
		
		return true;
	}

	/// <summary>
	/// Being watched at the moment of the kill sets the flag, and it stays set afterwards.
	/// </summary>
	public bool IsKillInWindow ()
	{
		UnityEngine.Debug.Log ("#### IsKillInWindow : " + m_action);
		if (m_action == ENEMY_ACTION.EA_ROOF_WATCH || m_action == ENEMY_ACTION.EA_WATCH)
		{
			m_enemy.bKillInWindow = true;
		}

		return m_enemy.bKillInWindow;
	}

	public void SendNetworkAction (ENEMY_ACTION action, bool bIsMyOwnDecision)
	{
		ATT_Engine eng = ATT_Engine.Instance;
		// Envoi à tous les clients une notification 
		if (bIsMyOwnDecision && eng.m_NetBehavior == NetworkBehavior.Server)
		{
			eng.m_NetInterface.SetNetworkEnemyAction (m_enemy.GetID(), (int) action);
		}
	}
	
	public void SetObstacleDelegate (ATT_Engine.ObstacleDelegate cbk)
	{
		m_onObstacleCbk = cbk;
	}
	
	public bool CanJump ()
	{
		if (m_enemy.IsVisible())
		{
			if (m_action == ENEMY_ACTION.EA_IDLE
			    || m_action == ENEMY_ACTION.EA_ROOF_IDLE
			    || m_action == ENEMY_ACTION.EA_WATCH
			    || m_action == ENEMY_ACTION.EA_ROOF_WATCH)
			{
				return true;
			}
		}
		
		return false;
	}
	
	public bool HasJumped ()
	{
		if (m_enemy.IsVisible())
		{
			if (m_action == ENEMY_ACTION.EA_FALL ||
			    m_action == ENEMY_ACTION.EA_GROUND) 
			{
				return true;
			}
		}
		
		return false;
	}

	/// <summary>
	/// The click area is a rectangle centred on the enemy, sized by state and animation frame; none
	/// and idle are never hit. In watch frame 0 the height grows with the ratio, e.g. ratio .25
	/// gives 20 before scaling, frame 1 is full and frame 2 shrinks.
	/// </summary>
	public bool Contains (Vector2 v2Pos)
	{
		float fX = m_enemy.GetX ();
		float fY = m_enemy.GetY ();
		float fScale = m_enemy.GetScale ();

		float fRatio = m_enemy.GetAnimationRatio ();

		int animationIndex = m_enemy.GetAnimationIndex ();

		// Facteur grossissant
		float fBigFax = 1;

		switch (m_action)
		{
			case ENEMY_ACTION.EA_NONE :
			break;
				
			case ENEMY_ACTION.EA_IDLE :
			case ENEMY_ACTION.EA_ROOF_IDLE :
			break;
				
			case ENEMY_ACTION.EA_WATCH :
			case ENEMY_ACTION.EA_ROOF_WATCH :
			switch (animationIndex)
			{
				case 0 :	return ContainsWithRect (v2Pos, fX, fY, 60*fBigFax, fRatio*80*fBigFax, fScale);
				case 1 :	return ContainsWithRect (v2Pos, fX, fY, 60*fBigFax, 80*fBigFax, fScale);
				case 2 :	fRatio = 1f - fRatio;
							return ContainsWithRect (v2Pos, fX, fY, 60*fBigFax, fRatio*80*fBigFax, fScale);
			}
			break;
				
			case ENEMY_ACTION.EA_JUMP :
			case ENEMY_ACTION.EA_ROOF_JUMP :
			switch (animationIndex)
			{
				case 0 :	return ContainsWithRect (v2Pos, fX, fY, 60*fBigFax, fRatio*80*fBigFax, fScale);
				case 1 :	return ContainsWithRect (v2Pos, fX, fY + fRatio*20,	60 + fRatio*40*fBigFax, 80 + fRatio*70*fBigFax, fScale);
			}
			break;
				
			case ENEMY_ACTION.EA_FALL :
			case ENEMY_ACTION.EA_GROUND :
			return ContainsWithRect (v2Pos, fX, fY + 20, 100 * fBigFax, 150 * fBigFax, fScale);
		}
		
		return false;
	}
	
	/// <summary>
	/// x 400, y 300, 60×80 at scale 1.25 becomes 75×100, spanning 362.5–437.5 by 250–350.
	/// </summary>
	public bool ContainsWithRect (Vector2 v2Pos, float fX, float fY, float fWidth, float fHeight, float fScale)
	{
		fWidth *= fScale;
		fHeight *= fScale;
		return (new Rect (fX - fWidth*.5f, fY - fHeight*.5f, fWidth, fHeight).Contains (v2Pos));
	}
	
	/// <summary>
	/// Sent as int by SendNetworkAction, so the numeric order must match on every peer.
	/// </summary>
	public enum ENEMY_ACTION {
		EA_NONE = 0,
		EA_IDLE,
		EA_WATCH,
		EA_JUMP,
		EA_FALL,
		EA_GROUND,
		EA_HIT,
		EA_ROOF_IDLE,
		EA_ROOF_WATCH,
		EA_ROOF_JUMP
	};
};
