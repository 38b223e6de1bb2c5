using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The ground of the battle, in the camera's space (the field is centred on the camera). Its kind
/// comes from GameContext.BattleMapId (MapSpec.ComputeBattleMapId): 0 none, 1 canyon, 2 plain,
/// 3 river and plain, 4 river, 5 canyon and plain. A river map has the river and its bridges, a
/// canyon map the rocks (props) that block the way. Everything is placed from the prefabs, so both
/// peers of an online battle have the same field.
/// </summary>
public class BattleField
{
	private Battle m_Battle;
	private River m_River = null;
	private Bridge[] m_BridgeArray = new Bridge[0];
	private PackedSprite[] m_PropsArray = new PackedSprite[0];
	private List<PackedSprite> m_ImpactList = new List<PackedSprite>();
	private float m_fRiverMinX;
	private float m_fRiverMaxX;

	public BattleField(Sprite Bkg, Transform CamT, Battle battle)
	{
		m_Battle = battle;
		BattleAssetHolder pBah = BattleSingleton.Instance.AssetHolder;
		GameContext pContext = GameSingleton.Instance.gameContext;
		int nMapId = pContext.BattleMapId;

		Regiment.SetFieldBounds(new Rect(-Bkg.width / 2, -Bkg.height / 2, Bkg.width, Bkg.height));

		if ((nMapId == 3 || nMapId == 4) && pBah.RiverPrefabArray.Length > 0)
		{
			m_River = Place(pBah.RiverPrefabArray[0]).GetComponent<River>();
			// The water's width is read on the mask's middle row.
			Rect rMask = m_River.m_TextureRect;
			m_fRiverMinX = rMask.xMax;
			m_fRiverMaxX = rMask.xMin;
			for (float x = rMask.xMin; x < rMask.xMax; ++x)
			{
				if (m_River.IsInRiver(new Vector2(x, 0)))
				{
					m_fRiverMinX = Mathf.Min(m_fRiverMinX, x);
					m_fRiverMaxX = x + 1;
				}
			}
			m_BridgeArray = new Bridge[pBah.BridgePrefabArray.Length];
			for (int i = 0; i < m_BridgeArray.Length; ++i)
				m_BridgeArray[i] = Place(pBah.BridgePrefabArray[i].GetComponent<PackedSprite>()).GetComponent<Bridge>();
		}

		if (nMapId == 1 || nMapId == 5)
		{
			m_PropsArray = new PackedSprite[pBah.BattlePropsArray.Length];
			for (int i = 0; i < m_PropsArray.Length; ++i)
				m_PropsArray[i] = Place(pBah.BattlePropsArray[i]);
		}

		if (pBah.BattleAmbArray.Length > 0)
			pContext.PlayAmbiance(pBah.BattleAmbArray[nMapId % pBah.BattleAmbArray.Length]);
	}

	// An instance of the prefab under the camera, where the prefab places it.
	PackedSprite Place(PackedSprite Prefab)
	{
		PackedSprite ps = Object.Instantiate(Prefab) as PackedSprite;
		m_Battle.SetParentCamera(ps.gameObject);
		return ps;
	}

	static Rect GetSpriteRect(PackedSprite ps)
	{
		Vector3 vPos = ps.transform.localPosition;
		return new Rect(vPos.x - ps.width / 2, vPos.y - ps.height / 2, ps.width, ps.height);
	}

	// The explosions go when their animation is over; the craters stay.
	public void Update()
	{
		for (int i = m_ImpactList.Count - 1; i >= 0; --i)
		{
			if (!m_ImpactList[i].IsAnimating())
			{
				Object.Destroy(m_ImpactList[i].gameObject);
				m_ImpactList.RemoveAt(i);
			}
		}
	}

	public void Destroy()
	{
		if (m_River != null)
			m_River.Destroy();
		m_River = null;
		m_BridgeArray = new Bridge[0];
		m_PropsArray = new PackedSprite[0];
		m_ImpactList.Clear();
	}

	/// <summary>
	/// Cannonballs that landed this frame: on a bridge they wear it down (true when one went), on
	/// land they leave a crater.
	/// </summary>
	public bool Resolve(ref ShotContainer Shots, Battle battle)
	{
		BattleAssetHolder pBah = BattleSingleton.Instance.AssetHolder;
		bool bBridgeChanged = false;
		for (int i = 0; i < Shots.m_BattleShotArray.Length; ++i)
		{
			BattleShot Shot = Shots.m_BattleShotArray[i];
			if (!Shot.m_bImpact)
				continue;

			Vector2 vPos = Shot.GetPos();
			SideInfo Si = GetRiverSide(vPos);
			PackedSprite ps;
			if (Si.RSide == RiverSide.RS_Bridge)
			{
				bBridgeChanged |= m_BridgeArray[Si.nBridgeId].Hit();
				ps = Object.Instantiate(pBah.BattleExplosion) as PackedSprite;
				ps.PlayAnim(0);
				m_ImpactList.Add(ps);
			}
			else if (Si.RSide != RiverSide.RS_Water)
			{
				ps = Object.Instantiate(pBah.BattleCrater) as PackedSprite;
			}
			else
			{
				continue;
			}
			ps.transform.localPosition = new Vector3(vPos.x, vPos.y, 900f);
			battle.SetParentCamera(ps.gameObject);
			GameSingleton.Instance.PlaySfx(pBah.BattleSfxArray[Si.RSide == RiverSide.RS_Bridge ? 4 : 3], false);
		}
		return bBridgeChanged;
	}

