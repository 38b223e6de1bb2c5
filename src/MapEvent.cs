using System.Collections.Generic;
using System.Xml;
using UnityEngine;

/// <summary>
/// A map event of the map file (MAPEVENT: type, mask as MapSpec's EventMask_*, the countries it
/// may strike "1,2", its start x y): its sprite leaves the start for the target country, then the
/// map resolves it.
/// </summary>
public class MapEvent
{
	public const float EVENT_TIME = 2.0f;

	public GameObject m_ParentGameObject;

	private int m_nMask;
	private int[] m_nTargetArray;
	private Vector3 m_vStart;
	private Vector3 m_vTarget;
	private PackedSprite m_Sprite;
	private float m_fStartTime = -1;

	public void ReadMapEventFromXml(ref XmlReader xr)
	{
		m_nMask = XmlConvert.ToInt32(xr.GetAttribute("mask"));
		string[] sIdArray = xr.GetAttribute("targets").Split(',');
		m_nTargetArray = System.Array.ConvertAll(sIdArray, s => XmlConvert.ToInt32(s));
		m_vStart = new Vector3(XmlConvert.ToSingle(xr.GetAttribute("x")), XmlConvert.ToSingle(xr.GetAttribute("y")), MapSpec.MAP_WEATHER_Z);
		GameObject go = new GameObject(xr.GetAttribute("type"));
		go.transform.parent = m_ParentGameObject.transform;
		go.transform.localPosition = m_vStart;
		go.transform.localScale = Vector3.one;
		m_Sprite = go.AddComponent<PackedSprite>();
	}

	/// <summary>
	/// Hides the event's sprite for the whole game.
	/// </summary>
	public void DisableMapEvent()
	{
		m_Sprite.gameObject.active = false;
	}

	/// <summary>
	/// A random target: a raid strikes a country holding an army, a reinforcement an owned
	/// country. -1 when none qualifies.
	/// </summary>
	public int ComputeMapEvent(MapSpec map)
	{
		MapInfo mapInfo = GameSingleton.Instance.GetMapInfo();
		List<int> idList = new List<int>();
		foreach (int nId in m_nTargetArray)
		{
			bool bValid = (m_nMask == MapSpec.EventMask_Reinforcement)
				? mapInfo.GetCountrySide(nId) != ARMY_SIDE.AS_Neutral
				: mapInfo.GetArmyId(nId) != -1;
			if (bValid) { idList.Add(nId); }
		}
		if (idList.Count == 0)
		{
			return -1;
		}
		return idList[Random.Range(0, idList.Count)];
	}

	public void SetMapEventMapId(ARMY_SIDE As, int nMapId, Vector2 vPos)
	{
		m_vTarget = new Vector3(vPos.x, vPos.y, m_vStart.z);
	}

	public void Play(bool bLoop)
	{
		m_fStartTime = Time.time;
		m_Sprite.PlayAnim(0);
		MapSpec.PlaySfx(m_nMask == MapSpec.EventMask_Reinforcement ? MapAudio.Aud_BoatLeft : 
			(m_nMask == MapSpec.EventMask_Indian ? MapAudio.Aud_IndianDance : MapAudio.Aud_MexExplode), bLoop);
	}

	/// <summary>
	/// Moves the sprite to the target; there, back to its start, and (not on a client) the map
	/// resolves the event. True when it is over.
	/// </summary>
	public bool UpdateMapEvent(MapSpec map, bool bIsClient)
	{
		float fRatio = Mathf.Min(1, (Time.time - m_fStartTime) / EVENT_TIME);
		m_Sprite.transform.localPosition = m_vStart + fRatio * (m_vTarget - m_vStart);
		if (fRatio < 1)
		{
			return false;
		}
		m_Sprite.transform.localPosition = m_vStart;
		if (!bIsClient)
		{
			if (m_nMask == MapSpec.EventMask_Reinforcement) { map.ResolveRenfort(); }
			else { map.ResolveEventAttack(); }
		}
		return true;
	}
}
