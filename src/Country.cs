using System.Xml;
using UnityEngine;

/// <summary>
/// A country of the map file (COUNTRY: nId, name, pivot x y, sprite size w h, neighbours "1,2",
/// railTime, the battle terrain shares plain canyon river).
/// </summary>
public class CountryInfos
{
	public int m_nId;
	public string m_sName;
	public Vector3 m_vPivot;
	public Vector2 m_vSize;
	public int[] m_nNeighbourgArray;
	public ARMY_SIDE m_ArmySide = ARMY_SIDE.AS_Neutral;
	public float m_fRailWayTime;
	public float m_fPlainPercent;
	public float m_fCanyonPercent;
	public float m_fRiverPercent;

	public void ReadFromXml(ref XmlReader xr)
	{
		m_nId = XmlConvert.ToInt32(xr.GetAttribute("nId"));
		m_sName = xr.GetAttribute("name");
		m_vPivot = new Vector3(XmlConvert.ToSingle(xr.GetAttribute("x")), XmlConvert.ToSingle(xr.GetAttribute("y")), 0);
		m_vSize = new Vector2(XmlConvert.ToSingle(xr.GetAttribute("w")), XmlConvert.ToSingle(xr.GetAttribute("h")));
		string[] sIdArray = xr.GetAttribute("neighbours").Split(',');
		m_nNeighbourgArray = new int[sIdArray.Length];
		for (int i = 0; i < sIdArray.Length; i++)
		{
			m_nNeighbourgArray[i] = XmlConvert.ToInt32(sIdArray[i]);
		}
		m_fRailWayTime = XmlConvert.ToSingle(xr.GetAttribute("railTime"));
		m_fPlainPercent = XmlConvert.ToSingle(xr.GetAttribute("plain"));
		m_fCanyonPercent = XmlConvert.ToSingle(xr.GetAttribute("canyon"));
		m_fRiverPercent = XmlConvert.ToSingle(xr.GetAttribute("river"));
	}

	public void WriteToXml(ref XmlTextWriter xw)
	{
		xw.WriteStartElement("COUNTRY");
		xw.WriteAttributeString("nId", XmlConvert.ToString(m_nId));
		xw.WriteAttributeString("name", m_sName);
		xw.WriteAttributeString("x", XmlConvert.ToString(m_vPivot.x));
		xw.WriteAttributeString("y", XmlConvert.ToString(m_vPivot.y));
		xw.WriteAttributeString("w", XmlConvert.ToString(m_vSize.x));
		xw.WriteAttributeString("h", XmlConvert.ToString(m_vSize.y));
		xw.WriteAttributeString("neighbours", string.Join(",", System.Array.ConvertAll(m_nNeighbourgArray, n => XmlConvert.ToString(n))));
		xw.WriteAttributeString("railTime", XmlConvert.ToString(m_fRailWayTime));
		xw.WriteAttributeString("plain", XmlConvert.ToString(m_fPlainPercent));
		xw.WriteAttributeString("canyon", XmlConvert.ToString(m_fCanyonPercent));
		xw.WriteAttributeString("river", XmlConvert.ToString(m_fRiverPercent));
		xw.WriteEndElement();
		xw.WriteWhitespace("\n");
	}
}

/// <summary>
/// The country's sprite under the map, at its pivot, tinted by its side, with the side's flag.
/// </summary>
public class Country
{
	public static Color COLORNORTH = new Color(40.0f/255.0f, 160.0f/255.0f, 195.0f/255.0f, 0.5f);
	public static Color COLORSOUTH = new Color(195.0f/255.0f, 60.0f/255.0f, 40.0f/255.0f, 0.5f);

	public CountryInfos m_Infos;
	public PackedSprite m_Sprite;
	public PackedSprite m_Flag;

	public Country(CountryInfos infos, PackedSprite armyFlagPrefab, Transform parent)
	{
		m_Infos = infos;
		GameObject go = new GameObject(infos.m_sName);
		go.transform.parent = parent;
		go.transform.localPosition = infos.m_vPivot;
		go.transform.localScale = Vector3.one;
		m_Sprite = go.AddComponent<PackedSprite>();
		m_Sprite.SetSize(infos.m_vSize.x, infos.m_vSize.y);
		if (armyFlagPrefab != null)
		{
			m_Flag = Object.Instantiate(armyFlagPrefab) as PackedSprite;
			m_Flag.name = infos.m_sName + "Flag";
			m_Flag.transform.parent = go.transform;
			m_Flag.transform.localPosition = new Vector3(0, 0, -1);
			m_Flag.transform.localScale = Vector3.one;
		}
		UpdateCountrySide();
	}

	public void ShowHide(bool bShow)
	{
		m_Sprite.renderer.enabled = bShow;
	}

	public void ShowFlag(bool bShow)
	{
		if (m_Flag != null)
		{
			m_Flag.renderer.enabled = bShow;
		}
	}

	/// <summary>
	/// The side's tint and flag; a neutral country has no flag.
	/// </summary>
	public void UpdateCountrySide()
	{
		ARMY_SIDE As = m_Infos.m_ArmySide;
		m_Sprite.SetColor(As == ARMY_SIDE.AS_North ? COLORNORTH : (As == ARMY_SIDE.AS_South ? COLORSOUTH : Color.white));
		if (m_Flag != null && As != ARMY_SIDE.AS_Neutral)
		{
			m_Flag.PlayAnim(As.ToString());
		}
		ShowFlag(As != ARMY_SIDE.AS_Neutral);
	}

	/// <summary>
	/// vPos from the sprite's lower left corner falls on the country's art (its texture's alpha);
	/// with no art, on the whole sprite.
	/// </summary>
	public bool IsInTexture(Vector2 vPos)
	{
		Material mat = m_Sprite.renderer.sharedMaterial;
		Texture2D mask = mat != null ? mat.mainTexture as Texture2D : null;
		if (mask == null)
		{
			return true;
		}
		return mask.GetPixel((int)vPos.x, (int)vPos.y).a > 0;
	}
}
