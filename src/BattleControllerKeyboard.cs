/*
 * Maps one local player's Unity input buttons and axes to army commands each frame. m_config picks
 * the unprefixed button names for player 1 or the "Player2_" ones for player 2. A retreat press
 * replaces all other commands for that frame.
 */
using UnityEngine;

public class BattleControllerKeyboard : BattleController
{
	public BattleControllerKeyboard(BattleControllerKeyboard.KbConfig cfg)
	{
		m_config = cfg;
	}
	
	public override void Update (Army pArmy, Army pOpponent, BattleField map)
	{
		if(RetreatPress())
		{
			pArmy.Retreat();
		}else{
			if(ChangeSelectionPress())
			{
				pArmy.ChangeSelection(1);
			}
			if(ReorganizePress())
			{
				pArmy.Reorganize();
			}
			if(FirePress())
			{
				pArmy.Fire();
			}
			if(FireUp())
			{
				pArmy.EndFire();
			}
			// The axes are read every frame, so holding a direction keeps sending moves.
			int nMoveMask = ArrowPress();
			if(nMoveMask != 0)
			{
				pArmy.Move(nMoveMask);
			}
		}
	}
	
	public BattleControllerKeyboard.KbConfig m_config;
	
	public enum KbConfig
	{
		KbP1 = 0,
		KbP2 = 1,
		KbCount = 2,
	};
	
	private bool ChangeSelectionPress()
	{
		switch(m_config)
		{
		case BattleControllerKeyboard.KbConfig.KbP1:
			return Input.GetButtonDown("Fire2");
		case BattleControllerKeyboard.KbConfig.KbP2:
			return Input.GetButtonDown("Player2_Fire2");
		}
		return false;
	}
	
	private bool ReorganizePress()
	{
		switch(m_config)
		{
		case BattleControllerKeyboard.KbConfig.KbP1:
			return Input.GetButtonDown("Fire3");
		case BattleControllerKeyboard.KbConfig.KbP2:
			return Input.GetButtonDown("Player2_Fire3");
		}
		return false;
	}
	
	private bool FirePress()
	{
		return false;
	}
	
	private bool FireUp()
	{
		switch(m_config)
		{
		case BattleControllerKeyboard.KbConfig.KbP1:
			return Input.GetButtonUp("Fire1");
		case BattleControllerKeyboard.KbConfig.KbP2:
			return Input.GetButtonUp("Player2_Fire1");
		}
		return false;
	}
	
	private bool RetreatPress()
	{
		switch(m_config)
		{
		case BattleControllerKeyboard.KbConfig.KbP1:
			return Input.GetButtonDown("Jump");
		case BattleControllerKeyboard.KbConfig.KbP2:
			return Input.GetButtonDown("Player2_Jump");
		}
		return false;
	}
	
	private int ArrowPress()
	{
		
		int mvt = 0;// 1 right 
		float fHorz = 0;
		float fVert = 0;
		switch(m_config)
		{
		case BattleControllerKeyboard.KbConfig.KbP1:
			fHorz = Input.GetAxis("Horizontal"); 
			fVert = Input.GetAxis("Vertical");
			break;
		case BattleControllerKeyboard.KbConfig.KbP2:
			fHorz = Input.GetAxis("Player2_Horizontal"); 
			fVert = Input.GetAxis("Player2_Vertical");
			break;
		}

		// Opposite bits on one axis can never both be set, but axes combine: fHorz 0.5 with fVert
		// -1 gives 1|8 = 9.
		if(fHorz > 0) mvt|= 1;
		if(fHorz < 0) mvt|= 2;
		if(fVert > 0) mvt|= 4;
		if(fVert < 0) mvt|= 8;
		
		return mvt;
	}
}
