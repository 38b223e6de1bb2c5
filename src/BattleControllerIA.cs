/*
 * AI controller for one army. Each Update first checks whether the army has lost too much relative
 * to its start and retreats if so. Otherwise it reads the difficulty once from the map info and
 * drives one randomly kept troop type on Easy, two different types on Medium, and all three on
 * Hard. Each driven type runs a per-type cycle in UpdateForType: re-decide between attack and wait
 * every m_fTimeToTakeDecision seconds or when the last action completes, then either move and fire
 * through the base-class helpers or hold. The constructor allocates exactly three strategy
 * records, which matches the three unit types handled by the index loops.
 */
using System;
using UnityEngine;

public class BattleControllerIA : BattleController
{
	/// <summary>
	/// GDiff_Count means the difficulty has not been read yet; Update fills it in on its first
	/// call.
	/// </summary>
	private GameDifficulty m_Diff = GameDifficulty.GDiff_Count;
	
	//basic
	private float m_fTimeToTakeDecision =1.0f;
	private float m_fPrecisionPercent =100f;
	private float m_fMoveUpdateTime;
	private float m_fTimeBeetweenSubAction= 0.2f;
	private float m_fTimeBeforeTwoArtShoot = 1.0f;
	private UNIT_TYPE m_SelectedTroup = UNIT_TYPE.UType_Count;
	
	//medium
	private float m_PercentToFinishFireBeforeMove = 100;
	/// <summary>
	/// Medium difficulty keeps two slots; the constructor makes three, and the third is only reset.
	/// </summary>
	private UNIT_TYPE[] m_SelectedTroupArray;

	public BattleControllerIA()
	{	
		m_bIsSelectionShow = false;

		m_SelectedTroupArray = new UNIT_TYPE[3];
		m_RegStratInfos = new RegStrategieInfo[3];

		// Reset must run after both arrays exist, because it indexes m_RegStratInfos[0..2] and
		// clears the selection slots.
		Reset();
	}

	public override void Destroy ()
	{
		base.Destroy ();
		m_SelectedTroupArray = null;
	}

	public override void Reset ()
	{
		for(int i=0;i<3;++i)
		{
			if(m_RegStratInfos[i] == null)
			{
				m_RegStratInfos[i] = new RegStrategieInfo();
			}
			m_RegStratInfos[i].m_bIsActive = true;
			m_RegStratInfos[i].m_ThisTroup = (UNIT_TYPE)i;
			m_RegStratInfos[i].m_LastAction = TroupAction.Act_Complete;
			m_RegStratInfos[i].m_LastSubAction = SubAction.Act_Complete;
			m_RegStratInfos[i].m_fLastTimeDecision = Time.time;
			m_RegStratInfos[i].m_fLastTimeSub =-1;
			m_RegStratInfos[i].m_fLastArtShootTime = -1;
			float rand = 100.0f-m_fPrecisionPercent;
			// The hit precision is drawn from 100 ± (100 - m_fPrecisionPercent): at 100% it is
			// exactly 100, and at 80% it would fall between 80 and 120.
			m_RegStratInfos[i].m_fHitPrecision = 100.0f + UnityEngine.Random.Range(-rand,rand);
			m_RegStratInfos[i].m_LastTargetTroup = UNIT_TYPE.UType_Count;
		}

		if(m_SelectedTroupArray != null)
		{
			for(int i=0; i<m_SelectedTroupArray.Length;++i)
			{
				m_SelectedTroupArray[i] = UNIT_TYPE.UType_Count;
			}
		}
	}

	public override void Update (Army pArmy, Army pOpponent, BattleField map)
	{
		// The retreat check comes before any other work, so a surrounded army retreats without
		// taking further decisions this frame.
		if(Surrounded(pArmy,pOpponent))
		{
			pArmy.Retreat();
			return;
		}
		if(m_Diff == GameDifficulty.GDiff_Count)
		{
			MapInfo minfo = GameSingleton.Instance.GetMapInfo();
			m_Diff = minfo.GetDifficulty(pArmy.GetArmySide());
		}
		switch(m_Diff)
		{
		case GameDifficulty.GDiff_Easy:
			SelectTroup(ref m_SelectedTroup,pArmy,pOpponent,map,7);
			UpdateForType(pArmy,pOpponent,m_SelectedTroup,map);
			break;
		case GameDifficulty.GDiff_Medium:
			int mask = 7;
			for(int i =0; i<2; ++i)
			{
				// Each slot excludes the type held by the other slot. Example: slot 1 holds type
				// 2, so mask = ~4 and slot 0 may only take types 0 or 1. A slot holding
				// UType_Count (3) clears bit 8, which excludes nothing.
				mask = ~(1<<(int)m_SelectedTroupArray[1-i]);
				SelectTroup(ref m_SelectedTroupArray[i],pArmy,pOpponent,map,mask);
				if(m_SelectedTroupArray[i] != UNIT_TYPE.UType_Count)
					UpdateForType(pArmy,pOpponent,m_SelectedTroupArray[i],map);

			}
			break;
		case GameDifficulty.GDiff_Hard:
			for( int i = 0; i < m_RegStratInfos.Length; ++i)
			{
				UpdateForType(pArmy,pOpponent,m_RegStratInfos[i].m_ThisTroup,map);
			}
			break;
		}


		
		
	}