	public bool IsaRiver()
	{
		return m_River != null;
	}

	float GetRiverCenter()
	{
		return (m_fRiverMinX + m_fRiverMaxX) / 2;
	}

	// The standing bridge whose rect holds the point, -1 if none.
	int GetBridgeId(Vector2 vPos)
	{
		for (int i = 0; i < m_BridgeArray.Length; ++i)
		{
			if (!m_BridgeArray[i].IsDestroyed() && m_BridgeArray[i].GetRect().Contains(vPos))
				return i;
		}
		return -1;
	}

	public SideInfo GetRiverSide(Vector2 vPosLegs)
	{
		SideInfo Si = new SideInfo();
		Si.nBridgeId = -1;
		bool bLeft = vPosLegs.x < GetRiverCenter();
		Si.RSide = bLeft ? RiverSide.RS_Left : RiverSide.RS_Right;
		if (m_River == null)
			return Si;

		bool bInWater = m_River.IsInRiver(vPosLegs);
		Si.nBridgeId = GetBridgeId(vPosLegs);
		if (Si.nBridgeId != -1)
			Si.RSide = bInWater ? RiverSide.RS_Bridge : (bLeft ? RiverSide.RS_GateLeft : RiverSide.RS_GateRight);
		else if (bInWater)
			Si.RSide = RiverSide.RS_Water;
		return Si;
	}

	// 0 left bank, 1 right bank, 2 on the river.
	static int GetBank(RiverSide Rs)
	{
		switch (Rs)
		{
		case RiverSide.RS_Left:
		case RiverSide.RS_GateLeft:
			return 0;
		case RiverSide.RS_Right:
		case RiverSide.RS_GateRight:
			return 1;
		}
		return 2;
	}

	// The middle of a bridge's gate on a bank, at the bridge's height.
	Vector2 GetGate(int nBridgeId, int nBank)
	{
		Rect r = m_BridgeArray[nBridgeId].GetRect();
		return new Vector2(nBank == 0 ? (r.xMin + m_fRiverMinX) / 2 : (m_fRiverMaxX + r.xMax) / 2, r.center.y);
	}

	/// <summary>
	/// When vPos and vTarget are on different banks, vTarget becomes the gate to reach first: the
	/// near gate of the bridge to take, its far gate once at the near one, or the gate toward the
	/// target's bank when on a bridge. The bridge is the committed one while it stands, else the
	/// nearest to the way. A unit that may not turn back gets no way back to NoTurnBackSide's bank.
	/// </summary>
	public void ComputeBridgeTarget(ref SideInfo From, SideInfo To, Vector2 vPos, ref Vector2 vTarget, ref float fTargetYThickness, int nCommittedBridgeId, BATTLE_SIDE NoTurnBackSide)
	{
		if (m_River == null)
			return;

		int nFromBank = GetBank(From.RSide);
		int nToBank = GetBank(To.RSide);
		if (nToBank == 2)
			nToBank = vTarget.x < GetRiverCenter() ? 0 : 1;
		if (nFromBank == nToBank || (int)NoTurnBackSide == nToBank)
			return;

		if (nFromBank == 2)
		{
			if (From.nBridgeId != -1)
			{
				vTarget = GetGate(From.nBridgeId, nToBank);
				fTargetYThickness = 2 * GetBridgeDelta(From.nBridgeId);
			}
			return;
		}

		int nId = -1;
		if (nCommittedBridgeId >= 0 && nCommittedBridgeId < m_BridgeArray.Length && !m_BridgeArray[nCommittedBridgeId].IsDestroyed())
		{
			nId = nCommittedBridgeId;
		}
		else
		{
			float fMin = -1;
			for (int i = 0; i < m_BridgeArray.Length; ++i)
			{
				float fY = m_BridgeArray[i].GetRect().center.y;
				float fDist = Mathf.Abs(vPos.y - fY) + Mathf.Abs(vTarget.y - fY);
				if (!m_BridgeArray[i].IsDestroyed() && (fMin == -1 || fDist < fMin))
				{
					fMin = fDist;
					nId = i;
				}
			}
		}
		if (nId == -1)
			return;

		vTarget = GetGate(nId, From.nBridgeId == nId ? nToBank : nFromBank);
		From.nBridgeId = nId;
		fTargetYThickness = 2 * GetBridgeDelta(nId);
	}

	public float GetBridgeDelta(int nBridgeId)
	{
		if (nBridgeId < 0 || nBridgeId >= m_BridgeArray.Length)
			return -1;
		return m_BridgeArray[nBridgeId].GetDelta();
	}

