/*
 * Models one battle unit as a PackedSprite with colliders, a selection marker and a row of life
 * squares. Each frame the owner calls Update, which moves the sprite toward m_TargetPosition by a
 * capped step, lets the BattleField adjust or reject the move, and picks a run, brake or stand
 * animation. SetTargetPosition clamps goals to the Regiment bounds. On river maps,
 * ComputeIntermediateTarget can swap in a bridge point. Hit lowers life, reports it from the
 * server and redraws the squares.
 */
using System;
using UnityEngine;

/// <summary>
/// Life counter with one sprite square per life point. Destroy nulls the array, so a second call
/// does nothing.
/// </summary>
public class LifeInfo
{
	public int 			nLifeMax;
	public int 			nLife ;
	public PackedSprite[]	PSArray;

	public void Destroy()
	{
		if(PSArray != null) {
			for(int i = 0 ; i < PSArray.Length ; ++i) {
				if(PSArray[i] != null) {
					UnityEngine.Object.Destroy(PSArray[i].gameObject);
					PSArray[i] = null;
				}
			}
			PSArray = null;		
		}
	}
}

public class Units
{
	public PackedSprite		m_unit;
	public PackedSprite		m_PsSelection;	
	public Vector2			m_TargetPosition;
	public Vector2			m_AbsoluteTargetPosition;
	private	Battle			m_Battle;

	public bool				m_bCanMoveWhenFire;
	public BATTLE_SIDE		m_Bs;
	/// <summary>
	/// Bits 1 and 2 allow the horizontal run or charge, bit 4 allows RunUp and bit 8 allows
	/// RunDown, as tested in GetMoveAnim.
	/// </summary>
	public int				m_AnimAvailableMask;
	public bool				m_bIsAvoidOption;

	public bool				m_bIsCharge = false;
	public bool				m_bBrake = false;
	public bool				m_bBrakeAvailable;
	/// <summary>
	/// 0 when not blocked. Otherwise it holds the mask from ComputeBlockMask, and single-direction
	/// values make Update slide that way.
	/// </summary>
	public int				m_nBlockDirection;	
	public bool				m_bCanTurnBack = true;
	public GameObject		m_TgtCube;
	public BoxCollider		m_ColliderBox;
	public BoxCollider		m_HitColliderBox;
	public Vector2			m_OffsetVector;
	public Vector2			m_LastMove;

	// Unit lifeinfo
	private LifeInfo		m_Lifeinfo;
	public float			m_Scale = 1.0f;

	/// <summary>
	/// Anim_Count means nothing has played yet, so the first PlayAnim call always reaches the
	/// sprite.
	/// </summary>
	public UNIT_ANIM		m_LastAnim = UNIT_ANIM.Anim_Count;

	public Units(PackedSprite AssetPS, GameObject parent, BATTLE_SIDE bs, Battle battle)
	{
		m_Battle = battle;

		GameSingleton	gameSing = GameSingleton.Instance;
		m_unit = gameSing.InstantiatePackedSprite(AssetPS);
		m_ColliderBox = m_unit.GetComponent<BoxCollider>();
		// Both colliders are disabled here; this class reads only their size and center.
		if(m_ColliderBox != null) {
			m_ColliderBox.enabled = false;
		}
		// HitCollisionRect
		Transform HitT = m_unit.transform.Find("HitCollision");
		if(HitT != null) {
			m_HitColliderBox = HitT.gameObject.GetComponentInChildren<BoxCollider>();	
			if(m_HitColliderBox != null) {
				m_HitColliderBox.enabled = false;
			}
		}

		// Init PackedSprite selection
		InitPsSelection();

		m_Scale = GameSingleton.Instance.gameConfig.BattleScale;
		m_Bs = bs;

		Vector3 scale = m_unit.transform.localScale;
		m_unit.transform.parent = parent.transform;
		m_unit.transform.localPosition = Vector3.zero;
		Vector3 scaleUnit = scale * m_Scale;
		// The prefab scale is multiplied by the battle scale, and right-side units get a negative
		// x scale, which mirrors them.
		if(m_Bs == BATTLE_SIDE.BS_Right) {
			scaleUnit.x = -scaleUnit.x;
		}
		m_unit.transform.localScale = scaleUnit;

		m_bCanMoveWhenFire = true;
		m_AnimAvailableMask = (1<<0)|(1<<1)|(1<<2)|(1 <<3);
		PlayAnim(UNIT_ANIM.Anim_StandLeft);
		m_bIsAvoidOption = true;
		m_nBlockDirection = 0;

		InitLifeInfo(4);

		SetSelected(false);
	}

