/*
 * Base input controller whose defaults report no position, no press and no pinch. Subclasses
 * override the virtual queries. m_CtrlMode decides whether the controller counts as AI or as an
 * online client.
 */
using UnityEngine;

public class MapController
{
    /// <summary>
    /// Bit flags that can be OR-ed into one pinch mask. ZoomP with MoveL gives 5.
    /// </summary>
    public const int            PinchCode_ZoomP = 1;
    public const int            PinchCode_ZoomM = 2;
    public const int            PinchCode_MoveL = 4;
    public const int            PinchCode_MoveU = 8;
    public const int            PinchCode_MoveR = 16;
    public const int            PinchCode_MoveD = 32;

    public MapSpec                m_mapSpec = null;
    protected ControllerMode    m_CtrlMode = ControllerMode.Ctrl_P1;
    /// <summary>
    /// Stays -1 until ReSetLastInputTime records Time.time.
    /// </summary>
    protected float             m_LastInputTime = -1;

    public MapController()
    {

    }

    public virtual Vector2 GetInputPosition()
    {
        return Vector2.zero;
    }

    public virtual bool IsActionPress()
    {
        return false;
    }

    public void ReSetLastInputTime()
    {
        m_LastInputTime = Time.time;
    }

    public bool IsIA()
    {
        return m_CtrlMode == ControllerMode.Ctrl_IA;
    }

    public bool IsClient()
    {
        return m_CtrlMode == ControllerMode.Ctrl_Online;
    }

    /// <summary>
    /// The default returns 0, meaning no pinch direction is set.
    /// </summary>
    public virtual int GetPinchMask(MapSpec map)
    {
        return 0;
    }
	
	public virtual bool GetPinchValue(ref Vector2 vMove, ref float fZoom)
    {
        return false;
    }
}
