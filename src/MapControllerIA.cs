using UnityEngine;

public class MapControllerIA : MapController
{
    public void SetMapSpec(MapSpec map, ARMY_SIDE As)
    {
        throw new System.NotImplementedException("issue Map");
    }

    public override Vector2 GetInputPosition()
    {
        throw new System.NotImplementedException("issue Map");
    }

    public override bool IsActionPress()
    {
        throw new System.NotImplementedException("issue Map");
    }
}