	public void InitPsSelection()
	{		
		m_PsSelection = null; 
		PackedSprite[] pspArray = m_unit.gameObject.GetComponentsInChildren<PackedSprite>();
		foreach(PackedSprite psp in pspArray)
		{
			if(psp.name == "Selection") {
				m_PsSelection = psp;
				break;
			}
		}	
	}

	public void Destroy() {		
		Destroy(true);
	}

	/// <summary>
	/// The selection marker and life squares are removed first. The frame delegate is cleared
	/// before the sprite reference is dropped. Passing false keeps the sprite's game object.
	/// </summary>
	public void Destroy(bool DestroyUnitPs)
	{
		SetDeathUnit();	
		if(m_unit != null) {
			m_unit.SetAnimFrameDelegate(null);
			if(DestroyUnitPs) {
                GameSingleton.Instance.DestroyNetworkObject(m_unit.gameObject);
			}
			m_unit = null;
		}
		m_ColliderBox = null;
		m_HitColliderBox = null;
	}

	public void SetDeathUnit() 
	{
		// Destroy selection
		if(m_PsSelection != null) {
			UnityEngine.Object.Destroy(m_PsSelection.gameObject);
			m_PsSelection = null;
		}

		m_Lifeinfo.Destroy();
	}

	public void PlayAnim(UNIT_ANIM animId)
	{
		UNIT_ANIM animPlay = CheckAnim(animId);
		// The animation is replayed only when it changes, so calling this every frame does not
		// restart it. In online games the change is also sent through m_NetLvlLoad.
		if(m_LastAnim != animPlay) {
			m_LastAnim = animPlay;
			m_unit.PlayAnim( (int)animPlay);	
			GameSingleton gameSing = GameSingleton.Instance;
			if(gameSing.m_bIsOnlineGame) {	
				gameSing.m_NetLvlLoad.PlayPsAnim(m_unit.gameObject,(int)animPlay);
			}
		}		
	}

	public UNIT_ANIM CheckAnim(UNIT_ANIM animId)
	{
		return animId;
	}

	public UNIT_ANIM GetMoveAnim(Vector2 vMove)
	{
		// A fire-range animation that is still playing wins over movement. Otherwise the larger
		// axis is tried first: with all bits set, (3,-1) gives RunRight, or Charge while charging,
		// and (1,-3) gives RunDown. If no allowed animation fits, StandLeft is returned.
		if((m_LastAnim >= UNIT_ANIM.Anim_Fire && m_LastAnim <= UNIT_ANIM.Anim_RunFight) && m_unit.IsAnimating()) {
			return m_LastAnim;
		}
		if(Mathf.Abs(vMove.x) > Mathf.Abs(vMove.y)) {
            if ((m_AnimAvailableMask & 1) != 0 || (m_AnimAvailableMask & 2) != 0)
			{
				return (m_bIsCharge)?UNIT_ANIM.Anim_Charge:UNIT_ANIM.Anim_RunRight;
			}
			if(vMove.y < 0 && (m_AnimAvailableMask & 8) != 0) {
				return UNIT_ANIM.Anim_RunDown;
			}
			if(vMove.y > 0 && (m_AnimAvailableMask & 4) != 0) {
				return UNIT_ANIM.Anim_RunUp;
			}
		} else {
			if(vMove.y < 0 && (m_AnimAvailableMask & 8) != 0) {
				return UNIT_ANIM.Anim_RunDown;
			}
			if(vMove.y > 0 && (m_AnimAvailableMask & 4) != 0) {
				return UNIT_ANIM.Anim_RunUp;
			}

            if ((m_AnimAvailableMask & 1) != 0 || (m_AnimAvailableMask & 2) != 0)
			{
				return (m_bIsCharge)?UNIT_ANIM.Anim_Charge:UNIT_ANIM.Anim_RunRight;
			}
		}
		return UNIT_ANIM.Anim_StandLeft;		
	}

	public bool CanMove()
	{
		// A unit that cannot move while firing is held only while its last animation is Fire or
		// RunFight.
		return m_bCanMoveWhenFire || ((m_LastAnim != UNIT_ANIM.Anim_Fire) && (m_LastAnim != UNIT_ANIM.Anim_RunFight));
	}
	
