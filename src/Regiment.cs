using UnityEngine;

/// <summary>
/// The units of one type of an army, under a root object parented to the camera at its origin, so
/// a unit's local position is its place on the field. Units walk to their own targets (the
/// regiment target plus their place in the formation); the regiment fires them, aims its cannons
/// and takes the shots' hits. A dead unit's slot is null.
/// </summary>
public class Regiment
{
	public const float RELOAD_TIME = 1.5f;
	public const float AIM_TIME = 0.5f;
	public const float UNIT_SPACE = 36f;
	public const float FIRE_OFFSET_Y = 4f;
	public const float FIELD_MARGIN = 32f;
	public const float HUD_HEIGHT = 120f;

	public UNIT_TYPE m_UType;
	public UnitInfo m_UnitInfo;

	private static Rect s_FieldRect = new Rect(-512f, -384f, 1024f, 768f);

	private Units[] m_UnitsArray;
	private int[] m_nBridgeIdArray;
	private float[] m_fLastFireArray;
	private BATTLE_SIDE m_Bs;
	private Battle m_Battle;
	private GameObject m_Root;
	private RegMoveMode m_MoveMode = RegMoveMode.Move_Normal;
	private int m_nFormation = -1;
	private float m_fAimStartTime = -1f;
	private Vector2 m_vAimTarget;

	public Regiment(UNIT_TYPE uType, int nCount, BATTLE_SIDE Bs, Vector2 vPos, Battle battle)
	{
		GameSingleton pGame = GameSingleton.Instance;
		BattleAssetHolder pBah = BattleSingleton.Instance.AssetHolder;
		m_UType = uType;
		m_UnitInfo = pGame.gameConfig.UnitInfoArray[(int)uType];
		m_Bs = Bs;
		m_Battle = battle;

		if (pGame.m_bIsOnlineGame)
		{
			m_Root = Network.Instantiate(pBah.NetworkRootReg, Vector3.zero, Quaternion.Euler(Vector3.zero), 0) as GameObject;
			pGame.m_NetLvlLoad.SetChildrenToMainCamera(m_Root.networkView.viewID);
		}
		else
		{
			m_Root = Object.Instantiate(pBah.NetworkRootReg) as GameObject;
		}
		m_Root.name = "Reg_" + Bs + "_" + uType;
		m_Root.transform.localPosition = Vector3.zero;
		battle.SetParentCamera(m_Root);

		// The holder's unit prefabs are in the order 2*type+side.
		PackedSprite Prefab = (PackedSprite)typeof(BattleAssetHolder).GetFields()[2 * (int)uType + (int)Bs].GetValue(pBah);
		m_UnitsArray = new Units[nCount];
		m_nBridgeIdArray = new int[nCount];
		m_fLastFireArray = new float[nCount];
		for (int i = 0; i < nCount; ++i)
		{
			m_UnitsArray[i] = new Units(Prefab, m_Root, Bs, battle);
			m_nBridgeIdArray[i] = -1;
			m_fLastFireArray[i] = -RELOAD_TIME;
		}
		Reorganize(0);
		for (int i = 0; i < nCount; ++i)
		{
			m_UnitsArray[i].SetLocalPosition(vPos + m_UnitsArray[i].m_OffsetVector);
			m_UnitsArray[i].SetTargetPosition(vPos + m_UnitsArray[i].m_OffsetVector, false);
		}
	}

	public void Destroy()
	{
		for (int i = 0; i < m_UnitsArray.Length; ++i)
		{
			if (m_UnitsArray[i] != null)
				m_UnitsArray[i].Destroy();
			m_UnitsArray[i] = null;
		}
		GameSingleton.Instance.DestroyNetworkObject(m_Root);
		m_Root = null;
	}

	// The field's bounds, from the BattleField's background.
	public static void SetFieldBounds(Rect rField)
	{
		s_FieldRect = rField;
	}

