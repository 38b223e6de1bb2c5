using UnityEngine;

public class MapControllerPlayer : MapController
{
    public override Vector2 GetInputPosition()
    {
        throw new System.NotImplementedException("issue Map");
    }

    public override bool IsActionPress()
    {
        throw new System.NotImplementedException("issue Map");
    }

    public override bool GetPinchValue(ref Vector2 vMove, ref float fZoom)
    {
        throw new System.NotImplementedException("issue Map");
    }

    public static bool GetPinchValue_static(ref Vector2 vMove, ref float fZoom)
    {
        throw new System.NotImplementedException("issue Map");
    }
}