	// Compute absolute Rectangle, size is the same with collider 
	public Rect GetRect(bool bMoveRect)
	{
		// The position is the parent local position plus the sprite local position plus a scaled
		// offset. In the collider branch the size is the raw collider size; in the sprite branch
		// the size is scaled and y starts at the sprite's bottom edge.
		Rect uRect = new Rect(0, 0, 0, 0);
		Vector3 PosRootUnit = m_unit.transform.parent.localPosition;

		// If exists collider, occult (left, right) border.
		if(m_ColliderBox != null && bMoveRect) {
			// Collider in local
			uRect.width = m_ColliderBox.size.x;
			uRect.height = m_ColliderBox.size.y;
			uRect.x = PosRootUnit.x + m_unit.transform.localPosition.x + m_ColliderBox.center.x*m_Scale - uRect.width/2*m_Scale;
			uRect.y = PosRootUnit.y + m_unit.transform.localPosition.y + m_ColliderBox.center.y*m_Scale - uRect.height/2*m_Scale;
			return uRect;
		} else {
			uRect.width = m_unit.width*m_Scale;
			uRect.height = m_unit.height*m_Scale;
			uRect.x = PosRootUnit.x + m_unit.transform.localPosition.x + m_unit.TopLeft.x*m_Scale;
			uRect.y = PosRootUnit.y + m_unit.transform.localPosition.y + m_unit.BottomRight.y*m_Scale;
		}
		return uRect;
	}

	public Rect GetHitRect()
	{
		// If exists collider, occult (left, right) border.
		if(m_HitColliderBox != null) {
			Vector3 PosRootUnit = m_unit.transform.parent.localPosition + m_unit.transform.localPosition;
			// The rectangle starts at the bottom-left: x comes from the top-left hit corner and y
			// from the bottom-right one, each scaled by m_Scale.
			Vector2 vHitTopLeft = GetHitTopLeft();
			Vector2 vHitBottomRight = GetHitBottomRight();
			Rect uRect = new Rect(0, 0, 0, 0);
			uRect.width = vHitBottomRight.x - vHitTopLeft.x;
			uRect.height = vHitTopLeft.y - vHitBottomRight.y; 
			uRect.x = PosRootUnit.x + vHitTopLeft.x * m_Scale;
			uRect.y = PosRootUnit.y + vHitBottomRight.y * m_Scale;
			return uRect;
		}

		return GetRect(false);
	}

	public Vector2 GetPosFromRect(Rect uRect, bool bMoveRect)
	{
		// Inverse of GetRect for the same bMoveRect. It removes the offset GetRect added and
		// returns the parent-plus-sprite position; Update subtracts the parent position to get a
		// local position.
		Vector2 vPos = new Vector2();		
		if(m_ColliderBox != null && bMoveRect) {
			vPos.x = uRect.x - m_ColliderBox.center.x*m_Scale + uRect.width/2*m_Scale;
			vPos.y = uRect.y - m_ColliderBox.center.y*m_Scale + uRect.height/2*m_Scale;
			return vPos;
		} else {
			vPos.x = uRect.x - m_unit.TopLeft.x*m_Scale;
			vPos.y = uRect.y - m_unit.BottomRight.y*m_Scale;
		}
		return vPos;
	}

	public Vector2	GetPosFromRect(Rect uRect)
	{
		return GetPosFromRect(uRect, true);
	}

	public bool	IsArrive()
	{
		// Also true when the unit cannot move, so a unit held by firing counts as arrived.
		return (((Vector2)m_unit.transform.localPosition == m_TargetPosition)||(!CanMove()));
	}

