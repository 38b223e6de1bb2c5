/*
 * Drives one army's regiments for a battle: subclasses override Update each frame, and the shared
 * helpers turn a target rectangle into a direction bitmask, test whether any unit of one regiment
 * lines up with another regiment's hit rectangles, and work out the nearest firing spot. Direction
 * bits match the keyboard mapping: 1 is +x, 2 is -x, 4 is +y, 8 is -y, and 16 is an extra flag
 * raised for cavalry. Strategy state lives in m_RegStratInfos, one record per unit type indexed by
 * (int)UNIT_TYPE. A subclass must fill that array before UpdateRetreat, UpdateMove or
 * UpdateForTypeWithoutMoveRoot are called, and Destroy clears it again.
 */
using UnityEngine;
using System.Xml.Serialization;
using System.Linq;

public class BattleController
{
	/// <summary>
	/// The AI subclass sets this to false in its constructor.
	/// </summary>
	public bool m_bIsSelectionShow = true;
	private const int CANNONBALL_SIZE = 8;
	/// <summary>
	/// The base class never allocates this array, and Destroy sets it to null, so the update
	/// helpers only work between a subclass filling it and Destroy.
	/// </summary>
	protected RegStrategieInfo[] m_RegStratInfos;
	/// <summary>
	/// Read by the AI's Surrounded check; when it is false, that check never reports a retreat.
	/// </summary>
	protected bool m_bAllowRetreat = true;
	
	public BattleController()
	{

	}
	
	public virtual void Reset()
	{
	}
	
	public virtual void Destroy()
	{
		m_RegStratInfos = null;
	}
	
	public virtual void Update(Army pArmy, Army pOpponent, BattleField map)
	{
		
		
	}

	/// <summary>
	/// Walks every strategy record and moves its own troop type; records whose move mode is
	/// RSMove_None return early inside UpdateMove.
	/// </summary>
	public void UpdateRetreat(Army pArmy, BattleField map)
	{
		for(int i=0; i<m_RegStratInfos.Length; i++)
		{
			UpdateMove(pArmy,m_RegStratInfos[i].m_ThisTroup,map);
		}
	}

	public void UpdateMove(Army pArmy, UNIT_TYPE uType, BattleField map)
	{
		GameConfig config = GameSingleton.Instance.gameConfig;
		Regiment Reg = pArmy.GetRegiment(uType);
		RegStrategieInfo Strat = m_RegStratInfos[(int)uType];
		if(Strat.m_StratMove == RegStrategieMove.RSMove_None) return;

		if(Reg != null)
		{
			BATTLE_SIDE bs = pArmy.GetBattleSide();

			//on fait une fausse cible qui est sur le point le plus proche du bord portant la cible
			Vector2 vTgt = Vector2.zero;
			Rect rTgt = new Rect();
			vTgt = Strat.m_TargetPos;
			// The arrival box is 1.5 frames of travel wide, so a unit cannot step over it in one
			// frame: speed 40 at deltaTime 0.02 gives a 1.2 square centred on m_TargetPos.
			float fSize = config.UnitInfoArray[(int)uType].fUnitSpeed*Time.deltaTime*1.5f;
			rTgt.width = fSize;rTgt.height = fSize;
			rTgt.x = vTgt.x - fSize/2.0f; rTgt.y = vTgt.y - fSize/2.0f;
			// Passing bForceTgt true makes GetMoveMask compare the leg Y and the plain unit X
			// against the box edges, not the fire point.
			int movemask = GetMoveMask(Reg,rTgt,bs,map,true);
			// A zero mask means the regiment is inside the box or every wanted direction is
			// blocked, so the move order is dropped and later calls return at once.
			if(movemask != 0)
			{
				Reg.Move(movemask);
			}
			else Strat.m_StratMove = RegStrategieMove.RSMove_None;
		}
	}

