using UnityEngine;

/// <summary>
/// The marker of a press made online: BoxGroup shown, TooglePs frame by side.
/// </summary>
[System.Serializable]
public class MultiClickInfo
{
	public GameObject BoxGroup;
	public PackedSprite TooglePs;
}
