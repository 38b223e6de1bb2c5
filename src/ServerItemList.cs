/*
 * One row of the online games list. It decodes a server's encoded info into a date label, a flag,
 * army and difficulty text for each side, and four event sprites, and it carries a join button
 * created in Awake. Pressing the button connects to the row's server ip and, on success, records
 * the info as the game's network settings. Every frame, UpdateRectClip copies the list item's
 * clipping rectangle, widened sideways, onto all child visuals so they are cut off at the list's
 * edges like the row itself.
 */
using System;
using UnityEngine;

using Soldat;

public class ServerItemList : MonoBehaviour {

    public UIListItem m_uiListItem;

    public UIActionBtn ShopBtnPrefab;
    public SpriteText DateLabel;
    public UIActionBtn m_BtnGo;

    public PackedSprite TacticPs;
    public PackedSprite WeatherPs;
    public PackedSprite RenfortPs;
    public PackedSprite AttackPs;


    /// <summary>
    /// SetInfo uses this only when it holds exactly two entries: index 0 is the joining side and
    /// index 1 is the host side.
    /// </summary>
    public NetSideInfo[] SideInfoArray = new NetSideInfo[0];

    /// <summary>
    /// Extra text elements that only need to be shown, hidden and clipped together with the row.
    /// </summary>
    public SpriteText[] StToClipArray = new SpriteText[0];

    private Vector3[] m_LastClipRect = new Vector3[3] { Vector3.zero, Vector3.zero, Vector3.zero };
    private Vector3 m_LastPos = Vector3.zero;

    private UIScrollList m_ScrollList;
    private ServerInfo m_Info;

    void Awake()
    {
        Vector3 vLocalScale = Vector3.one;

        if (ShopBtnPrefab != null)
        {
            m_BtnGo = GameObject.Instantiate(ShopBtnPrefab) as UIActionBtn;
            // Local scale is read before reparenting and written back afterwards, so the button
            // keeps the prefab's local scale under the row.
            vLocalScale = m_BtnGo.transform.localScale;
            m_BtnGo.transform.parent = gameObject.transform;
            m_BtnGo.transform.localScale = vLocalScale;
            m_BtnGo.SetValueChangedDelegate(new EZValueChangedDelegate(OnGoPress));
            // Wheel input over the button is forwarded to the scroll list, so the list still
            // scrolls when the pointer rests on the button.
            m_BtnGo.AddInputDelegate(new EZInputDelegate(OnBtnInput));
            m_BtnGo.bCallbackWhenDisable = true;

            TranslationScript ts = m_BtnGo.GetComponent<TranslationScript>();
            if (ts != null)
                ts.m_sTextID = "Multi_Join";

            Vector3 vBtnPos = Vector3.zero;
            vBtnPos.x = +300;
            vBtnPos.y = -65;
            vBtnPos.z = -5;
            m_BtnGo.transform.localPosition = vBtnPos;
        }
        m_uiListItem = gameObject.GetComponent<UIListItem>();
    }

    void Start()
    {
     
    }

    public void SetScrollList(UIScrollList scroll)
    {
        m_ScrollList = scroll;
    }

    private void OnBtnInput(ref POINTER_INFO ptr)
    {
        if (m_ScrollList != null)
        {
            m_ScrollList.ScrollWheel(ptr.inputDelta.z);
        }
    }
    public void OnGoPress(IUIObject obj)
    {
        GameSingleton singleton = GameSingleton.Instance;
        // Connect fails, and nothing else changes, when this machine is hosting or the ip is
        // empty. On success the discovery socket is closed.
        if( singleton.m_UDPServer.Connect( m_Info.ip ) )
        {
            singleton.gameContext.m_NetInfo.SetInfo(m_Info, false);
            singleton.m_bClientGame = true;

            singleton.m_UDPServer.CloseClient();
        }
    }

    public void OnCancelOnlinePress()
    {
        GameSingleton singleton = GameSingleton.Instance;
        singleton.m_bClientGame = false;
        singleton.m_UDPServer.Disconnect();
        singleton.ShowInfoText(false, null);
    } 

    /// <summary>
    /// Clipping is refreshed every frame, so it follows any change to the list item's clipping
    /// rectangle.
    /// </summary>
    void Update()
    {
        UpdateRectClip();
    }