	static bool Overlaps(Rect a, Rect b)
	{
		return a.xMin < b.xMax && a.xMax > b.xMin && a.yMin < b.yMax && a.yMax > b.yMin;
	}

	/// <summary>
	/// Tests a unit's moved rect: a rock pushes it back out (Block); feet in the water are on a
	/// standing bridge (OnBridge, or OnUnsafeBridge when they slipped over its edge and are set
	/// back on it), drown on a fallen one (Dead), or are pushed back to the bank (Block).
	/// </summary>
	public MapReactor RectMoveTo(ref Rect UnitRect, ref int nLastBridgeId)
	{
		for (int i = 0; i < m_PropsArray.Length; ++i)
		{
			Rect rProp = GetSpriteRect(m_PropsArray[i]);
			if (Overlaps(UnitRect, rProp))
			{
				float fLeft = UnitRect.xMax - rProp.xMin, fRight = rProp.xMax - UnitRect.xMin;
				float fDown = UnitRect.yMax - rProp.yMin, fUp = rProp.yMax - UnitRect.yMin;
				float fMin = Mathf.Min(Mathf.Min(fLeft, fRight), Mathf.Min(fDown, fUp));
				if (fMin == fLeft) UnitRect.x -= fLeft;
				else if (fMin == fRight) UnitRect.x += fRight;
				else if (fMin == fDown) UnitRect.y -= fDown;
				else UnitRect.y += fUp;
				return MapReactor.MapR_Block;
			}
		}

		if (m_River == null)
			return MapReactor.MapR_Normal;

		Vector2 vLeg = new Vector2(UnitRect.center.x, UnitRect.yMin);
		if (!m_River.IsInRiver(vLeg))
			return MapReactor.MapR_Normal;

		for (int i = 0; i < m_BridgeArray.Length; ++i)
		{
			Rect rBridge = m_BridgeArray[i].GetRect();
			if (vLeg.x < rBridge.xMin || vLeg.x > rBridge.xMax || vLeg.y < rBridge.yMin - UnitRect.height / 2 || vLeg.y > rBridge.yMax + UnitRect.height / 2)
				continue;
			bool bOnIt = vLeg.y >= rBridge.yMin && vLeg.y <= rBridge.yMax;
			if (m_BridgeArray[i].IsDestroyed())
			{
				if (bOnIt)
					return MapReactor.MapR_Dead;
				continue;
			}
			nLastBridgeId = i;
			if (bOnIt)
				return MapReactor.MapR_OnBridge;
			UnitRect.y = Mathf.Clamp(vLeg.y, rBridge.yMin, rBridge.yMax);
			return MapReactor.MapR_OnUnsafeBridge;
		}

		if (vLeg.x < GetRiverCenter())
			UnitRect.x -= vLeg.x - m_fRiverMinX + 1;
		else
			UnitRect.x += m_fRiverMaxX - vLeg.x + 1;
		return MapReactor.MapR_Block;
	}

	/// <summary>
	/// The one way to sidestep a block: across the move, toward the bridge the unit goes to (the
	/// last one touched, else the nearest) when the river stops it, else away from the rock.
	/// </summary>
	public int ComputeBlockMask(Rect UnitRect, Vector2 vMove, int nLastBridgeId)
	{
		Vector2 vCenter = UnitRect.center;
		Vector2 vFrom = vCenter - vMove;
		bool bRock = false;
		Rect rMoved = new Rect(UnitRect.x + vMove.x, UnitRect.y + vMove.y, UnitRect.width, UnitRect.height);
		for (int i = 0; i < m_PropsArray.Length; ++i)
		{
			Rect rProp = GetSpriteRect(m_PropsArray[i]);
			if (Overlaps(rMoved, rProp))
			{
				vFrom = rProp.center;
				bRock = true;
			}
		}
		if (!bRock && m_River != null)
		{
			int nId = GetBridgeDelta(nLastBridgeId) != -1 && !m_BridgeArray[nLastBridgeId].IsDestroyed() ? nLastBridgeId : -1;
			bool bSearch = nId == -1;
			for (int i = 0; i < m_BridgeArray.Length && bSearch; ++i)
			{
				if (!m_BridgeArray[i].IsDestroyed() && (nId == -1 || Mathf.Abs(m_BridgeArray[i].GetRect().center.y - UnitRect.yMin) < Mathf.Abs(m_BridgeArray[nId].GetRect().center.y - UnitRect.yMin)))
					nId = i;
			}
			if (nId != -1)
				return m_BridgeArray[nId].GetRect().center.y > UnitRect.yMin ? (int)BITMASK.BM_Up : (int)BITMASK.BM_Down;
		}
		if (Mathf.Abs(vMove.x) >= Mathf.Abs(vMove.y))
			return vCenter.y >= vFrom.y ? (int)BITMASK.BM_Up : (int)BITMASK.BM_Down;
		return vCenter.x >= vFrom.x ? (int)BITMASK.BM_Right : (int)BITMASK.BM_Left;
	}
}