	// Return if unit is alive, by ref nBridgeId, bIsDead. 
	public bool Update(float fDistance, BattleField map, ref bool bIsDead, ref int nBridgeId)
	{	
		bIsDead = false;

		bool bMoveWithoutRoot = BattleSingleton.Instance.IsMoveWithoutRoot();
		if(bMoveWithoutRoot) {
			// Compute intermediate objective
			ComputeIntermediateTarget(map,ref nBridgeId);
		}

		bool    bIsMovable = ((!m_bBrake)&&((Vector2)m_unit.transform.localPosition != m_TargetPosition)&&CanMove());
		// Jeu, Compute movable from Unit to Origine
		if(bMoveWithoutRoot && (!m_bBrake) && (!bIsMovable)) {
			// Once the bridge point is reached, the working target falls back to the absolute
			// target so the unit carries on to its goal.
			if(m_TargetPosition != m_AbsoluteTargetPosition) {
				m_TargetPosition = m_AbsoluteTargetPosition;
				bIsMovable = CanMove ();
			}
		}
		// compute direction;
		Vector2 AbsoluteMove = m_TargetPosition - (Vector2)m_unit.transform.localPosition;
		m_LastMove = Vector2.zero;
		if(bIsMovable) {
			Vector2 vParentOriginal = (Vector2) m_unit.transform.parent.localPosition;				
			Rect UnitRect = GetRect(true);
			// The step is capped at fDistance: a move of (6,8) with fDistance 5 becomes (3,4).
			if(AbsoluteMove.magnitude>fDistance) {
				AbsoluteMove.Normalize();
				AbsoluteMove *= fDistance;								
			}
			Vector2 vTargetPos = (Vector2)m_unit.transform.localPosition + AbsoluteMove;

			// Compute rect position in global space
			UnitRect.x += AbsoluteMove.x;
			UnitRect.y += AbsoluteMove.y;			
			int nLastBridgeId = -1;
			// RectMoveTo can adjust UnitRect in place. The Block and OnUnsafeBridge cases rebuild
			// the position from the adjusted rect.
			MapReactor mapReactor = map.RectMoveTo(ref UnitRect, ref nLastBridgeId);
			Vector2 vMove = Vector2.zero;
			switch(mapReactor) {
			case MapReactor.MapR_Block :
				{
					vTargetPos = GetPosFromRect(UnitRect) - vParentOriginal;		
					vMove = vTargetPos - (Vector2)m_unit.transform.localPosition; 
					SetLocalPosition(vTargetPos);
					m_TargetPosition = vTargetPos;
					// On the first blocked frame the unit stops where the map put it. With
					// avoidance on, it then asks for a slide mask. Later blocked frames move a
					// full fDistance along that direction. A mask that is not a single direction
					// gives no move.
					if(m_nBlockDirection == 0) {
						PlayAnim(GetMoveAnim(vMove));	
						if(m_bIsAvoidOption) {
							m_nBlockDirection = map.ComputeBlockMask(GetRect(true), AbsoluteMove, nLastBridgeId);
						}
						break;
					}
					AbsoluteMove = Vector2.zero;
					switch(m_nBlockDirection) {
					case (int)(BITMASK.BM_Left) :	AbsoluteMove.x = -fDistance; break;
					case (int)(BITMASK.BM_Right) :	AbsoluteMove.x = fDistance; break;
					case (int)(BITMASK.BM_Up) :		AbsoluteMove.y = fDistance; break;
					case (int)(BITMASK.BM_Down) :	AbsoluteMove.y = -fDistance; break;
					}
					m_TargetPosition = (Vector2)m_unit.transform.localPosition + AbsoluteMove;
					SetLocalPosition(m_TargetPosition);
					PlayAnim(GetMoveAnim(AbsoluteMove));									
				} break;
			case MapReactor.MapR_Normal :
				m_nBlockDirection = 0;
				vMove = vTargetPos - (Vector2)m_unit.transform.localPosition;
				SetLocalPosition(vTargetPos);
				PlayAnim(GetMoveAnim(vMove));	
				break;
			case MapReactor.MapR_OnBridge :
				goto case MapReactor.MapR_Normal;
			case MapReactor.MapR_OnUnsafeBridge :					
				vTargetPos = GetPosFromRect(UnitRect) - vParentOriginal;
				goto case MapReactor.MapR_Normal;
			// Returns before m_LastMove is set, so it stays zero.
			case MapReactor.MapR_Dead :
				bIsDead = true;
				return false;
   			case MapReactor.MapR_Count :					
				break;
			}
			// This is the intended or slide step, and it can differ from how far the map let the
			// sprite move.
			m_LastMove = AbsoluteMove;
			return true;
		}
		else if (m_bBrake) {
			// When brake
			if(((m_LastAnim < UNIT_ANIM.Anim_Fire)||(m_LastAnim > UNIT_ANIM.Anim_RunFight))||(!m_unit.IsAnimating())) {
				PlayAnim(UNIT_ANIM.Anim_Brake);
			}
		}
		else {
			// When idle, run animations fall back to standing, as do finished animations from
			// Anim_Fire onward.
			if((m_LastAnim >= UNIT_ANIM.Anim_RunRight)&&(m_LastAnim <= UNIT_ANIM.Anim_RunDown)) {
				PlayAnim(UNIT_ANIM.Anim_StandLeft);					
			} 
			if(m_LastAnim >= UNIT_ANIM.Anim_Fire)  { 
				if(!m_unit.IsAnimating()) {
					PlayAnim(UNIT_ANIM.Anim_StandLeft);									
				}
			}
		}

		return false;			
	}