	public static float GetMapMinX() { return s_FieldRect.xMin; }
	public static float GetMapMaxX() { return s_FieldRect.xMax; }
	public static float GetUnitMinX() { return s_FieldRect.xMin + FIELD_MARGIN; }
	public static float GetUnitMaxX() { return s_FieldRect.xMax - FIELD_MARGIN; }
	public static float GetUnitMinY() { return s_FieldRect.yMin + FIELD_MARGIN; }
	public static float GetUnitMaxY() { return s_FieldRect.yMax - HUD_HEIGHT; }

	public int GetUnitsCount()
	{
		return m_UnitsArray.Length;
	}

	public Units GetUnit(int i)
	{
		return m_UnitsArray[i];
	}

	public int GetAliveCount()
	{
		int nCount = 0;
		for (int i = 0; i < m_UnitsArray.Length; ++i)
			nCount += m_UnitsArray[i] != null ? 1 : 0;
		return nCount;
	}

	// The middle of the living units.
	public Vector2 ComputeRegCenter()
	{
		Vector2 vSum = Vector2.zero;
		int nCount = GetAliveCount();
		for (int i = 0; i < m_UnitsArray.Length; ++i)
		{
			if (m_UnitsArray[i] != null)
				vSum += new Vector2(m_UnitsArray[i].GetPosX(), m_UnitsArray[i].GetPosY());
		}
		return nCount > 0 ? vSum / nCount : vSum;
	}

	public float GetUnitX()
	{
		return ComputeRegCenter().x;
	}

	public float GetUnitY()
	{
		return ComputeRegCenter().y;
	}

	public float GetUnitLegY()
	{
		for (int i = 0; i < m_UnitsArray.Length; ++i)
		{
			if (m_UnitsArray[i] != null)
				return GetUnitY() + m_UnitsArray[i].m_unit.BottomRight.y * m_UnitsArray[i].m_Scale;
		}
		return GetUnitY();
	}

	// The muzzle is at the front edge of the unit, FIRE_OFFSET_Y above its middle.
	public float GetfireOffsetX()
	{
		for (int i = 0; i < m_UnitsArray.Length; ++i)
		{
			if (m_UnitsArray[i] != null)
				return m_UnitsArray[i].m_unit.width / 2 * m_UnitsArray[i].m_Scale;
		}
		return 0f;
	}

	public float GetfireOffsetY()
	{
		return FIRE_OFFSET_Y;
	}

	public float GetfireOffsetY(int nUnit)
	{
		return FIRE_OFFSET_Y;
	}

	// The bounding rect of the living units' hit rects.
	public Rect GetHitZone()
	{
		Rect rZone = new Rect();
		bool bFirst = true;
		for (int i = 0; i < m_UnitsArray.Length; ++i)
		{
			if (m_UnitsArray[i] == null)
				continue;
			Rect r = m_UnitsArray[i].GetHitRect();
			if (bFirst)
				rZone = r;
			rZone.xMin = Mathf.Min(rZone.xMin, r.xMin);
			rZone.yMin = Mathf.Min(rZone.yMin, r.yMin);
			rZone.xMax = Mathf.Max(rZone.xMax, r.xMax);
			rZone.yMax = Mathf.Max(rZone.yMax, r.yMax);
			bFirst = false;
		}
		return rZone;
	}

	public bool IsSelected(Vector2 vPos)
	{
		for (int i = 0; i < m_UnitsArray.Length; ++i)
		{
			if (m_UnitsArray[i] != null && m_UnitsArray[i].IsSelected(vPos))
				return true;
		}
		return false;
	}

	public void SetSelected(bool bSelect)
	{
		for (int i = 0; i < m_UnitsArray.Length; ++i)
		{
			if (m_UnitsArray[i] != null)
				m_UnitsArray[i].SetSelected(bSelect);
		}
	}

	public void SetTargetted(bool bTarget)
	{
		for (int i = 0; i < m_UnitsArray.Length; ++i)
		{
			if (m_UnitsArray[i] != null)
				m_UnitsArray[i].SetTargetted(bTarget);
		}
	}

