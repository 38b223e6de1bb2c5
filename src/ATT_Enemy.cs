/*
 * Places one enemy sprite in a wagon window and moves it by offsets from a stored base position.
 * Init or InitWithPlace turns screen coordinates into centred camera space and takes a window
 * through ChangeInitialPosition or SetInitialPosition, which record the base X/Y and base time
 * that SetPosX and SetPosY build on. The m_bIsFree flags on windows are shared by every enemy in
 * the wagon, so each window taken must later be released by ChangeInitialPosition, ChangeWagon or
 * Disappear. On a server, moves and disappearance are sent through the engine's network interface,
 * and no animation plays once the enemy is dead.
 */
using UnityEngine;
using System;

public class ATT_Enemy : Enemy
{
	// Position précédente dans le wagon, en x et y
	private float m_fWagonPosX;
	private float m_fWagonPosY;

	/// <summary>
	/// Base that SetPosX and SetPosY add their offsets to; SetInitialPosition moves it to a window,
	/// FixInitialPosX/FixInitialPosY move it to the current spot.
	/// </summary>
	private float m_fInitialPosX;
	private float m_fInitialPosY;

	/// <summary>
	/// Time.time when the base was last set, read through GetInitialTime by callers that compute
	/// offsets from elapsed time.
	/// </summary>
	private float m_fInitialTime;

	/// <summary>
	/// Wagon and window currently held; ChangeWagon uses the old wagon number to shift
	/// m_fWagonPosX, so it must be read before being overwritten.
	/// </summary>
	private int m_nInitialNumWagon;
	private int m_nInitialIdxInWagon;

	private ATT_Wagon m_wagon;
	protected ATT_Engine.EnemyDisappearDelegate m_onEnemyDisappearCbk;
	protected ATT_Engine.EnemyJumpDelegate m_onEnemyJumpCbk;

	/// <summary>
	/// Passed unchanged to the disappear callback.
	/// </summary>
	public bool bKillInWindow;

	public ATT_Enemy () {}
	
	/// <summary>
	/// Returns "wagon#window", e.g. wagon 3 and window 1 give "3#1"; the window part is -1 when no
	/// window fits, and the string is empty without a SuperSprite or wagon. With a screen width of
	/// 1024, fPosX 600 becomes local x 88.
	/// </summary>
	public string Init (float fPosX, int nNumWagon, int nIdxInWagon)
	{
		m_nInitialNumWagon = nNumWagon;
		m_nInitialIdxInWagon = nIdxInWagon;
		
		m_wagon = ATT_Engine.Instance.GetWagon(nNumWagon);
		
		m_sprites = GetComponent<SuperSprite>();
		
		if (m_sprites != null && m_wagon != null) {
			m_fInitialPosX = m_fWagonPosX = fPosX - Tools.GetSuperCameraScreenWidth ()*0.5f;
			m_fInitialPosY = m_fWagonPosY = m_wagon.GetY() - Tools.GetSuperCameraScreenHeight ()*0.5f;
			
			Vector3 pos = Vector3.zero;
			pos.x = m_fWagonPosX;
			pos.y = m_fWagonPosY;
			pos.z = 400;
			
			m_sprites.transform.localPosition = pos;
			
			// bInit true keeps a window taken by another enemy taken and sends no network message.
			int returnedWindow = ChangeInitialPosition (true);
			
			return nNumWagon.ToString() + "#" + returnedWindow.ToString();
		}
		
		return string.Empty;
	}

	/// <summary>
	/// Same setup as Init, but takes the given window without checking it is free and without
	/// calling Appear.
	/// </summary>
	public void InitWithPlace (float fPosX, int nNumWagon, int nIdxInWagon)
	{
		m_nInitialNumWagon = nNumWagon;
		m_nInitialIdxInWagon = nIdxInWagon;
		
		m_wagon = ATT_Engine.Instance.GetWagon(nNumWagon);
		
		m_sprites = GetComponent<SuperSprite>();
		
		if (m_sprites != null && m_wagon != null) {
			m_fInitialPosX = m_fWagonPosX = fPosX - Tools.GetSuperCameraScreenWidth ()*0.5f;
			m_fInitialPosY = m_fWagonPosY = m_wagon.GetY() - Tools.GetSuperCameraScreenHeight ()*0.5f;
			
			Vector3 pos = Vector3.zero;
			pos.x = m_fWagonPosX;
			pos.y = m_fWagonPosY;
			pos.z = 400;
			
			m_sprites.transform.localPosition = pos;
			
			SetInitialPosition (nIdxInWagon, true);
		}
	}

