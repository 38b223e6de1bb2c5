using UnityEngine;

/// <summary>
/// A player at this machine: a press is a mouse click (while no info popup is open). The desktop
/// zooms and pans with keys: keypad plus and minus, then the arrows.
/// </summary>
public class MapControllerPlayer : MapController
{
    public const float          PINCH_ZOOM = 1.25f;
    public const float          PINCH_MOVE = 100.0f;

    private static KeyCode[]    s_PinchKeyArray = { KeyCode.KeypadPlus, KeyCode.KeypadMinus, KeyCode.LeftArrow, KeyCode.UpArrow, KeyCode.RightArrow, KeyCode.DownArrow };

    public MapControllerPlayer()
    {
        m_CtrlMode = ControllerMode.Ctrl_P1;
    }

    public override Vector2 GetInputPosition()
    {
        return Tools.GetTouchPosition(Input.mousePosition, true);
    }

    public override bool IsActionPress()
    {
        return Input.GetMouseButtonDown(0) && m_mapSpec.IsValidInput();
    }

    public override int GetPinchMask(MapSpec map)
    {
        return GetPinchMask_static();
    }

    public override bool GetPinchValue(ref Vector2 vMove, ref float fZoom)
    {
        return GetPinchValue_static(ref vMove, ref fZoom);
    }

    /// <summary>
    /// The zoom factor and the map's move from this frame's keys; false when there is none.
    /// </summary>
    public static bool GetPinchValue_static(ref Vector2 vMove, ref float fZoom)
    {
        int nMask = GetPinchMask_static();
        if ((nMask & PinchCode_ZoomP) != 0) fZoom = PINCH_ZOOM;
        if ((nMask & PinchCode_ZoomM) != 0) fZoom = 1 / PINCH_ZOOM;
        if ((nMask & PinchCode_MoveL) != 0) vMove.x = -PINCH_MOVE;
        if ((nMask & PinchCode_MoveU) != 0) vMove.y = PINCH_MOVE;
        if ((nMask & PinchCode_MoveR) != 0) vMove.x = PINCH_MOVE;
        if ((nMask & PinchCode_MoveD) != 0) vMove.y = -PINCH_MOVE;
        return nMask != 0;
    }

    private static int GetPinchMask_static()
    {
        int nMask = 0;
        for (int i = 0; i < s_PinchKeyArray.Length; i++)
        {
            if (Input.GetKeyDown(s_PinchKeyArray[i])) nMask |= 1 << i;
        }
        return nMask;
    }
}