	/// <summary>
	/// Keeps utype unless it is UType_Count or that troop is dead. Otherwise it picks uniformly
	/// among alive types allowed by nAllowMask. Example: atype 5 gives ntype 2; val 1 skips type 0
	/// and returns type 2. With nothing alive and allowed, utype is left as it was.
	/// </summary>
	public void SelectTroup(ref UNIT_TYPE utype, Army pArmy, Army pOpponent, BattleField map, int nAllowMask)
	{
		if(utype == UNIT_TYPE.UType_Count || pArmy.IsDeadTroup(utype))
		{
			int atype = pArmy.GetAliveType() & nAllowMask;
			int ntype = ((atype&4)>>2) + ((atype&2)>>1) +(atype&1);
			if(ntype != 0)
			{
				int val =  UnityEngine.Random.Range(0,ntype);
				int c = 0;
				int i = 0;
				for(; i<3;++i)
				{
					if((atype &(1<<i)) != 0)
					{
						if(c==val)
						{
							utype = (UNIT_TYPE)i;
							return;
						}
						++c;
					}
				}
				utype = UNIT_TYPE.UType_Count;
			}
		}
	}
	
	public void UpdateForType(Army pArmy, Army pOpponent, UNIT_TYPE uType, BattleField map)
	{
		//pour chaque pupitre
		// faire un taff en fonction de son type

		RegStrategieInfo Strat = m_RegStratInfos[(int)uType];

		if(Strat != null && Strat.m_bIsActive)
		{
			// A dead type is deactivated and ignored until Reset sets m_bIsActive back to true.
			if(pArmy.IsDeadTroup(uType))
			{
				//on le desactive 
				Strat.m_bIsActive = false;
				return;
			}
			float currentTime = Time.time;
			float deltaTime = currentTime-Strat.m_fLastTimeDecision;
			switch(Strat.m_LastAction)
			{
			case TroupAction.Act_Attack:
				if(IsAttackComplete(pOpponent,Strat))
				{
					Strat.m_LastAction = TroupAction.Act_Complete;
				}
				break;
			}
			// A completed action forces an immediate new decision, so wait (which completes at
			// once) re-decides on every call.
			if(deltaTime > m_fTimeToTakeDecision || Strat.m_LastAction == TroupAction.Act_Complete)
			{
				TakeDecision(pArmy,pOpponent,Strat);
				Strat.m_fLastTimeDecision = currentTime;
			}
			switch(Strat.m_LastAction)
			{
			case TroupAction.Act_Attack:
				UpdateAttack(pArmy,pOpponent,uType,map);
				break;
			case TroupAction.Act_Wait:
				UpdateWait(pArmy,pOpponent,uType);
				break;
			}
		}
	}
	
	public void TakeDecision(Army pArmy, Army pOpponent, RegStrategieInfo Strat)
	{
		TakeOffensiveDecision(pArmy,pOpponent, Strat);
	}
	public void TakeOffensiveDecision(Army pArmy, Army pOpponent, RegStrategieInfo Strat)
	{
		if(SelectTarget(pArmy,pOpponent,ref Strat)) Strat.m_LastAction = TroupAction.Act_Attack;
		else Strat.m_LastAction = TroupAction.Act_Wait;
	}
	
