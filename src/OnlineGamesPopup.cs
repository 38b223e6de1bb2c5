/*
 * Popup listing games found on the local network. Showing it starts discovery through the shared
 * UDP server and rebuilds the list from Update every REFRESH_TIME seconds. Hiding it stops the
 * timer, disconnects, and hands the back button back to the title menu. Each list row receives its
 * server's info as an encoded string.
 */
using UnityEngine;

using Soldat;

public class OnlineGamesPopup : MonoBehaviour {


    public UIScrollList OnlineList;
    public UIActionBtn RefreshBtn;
    public UIActionBtn CancelBtn;

    public GameObject OnlineItemListPrefab;

    public UISlider slider;

    public MNU_Title MenuTitle;

    private const float REFRESH_TIME = 2.0f;
    /// <summary>
    /// Time of the last rebuild, or -1 while the popup is hidden, which stops periodic refreshes.
    /// </summary>
    private float m_fShowStartTimer = -1;

    void Start()
    {
        if (RefreshBtn != null)
        {
            RefreshBtn.SetValueChangedDelegate(new EZValueChangedDelegate(OnRefresh));
        }
        if (CancelBtn != null)
        {
            CancelBtn.SetValueChangedDelegate(new EZValueChangedDelegate(OnCancel));
        }
    }

    void Update()
    {
        if (m_fShowStartTimer != -1)
        {
            float fTime = Time.time;
            if (fTime - m_fShowStartTimer > REFRESH_TIME)
            {
                m_fShowStartTimer = fTime;
                ShowHostGames();
            }
        }

        bool bShowSlider = false;
        // The slider appears only while part of the list is out of view.
        if (OnlineList != null && OnlineList.UnviewableArea > 0)
        {
            bShowSlider = true;
        }
        if (slider != null)
        {
            slider.gameObject.SetActiveRecursively(bShowSlider);
        }
    }

    public void ShowHide( bool bIsShow)
    {
        gameObject.SetActiveRecursively(bIsShow);
        GameSingleton singleton = GameSingleton.Instance;
        if (bIsShow)
        {
            singleton.m_UDPServer.Join();

            OnRefresh(null);
            // Backdating by REFRESH_TIME forces another rebuild on the next frame: shown at t=5,
            // the timer becomes 3, and at t=5.02 the gap of 2.02 exceeds 2.
            m_fShowStartTimer = (Time.time - REFRESH_TIME);
            singleton.OnBackPressed = new GameSingleton.AndroidBackCallBack(OnCancel);
        }
        else
        {
            m_fShowStartTimer = -1;
            singleton.m_UDPServer.Disconnect();
            singleton.OnBackPressed = new GameSingleton.AndroidBackCallBack(MenuTitle.OnPopupCrossButton);
        }
    }

    private void OnRefresh(IUIObject obj)
    {
        ShowHostGames();
    }

    private void ShowHostGames()
    {
        // The scroll position is saved before clearing and restored after rebuilding, so the
        // periodic refresh does not make the list jump.
        float fPos = OnlineList.ScrollPosition;
        OnlineList.ClearList(true);

        AvailableServer[] availableServer = GameSingleton.Instance.m_UDPServer.GetAvailableServer();
        foreach (AvailableServer aserv in availableServer)
        {
            ShopUIListItem sitem = (ShopUIListItem)OnlineList.CreateItem(OnlineItemListPrefab);
            ServerItemList serverList = sitem.GetComponent<ServerItemList>();
            serverList.SetInfo(aserv.info.GetEncodedString());
            serverList.UpdateRectClip();
        }
        OnlineList.ScrollPosition = fPos;
    }

    private void OnCancel(IUIObject obj)
    {
        ShowHide(false);
    }
    private void OnCancel()
    {
        OnCancel(null);
    }

}