	public bool IsSelected(Vector2 vPos)
	{
		Rect uRect = GetRect(false);
		return (vPos.x >=uRect.x)&&(vPos.x <= uRect.x+uRect.width)&&(vPos.y>=uRect.y)&&(vPos.y <= uRect.y+uRect.height);
	}

	public void SetLocalPosition(Vector2 vPos)
	{
		// z is 500 + (local y + parent world y + BottomRight.y)/2. For example, y 40, parent 0 and
		// bottom -20 give 510, so depth follows vertical position.
		m_unit.transform.localPosition = new Vector3(vPos.x, vPos.y 
			, 500 + (vPos.y +m_unit.transform.parent.position.y +m_unit.BottomRight.y )/2);
	}

	public void InitLifeInfo(int nLifeMax)
	{
		BattleAssetHolder AssetHolder = BattleSingleton.Instance.AssetHolder;
		m_Lifeinfo = new LifeInfo();
		m_Lifeinfo.nLife = nLifeMax;
		m_Lifeinfo.nLifeMax = nLifeMax;
		float xInit = 0; 
		float yInit = 24 ;
		m_Lifeinfo.PSArray = new PackedSprite[m_Lifeinfo.nLifeMax];
		for(int i = 0 ; i < m_Lifeinfo.nLifeMax ; ++i) {			
			m_Lifeinfo.PSArray[i] = UnityEngine.Object.Instantiate(AssetHolder.LifeSquare ) as PackedSprite;	
			Vector3 scale = m_Lifeinfo.PSArray[i].transform.localScale ;
			m_Lifeinfo.PSArray[i].transform.parent = m_unit.transform ;
			m_Lifeinfo.PSArray[i].transform.localScale = scale;			
			// Squares are 8 apart and centred on x 0. With 4 lives they sit at -12, -4, 4 and 12,
			// all 24 above the origin.
			xInit = (-(m_Lifeinfo.nLifeMax-1)/2.0f + i ) * 8 ;
			m_Lifeinfo.PSArray[i].transform.localPosition = 
				new Vector3(xInit,yInit,-m_unit.height);
		}
	}

	public bool		Hit(int nHit)
	{		
		m_Lifeinfo.nLife -= nHit;	
		// Hit
		if(m_Battle.m_NetBehavior == NetworkBehavior.Server) {
			NetworkViewID vId = m_unit.GetComponent<NetworkView>().viewID;
			m_Battle.m_NetInterface.HitUnit(vId, m_Lifeinfo.nLife);
		}

		// At zero or less every square is hidden and true is returned. Otherwise square i shows
		// frame 0 while i is below life and frame 1 after that, so life 3 of 4 gives 0,0,0,1.
		if(m_Lifeinfo.nLife <= 0) {
			for(int i = 0 ; i < m_Lifeinfo.nLifeMax;++i) {
				m_Lifeinfo.PSArray[i].gameObject.SetActiveRecursively(false);
			}			
			return true;
		} else {
			for(int i = 0 ; i < m_Lifeinfo.nLifeMax; ++i) {
				m_Lifeinfo.PSArray[i].PlayAnim((i<m_Lifeinfo.nLife)?0:1);
			}
		}
		return false;
	}

	public void SetClientTargetted(bool bIsSelect)
	{
		if(m_Battle != null) {
			NetworkViewID vId = m_unit.GetComponent<NetworkView>().viewID;
			m_Battle.m_NetInterface.SetUnitTargeted(vId, bIsSelect);
		}
	}

	public void SetClientSelected(bool bIsSelect)
	{
		if(m_Battle != null) {
			NetworkViewID vId = m_unit.GetComponent<NetworkView>().viewID;
			m_Battle.m_NetInterface.SetUnitSelected(vId, bIsSelect);
		}
	}

	public void SetSelected(bool bIsSelect)
	{
		if(m_PsSelection != null) {
			// Script work.
			m_PsSelection.gameObject.SetActiveRecursively(bIsSelect);		
		}
	}

	public void SetTargetted(bool bIsTarget)
	{
		// Targeting reuses the selection marker tinted red, and the tint is applied whether
		// showing or hiding it.
		if(m_PsSelection != null) {
			// Script work.
			m_PsSelection.SetColor(Color.red );
			m_PsSelection.gameObject.SetActiveRecursively(bIsTarget);		
		}
	}

	public float GetPosX() {
		return m_unit.gameObject.transform.localPosition.x + m_unit.transform.parent.transform.localPosition.x;
	}