	/// <summary>
	/// With m_wagon null, ChangeInitialPosition returns -1 and IsInWagonWithoutWindows returns
	/// false.
	/// </summary>
	public void Destroy ()
	{
		m_wagon = null;
		m_onEnemyDisappearCbk = null;
		m_onEnemyJumpCbk = null;
	}

	public int ChangeInitialPosition ()
	{
		return ChangeInitialPosition (false);
	}

	/// <summary>
	/// Keeps the held window if free; otherwise searches the indices, reordered by the Mix
	/// comparer, for the first free one at or after the held index. With windows 0–4, index 2 taken
	/// and order [0,4,2,1,3], window 4 is chosen. Windows below the held index are never picked, so
	/// -1 comes back when only those are free.
	/// </summary>
	public int ChangeInitialPosition (bool bInit)
	{
		if (m_wagon != null) {
			int nWindowCount = m_wagon.GetWindowCount(); 
			
			ATT_Window initialWindow = m_wagon.GetWindow(m_nInitialIdxInWagon);
			ATT_Window windowToAssignTo = null;
			
			if (initialWindow != null && initialWindow.m_bIsFree)
			{
				SetInitialPosition (m_nInitialIdxInWagon, bInit);
				base.Appear (false);
				return m_nInitialIdxInWagon;
			}
			else if (initialWindow == null)
			{
				base.Disappear (false);
			}
			else if (!bInit)
			{
				// Releases the enemy's own window so that it counts as free again. At Init the
				// enemy holds no window yet, so a taken one is another enemy's and stays taken.
				initialWindow.m_bIsFree = true;
			}

			int [] a_randomWindows = new int[nWindowCount];
			for (int i = 0; i < nWindowCount; ++i)
			{
				a_randomWindows[i] = i;
			}
			
			Array.Sort (a_randomWindows, new Mix ());
			
			for (int i = 0; i < nWindowCount; ++i)
			{
				windowToAssignTo = m_wagon.GetWindow(a_randomWindows[i]); 

				if ((windowToAssignTo != null && windowToAssignTo.m_bIsFree) 
				    && a_randomWindows[i] >= m_nInitialIdxInWagon)
				{
					SetInitialPosition (a_randomWindows[i], bInit);
					base.Appear (false);
					return a_randomWindows[i];
				}
			}
		}
		
		return -1;
	}

	public void WakeUp ()
	{
		ChangeInitialPosition ();
	}
	
	public void SetInitialPosition (int nNumPlacement)
	{
		SetInitialPosition (nNumPlacement, false);
	}
		
	public void SetInitialPosition (int nNumPlacement, bool bInit)
	{
		// Captures the current offset from the old base before the base moves: base 100 and local
		// x 130 give fX 30, so with a new base of 250 SetPosX puts the enemy at 280.
		float fX = GetX() - m_fInitialPosX - Tools.GetSuperCameraScreenWidth()*0.5f;
		
		if (m_wagon != null) {
			ATT_Window window = m_wagon.GetWindow(nNumPlacement); 
			if (window!=null) {
				m_fInitialPosX = m_fWagonPosX + window.m_v2Position.x-8;
				m_fInitialPosY = m_fWagonPosY + window.m_v2Position.y + (IsInWagonWithoutWindows () ? 20 : 22);
				// The window stays taken until one of the releasing methods frees it.
				window.m_bIsFree = false;
			}
			else
				Debug.Log ("Window is null for " + nNumPlacement);
		}
		
		// Stored even when the window is missing, so a later release looks up this index.
		m_nInitialIdxInWagon = nNumPlacement;
		m_fInitialTime = Time.time;

		SetPosX (fX);
		SetPosY (0);
		
		ATT_Engine eng = ATT_Engine.Instance;
		// Clients never send, and neither does a server during Init or ChangeWagon.
		if (eng.m_NetBehavior == NetworkBehavior.Server && !bInit && m_wagon != null)
		{
			eng.m_NetInterface.ChangeEnemyPosition (m_nId, m_wagon.GetNumWagon(), nNumPlacement, true);
		}
	}

	public void SetEnemyDisappearDelegate (ATT_Engine.EnemyDisappearDelegate cbk)
	{
		m_onEnemyDisappearCbk = cbk;
	}	
	