    public void SetInfo(string sTxt)
    {
        m_Info = ServerInfo.DecodeString(sTxt);
        if (m_Info != null)
        {
            if (DateLabel != null)
            {
                if (m_Info.bNewGame)
                {
                    // For a new game the label shows 1861 plus nDate, so nDate 3 gives "1864".
                    // Otherwise nDate is a month count inserted into the localized string's
                    // %COUNT% placeholder.
                    DateLabel.Text = ((1860 + 1) + m_Info.nDate).ToString();
                }
                else
                {
                    int nMonth = m_Info.nDate;
                    string sMonth = LangManager.GetInstance().GetString("str_info_elapsedMonth");
                    sMonth = sMonth.Replace("%COUNT%", nMonth.ToString());
                    DateLabel.Text = sMonth;
                }
            }

            if (SideInfoArray != null && SideInfoArray.Length == 2)
            {
                SideInfoArray[0].Diff.Text = Tools.GetForceTextFromDifficulty( (GameDifficulty)m_Info.nClientDiff);
                // The two sides' flags always play opposite frames.
                SideInfoArray[0].flag.PlayAnim(m_Info.bJoinNordist ? 0 : 1);
                // Army frames are grouped by side, with GDiff_Count frames per group, and then
                // indexed by difficulty. With bJoinNordist false and nClientDiff 2, the frame is
                // GDiff_Count + 2. The host side uses the opposite group.
                int nArmyAnim = ((m_Info.bJoinNordist?0:1) * (int)GameDifficulty.GDiff_Count) + m_Info.nClientDiff;
                SideInfoArray[0].Army.PlayAnim(nArmyAnim);

                SideInfoArray[1].Diff.Text = Tools.GetForceTextFromDifficulty((GameDifficulty)m_Info.nServerDiff);
                SideInfoArray[1].flag.PlayAnim(m_Info.bJoinNordist ? 1 : 0);
                nArmyAnim =((m_Info.bJoinNordist ? 1 : 0) * (int)GameDifficulty.GDiff_Count) + m_Info.nServerDiff;
                SideInfoArray[1].Army.PlayAnim(nArmyAnim);
            }

            // Each event bit picks a sprite frame: 0x8 shows frame 1 when set, while 0x2, 0x1 and
            // 0x4 show frame 0 when set. A mask of 0x9 therefore gives frame 1 for tactic, 0 for
            // attack, and 1 for both weather and reinforcement.
            bool bIsSniper = ((m_Info.nEventMask & 0x8) != 0);
            bool bIsAirStrike = ((m_Info.nEventMask & 0x1) != 0);
            bool bIsSun = ((m_Info.nEventMask & 0x2) != 0);
            bool bIsRenf = ((m_Info.nEventMask & 0x4) != 0);

            TacticPs.PlayAnim( bIsSniper?1:0);
            WeatherPs.PlayAnim(bIsSun ? 0:1);
            AttackPs.PlayAnim(bIsAirStrike ? 0:1);
            RenfortPs.PlayAnim(bIsRenf ? 0 : 1);
        }
    }


    public void Show(bool bShow)
    {
        if (DateLabel != null)
        {
            DateLabel.gameObject.SetActiveRecursively(bShow);
        }
        if (SideInfoArray != null)
        {
            for (int i = 0; i < SideInfoArray.Length; ++i)
            {
                SideInfoArray[i].Diff.gameObject.SetActiveRecursively(bShow);
                SideInfoArray[i].flag.gameObject.SetActiveRecursively(bShow);
                SideInfoArray[i].Army.gameObject.SetActiveRecursively(bShow);
            }
        }
        TacticPs.gameObject.SetActiveRecursively(bShow);
        WeatherPs.gameObject.SetActiveRecursively(bShow);
        AttackPs.gameObject.SetActiveRecursively(bShow);
        RenfortPs.gameObject.SetActiveRecursively(bShow);

        for (int i = 0; i < StToClipArray.Length; ++i)
        {
            if (StToClipArray[i] != null)
            {
                StToClipArray[i].gameObject.SetActiveRecursively(bShow);
            }
        }
        renderer.enabled = bShow;
    }

    public void UpdateRectClip()
    {
        if (m_uiListItem != null)
        {
            Rect3D r = m_uiListItem.ClippingRect;
            Vector3 vTopLeft = r.topLeft;
            Vector3 vTopRight = r.topRight;
            Vector3 vBottomLeft = r.bottomLeft;
            Vector3 vPos = gameObject.transform.position;

            // Widens the rectangle by 512 units on each side, so the children are trimmed mainly
            // by the list's top and bottom.
            vTopLeft.x -= 512;
            vBottomLeft.x -= 512;
            vTopRight.x += 512;

            m_LastClipRect[0] = vTopLeft;
            m_LastClipRect[1] = vTopRight;
            m_LastClipRect[2] = vBottomLeft;
            m_LastPos = vPos;

            Rect3D rClip = new Rect3D(vTopLeft, vTopRight, vBottomLeft);

            // A zero-sized rectangle is skipped, leaving every child with the rectangle it last
            // received.
            if (r.height != 0 && r.width != 0)
            {
                if (m_BtnGo != null)
                {
                    m_BtnGo.ClippingRect = rClip;
                    SpriteText goTxt = m_BtnGo.GetComponentInChildren<SpriteText>();
                    if (goTxt != null)
                    {
                        goTxt.ClippingRect = rClip;
                    }
                }
                if (DateLabel != null)
                {
                    DateLabel.ClippingRect = rClip;
                }
                if (TacticPs != null)
                {
                    TacticPs.ClippingRect = rClip;
                }
                if (WeatherPs != null)
                {
                    WeatherPs.ClippingRect = rClip;
                }
                if (AttackPs != null)
                {
                    AttackPs.ClippingRect = rClip;
                }
                if (RenfortPs != null)
                {
                    RenfortPs.ClippingRect = rClip;
                }

                for (int i = 0; i < SideInfoArray.Length; ++i)
                {
                    if (SideInfoArray[i].Diff != null)
                    {
                        SideInfoArray[i].Diff.ClippingRect = rClip;
                    }
                    if (SideInfoArray[i].flag != null)
                    {
                        SideInfoArray[i].flag.ClippingRect = rClip;
                    }
                    if (SideInfoArray[i].Army != null)
                    {
                        SideInfoArray[i].Army.ClippingRect = rClip;
                    }
                }

                for (int i = 0; i < StToClipArray.Length; ++i)
                {
                    if (StToClipArray[i] != null)
                    {
                        StToClipArray[i].ClippingRect = rClip;
                    }
                }
            }
        }
    }




    /// <summary>
    /// Per-side widgets, marked serializable so they can be assigned in the inspector.
    /// </summary>
    [Serializable]
    public class NetSideInfo
    {
        public PackedSprite flag;
        public PackedSprite Army;
        public SpriteText Diff;
    };
}