	/// <summary>
	/// Chooses the nearest enemy type by troop kind. Artillery ranks by vertical distance only,
	/// infantry by squared distance, and cavalry only among enemies in front of it. A zero distance
	/// vector is treated as an absent regiment. With no pick, it returns true only if cavalry saw
	/// an enemy behind it.
	/// </summary>
	public bool SelectTarget(Army pArmy, Army pOpponent, ref RegStrategieInfo Strat)
	{
		Vector2 ourPosi = pArmy.GetPointOfFire(Strat.m_ThisTroup);
		float fDist = -1;
		bool bEnemyBehind = false;
		BATTLE_SIDE bs = pArmy.GetBattleSide();
		for(int i=0; i<3; ++i)
		{
			Vector2 dist = pOpponent.GetRegimentDistanceTo((UNIT_TYPE)i,ourPosi);
			if(dist != Vector2.zero)
			{
				if(Strat.m_ThisTroup == UNIT_TYPE.UType_Artillry)
				{
					if(Mathf.Abs(dist.y) < fDist || fDist == -1)
					{
						Strat.m_TargetTroup =(UNIT_TYPE)i;
						fDist = Mathf.Abs(dist.y);
					}
				}
				else if(Strat.m_ThisTroup == UNIT_TYPE.UType_Infentry)
				{
					float fDsqr = (dist.x*dist.x + dist.y*dist.y);
					if( fDsqr < fDist || fDist == -1)
					{
						Strat.m_TargetTroup = (UNIT_TYPE)i;
						fDist = fDsqr;
					}
				}
				else // cavalier pas de tir de dos
				{
					if(dist.x < 0 && bs == BATTLE_SIDE.BS_Right || dist.x  > 0 && bs == BATTLE_SIDE.BS_Left)
					{
						float fDsqr = (dist.x*dist.x + dist.y*dist.y);
						if( fDsqr < fDist || fDist == -1)
						{
							Strat.m_TargetTroup = (UNIT_TYPE)i;
							fDist = fDsqr;
						}
					}
					else
					{
						//le joueur est derriere et sa vie est preserve un peu plus longtemps
						bEnemyBehind = true;
					}
				}
			}
		}
		if(fDist == -1)
		{
			Strat.m_TargetTroup = UNIT_TYPE.UType_Count;
			return bEnemyBehind;
		}
		return true;
	}
	
	//test de fin de l'action
	public bool IsAttackComplete(Army pOpponent, RegStrategieInfo Strat)
	{
		int nAliveMask = pOpponent.GetAliveType();
		// The attack ends once the target type's bit is missing from the opponent's alive mask.
		return (nAliveMask&(1<<(int)Strat.m_TargetTroup))==0;
	}
	
	public void UpdateAttack(Army pArmy, Army pOpponent, UNIT_TYPE uType, BattleField map)
	{
		//pour chaque pupitre
		// faire un taff en fonction de son type
		
		Regiment Reg = pArmy.GetRegiment(uType);
		RegStrategieInfo Strat = m_RegStratInfos[(int)uType];
		float fTime = Time.time;
		if(Reg != null)
		{
			BATTLE_SIDE bs = pArmy.GetBattleSide();

			// Recorded before any re-selection below, so bTgtChanged reflects only the change
			// since the previous call.
			bool bTgtChanged = Strat.m_LastTargetTroup != Strat.m_TargetTroup;
			Strat.m_LastTargetTroup = Strat.m_TargetTroup;
			Vector2 vPointOfFire = pOpponent.GetPointOfFire(Strat.m_TargetTroup);
			Rect rTgt = pOpponent.GetZoneOfFire(Strat.m_TargetTroup);
			float armyOppspeed = pOpponent.GetRegimentSpeed(Strat.m_TargetTroup);
			if(Reg.m_UType == UNIT_TYPE.UType_Cavalry)
			{
				float unitX = Reg.GetUnitX();
				// Cavalry that has passed its target's point of fire picks a new target ahead of
				// it instead of turning around.
				if(unitX < vPointOfFire.x && pArmy.GetBattleSide() == BATTLE_SIDE.BS_Right || unitX > vPointOfFire.x && pArmy.GetBattleSide() == BATTLE_SIDE.BS_Left)
				{
					SelectTarget(pArmy,pOpponent,ref Strat);
					Strat.m_LastTargetTroup = Strat.m_TargetTroup;
					vPointOfFire = pOpponent.GetPointOfFire(Strat.m_TargetTroup);
					rTgt = pOpponent.GetZoneOfFire(Strat.m_TargetTroup);
					armyOppspeed = pOpponent.GetRegimentSpeed(Strat.m_TargetTroup);
				}
			}
			//activer la cible sur les pupitres
			// si a l'interieur d'une zone on ne fait rien ET BIEN SUR les pupitres ne bougent pases
			Vector2 vNearest = Vector2.zero;
			if(ComputeNearestPositionToShoot(Reg, bs ,rTgt, ref vNearest,map, pOpponent.GetRegiment(Strat.m_TargetTroup)))
			{
				// on se deplace bien
				Reg.SetUnitTargetPosition(vNearest, false,ChargeModif.Charge); 
			}
			else //sinon on stop si l'unit n'est pas cav
			{
				if( Reg.m_UType != UNIT_TYPE.UType_Cavalry)
				{
					Reg.StopMove();
				}
			}
			bool bIsInLineOfFire = IsInLineOfFire(Reg,pOpponent.GetRegiment(Strat.m_TargetTroup),bs,ref vPointOfFire);

			// Sub-action cycle: Move becomes Complete once in line. Fire becomes Complete when r
			// exceeds m_PercentToFinishFireBeforeMove or the target changed; at 100, r in 0..99
			// never exceeds it, so only a target change ends the fire.
			if(bIsInLineOfFire && Strat.m_LastSubAction == SubAction.Act_Move)
			{
				Strat.m_LastSubAction = SubAction.Act_Complete;
				Strat.m_fLastTimeSub = fTime;
			}
			else if(Strat.m_LastSubAction == SubAction.Act_Fire)
			{
				int r = UnityEngine.Random.Range(0,100);
				if(r > m_PercentToFinishFireBeforeMove || bTgtChanged)
				{
					Strat.m_LastSubAction = SubAction.Act_Complete;
					Debug.Log("#### StopFire");
					Reg.StopFire();
					Strat.m_fLastTimeSub = fTime;
				}
			}
			if(uType==UNIT_TYPE.UType_Cavalry)
			{
				// Cavalry is reset to Complete on every call, so it can pick a new sub-action
				// whenever the 0.2 s gap has passed.
				Strat.m_LastSubAction = SubAction.Act_Complete;
			}
			if(fTime-Strat.m_fLastTimeSub > m_fTimeBeetweenSubAction)
			{
				if(Strat.m_LastSubAction == SubAction.Act_Complete)
				{
					if(!bIsInLineOfFire)
					{
						Strat.m_LastSubAction = SubAction.Act_Move;
					}
					else
					{
						Strat.m_LastSubAction = SubAction.Act_Fire; 
					}
				}
				switch(Strat.m_LastSubAction)
				{
				case SubAction.Act_Move:
					// Movement was already ordered above through SetUnitTargetPosition, so nothing
					// more is done here.
					break;
				case SubAction.Act_Fire:
					if(fTime-Strat.m_fLastArtShootTime > m_fTimeBeforeTwoArtShoot)
					{
						if(uType==UNIT_TYPE.UType_Artillry)
						{
							RegimentAction action = Reg.ComputeFire(vPointOfFire,Strat.m_fHitPrecision,armyOppspeed);
							switch(action)
							{
							case RegimentAction.ActR_Fire:
								Reg.Fire();
								break;
							case RegimentAction.ActR_Endfire:
								Reg.EndFire();
								Strat.m_fLastArtShootTime = fTime;
								Strat.m_LastSubAction = SubAction.Act_Complete;
								break;
							}
						}
						else
						{
							// Non-artillery regroup with Reorganize(0) and fire in one step, then
							// return to Complete at once.
							Reg.Reorganize(0);
							Reg.Fire();
							Strat.m_LastSubAction = SubAction.Act_Complete;
						}
					}
					break;
				case SubAction.Act_MoveAndFire:
					Reg.Reorganize(0);
					Reg.Fire();
					Strat.m_LastSubAction = SubAction.Act_Complete;
					break;
				}
			}
		}

	}
	
