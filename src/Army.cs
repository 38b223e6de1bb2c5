using UnityEngine;

/// <summary>
/// One side of the battle: its three regiments from the ArmyInfo (a type with no unit has none),
/// driven by the controller its mode gives, with the side's HUD.
/// </summary>
public class Army
{
	public BattleController m_Controller;
	public bool m_bIsIA;
	public bool m_bIsClient;
	public Battle m_Battle;
	public int m_nStartUnitCount;

	private TeamInfos m_Team;
	private HudInfos m_Hud;
	private Regiment[] m_RegimentArray;
	private UNIT_TYPE m_SelectedType = UNIT_TYPE.UType_Count;
	private bool m_bRetreat = false;

	public Army(TeamInfos Team, ControllerMode Mode, HudInfos Hud, GameObject Pad, ArmyInfo Info, BATTLE_SIDE Bs, Transform CamT, Battle battle)
	{
		m_Team = Team;
		m_Hud = Hud;
		m_Battle = battle;

		switch (Mode)
		{
		case ControllerMode.Ctrl_IA:
			m_Controller = new BattleControllerIA();
			m_bIsIA = true;
			// A computer defender may retreat only where the map left it a country to go to.
			GameContext pContext = GameSingleton.Instance.gameContext;
			if (pContext.m_BattleInfo.AttackerSide != Team.m_ArmySide)
				m_Controller.AllowRetreat(pContext.m_BattleInfo.bIsIARetreat);
			break;
		case ControllerMode.Ctrl_Online:
			m_Controller = new BattleControllerOnline(Pad);
			m_bIsClient = true;
			break;
		default:
			m_Controller = new BattleControllerTouchPad(Pad);
			break;
		}

		// Each regiment starts in its third of the field's height, near its own edge.
		int[] nCountArray = { Info.nInf, Info.nArt, Info.nCav };
		float fX = Bs == BATTLE_SIDE.BS_Left ? Regiment.GetUnitMinX() + 2 * Regiment.UNIT_SPACE : Regiment.GetUnitMaxX() - 2 * Regiment.UNIT_SPACE;
		float fRow = (Regiment.GetUnitMaxY() - Regiment.GetUnitMinY()) / 3;
		m_RegimentArray = new Regiment[3];
		for (int i = 0; i < 3; ++i)
		{
			if (nCountArray[i] > 0)
				m_RegimentArray[i] = new Regiment((UNIT_TYPE)i, nCountArray[i], Bs, new Vector2(fX, Regiment.GetUnitMaxY() - (i + 0.5f) * fRow), battle);
			m_nStartUnitCount += nCountArray[i];
		}
		SetSelection(UNIT_TYPE.UType_Count);
		UpdateHud();
	}

	public ARMY_SIDE GetArmySide()
	{
		return m_Team.m_ArmySide;
	}

	public BATTLE_SIDE GetBattleSide()
	{
		return m_Team.m_BattleSide;
	}

	/// <summary>
	/// The controller's orders, then the regiments walk. False when the army asked to retreat.
	/// </summary>
	public bool Update(BattleField map, Army pOpponent)
	{
		m_Controller.Update(this, pOpponent, map);
		if (m_bRetreat)
			return false;

		for (int i = 0; i < m_RegimentArray.Length; ++i)
		{
			if (GetRegiment((UNIT_TYPE)i) != null)
				m_RegimentArray[i].Update(map);
		}
		UpdateHud();
		return true;
	}

	void UpdateHud()
	{
		if (m_Hud == null)
			return;
		for (int i = 0; i < m_RegimentArray.Length; ++i)
			m_Hud.SetRegimentCount((UNIT_TYPE)i, m_RegimentArray[i] != null ? m_RegimentArray[i].GetAliveCount() : 0);
	}

	public void Retreat()
	{
		m_bRetreat = true;
	}

	// The enemy shots hit; true when no soldier is left.
	public bool Resolve(ref ShotContainer Shots, BattleField map)
	{
		for (int i = 0; i < Shots.m_BattleShotArray.Length; ++i)
		{
			BattleShot Shot = Shots.m_BattleShotArray[i];
			if (Shot.m_Bs == GetBattleSide())
				continue;
			for (int j = 0; j < m_RegimentArray.Length; ++j)
			{
				if (GetRegiment((UNIT_TYPE)j) != null)
					m_RegimentArray[j].Resolve(Shot);
			}
		}
		UpdateHud();
		return GetSoldiersCount() == 0;
	}

	public void ResolveBridge(BattleField map)
	{
		for (int i = 0; i < m_RegimentArray.Length; ++i)
		{
			if (GetRegiment((UNIT_TYPE)i) != null)
				m_RegimentArray[i].ResolveBridge(map);
		}
	}

	public ArmyRegimentInfo GetSurvivor()
	{
		ArmyRegimentInfo Survivor = new ArmyRegimentInfo();
		Survivor.nInf = m_RegimentArray[(int)UNIT_TYPE.UType_Infentry] != null ? m_RegimentArray[(int)UNIT_TYPE.UType_Infentry].GetAliveCount() : 0;
		Survivor.nArt = m_RegimentArray[(int)UNIT_TYPE.UType_Artillry] != null ? m_RegimentArray[(int)UNIT_TYPE.UType_Artillry].GetAliveCount() : 0;
		Survivor.nCav = m_RegimentArray[(int)UNIT_TYPE.UType_Cavalry] != null ? m_RegimentArray[(int)UNIT_TYPE.UType_Cavalry].GetAliveCount() : 0;
		return Survivor;
	}

