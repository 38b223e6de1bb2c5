using System.Xml;
using UnityEngine;

public class CountryInfos
{
	public int m_nId;
	public string m_sName;
	public Vector3 m_vPivot;
	public int[] m_nNeighbourgArray;
	public ARMY_SIDE m_ArmySide;
	public float m_fRailWayTime;
	public float m_fPlainPercent;
	public float m_fCanyonPercent;
	public float m_fRiverPercent;

	public void ReadFromXml(ref XmlReader xr)
	{
		throw new System.NotImplementedException("issue Map");
	}

	public void WriteToXml(ref XmlTextWriter xw)
	{
		throw new System.NotImplementedException("issue Map");
	}
}

public class Country
{
	public static Color COLORSOUTH;

	public CountryInfos m_Infos;
	public PackedSprite m_Sprite;

	public Country(CountryInfos infos, PackedSprite armyFlagPrefab, Transform parent)
	{
		throw new System.NotImplementedException("issue Map");
	}

	public void ShowHide(bool bShow)
	{
		throw new System.NotImplementedException("issue Map");
	}

	public void ShowFlag(bool bShow)
	{
		throw new System.NotImplementedException("issue Map");
	}

	public void UpdateCountrySide()
	{
		throw new System.NotImplementedException("issue Map");
	}

	public bool IsInTexture(Vector2 vPos)
	{
		throw new System.NotImplementedException("issue Map");
	}
}
