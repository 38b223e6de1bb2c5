using UnityEngine;

public class MapControllerOnline : MapController
{
    public void SetListener(MapClientListener lst)
    {
        throw new System.NotImplementedException("issue Online");
    }

    public override Vector2 GetInputPosition()
    {
        throw new System.NotImplementedException("issue Online");
    }

    public override bool IsActionPress()
    {
        throw new System.NotImplementedException("issue Online");
    }

    public override bool GetPinchValue(ref Vector2 vMove, ref float fZoom)
    {
        throw new System.NotImplementedException("issue Online");
    }
}