	// The directions a step may take: inside the field, and no unit's feet into the water (a
	// bridge is no water): 1 +x, 2 -x, 4 +y, 8 -y.
	public int CanMove()
	{
		Vector2 vCenter = ComputeRegCenter();
		int nMask = 0;
		nMask |= vCenter.x < GetUnitMaxX() ? (int)BITMASK.BM_Right : 0;
		nMask |= vCenter.x > GetUnitMinX() ? (int)BITMASK.BM_Left : 0;
		nMask |= vCenter.y < GetUnitMaxY() ? (int)BITMASK.BM_Up : 0;
		nMask |= vCenter.y > GetUnitMinY() ? (int)BITMASK.BM_Down : 0;

		BattleField map = m_Battle.GetBattleField();
		float fStep = m_UnitInfo.fUnitSpeed * Time.deltaTime;
		Vector2[] vDirArray = { Vector2.right, -Vector2.right, Vector2.up, -Vector2.up };
		for (int i = 0; i < m_UnitsArray.Length && map.IsaRiver(); ++i)
		{
			if (m_UnitsArray[i] == null)
				continue;
			Vector2 vLeg = new Vector2(m_UnitsArray[i].GetPosX(), m_UnitsArray[i].GetPosY() + m_UnitsArray[i].m_unit.BottomRight.y * m_UnitsArray[i].m_Scale);
			for (int d = 0; d < 4; ++d)
			{
				if (map.GetRiverSide(vLeg + vDirArray[d] * fStep).RSide == RiverSide.RS_Water)
					nMask &= ~(1 << d);
			}
		}
		return nMask;
	}

	/// <summary>
	/// One step of the regiment's speed in the mask's directions (1 +x, 2 -x, 4 +y, 8 -y); bit 16
	/// makes it a charge. Mask 0 stands still.
	/// </summary>
	public void Move(int nMask)
	{
		nMask &= CanMove() | 16;
		float fStep = m_UnitInfo.fUnitSpeed * Time.deltaTime;
		Vector2 vDir = Vector2.zero;
		vDir.x = ((nMask & (int)BITMASK.BM_Right) != 0 ? 1 : 0) - ((nMask & (int)BITMASK.BM_Left) != 0 ? 1 : 0);
		vDir.y = ((nMask & (int)BITMASK.BM_Up) != 0 ? 1 : 0) - ((nMask & (int)BITMASK.BM_Down) != 0 ? 1 : 0);
		SetCharge((nMask & 16) != 0);
		for (int i = 0; i < m_UnitsArray.Length; ++i)
		{
			if (m_UnitsArray[i] != null)
				m_UnitsArray[i].SetTargetPosition((Vector2)m_UnitsArray[i].m_unit.transform.localPosition + vDir * fStep, false);
		}
	}

	void SetCharge(bool bCharge)
	{
		m_MoveMode = bCharge ? RegMoveMode.Move_Charge : RegMoveMode.Move_Normal;
		for (int i = 0; i < m_UnitsArray.Length; ++i)
		{
			if (m_UnitsArray[i] != null)
				m_UnitsArray[i].m_bIsCharge = bCharge;
		}
	}

	/// <summary>
	/// The units' places around the regiment's middle: mode 0 is the battle formation, columns of
	/// three facing the enemy; mode 1 the file that goes through a bridge gate.
	/// </summary>
	public void Reorganize(int nMode)
	{
		if (nMode == m_nFormation)
			return;
		m_nFormation = nMode;
		float fBack = m_Bs == BATTLE_SIDE.BS_Left ? -UNIT_SPACE : UNIT_SPACE;
		int nCount = m_UnitsArray.Length;
		for (int i = 0; i < nCount; ++i)
		{
			if (m_UnitsArray[i] == null)
				continue;
			if (nMode == 0)
				m_UnitsArray[i].m_OffsetVector = new Vector2((i / 3 - (nCount - 1) / 3 / 2f) * fBack, (Mathf.Min(nCount, 3) - 1) / 2f * UNIT_SPACE - (i % 3) * UNIT_SPACE);
			else
				m_UnitsArray[i].m_OffsetVector = new Vector2((i - (nCount - 1) / 2f) * fBack * 0.8f, 0f);
		}
	}