	public int GetSoldiersCount()
	{
		ArmyRegimentInfo Survivor = GetSurvivor();
		return Survivor.nInf + Survivor.nArt + Survivor.nCav;
	}

	// Every regiment stops walking and firing.
	public void Halte()
	{
		for (int i = 0; i < m_RegimentArray.Length; ++i)
		{
			if (GetRegiment((UNIT_TYPE)i) != null)
			{
				m_RegimentArray[i].StopMove();
				m_RegimentArray[i].StopFire();
			}
		}
	}

	public void Destroy()
	{
		for (int i = 0; i < m_RegimentArray.Length; ++i)
		{
			if (m_RegimentArray[i] != null)
				m_RegimentArray[i].Destroy();
			m_RegimentArray[i] = null;
		}
		m_Controller.Destroy();
	}

	// The living regiment of the type, null for none (UType_Count included).
	public Regiment GetRegiment(UNIT_TYPE uType)
	{
		if (uType >= UNIT_TYPE.UType_Count || m_RegimentArray[(int)uType] == null || m_RegimentArray[(int)uType].GetAliveCount() == 0)
			return null;
		return m_RegimentArray[(int)uType];
	}

	public bool IsDeadTroup(UNIT_TYPE uType)
	{
		return GetRegiment(uType) == null;
	}

	// Bit 1<<type for each living regiment.
	public int GetAliveType()
	{
		int nMask = 0;
		for (int i = 0; i < 3; ++i)
			nMask |= IsDeadTroup((UNIT_TYPE)i) ? 0 : 1 << i;
		return nMask;
	}

	public Vector2 GetPointOfFire(UNIT_TYPE uType)
	{
		Regiment Reg = GetRegiment(uType);
		return Reg != null ? Reg.ComputeRegCenter() : Vector2.zero;
	}

	public Rect GetZoneOfFire(UNIT_TYPE uType)
	{
		Regiment Reg = GetRegiment(uType);
		return Reg != null ? Reg.GetHitZone() : new Rect();
	}

	public float GetRegimentSpeed(UNIT_TYPE uType)
	{
		Regiment Reg = GetRegiment(uType);
		return Reg != null ? Reg.m_UnitInfo.fUnitSpeed : 0f;
	}

	// From vPos to the regiment; zero for none.
	public Vector2 GetRegimentDistanceTo(UNIT_TYPE uType, Vector2 vPos)
	{
		Regiment Reg = GetRegiment(uType);
		return Reg != null ? Reg.ComputeRegCenter() - vPos : Vector2.zero;
	}

	// The regiment one of whose units is at vPos, UType_Count for none.
	public UNIT_TYPE GetRegimentAtPos(Vector2 vPos)
	{
		for (int i = 0; i < 3; ++i)
		{
			Regiment Reg = GetRegiment((UNIT_TYPE)i);
			if (Reg != null && Reg.IsSelected(vPos))
				return (UNIT_TYPE)i;
		}
		return UNIT_TYPE.UType_Count;
	}

	public UNIT_TYPE GetSelection()
	{
		return m_SelectedType;
	}

	// The selected regiment shows it, on its units when the controller shows selections.
	public void SetSelection(UNIT_TYPE uType)
	{
		m_SelectedType = uType;
		for (int i = 0; i < 3; ++i)
		{
			Regiment Reg = GetRegiment((UNIT_TYPE)i);
			if (Reg != null)
				Reg.SetSelected(m_Controller.m_bIsSelectionShow && i == (int)uType);
		}
		if (m_Hud != null)
			m_Hud.SetSelected(m_Controller.m_bIsSelectionShow ? uType : UNIT_TYPE.UType_Count);
	}

	// The next living regiment (keyboard).
	public void ChangeSelection(int nStep)
	{
		for (int i = 1; i <= 3; ++i)
		{
			UNIT_TYPE uType = (UNIT_TYPE)((((int)m_SelectedType + nStep * i) % 3 + 3) % 3);
			if (!IsDeadTroup(uType))
			{
				SetSelection(uType);
				return;
			}
		}
	}

	// The keyboard's orders go to the selected regiment.
	public void Reorganize()
	{
		Regiment Reg = GetRegiment(m_SelectedType);
		if (Reg != null)
			Reg.Reorganize(0);
	}

	public void Fire()
	{
		Regiment Reg = GetRegiment(m_SelectedType);
		if (Reg != null)
			Reg.Fire();
	}

	public void EndFire()
	{
		Regiment Reg = GetRegiment(m_SelectedType);
		if (Reg != null)
			Reg.EndFire();
	}

	public void Move(int nMask)
	{
		Regiment Reg = GetRegiment(m_SelectedType);
		if (Reg != null)
			Reg.Move(nMask);
	}
}
