using System.Xml;
using UnityEngine;

public class MapEvent
{
	public GameObject m_ParentGameObject;

	public void ReadMapEventFromXml(ref XmlReader xr)
	{
		throw new System.NotImplementedException("issue Map");
	}

	public void DisableMapEvent()
	{
		throw new System.NotImplementedException("issue Map");
	}

	public int ComputeMapEvent(MapSpec map)
	{
		throw new System.NotImplementedException("issue Map");
	}

	public void SetMapEventMapId(ARMY_SIDE As, int nMapId, Vector2 vPos)
	{
		throw new System.NotImplementedException("issue Map");
	}

	public void Play(bool bLoop)
	{
		throw new System.NotImplementedException("issue Map");
	}

	public bool UpdateMapEvent(MapSpec map, bool bIsClient)
	{
		throw new System.NotImplementedException("issue Map");
	}
}