	public void SetUnitTargetPosition(Vector2 vPos, bool bLegPosition, ChargeModif Cm)
	{
		if (Cm != ChargeModif.None)
			SetCharge(Cm == ChargeModif.Charge);
		for (int i = 0; i < m_UnitsArray.Length; ++i)
		{
			if (m_UnitsArray[i] != null)
				m_UnitsArray[i].SetTargetPosition(vPos + m_UnitsArray[i].m_OffsetVector, bLegPosition);
		}
	}

	public RegMoveMode GetMoveMode()
	{
		return m_MoveMode;
	}

	// Every unit stops where it stands.
	public void DisableTargetPosition()
	{
		for (int i = 0; i < m_UnitsArray.Length; ++i)
		{
			if (m_UnitsArray[i] != null)
				m_UnitsArray[i].SetTargetPosition(m_UnitsArray[i].m_unit.transform.localPosition, false);
		}
	}

	public void StopMove()
	{
		DisableTargetPosition();
		SetCharge(false);
	}

	public bool IsUnitsArriveToDestination()
	{
		for (int i = 0; i < m_UnitsArray.Length; ++i)
		{
			if (m_UnitsArray[i] != null && !m_UnitsArray[i].IsArrive())
				return false;
		}
		return true;
	}

	Vector2 GetMuzzle(int i)
	{
		return new Vector2(m_UnitsArray[i].GetPosX() + (m_Bs == BATTLE_SIDE.BS_Left ? 1 : -1) * GetfireOffsetX(), m_UnitsArray[i].GetPosY() + GetfireOffsetY(i));
	}

	/// <summary>
	/// Infantry and cavalry: every loaded unit fires a bullet straight ahead, as far as its range.
	/// Artillery: the cannons are being aimed (ComputeFire), they fire at EndFire.
	/// </summary>
	public void Fire()
	{
		if (m_UType == UNIT_TYPE.UType_Artillry)
			return;

		float fTime = Time.time;
		bool bFired = false;
		for (int i = 0; i < m_UnitsArray.Length; ++i)
		{
			if (m_UnitsArray[i] == null || fTime - m_fLastFireArray[i] < RELOAD_TIME)
				continue;
			m_fLastFireArray[i] = fTime;
			Vector2 vStart = GetMuzzle(i);
			Vector2 vEnd = vStart + new Vector2((m_Bs == BATTLE_SIDE.BS_Left ? 1 : -1) * m_UnitInfo.fFireRange, 0f);
			ShotContainer.Instance.AddShot(new BattleShot(vStart, vEnd, m_Bs, false, 1));
			m_UnitsArray[i].PlayAnim(UNIT_ANIM.Anim_Fire);
			bFired = true;
		}
		if (bFired)
			GameSingleton.Instance.PlaySfx(BattleSingleton.Instance.AssetHolder.BattleSfxArray[m_UType == UNIT_TYPE.UType_Cavalry ? 2 : 0], false);
	}

	/// <summary>
	/// The artillery's aiming step: ActR_Fire while the cannons are being aimed, ActR_Endfire when
	/// they are ready. The aim misses by up to what the target walks while the ball flies, less with
	/// a better precision (none at 100).
	/// </summary>
	public RegimentAction ComputeFire(Vector2 vTarget, float fHitPrecision, float fTargetSpeed)
	{
		float fTime = Time.time;
		if (m_fAimStartTime == -1f)
		{
			m_fAimStartTime = fTime;
			float fFlight = Mathf.Abs(vTarget.x - GetUnitX()) / BattleShot.CANNONBALL_SPEED;
			float fMiss = (100f - fHitPrecision) / 100f * fTargetSpeed * fFlight;
			m_vAimTarget = vTarget + new Vector2(Random.Range(-fMiss, fMiss), 0f);
		}
		return fTime - m_fAimStartTime >= AIM_TIME ? RegimentAction.ActR_Endfire : RegimentAction.ActR_Fire;
	}