	public float GetPosY() {
		return m_unit.gameObject.transform.localPosition.y + m_unit.transform.parent.transform.localPosition.y;
	}

	public Vector2 GetHitTopLeft() {
		// The combined x scale multiplies only the collider center x, so mirroring flips the
		// center while size and y stay in collider units. Without a hit collider, the sprite
		// corners are used.
		float scale = m_unit.transform.localScale.x * m_unit.transform.parent.localScale.x;
		if(m_HitColliderBox != null) {
			return new Vector2(scale*m_HitColliderBox.center.x -m_HitColliderBox.size.x/2, m_HitColliderBox.center.y+m_HitColliderBox.size.y/2);
		}
		return (Vector2)m_unit.TopLeft;
	}
		
	public Vector2 GetHitBottomRight() {
		float scale = m_unit.transform.localScale.x * m_unit.transform.parent.localScale.x;
		if(m_HitColliderBox != null) {
			return new Vector2(scale*m_HitColliderBox.center.x +m_HitColliderBox.size.x/2, m_HitColliderBox.center.y-m_HitColliderBox.size.y/2);
		}
		return (Vector2)m_unit.BottomRight;		
	}

	public void SetTargetPosition(Vector2 vPos, bool bLegPosition) {
		// A leg position is converted to the sprite origin. The result is clamped and then stored
		// as both the working and the absolute target.
		if(bLegPosition) {
			vPos.y -= m_unit.BottomRight.y;	
		}

		float MinHeightPose = Regiment.GetUnitMinY();
		float MaxHeightPose = Regiment.GetUnitMaxY();
		float MinWidthPose = Regiment.GetUnitMinX();	
		float MaxWidthPose = Regiment.GetUnitMaxX();

		// y is too high.
		if(vPos.y > MaxHeightPose) {
			vPos.y = MaxHeightPose;
		}
		// y is too low.
		if(vPos.y < MinHeightPose) {
			vPos.y = MinHeightPose;
		}
		if(vPos.x > MaxWidthPose) {
			vPos.x = MaxWidthPose;
		} 
		// Gauche
		if(vPos.x < MinWidthPose) {
			vPos.x = MinWidthPose;
		}	
		m_TargetPosition = vPos; 
		m_AbsoluteTargetPosition = vPos;
	}

	public float GetUnitLegY() {
		return m_unit.gameObject.transform.localPosition.y + m_unit.BottomRight.y;
	}

	// Return should change target.
	public bool ComputeIntermediateTarget(BattleField map, ref int nBridgeId) 
	{
		// Acts only on river maps while IsArrive is false. The river sides of the unit's feet and
		// of the absolute target go to ComputeBridgeTarget, which can replace ObjectivePos with a
		// crossing point.
		if(map.IsaRiver() && !IsArrive()) {
			// Compute relative.
			float ypos = GetUnitLegY();
			float xpos = m_unit.gameObject.transform.localPosition.x;
			Vector2 CurrentPos = new Vector2(xpos, ypos);
			SideInfo rivSide = map.GetRiverSide(CurrentPos);
			Vector2 ObjectivePos = m_AbsoluteTargetPosition;
			SideInfo objSide = map.GetRiverSide(ObjectivePos);
			float fTargetYThickness = -1.0f;

			// Check intermediate target
			map.ComputeBridgeTarget(ref rivSide, objSide, CurrentPos, ref ObjectivePos, ref fTargetYThickness, nBridgeId,
			                        m_bCanTurnBack?BATTLE_SIDE.BS_Neutral:m_Bs);
			// A changed objective records the bridge id, converts the feet position back to a
			// sprite origin and adds m_OffsetVector.y. With a bridge thickness, the offset is
			// limited to (thickness-1)/2 and keeps its sign: thickness 21 and offset -14 give -10.
			if(ObjectivePos != m_TargetPosition) {				
				nBridgeId = rivSide.nBridgeId;
				ObjectivePos.y -= m_unit.BottomRight.y;
				float fOffsetVector = m_OffsetVector.y;

				if(fTargetYThickness != -1.0f) {
					fOffsetVector = Mathf.Min(Mathf.Abs((fTargetYThickness-1.0f)/2), Mathf.Abs(m_OffsetVector.y));
					if(m_OffsetVector.y <0) {
						fOffsetVector = -fOffsetVector;	
					}
				}
				ObjectivePos.y += fOffsetVector;
				m_TargetPosition = ObjectivePos;
				return true;
			}
		}
		return false;
	}
}