	/// <summary>
	/// Builds the direction bitmask that moves Reg toward rTgt. Vertical bits come from comparing a
	/// Y against the rectangle's edges. Horizontal bits are set only for infantry and cavalry, so
	/// artillery can only move vertically here. Bridge crossing can replace the target.
	/// </summary>
	public int GetMoveMask(Regiment Reg, Rect rTgt, BATTLE_SIDE Bs, BattleField map, bool bForceTgt)
	{
		Vector2 vTgt = new Vector2(rTgt.x + rTgt.width/2.0f, rTgt.y+rTgt.height/2.0f);
		Vector2 vSide = vTgt;
		bool uniformTgt = !bForceTgt;

		int ret = 0;
		// UnitY is the firing height and Unitlegy the ground height; which one is used depends on
		// uniformTgt.
		float UnitY = Reg.GetUnitY() + Reg.GetfireOffsetY();
		float Unitlegy = Reg.GetUnitLegY();
		float UnitX = Reg.GetUnitX();
		// The fire point is pushed forward along the firing direction, which is +x for the left
		// side and -x for the right.
		float UnitfireX = UnitX + (Bs==BATTLE_SIDE.BS_Left?1:-1)*Reg.GetfireOffsetX();
		float cwidth = CANNONBALL_SIZE;
		float cheight =  CANNONBALL_SIZE;
		if(map.IsaRiver() && Reg.m_UType != UNIT_TYPE.UType_Artillry)
		{
			Vector2 vUnitPos = new Vector2(UnitX,Unitlegy);
			SideInfo sidR = map.GetRiverSide(vUnitPos);
			if(sidR.RSide == RiverSide.RS_GateLeft || sidR.RSide == RiverSide.RS_GateRight)
			{
				Reg.Reorganize(1);
			}
			SideInfo tgtRiverInfos = map.GetRiverSide(vTgt);
			float tgtriversens = -1;
			// ComputeBridgeTarget may move vSide to a crossing point. If it differs from the real
			// target centre, the unit heads for that point first.
			map.ComputeBridgeTarget(ref sidR,tgtRiverInfos ,vUnitPos,ref vSide,ref tgtriversens,-1,BATTLE_SIDE.BS_Count);
			if(vSide != vTgt)
			{
				uniformTgt = false;
				float deltaBri = map.GetBridgeDelta(sidR.nBridgeId);
				// The target becomes a zero-width strip at vSide with half-height deltaBri, or
				// CANNONBALL_SIZE (8) when the delta is -1. The unit then lines up on x exactly
				// and needs only to fall within the bridge's height.
				cwidth =0;
				if(deltaBri != -1) cheight = deltaBri;
				rTgt.width = 2.0f*cwidth;
				rTgt.height = 2.0f*cheight;
				rTgt.x = vSide.x - cwidth;
				rTgt.y = vSide.y - cheight;
			}
		}
		//deplacement en y
		if(uniformTgt)
		{
			// Both bits can never be set together, because the rectangle height is not negative;
			// when Y is strictly inside, no vertical bit is set.
			if(UnitY <= rTgt.y) ret |= 4; 
			if(UnitY >= rTgt.y+rTgt.height) ret |= 8;
		}
		else
		{
			if(Unitlegy <= rTgt.y) ret |= 4; 
			if(Unitlegy >= rTgt.y+rTgt.height) ret |= 8;
		}

		//deplacement en x
		if(Reg.m_UType == UNIT_TYPE.UType_Infentry)
		{
			if(uniformTgt)
			{
				// On the left side, the regiment backs off (bit 2) while its fire point is past
				// rTgt.x. It advances (bit 1) while its fire point plus range falls short of two
				// thirds of the width into the rectangle. The right side mirrors this with the
				// range subtracted.
				if((UnitfireX > rTgt.x && Bs == BATTLE_SIDE.BS_Left)||(UnitfireX - Reg.m_UnitInfo.fFireRange > rTgt.x-(rTgt.width*2)/3.0f && Bs == BATTLE_SIDE.BS_Right) ) ret |= 2;
				if((UnitfireX + Reg.m_UnitInfo.fFireRange < rTgt.x+(rTgt.width*2)/3.0f && Bs == BATTLE_SIDE.BS_Left)|| (UnitfireX < rTgt.x && Bs == BATTLE_SIDE.BS_Right)) ret |=1;
			}
			else
			{
				if(UnitX > rTgt.x + rTgt.width) ret |= 2;
				if(UnitX < rTgt.x) ret |= 1;
			}
		}

		// deplacement std
		if(Reg.m_UType == UNIT_TYPE.UType_Cavalry)
		{
			if(uniformTgt)
			{
				if((UnitfireX > rTgt.x && Bs == BATTLE_SIDE.BS_Right)||(UnitfireX < rTgt.x && UnitfireX + Reg.m_UnitInfo.fFireRange > rTgt.x && Bs == BATTLE_SIDE.BS_Left)) ret |=2;
				if((UnitfireX < rTgt.x && Bs == BATTLE_SIDE.BS_Left)||(UnitfireX > rTgt.x && UnitfireX - Reg.m_UnitInfo.fFireRange < rTgt.x && Bs == BATTLE_SIDE.BS_Right)) ret |=1;

				// Only when no vertical move is needed: a fire point within four fire ranges of
				// rTgt.x either way raises bit 16. Both sides use the same test.
				if((ret&12) ==0)
				{
					if(Bs == BATTLE_SIDE.BS_Left && UnitfireX >= rTgt.x - 4*Reg.m_UnitInfo.fFireRange && UnitfireX <= rTgt.x + 4*Reg.m_UnitInfo.fFireRange) ret |=16;
					if(Bs == BATTLE_SIDE.BS_Right && UnitfireX >= rTgt.x - 4*Reg.m_UnitInfo.fFireRange && UnitfireX <= rTgt.x + 4*Reg.m_UnitInfo.fFireRange) ret |=16; 
				}

			}
			else
			{
				if(UnitX > rTgt.x + rTgt.width) ret |= 2;
				if(UnitX < rTgt.x) ret |= 1;
			}

			// When the vertical gap is larger than the horizontal one, the x bits are replaced by
			// a fixed one: 2 on the left side and 1 on the right.
			if(((ret & 12)!=0) && Mathf.Abs(UnitY-rTgt.y)>Mathf.Abs(UnitfireX-rTgt.x))
			{
				ret &= ~3;
				ret |= (Bs == BATTLE_SIDE.BS_Left)? 2:1;
			}
		}

		// The regiment's CanMove mask filters the direction bits; OR-ing 0x10 into it lets the
		// cavalry flag always pass through.
		int movemask = Reg.CanMove() | 0x10;
		return ret&movemask;
	}
	
