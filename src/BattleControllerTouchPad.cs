using UnityEngine;

/// <summary>
/// Local human controller on the tactical pad. A touch on one of its regiments selects it; then a
/// touch on an enemy regiment sends it to attack, a touch on the field sends it there (dragging
/// moves the target). The pad's retreat button retreats. Touches on the pause and retreat buttons
/// are not orders. The markers (BattlePosition: anim 0 move, 1 attack) show each regiment's target.
/// </summary>
public class BattleControllerTouchPad : BattleController
{
	public bool m_bRetreatPress = false;

	protected GameObject m_Pad;
	protected UIActionBtn m_PauseButton;
	protected UIActionBtn m_RetreatButton;
	protected PackedSprite[] m_TargetArray;
	protected bool[] m_bShownArray = new bool[3];

	public BattleControllerTouchPad(GameObject Pad)
	{
		m_Pad = Pad;
		if (m_Pad != null)
			m_Pad.SetActiveRecursively(true);

		m_RegStratInfos = new RegStrategieInfo[3];
		for (int i = 0; i < 3; ++i)
		{
			m_RegStratInfos[i] = new RegStrategieInfo();
			m_RegStratInfos[i].m_bIsActive = true;
			m_RegStratInfos[i].m_ThisTroup = (UNIT_TYPE)i;
			m_RegStratInfos[i].m_TargetTroup = UNIT_TYPE.UType_Count;
			m_RegStratInfos[i].m_StratMove = RegStrategieMove.RSMove_None;
			m_RegStratInfos[i].m_fLastArtShootTime = -1f;
			m_RegStratInfos[i].m_fTimeBeetwentwoShoot = 1f;
			m_RegStratInfos[i].m_fHitPrecision = 100f;
		}

		BattleAssetHolder pBah = BattleSingleton.Instance.AssetHolder;
		m_TargetArray = new PackedSprite[3];
		for (int i = 0; i < 3; ++i)
		{
			m_TargetArray[i] = Object.Instantiate(pBah.BattlePosition) as PackedSprite;
			m_TargetArray[i].name = "Target_" + (UNIT_TYPE)i;
			GameObject Cam = GameObject.Find("Main Camera");
			if (Cam != null)
				m_TargetArray[i].transform.parent = Cam.transform;
			m_TargetArray[i].gameObject.SetActiveRecursively(false);
		}

		InitObject();
	}

	public virtual void InitObject()
	{
		m_bRetreatPress = false;
		Transform RetreatT = m_Pad != null ? m_Pad.transform.Find("Tact_RetreatButton") : null;
		if (RetreatT != null)
		{
			m_RetreatButton = RetreatT.GetComponent<UIActionBtn>();
			m_RetreatButton.SetValueChangedDelegate(OnRetreatPress);
		}
		GameObject PauseObj = GameObject.Find("PauseButton");
		if (PauseObj != null)
			m_PauseButton = PauseObj.GetComponent<UIActionBtn>();
	}

	void OnRetreatPress(IUIObject obj)
	{
		m_bRetreatPress = true;
	}

	public override void Destroy()
	{
		base.Destroy();
		if (m_TargetArray != null)
		{
			for (int i = 0; i < m_TargetArray.Length; ++i)
			{
				if (m_TargetArray[i] != null)
					Object.Destroy(m_TargetArray[i].gameObject);
			}
		}
		m_TargetArray = null;
	}

	public override void Update(Army pArmy, Army pOpponent, BattleField map)
	{
		if (m_bRetreatPress)
		{
			m_bRetreatPress = false;
			pArmy.Retreat();
			return;
		}

		if (Input.GetMouseButton(0))
		{
			Vector2 vPos = Tools.GetTouchPosition(Input.mousePosition, true);
			if (!IsOnButton(m_PauseButton, vPos) && !IsOnButton(m_RetreatButton, vPos))
				ManageTouchAtPosition(vPos, pArmy, pOpponent, Input.GetMouseButtonDown(0));
		}

		for (int i = 0; i < m_RegStratInfos.Length; ++i)
			UpdateForType(pArmy, pOpponent, m_RegStratInfos[i].m_ThisTroup, map);
	}

	static bool IsOnButton(UIActionBtn Btn, Vector2 vPos)
	{
		if (Btn == null || !Btn.gameObject.active)
			return false;
		Vector3 vBtn = Btn.transform.position;
		return Mathf.Abs(vPos.x - vBtn.x) < Btn.width / 2 && Mathf.Abs(vPos.y - vBtn.y) < Btn.height / 2;
	}

