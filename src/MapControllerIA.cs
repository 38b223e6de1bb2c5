using UnityEngine;

/// <summary>
/// The computer's side: it presses, every IA_TIME seconds, where a player would tap. Once a turn
/// it shops first, buying the first item the shop lets it have. It then selects its ready armies
/// one by one and moves each a step along MapSpec.Pathfinding towards the nearest country or
/// station it does not own; with nothing left to move, it skips. Its path preference follows the
/// side's difficulty: easy and medium go round the opponent's armies (easy makes no plan next to
/// one and steps to a free neighbour), hard goes through them.
/// </summary>
public class MapControllerIA : MapController
{
    public const float          IA_TIME = 0.5f;

    private static int[]        s_PathPrefArray = {
        MapSpec.PATHPREF_BIGARMY | MapSpec.PATHPREF_AVOIDOPPONENT | MapSpec.PATHPREF_REFUSEOPPONENT,
        MapSpec.PATHPREF_BIGARMY | MapSpec.PATHPREF_AVOIDOPPONENT,
        MapSpec.PATHPREF_BIGARMY };

    private ARMY_SIDE           m_Side;
    private Vector3             m_vTarget = Vector3.zero;
    private int                 m_nMapId = -1;
    private int                 m_nShopTurn = -1;

    public MapControllerIA()
    {
        m_CtrlMode = ControllerMode.Ctrl_IA;
    }

    public void SetMapSpec(MapSpec map, ARMY_SIDE As)
    {
        m_mapSpec = map;
        m_Side = As;
    }

    /// <summary>
    /// The chosen country's pivot, where the map's view shows it.
    /// </summary>
    public override Vector2 GetInputPosition()
    {
        Vector3 vScale = Vector3.one;
        Vector3 vPos = Vector3.zero;
        m_mapSpec.m_PinchManager.GetPinchValue(ref vScale, ref vPos);
        return new Vector2(m_vTarget.x * vScale.x + vPos.x, m_vTarget.y * vScale.y + vPos.y);
    }

    public override bool IsActionPress()
    {
        if (m_LastInputTime != -1 && Time.time - m_LastInputTime < IA_TIME)
        {
            return false;
        }
        ReSetLastInputTime();
        GameSingleton Game = GameSingleton.Instance;
        ShopPopup shop = m_mapSpec.GetShopPopup();
        if (shop.IsOpen())
        {
            for (int i = 0; i < (int)ShopItemList.SI_Count; i++)
            {
                if (shop.BuyItem((ShopItemList)i)) { return false; }
            }
            m_mapSpec.ManageShopButtonPress(false);
            return false;
        }
        HighLightCountry hl = m_mapSpec.GetHighLightCountry();
        switch (m_mapSpec.GetTurnStep())
        {
        case MapTurnStep.Step_SelectArmy:
            int nTurn = Game.GetDate() * 2 + (int)m_Side;
            if (m_nShopTurn != nTurn)
            {
                m_nShopTurn = nTurn;
                m_mapSpec.ManageShopButtonPress(true);
                return false;
            }
            if (!hl.bIsEnable || hl.CtryList.Count == 0)
            {
                m_mapSpec.PlaySkipAction();
                return false;
            }
            return Press(hl.CtryList[0]);
        case MapTurnStep.Step_SelectMove:
            if (hl.CtryList == null || hl.CtryList.Count == 0)
            {
                return false;
            }
            if (m_mapSpec.IsNewUnit())
            {
                return Press(hl.CtryList[0]);
            }
            int nNext = GetNextStep();
            if (nNext != -1)
            {
                return Press(m_mapSpec.GetCountry(nNext));
            }
            Country[] ctArray = m_mapSpec.RemoveEnnemyCountry(m_Side, hl.CtryList.ToArray());
            return Press(ctArray[Random.Range(0, ctArray.Length)]);
        }
        return false;
    }

    private bool Press(Country ct)
    {
        m_vTarget = ct.m_Infos.m_vPivot;
        m_nMapId = ct.m_Infos.m_nId;
        return true;
    }

    /// <summary>
    /// The first step of the shortest path from the selected army to a country or station the side
    /// does not own; -1 when there is none.
    /// </summary>
    private int GetNextStep()
    {
        int nPref = s_PathPrefArray[m_mapSpec.GetSideDifficulty(m_Side)];
        System.Collections.Generic.List<int> targetList = new System.Collections.Generic.List<int>(m_mapSpec.GetNotOwnRailStation(m_Side));
        targetList.AddRange(m_mapSpec.GetOpponentCountryArray(m_Side));
        int[] bestPath = null;
        foreach (int nTarget in targetList)
        {
            int[] path = m_mapSpec.Pathfinding(m_nMapId, nTarget, m_Side, nPref);
            if (path != null && path.Length > 1 && (bestPath == null || path.Length < bestPath.Length))
            {
                bestPath = path;
            }
        }
        return bestPath != null ? bestPath[1] : -1;
    }
}