	public void UpdateWait(Army pArmy, Army pOpponent, UNIT_TYPE uType)
	{
		//pour chaque pupitre
		// faire un taff en fonction de son type
		
		Regiment Reg = pArmy.GetRegiment(uType);
		RegStrategieInfo Strat = m_RegStratInfos[(int)uType];
		if(Reg != null)
		{
			int dir = 0;
			if(uType == UNIT_TYPE.UType_Cavalry)
			{
				// Only cavalry gets a direction: bit 2 on the left side, bit 1 on the right. Other
				// types get Move(0).
				dir = (pArmy.GetBattleSide()==BATTLE_SIDE.BS_Left?2:1);
			}
			
			Reg.Move(dir);
			// Marking the action complete makes UpdateForType take a fresh decision on its next
			// call.
			Strat.m_LastAction = TroupAction.Act_Complete;
		}
	}
	
	public void UpdateArtilleryDefend(Army pArmy, Army pOpponent)
	{
		
	}
	public void UpdateInfantryDefend(Army pArmy, Army pOpponent)
	{
		
	}
	public void UpdateCavalryDefend(Army pArmy, Army pOpponent)
	{
		
	}	

	public bool Surrounded(Army pArmy, Army pOpponent)
	{
		if(!m_bAllowRetreat) return false;

		// Retreat when the start ratio is more than twice the current one. Example: 100 vs 100 at
		// start (1.0), now 40 vs 90 (0.44): 1.0 > 0.89, so retreat. Zero opponent soldiers makes
		// fRatio2 infinite, so there is no retreat.
		float fRatio = (float)pArmy.m_nStartUnitCount/(float)pOpponent.m_nStartUnitCount;
		float fRatio2 = (float)pArmy.GetSoldiersCount()/(float)pOpponent.GetSoldiersCount();
		return fRatio > 2*fRatio2;
	}
}