	protected void UpdateForType(Army pArmy, Army pOpponent, UNIT_TYPE uType, BattleField map)
	{
		if (BattleSingleton.Instance.IsMoveWithoutRoot())
			UpdateForTypeWithoutMoveRoot(pArmy, pOpponent, uType, map);
		else
			UpdateMove(pArmy, uType, map);

		RegStrategieInfo Strat = m_RegStratInfos[(int)uType];
		if (Strat.m_StratMove == RegStrategieMove.RSMove_None || pArmy.IsDeadTroup(uType))
			ShowTarget(pArmy, uType, false, false, Vector2.zero);
	}

	/// <summary>
	/// A press on one of the army's regiments selects it. Otherwise the selected regiment gets its
	/// order: an enemy regiment pressed is its target, any other point (pressed or dragged to) is
	/// where it goes.
	/// </summary>
	protected void ManageTouchAtPosition(Vector2 vPos, Army pArmy, Army pOpponent, bool bPress)
	{
		if (bPress)
		{
			UNIT_TYPE uMine = pArmy.GetRegimentAtPos(vPos);
			if (uMine != UNIT_TYPE.UType_Count)
			{
				pArmy.SetSelection(uMine);
				GameSingleton.Instance.PlaySfx(BattleSingleton.Instance.AssetHolder.BattleSfxArray[6], false);
				return;
			}
		}

		UNIT_TYPE uSel = pArmy.GetSelection();
		Regiment Reg = pArmy.GetRegiment(uSel);
		if (Reg == null)
			return;

		RegStrategieInfo Strat = m_RegStratInfos[(int)uSel];
		UNIT_TYPE uTarget = pOpponent.GetRegimentAtPos(vPos);
		if (uTarget != UNIT_TYPE.UType_Count)
		{
			if (!bPress)
				return;
			SetTarget(pOpponent, Strat, uTarget);
			Strat.m_StratMove = RegStrategieMove.RSMove_Unit;
			ShowTarget(pArmy, uSel, true, false, vPos);
		}
		else
		{
			SetTarget(pOpponent, Strat, UNIT_TYPE.UType_Count);
			Strat.m_StratMove = RegStrategieMove.RSMove_Pos;
			Strat.m_TargetPos = vPos;
			Reg.SetUnitTargetPosition(vPos, true, ChargeModif.Uncharge);
			if (bPress)
				GameSingleton.Instance.PlaySfx(BattleSingleton.Instance.AssetHolder.BattleSfxArray[7], false);
			ShowTarget(pArmy, uSel, true, true, vPos);
		}
	}

	// The enemy regiment marked as the target, the last one unmarked.
	void SetTarget(Army pOpponent, RegStrategieInfo Strat, UNIT_TYPE uTarget)
	{
		Regiment Last = Strat.m_StratMove == RegStrategieMove.RSMove_Unit ? pOpponent.GetRegiment(Strat.m_TargetTroup) : null;
		if (Last != null)
			Last.SetTargetted(false);
		Strat.m_TargetTroup = uTarget;
		Regiment Target = pOpponent.GetRegiment(uTarget);
		if (Target != null)
			Target.SetTargetted(true);
	}

	// A remote player's marker is shown on its screen, through the battle's network relay. Only a
	// change is shown.
	void ShowTarget(Army pArmy, UNIT_TYPE uType, bool bShow, bool bIsTgtPos, Vector2 vPos)
	{
		int i = (int)uType;
		Vector3 vMarker = new Vector3(vPos.x, vPos.y, 200f);
		if (bShow == m_bShownArray[i] && (!bShow || m_TargetArray[i].transform.localPosition == vMarker))
			return;

		m_bShownArray[i] = bShow;
		m_TargetArray[i].transform.localPosition = vMarker;
		if (pArmy.m_bIsClient)
		{
			pArmy.m_Battle.m_NetInterface.ShowRegTarget(uType, bShow, bIsTgtPos, vPos);
			return;
		}
		m_TargetArray[i].gameObject.SetActiveRecursively(bShow);
		if (bShow)
		{
			m_TargetArray[i].PlayAnim(bIsTgtPos ? 0 : 1);
			if (!bIsTgtPos)
				GameSingleton.Instance.PlaySfx(BattleSingleton.Instance.AssetHolder.BattleSfxArray[8], false);
		}
	}
}
