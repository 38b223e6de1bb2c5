using UnityEngine;

/// <summary>
/// The marker of a press made online: BoxGroup shown, TooglePs frame by side.
/// </summary>
[System.Serializable]
public class MultiClickInfo
{
	public GameObject BoxGroup;
	public PackedSprite TooglePs;

	// Shows the marker of a press, this player's (bIsMe) or the other's, with the presser's side
	// frame.
	public void Show(bool bIsMe)
	{
		if (BoxGroup != null)
		{
			BoxGroup.SetActiveRecursively(true);

			if (TooglePs != null)
			{
				GameSingleton gs = GameSingleton.Instance;
				bool bClient = bIsMe == gs.m_bClientGame;
				bool bServerNorth = gs.gameContext.m_NetInfo.GetServerSide() == ARMY_SIDE.AS_North;

				TooglePs.PlayAnim(bClient != bServerNorth ? 0 : 1);
			}
		}
	}
}
