using UnityEngine;

public enum MapAudio
{
	Aud_Victory,
	Aud_Defeat,
	Aud_Battle,
	Aud_SelectNorth,
	Aud_SelectSouth,
	Aud_TrainMove,
	Aud_TrainStop,
	Aud_TrainMoney,
	Aud_CloudRain,
	Aud_Bonus_04,
	Aud_Bonus_05,
	Aud_DeathUnit,
	Aud_MexExplode,
	Aud_IndianDance,
	Aud_BoatLeft,
	Aud_Btn,
	Aud_Count
}

/// <summary>
/// The shared prefabs and sounds, on the Resources prefab "AssetHolder". GameAmbArray: 2 defeat,
/// 3 map, 4 title and victory. MapSfxArray is indexed by MapAudio.
/// </summary>
public class AssetHolder : MonoBehaviour
{
	public HelpPopup HelpPopupPrefab;
	public InfoPopup InfoPopupPrefab;
	public InAppPopup InAppPopupPrefab;

	public AudioClip[] GameAmbArray = new AudioClip[0];
	public AudioClip[] MapSfxArray = new AudioClip[0];

	public TextAsset Font3GS;
	public Material Font3GSMat;
}