	public void SetEnemyJumpDelegate (ATT_Engine.EnemyJumpDelegate cbk)
	{
		m_onEnemyJumpCbk = cbk;
	}
	
	public void ChangeWagon (int nNumNewWagon, int nNumEmplacement)
	{
		ChangeWagon (nNumNewWagon, nNumEmplacement, true);
	}
	
	/// <summary>
	/// Frees the old window, shifts the wagon origin by the wagon gap (from wagon 2 to 4 adds
	/// 2*WAGON_SIZE_X) and takes the new window; m_fWagonPosY is left as it was. m_wagon must be
	/// set on entry.
	/// </summary>
	public void ChangeWagon (int nNumNewWagon, int nNumEmplacement, bool bSendNetMsg)
	{	
		// The window left behind is free again.
		ATT_Window oldWindow = m_wagon.GetWindow(m_nInitialIdxInWagon);
		if (oldWindow != null)
			oldWindow.m_bIsFree = true;
		// Fetched before SetInitialPosition, so the new window is taken in the new wagon.
		m_wagon = ATT_Engine.Instance.GetWagon(nNumNewWagon);
		m_fWagonPosX += (nNumNewWagon-m_nInitialNumWagon)*ATT_Engine.WAGON_SIZE_X;

		
		// No message from here: ChangeWagon sends its own, when bSendNetMsg asks for it.
		SetInitialPosition (nNumEmplacement, true);
		m_fInitialTime = Time.time;

		
		
		m_nInitialNumWagon = nNumNewWagon;
		
		ATT_Engine eng = ATT_Engine.Instance;
		if (bSendNetMsg && eng.m_NetBehavior == NetworkBehavior.Server)
		{
			eng.m_NetInterface.ChangeEnemyPosition (m_nId, nNumNewWagon, nNumEmplacement, true);
		}
	}

	public bool IsInWagonWithoutWindows ()
	{
		if (m_wagon != null) {
			return m_wagon.IsWagonWithoutWindows();
		}
		else {
			return false;
		}
	}

	/// <summary>
	/// Returns false when there is no sprite or the enemy is dead; unforced, it plays only when no
	/// animation is running, forced it stops the current one first. The other state animations
	/// below follow the same rule.
	/// </summary>
	public bool Idle (bool bForceAnim)
	{
		if (m_sprites != null && !m_bIsDead) {
			if (bForceAnim || !m_sprites.IsAnimating()) {
				if (bForceAnim) 
					m_sprites.StopAnim();
				m_sprites.PlayAnim("Idle");
				return true;
			}
		}
		
		return false;
	}