	/// <summary>
	/// Returns true at the first pair where one of RMe's fire points lies within the other unit's
	/// hit rectangle vertically and its horizontal fire span overlaps it. Example: left side, fire
	/// X 100, range 50 gives span [100,150]; a rect from x 140 to 160 at that height matches and
	/// vTgt.x becomes 150. vTgt.y is left untouched.
	/// </summary>
	public bool IsInLineOfFire(Regiment RMe, Regiment ROther, BATTLE_SIDE Bs, ref Vector2 vTgt)
	{
		if(RMe == null || ROther == null) return false;
		float fRange = (Bs==BATTLE_SIDE.BS_Left?1:-1)*RMe.m_UnitInfo.fFireRange;
		int i=0, j=0; // indice de boucle
		int nMe = RMe.GetUnitsCount();
		int nOther = ROther.GetUnitsCount();

		for(i = 0; i < nMe; i++)
		{
			Units uMe = RMe.GetUnit(i);
			if(uMe != null)
			{
				Units uOther;
				float uMeX = uMe.GetPosX()  + (Bs==BATTLE_SIDE.BS_Left?1:-1)*RMe.GetfireOffsetX();
				float uMeY = uMe.GetPosY()  + RMe.GetfireOffsetY(i);
				// The signed range makes the span run forward from the fire point on either side,
				// so L is never greater than R.
				float firerangeL = fRange>0?uMeX:(uMeX + fRange);
				float firerangeR = fRange>0?(uMeX + fRange):uMeX;

				for(j = 0; j < nOther; j++)
				{
					uOther = ROther.GetUnit(j);
					if(uOther != null)
					{
						Rect rOth = uOther.GetHitRect();

						bool bInline = uMeY >= rOth.yMin && uMeY <= rOth.yMax && firerangeL <= rOth.xMax && firerangeR >= rOth.xMin;
						if(bInline)
						{
							vTgt.x = rOth.x + rOth.width/2.0f;
							return true;
						}
					}
				}
			}
		}
		return false;
	}
	
