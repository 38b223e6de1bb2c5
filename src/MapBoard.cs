/*
 * Builds the campaign map from an XML file and answers queries on it. LoadFile streams the XML and
 * creates a Country for each COUNTRY element, a RailWay for each RAILWAY element and a MapEvent
 * for each MAPEVENT element. Countries hang under BackGroundMap. Init loads the file, then counts
 * the distinct rail terminal countries, so the country list must already be filled before that
 * count runs. Lookups go by country id or by a position tested against each country's sprite
 * bounds and texture. SaveFile writes only the country list.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using UnityEngine;
    
public class MapBoard : MonoBehaviour
{
    public struct RailWay
    {
        /// <summary>
        /// Country ids along one railway, in step order. The first and last entries are its
        /// terminals.
        /// </summary>
        public int[]                    CountryIdArray;
    }

    public List<Country>                m_CountryList = new List<Country>();

    private List<RailWay>               m_RailWayList = new List<RailWay>();
    private List<MapEvent>              m_MapEvent = new List<MapEvent>();
    public  PackedSprite                ArmyflagPrefab;
    public  GameObject                  BackGroundMap;
	public  PackedSprite[]              HighLightRailArray;
    /// <summary>
    /// Overwritten by ComputeRailStationCount with the number of distinct railway terminal
    /// countries.
    /// </summary>
    private int                         m_nRailStationCount = 5;

    private void Start()
    {

    }

    private void Update()
    {

    }

    public void 			Init(string sFileName)
	{
		Debug.Log("### sFileName : " + sFileName);
		LoadFile(sFileName);
		ComputeRailStationCount();
	}

    public bool 			LoadFile(string sFileName)
    {
        bool bXMLAlternate = true;
		// Tools.LoadTextFile sets bXMLAlternate by reference and decides whether a leading
		// character is skipped before parsing.
		string sText = Tools.LoadTextFile(sFileName, ".xml", ref bXMLAlternate);
		
		// Returns false, with no lists touched, when the loaded text is empty.
		if( sText != string.Empty )
        {
            StringReader stringReader = new StringReader(sText);

            if(bXMLAlternate)
                stringReader.Read();

            XmlReader xr = XmlReader.Create(stringReader);
            while (xr.Read())
            {
                if (xr.NodeType == XmlNodeType.Element)
                {
                    switch (xr.Name.ToUpper())
                    {
                        case "COUNTRY":
                            CountryInfos Infos = new CountryInfos();
                            Infos.ReadFromXml(ref xr);
                            Country country = new Country(Infos, ArmyflagPrefab, this.BackGroundMap.transform);
                            Vector3 pos = country.m_Sprite.gameObject.transform.localPosition;
                            // Places each country sprite in front of the background map on z.
                            pos.z = -10;
                            country.m_Sprite.gameObject.transform.localPosition = pos;
                            m_CountryList.Add(country);
                            break;
                        case "RAILWAY":
                            RailWay railway = ReadRailWayFromXml(ref xr);
                            m_RailWayList.Add(railway);
                            break;
                        case "MAPEVENT":
                            MapEvent mapEvent = new MapEvent();
                            mapEvent.m_ParentGameObject = this.BackGroundMap;
                            mapEvent.ReadMapEventFromXml(ref xr);
                            m_MapEvent.Add(mapEvent);
                            break;
                    }
                }
            }
            return true;
        }
        return false;
    }
    
    public bool SaveFile(string sFileName)
    {
        if (!Directory.Exists("MapEditor"))
            Directory.CreateDirectory("MapEditor");
    
        // Writes into a MapEditor folder under the working directory, creating it first if needed.
        StreamWriter sw = File.CreateText("MapEditor/" + sFileName + ".xml");
        StringWriter stringWriter = new StringWriter();
    
        XmlTextWriter xw = new XmlTextWriter(stringWriter);
    
        xw.WriteStartDocument();
        xw.WriteWhitespace("\n");
    
        xw.WriteStartElement("MAP");
    
        foreach (Country c in m_CountryList)
        {
            c.m_Infos.WriteToXml(ref xw);
        }
    
        // WriteEndDocument also closes the still-open MAP element.
        xw.WriteEndDocument();
    
        Debug.Log("### xw.ToString() : " + stringWriter.ToString());
    
        sw.Write(stringWriter.ToString());
    
        sw.Close();
    
        return true;
    }
    
    public RailWay ReadRailWayFromXml(ref XmlReader xr)
    {
        RailWay railway = new RailWay();
        // stepCount sizes the id array. If an STP element is missing, the loop logs an error and
        // stops, leaving the remaining ids at 0.
        int stepCount = int.Parse(xr.GetAttribute("stepCount"));
		if(Tools.FindStartElement("RWSTEP_ARRAY", ref xr))
        {
				railway.CountryIdArray = new int[stepCount];
			
			for(int i = 0; i<stepCount; i++)
			{
				if(!Tools.FindStartElement("STP", ref xr))
				{
					Debug.LogError("Error in XML File, can't find expected STP");
					break;
				}
				railway.CountryIdArray[i] = int.Parse(xr.GetAttribute("nId"));
			}
		}
		// Skips ahead to the closing RAILWAY tag so that LoadFile's loop resumes after this
		// railway rather than inside it.
		while(xr.Read() && ( xr.Name.ToUpper() != "RAILWAY" || xr.NodeType != XmlNodeType.EndElement))
        {
		}
        return railway;

    }

    /// <summary>
    /// Linear search returning the first country with that id, or null.
    /// </summary>
    public Country      GetCountry(int nId)
    {
        foreach (Country c in m_CountryList)
        {
            if (c.m_Infos.m_nId == nId)
                return c;
        }
        return null;
    }

    public Country			GetCountryByPos(Vector2 vPos)
    {
        foreach (Country c in m_CountryList)
        {
			// Builds the sprite rectangle centred on its local position. vPos must be in the same
			// local space.
			Rect mapRect = new Rect(c.m_Sprite.transform.localPosition.x - c.m_Sprite.width  / 2, c.m_Sprite.transform.localPosition.y - c.m_Sprite.height / 2, c.m_Sprite.width , c.m_Sprite.height);

			if (mapRect.Contains(vPos))
            {
				// The offset is taken from the rectangle's corner. A sprite at (100,50), 40 wide
				// and 20 high, spans x 80–120 and y 40–60, so (90,45) becomes (10,5) for the
				// per-pixel IsInTexture check.
				Vector2 vOffsetPos = vPos - new Vector2(mapRect.x, mapRect.y);
				// Where sprites overlap, the first country in list order that passes the texture
				// test wins.
				if (c.IsInTexture(vOffsetPos))
                    return c;
            }
        }
        return null;
    }

    public void ComputeRailStationCount()
    {
        m_nRailStationCount = 0;
        List<int> stationIdList = new List<int>();

        foreach (RailWay rw in m_RailWayList)
        {
            // Only the terminals count. Railways [3,5,7] and [7,9] give stations 3, 7 and 9, so
            // the count is 3.
            Country beginCountry = GetCountry(rw.CountryIdArray[0]);
            Country endCountry = GetCountry(rw.CountryIdArray[rw.CountryIdArray.Length - 1]);

            if (stationIdList.IndexOf(beginCountry.m_Infos.m_nId) == -1)
            {
                stationIdList.Add(beginCountry.m_Infos.m_nId);
                m_nRailStationCount++;
            }

            if (stationIdList.IndexOf(endCountry.m_Infos.m_nId) == -1)
            {
                stationIdList.Add(endCountry.m_Infos.m_nId);
                m_nRailStationCount++;
            }           
        }
    }

    public void ShowHideAllCountry(bool bShow, bool bUpdateFlags)
    {
        foreach (Country c in m_CountryList)
        {
            c.ShowHide(bShow);
            if(bUpdateFlags)
                c.ShowFlag(bShow);
        }
	}
	
	public List<RailWay>	GetRailWays()
	{
		return m_RailWayList;
	}
}