	public bool RoofIdle (bool bForceAnim)
	{
		if (m_sprites != null && !m_bIsDead) {
			if (bForceAnim || !m_sprites.IsAnimating()) {
				if (bForceAnim) 
					m_sprites.StopAnim();
				m_sprites.PlayAnim("RoofIdle");
				return true;
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Also fires the jump callback, but only when the animation actually starts.
	/// </summary>
	public bool Jump (bool bForceAnim)
	{
		if (m_sprites != null && !m_bIsDead) {
			if (bForceAnim || !m_sprites.IsAnimating()) {
				if (bForceAnim) 
					m_sprites.StopAnim();
				m_sprites.PlayAnim("JumpOut");
				
				if (m_onEnemyJumpCbk != null)
					m_onEnemyJumpCbk();
				return true;
			}
		}
		
		return false;
	}
	
	public bool RoofJump (bool bForceAnim)
	{
		if (m_sprites != null && !m_bIsDead) {
			if (bForceAnim || !m_sprites.IsAnimating()) {
				if (bForceAnim) 
					m_sprites.StopAnim();
				m_sprites.PlayAnim("RoofJump");
				
				if (m_onEnemyJumpCbk != null)
					m_onEnemyJumpCbk();
				
				return true;
			}
		}
		
		return false;
	}
	
	public bool Fall (bool bForceAnim)
	{
		if (m_sprites != null && !m_bIsDead) {
			if (bForceAnim || !m_sprites.IsAnimating()) {
				if (bForceAnim) 
					m_sprites.StopAnim();
				m_sprites.PlayAnim("JumpAttack");
				return true;
			}
		}
		
		return false;
	}
	
	public bool Ground (bool bForceAnim)
	{
		if (m_sprites != null && !m_bIsDead) {
			if (bForceAnim || !m_sprites.IsAnimating()) {
				if (bForceAnim) 
					m_sprites.StopAnim();
				m_sprites.PlayAnim("Ground");
				return true;
			}
		}
		
		return false;
	}

	public bool Watch (bool bForceAnim)
	{
		if (m_sprites != null && !m_bIsDead) {
			if (bForceAnim || !m_sprites.IsAnimating()) {
				if (bForceAnim) 
					m_sprites.StopAnim();
				m_sprites.PlayAnim("Watch");
				return true;
			}
		}
		
		return false;
	}

	public bool RoofWatch (bool bForceAnim)
	{
		if (m_sprites != null && !m_bIsDead) {
			if (bForceAnim || !m_sprites.IsAnimating()) {
				if (bForceAnim) 
					m_sprites.StopAnim();
				m_sprites.PlayAnim("RoofWatch");
				return true;
			}
		}
		
		return false;
	}

	/// <summary>
	/// Marks the enemy dead first, so a second Hit and every later animation call return false.
	/// </summary>
	public bool Hit ()
	{
		if (m_sprites != null && !m_bIsDead) {
			m_bIsDead = true;
			m_sprites.StopAnim();
			m_sprites.PlayAnim("Hit");
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Rebases on the current spot and restarts the base time, so offsets built from elapsed time
	/// start again from zero here.
	/// </summary>
	public void FixInitialPosX ()
	{
		m_fInitialPosX = transform.localPosition.x;
		m_fInitialTime = Time.time;
	}
	
	public void FixInitialPosX (float fX)
	{
		m_fInitialPosX = fX;
		m_fInitialTime = Time.time;
	}
	
	/// <summary>
	/// Unlike the X versions, leaves the base time unchanged.
	/// </summary>
	public void FixInitialPosY ()
	{
		m_fInitialPosY = transform.localPosition.y;
	}

	public float GetInitialTime ()
	{
		return m_fInitialTime;
	}

	public float GetInitialPosY ()
	{
		return m_fInitialPosY;
	}

	public float GetInitialPosX ()
	{
		return m_fInitialPosX;
	}

	public void SetPosX (float fPosX)
	{
		Vector3 pos = transform.localPosition;
		
		pos.x = m_fInitialPosX + fPosX;

		transform.localPosition = pos;
	}

	public void SetPosY (float fPosY)
	{
		Vector3 pos = transform.localPosition;
		
		pos.y = m_fInitialPosY + fPosY;

		transform.localPosition = pos;
	}

	public void SetPosZ (float fPosZ)
	{
		Vector3 pos = transform.localPosition;
		
		pos.z = fPosZ;

		transform.localPosition = pos;
	}
	
	public void SetScale (float fScale)
	{
		Vector3 scale = transform.localScale;
		scale.x = fScale;
		scale.y = fScale;

		transform.localScale = scale;
	}

	/// <summary>
	/// Converts centred local x back to screen space: local -112 with width 1024 gives 400.
	/// </summary>
	public override float GetX ()
	{
		return transform.localPosition.x + Tools.GetSuperCameraScreenWidth()*0.5f;
	}

	public override float GetY ()
	{
		return transform.localPosition.y + Tools.GetSuperCameraScreenHeight()*0.5f;
	}

	public void UpdatePos()
	{
		Vector3 pos = transform.localPosition;
		pos.x = m_fInitialPosX + GetX();
		pos.y = m_fInitialPosY + GetY();
		transform.localPosition = pos;
	}

	/// <summary>
	/// A client stops after the base call; offline or on a server, the enemy is marked dead, its
	/// window released and the callback fired with bKillInWindow.
	/// </summary>
	public override void Disappear (bool bRecursive)
	{
		base.Disappear (bRecursive);
		
		ATT_Engine eng = ATT_Engine.Instance;
		if (eng.m_NetBehavior == NetworkBehavior.Server)
		{
			eng.m_NetInterface.EnemyDisappear (GetID ());
		}
		else if (eng.m_NetBehavior == NetworkBehavior.Client)
		{
			return;
		}

		m_bIsDead = true;

		ATT_Window window = m_wagon.GetWindow(m_nInitialIdxInWagon); 
		if ( window != null ) {
			window.m_bIsFree = true;
		}

		UnityEngine.Debug.Log ("### Disappear : " + (m_onEnemyDisappearCbk != null) + " ## " + bKillInWindow); 

		if (m_onEnemyDisappearCbk != null)
			m_onEnemyDisappearCbk (bKillInWindow);
				
	}

	public void SetId(int nId)
	{
		m_nId = nId;
	}
}