	// The aimed cannons fire, each along its row to the aimed x, within range.
	public void EndFire()
	{
		if (m_UType != UNIT_TYPE.UType_Artillry || m_fAimStartTime == -1f)
			return;

		m_fAimStartTime = -1f;
		for (int i = 0; i < m_UnitsArray.Length; ++i)
		{
			if (m_UnitsArray[i] == null)
				continue;
			Vector2 vStart = GetMuzzle(i);
			float fDist = Mathf.Min(Mathf.Abs(m_vAimTarget.x - vStart.x), m_UnitInfo.fFireRange);
			Vector2 vEnd = vStart + new Vector2((m_Bs == BATTLE_SIDE.BS_Left ? 1 : -1) * fDist, 0f);
			ShotContainer.Instance.AddShot(new BattleShot(vStart, vEnd, m_Bs, true, 2));
			m_UnitsArray[i].PlayAnim(UNIT_ANIM.Anim_Fire);
		}
		GameSingleton.Instance.PlaySfx(BattleSingleton.Instance.AssetHolder.BattleSfxArray[1], false);
	}

	public void StopFire()
	{
		m_fAimStartTime = -1f;
	}

	/// <summary>
	/// Walks the units a step of the regiment's speed; a unit the river took is gone. A unit that
	/// arrived forgets the bridge it was going through and takes its final target again, so one at
	/// a bridge's near gate goes on from where it stands, over the bridge.
	/// </summary>
	public void Update(BattleField map)
	{
		float fStep = m_UnitInfo.fUnitSpeed * Time.deltaTime;
		for (int i = 0; i < m_UnitsArray.Length; ++i)
		{
			if (m_UnitsArray[i] == null)
				continue;
			bool bDead = false;
			m_UnitsArray[i].Update(fStep, map, ref bDead, ref m_nBridgeIdArray[i]);
			if (bDead)
				KillUnit(i);
			else if (m_UnitsArray[i].IsArrive())
			{
				m_nBridgeIdArray[i] = -1;
				m_UnitsArray[i].m_TargetPosition = m_UnitsArray[i].m_AbsoluteTargetPosition;
			}
		}
	}

	void KillUnit(int i)
	{
		m_UnitsArray[i].Destroy();
		m_UnitsArray[i] = null;
		GameSingleton.Instance.PlaySfx(BattleSingleton.Instance.AssetHolder.BattleSfxArray[5], false);
	}

	/// <summary>
	/// An enemy shot: a bullet hurts the first unit it is in (and stops), a landed cannonball every
	/// unit within its radius.
	/// </summary>
	public void Resolve(BattleShot Shot)
	{
		Vector2 vPos = Shot.GetPos();
		for (int i = 0; i < m_UnitsArray.Length; ++i)
		{
			if (m_UnitsArray[i] == null)
				continue;
			Rect r = m_UnitsArray[i].GetHitRect();
			bool bHit;
			if (Shot.m_bIsCannonBall)
			{
				bHit = Shot.m_bImpact && (r.center - vPos).magnitude <= BattleShot.CANNONBALL_RADIUS + r.width / 2;
			}
			else
			{
				bHit = !Shot.m_bHit && r.Contains(vPos);
				Shot.m_bHit |= bHit;
				Shot.m_bIsEnded |= bHit;
			}
			if (bHit && m_UnitsArray[i].Hit(Shot.m_nDamage))
				KillUnit(i);
		}
	}

	// A unit whose bridge fell is in the water; the others choose their bridge again.
	public void ResolveBridge(BattleField map)
	{
		for (int i = 0; i < m_UnitsArray.Length; ++i)
		{
			m_nBridgeIdArray[i] = -1;
			if (m_UnitsArray[i] == null)
				continue;
			Vector2 vLeg = new Vector2(m_UnitsArray[i].GetPosX(), m_UnitsArray[i].GetPosY() + m_UnitsArray[i].m_unit.BottomRight.y * m_UnitsArray[i].m_Scale);
			if (map.GetRiverSide(vLeg).RSide == RiverSide.RS_Water)
				KillUnit(i);
		}
	}
}