	/// <summary>
	/// Finds where RMe should stand so one of its units can fire into rTgt. Returns false when no
	/// move is needed or wanted: already in line, a fire point already inside rTgt, or cavalry that
	/// would have to turn back. On true, vNearest holds a regiment position.
	/// </summary>
	public bool ComputeNearestPositionToShoot(Regiment RMe, BATTLE_SIDE Bs, Rect rTgt, ref Vector2 vNearest, BattleField map, Regiment ROth)
	{
		//on ne fait pas cela si tir en ralentit direct il arretera et changera sa trajectoire
		//on ne le fait pas non plus s'il tire, il va changer sa trajectoire
		Vector2 vOtherPos = Vector2.zero;
		// IsInLineOfFire returns false for a null ROth, so the null test that follows still ends
		// the call before ROth is used below.
		if(IsInLineOfFire(RMe,ROth,Bs,ref vOtherPos) || ROth == null) return false;

		// preparer la boucle
		float fRange = (Bs==BATTLE_SIDE.BS_Left?1:-1)*RMe.m_UnitInfo.fFireRange;
		int i=0; // indice de boucle
		// Sentinel that is larger than any squared distance expected on the map, so the first
		// candidate always wins.
		float fMin = 1048575.0f;
		int nMe = RMe.GetUnitsCount();
		Units uMe;
		bool bMoveFound = false;
		float fOffsetY = -1;

		Vector2 vOfftest = Vector2.zero;
		if(map.IsaRiver() && RMe.m_UType != UNIT_TYPE.UType_Artillry)
		{
			// on regarde si c'est pour traverser la riviere
			Vector2 vUnitPos = new Vector2(RMe.GetUnitX(),RMe.GetUnitLegY());
			SideInfo sidR = map.GetRiverSide(vUnitPos);
			Vector2 vOtherPos2 = new Vector2(ROth.GetUnitX(),ROth.GetUnitLegY());
			SideInfo tgtRiverInfos = map.GetRiverSide(vOtherPos2);
			// Sides differ and there is no shared bridge, so the unit is sent to the centre of
			// rTgt, which lets bridge routing in GetMoveMask take over.
			if(sidR.RSide != tgtRiverInfos.RSide && (sidR.nBridgeId != tgtRiverInfos.nBridgeId || sidR.nBridgeId == -1))
			{
				//alors il faut aller au milieu de la case sol
				vNearest = rTgt.center;
				if(RMe.m_UType == UNIT_TYPE.UType_Cavalry)
				{
					if(rTgt.center.x < vUnitPos.x && Bs == BATTLE_SIDE.BS_Left  || rTgt.center.x > vUnitPos.x && Bs == BATTLE_SIDE.BS_Right) return false; //on perd du temps il vaut mieux attendre sur place
				}
				return true;
			}
		}
		for(i = 0; i < nMe; i++)
		{
			uMe = RMe.GetUnit(i);
			if(uMe != null)
			{
				float uMeX = uMe.GetPosX();
				float fFireOffsetX = (Bs==BATTLE_SIDE.BS_Left?1:-1)*RMe.GetfireOffsetX();
				float uMefiredX = uMeX + fFireOffsetX;
				fOffsetY = RMe.GetfireOffsetY(i);
				float uMefiredY = uMe.GetPosY()  + fOffsetY;
				float firerangeL = fRange>0?uMefiredX:(uMefiredX + fRange);
				float firerangeR = fRange>0?(uMefiredX + fRange):uMefiredX;
				Vector2 Pos = new Vector2(uMefiredX,uMefiredY);
				// If any unit's fire point is already inside the zone, the whole call returns
				// false, even when other units were closer.
				if(!rTgt.Contains(Pos))
				{
					float fAbsOffsetY = Mathf.Abs(fOffsetY);
					Vector2 vTgt = new Vector2(Pos.x,Pos.y);
					// Y is clamped inside the zone with a margin of the unit's own vertical fire
					// offset plus 1.
					if( Pos.y < rTgt.yMin)
					{
						vTgt.y = rTgt.yMin+fAbsOffsetY+1;
					}
					else if( Pos.y > rTgt.yMax)
					{
						vTgt.y = rTgt.yMax-fAbsOffsetY-1;
					}
					// X is chosen so the fire span's far end reaches the zone edge. Example: left,
					// range 50, offset 5, zone x 200 to 260, fire X 105 gives span end 155 < 260,
					// so vTgt.x = 260 - 5 - 50 = 205.
					if(firerangeR < rTgt.xMax)
					{
						vTgt.x = rTgt.xMax - fFireOffsetX-(fRange>0?fRange:0);
					}
					else if(firerangeL > rTgt.xMin)
					{
						vTgt.x = rTgt.xMin - fFireOffsetX-(fRange>0?0:fRange);
					}

					if(vTgt != Pos) 
					{
						if(RMe.m_UType == UNIT_TYPE.UType_Cavalry)
						{
							// Cavalry that would have to go backward, or stay within 0.1 on x,
							// gives up and stays put.
							if(vTgt.x >= Pos.x-0.1 && Bs == BATTLE_SIDE.BS_Right   || vTgt.x <= Pos.x+0.1 && Bs == BATTLE_SIDE.BS_Left) {return false;} //on perd du temps il vaut mieux attendre sur place
						}
						float fSqrm =  (vTgt - Pos).sqrMagnitude;
						if(fSqrm<fMin)
						{
							bMoveFound = true;
							fMin = fSqrm;
							vNearest = vTgt;
							vOfftest = uMe.m_OffsetVector;
						}
					}
					else
					{
						return false;
					}
				}
				else 
				{
					return false; // deja a l'interieur de la zone
				}
			}
		}
		// Turns the best fire point back into a regiment position. fOffsetY holds the Y fire
		// offset of the last unit visited, and vOfftest holds the winning unit's offset vector.
		if(fOffsetY != -1)  vNearest.y-= fOffsetY;
		vNearest = vNearest - vOfftest;
		return bMoveFound;
	}

	
	/// <summary>
	/// Runs one type's strategy step without its own move root. In RSMove_Unit it chases and shoots
	/// the target troop; in RSMove_Pos it waits for arrival. It also re-centres a charging cavalry
	/// that has no order.
	/// </summary>
	public void UpdateForTypeWithoutMoveRoot(Army pArmy, Army pOpponent, UNIT_TYPE uType, BattleField map)
	{		
		Regiment Reg = pArmy.GetRegiment(uType);
		RegStrategieInfo Strat = m_RegStratInfos[(int)uType];
		float fTime = Time.time;
		bool bNoPlaceToGo = false;

		if(Strat.m_StratMove == RegStrategieMove.RSMove_None)
		{
			if(Reg != null && Reg.m_UType == UNIT_TYPE.UType_Cavalry && Reg.GetMoveMode() == RegMoveMode.Move_Charge)
			{
				// recentrer la cav
				Vector2 vTgt = Reg.ComputeRegCenter();
				// A charging cavalry with no order is sent to the far map edge on its own x side,
				// minimum for the right army and maximum for the left, with Uncharge; it then
				// counts as a position move.
				vTgt.x = pArmy.GetBattleSide() == BATTLE_SIDE.BS_Right?Regiment.GetMapMinX():Regiment.GetMapMaxX();
				Reg.SetUnitTargetPosition(vTgt,true,ChargeModif.Uncharge);
				Strat.m_StratMove = RegStrategieMove.RSMove_Pos;
			}
			else
			{
				return;
			}
		}

		if(Reg != null)
		{
			BATTLE_SIDE bs = pArmy.GetBattleSide();
			Vector2 vPointOfFire = Vector2.zero;
			Rect rTgt = new Rect();
			float armyOppspeed = 0;
			if(Strat.m_StratMove == RegStrategieMove.RSMove_Unit)
			{
				//on recupere la cible
				if(pOpponent.IsDeadTroup(Strat.m_TargetTroup))
				{
					//on serait deja mort
					Debug.Log ("###  opponent dead ");
					Strat.m_StratMove = RegStrategieMove.RSMove_None;
					return;
				}
				rTgt = pOpponent.GetZoneOfFire(Strat.m_TargetTroup);
				Vector2 vNearest = Vector2.zero;
				// On false, non-cavalry stop on the spot, while cavalry keeps its current course
				// but is flagged so the order is cleared below.
				if(ComputeNearestPositionToShoot(Reg, bs ,rTgt, ref vNearest,map,pOpponent.GetRegiment(Strat.m_TargetTroup)))
				{
					// on se deplace bien
					Reg.SetUnitTargetPosition(vNearest, false,ChargeModif.Charge); 
				}
				else //sinon on stop si l'unit n'est pas cav sinon il faut mettre un flag pour return false a la fin
				{
					if( Reg.m_UType != UNIT_TYPE.UType_Cavalry)
					{
						Reg.StopMove();
					}
					else
					{
						bNoPlaceToGo = true;
					}
				}
				armyOppspeed = pOpponent.GetRegimentSpeed(Strat.m_TargetTroup);
			}

			bool bIsInLineOfFire = false;
			if(Strat.m_StratMove == RegStrategieMove.RSMove_Unit)
			{
				bIsInLineOfFire = IsInLineOfFire(Reg,pOpponent.GetRegiment(Strat.m_TargetTroup),bs,ref vPointOfFire);
			}
			if(bIsInLineOfFire)
			{
				//le joueur a bougé de lui meme
				Reg.DisableTargetPosition();

				//test pour canonnier
				if(fTime - Strat.m_fLastArtShootTime > Strat.m_fTimeBeetwentwoShoot)
				{
					// Only artillery resets m_fLastArtShootTime, and only on ActR_Endfire, so the
					// gap between two shots is measured from the end of the last artillery volley.
					if(uType==UNIT_TYPE.UType_Artillry)
					{
						RegimentAction action = Reg.ComputeFire(vPointOfFire,Strat.m_fHitPrecision,armyOppspeed);
						switch(action)
						{
						case RegimentAction.ActR_Fire:
							Reg.Fire();
							break;
						case RegimentAction.ActR_Endfire:
							Strat.m_fLastArtShootTime = fTime;
							Reg.EndFire();
							break;
						}
					}
					else
					{
						Reg.Fire();
					}
				}
			}
			else if(bNoPlaceToGo || Reg.IsUnitsArriveToDestination() && Strat.m_StratMove == RegStrategieMove.RSMove_Pos)
			{
				// Reached when this call set bNoPlaceToGo, or when a position move has arrived (&&
				// binds tighter than ||); either way the order is cleared.
				Reg.DisableTargetPosition();
				Strat.m_StratMove = RegStrategieMove.RSMove_None;
			}
		}
	}

	/// <summary>
	/// Controls whether the AI's Surrounded check may trigger an automatic retreat.
	/// </summary>
	public void AllowRetreat (bool bAllow)
	{
		m_bAllowRetreat = bAllow;
	}
}
