using UnityEngine;

/// <summary>
/// The joined player's side on the host: its presses and pinches arrive through the
/// MapClientListener it instantiated, and each is used once.
/// </summary>
public class MapControllerOnline : MapController
{
    private MapClientListener m_Listener = null;

    public MapControllerOnline()
    {
        m_CtrlMode = ControllerMode.Ctrl_Online;
    }

    public void SetListener(MapClientListener lst)
    {
        m_Listener = lst;
    }

    public override Vector2 GetInputPosition()
    {
        if (m_Listener == null)
            return Vector2.zero;
        return m_Listener.m_vPos;
    }

    public override bool IsActionPress()
    {
        if (m_Listener == null || !m_Listener.m_bPress)
            return false;
        m_Listener.m_bPress = false;
        return true;
    }

    public override bool GetPinchValue(ref Vector2 vMove, ref float fZoom)
    {
        if (m_Listener == null || !m_Listener.m_bPinch)
            return false;
        m_Listener.m_bPinch = false;
        vMove = m_Listener.m_vPinchMove;
        fZoom = m_Listener.m_fZoom;
        return true;
    }
}
