/*
 * Network-side controller on top of the touch-pad controller. The first Update caches both armies
 * so touches delivered later through SetTouchAtPos can be replayed with ManageTouchAtPosition.
 * Touches are ignored until both armies are cached and the battle is playing.
 */
using UnityEngine;

using System.Xml.Serialization;

public class BattleControllerOnline : BattleControllerTouchPad
{
	public BattleControllerOnline(GameObject Tp):base(Tp){}
	public bool bPush = false;
	public Army m_pArmy = null;
	public Army m_pOpponent = null;
	
	public override void Update(Army pArmy, Army pOpponent, BattleField map)
	{
		if(m_pArmy == null)m_pArmy = pArmy;
		if(m_pOpponent == null)m_pOpponent = pOpponent;
		// The retreat flag is consumed here, so one press triggers a single Retreat.
		if(m_bRetreatPress)
		{
			m_bRetreatPress = false;
			pArmy.Retreat();
		}
		else
		{
			for(int i=0; i<m_RegStratInfos.Length; ++i)
			{
				UpdateForType(pArmy,pOpponent,m_RegStratInfos[i].m_ThisTroup,map);
			}
		}
	}
	
	public override void InitObject()
	{
		m_bRetreatPress = false;
		m_PauseButton = GameObject.Find("PauseButton").GetComponent<UIActionBtn>();
	}

	public void SetListener(BattleClientListener Lst)
	{
		// Registers this controller on the listener so its incoming touches reach SetTouchAtPos.
		Lst.m_Ctrl = this;
	}

	public void SetTouchAtPos(Vector3 vPos, bool bPress)
	{
		if(m_pOpponent != null && m_pArmy != null)
		{
			if(m_pArmy.m_Battle.IsPlaying())
			{
				Vector2 vScreenPos = vPos;
				ManageTouchAtPosition(vScreenPos, m_pArmy, m_pOpponent,bPress);
			}
		}
	}
}
