using UnityEngine;

[System.Serializable]
public class MapBonusInfo
{
	public int nPrice;
	public int nMaxCount;
}

[System.Serializable]
public class UnitInfo
{
	public float fUnitSpeed;
	public float fFireRange;
}

/// <summary>
/// Game data, on the Resources prefab "GameConfig". StartGoldArray is indexed by GameDifficulty,
/// MapBonusInfoArray by ShopItemList (price, most held at once); the Battle*UnitsCount make a
/// standard army.
/// </summary>
public class GameConfig : MonoBehaviour
{
	public int[] StartGoldArray = { 10, 10, 10 };

	public int BattleArtUnitsCount = 2;
	public int BattleCavUnitsCount = 3;
	public int BattleInfUnitsCount = 6;

	public MapBonusInfo[] MapBonusInfoArray = {
		new MapBonusInfo { nPrice = 5, nMaxCount = 0 },
		new MapBonusInfo { nPrice = 3, nMaxCount = 4 },
		new MapBonusInfo { nPrice = 3, nMaxCount = 3 },
		new MapBonusInfo { nPrice = 3, nMaxCount = 3 },
		new MapBonusInfo { nPrice = 2, nMaxCount = 1 },
		new MapBonusInfo { nPrice = 2, nMaxCount = 1 }
	};

	public int CannonBallAdd = 5;
	public int CannonBallMax = 20;
	public int AmmunitionSpeedMax = 3;
	public int LifeMax = 5;

	// Mini-games: hearts before the SI_LiveUp bonus, the fort's bullets, and the share of the shot
	// delay each SI_ShootSpeed bonus takes off.
	public int MiniGameHeartCount = 3;
	public int FortBulletCount = 6;
	public float ShootSpeedBonusRatio = 0.2f;

	// Battle: UnitInfoArray is indexed by UNIT_TYPE (speed in points a second, fire range in points).
	public UnitInfo[] UnitInfoArray = {
		new UnitInfo { fUnitSpeed = 40f, fFireRange = 200f },
		new UnitInfo { fUnitSpeed = 25f, fFireRange = 600f },
		new UnitInfo { fUnitSpeed = 90f, fFireRange = 40f }
	};
	public float BattleScale = 1f;
}
