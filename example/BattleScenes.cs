// The host's builder of the Battle scene and the battle's asset holder prefab (Resources
// "BattleAssetHolder").
using UnityEngine;

public static partial class Scenes
{
	static readonly string[] s_UnitNames = { "Inf", "Art", "Cav" };

	static partial void RegisterBattle()
	{
		StandIn.RegisterScene("Battle", BuildBattle);
		StandIn.RegisterResource("BattleAssetHolder", BattleAssetHolderPrefab());
	}

	static void BuildBattle()
	{
		Camera cam = MainCamera();
		Battle battle = Make<Battle>("Battle", null);
		battle.m_MainCamera = cam;
		battle.m_BkgSprite = Make<Sprite>("m_BkgSprite", cam);
		battle.m_BkgSprite.SetSize(1024, 768);
		battle.m_HudLeftSide = Hud("m_HudLeftSide", cam, "North");
		battle.m_HudRightSide = Hud("m_HudRightSide", cam, "South");
		battle.m_PauseButton = Btn<UIActionBtn>("PauseButton", cam, null, null);
		battle.m_TouchPad = Make<PackedSprite>("TouchPad", cam).gameObject;
		battle.m_TouchPadP1 = Make<PackedSprite>("TouchPadP1", cam).gameObject;
		battle.m_TouchPadP2 = Make<PackedSprite>("TouchPadP2", cam).gameObject;
		battle.m_TactPad = Make<PackedSprite>("TactPad", cam).gameObject;
		Btn<UIActionBtn>("Tact_RetreatButton", battle.m_TactPad.transform, null, null);
	}

	static HudInfos Hud(string sName, Component parent, string sSide)
	{
		HudInfos hud = Make<HudInfos>(sName, parent);
		for (int i = 0; i < 3; i++)
		{
			hud.m_RegCountTextArray[i] = Make<SpriteText>(sSide + s_UnitNames[i] + "Count", hud);
			hud.m_RegSelectPsArray[i] = Make<PackedSprite>(sSide + s_UnitNames[i] + "Selected", hud);
		}
		return hud;
	}

	static PackedSprite SpritePrefab(string sName, float fWidth, float fHeight)
	{
		PackedSprite ps = Prefab<PackedSprite>(sName);
		ps.SetSize(fWidth, fHeight);
		return ps;
	}

	static BattleAssetHolder BattleAssetHolderPrefab()
	{
		BattleAssetHolder holder = Prefab<BattleAssetHolder>("BattleAssetHolder");
		string[] sides = { "North", "South" };
		string[] units = { "Inf", "Art", "Cav", "Horse" };
		// The unit prefabs in the holder's field order: 2 * type + side.
		System.Reflection.FieldInfo[] fields = typeof(BattleAssetHolder).GetFields();
		for (int i = 0; i < 8; i++)
		{
			PackedSprite unit = SpritePrefab(sides[i % 2] + units[i / 2], 32, 32);
			Make<PackedSprite>("Selection", unit);
			fields[i].SetValue(holder, Asset(unit, true));
		}
		holder.BattleBullet = Asset(SpritePrefab("BattleBullet", 4, 2), true);
		holder.BattleCannonBall = Asset(SpritePrefab("BattleCannonBall", 8, 8), true);
		holder.BattleCannonBallImpact = Asset(SpritePrefab("BattleCannonBallImpact", 32, 32), true);
		holder.BattleCrater = Asset(SpritePrefab("BattleCrater", 24, 16), true);
		holder.BattlePosition = Asset(SpritePrefab("BattlePosition", 24, 24), true);
		holder.BattleExplosion = Asset(SpritePrefab("BattleExplosion", 48, 48), true);

		// The river runs down the middle of the field; its mask is black where the water is.
		PackedSprite river = SpritePrefab("River", 80, 768);
		River mask = river.gameObject.AddComponent<River>();
		mask.m_TextureRect = new Rect(-512, -384, 1024, 768);
		mask.m_TextureMask = new Texture2D(1024, 768);
		for (int x = 472; x < 552; x++)
			for (int y = 0; y < 768; y++)
				mask.m_TextureMask.SetPixel(x, y, Color.black);
		holder.RiverPrefabArray = new PackedSprite[] { Asset(river, true) };
		holder.BridgePrefabArray = new Bridge[2];
		for (int i = 0; i < 2; i++)
		{
			PackedSprite bridge = SpritePrefab("Bridge" + i, 160, 60);
			bridge.transform.localPosition = new Vector3(0, i == 0 ? 150 : -150, 800);
			holder.BridgePrefabArray[i] = Asset(bridge, true).gameObject.AddComponent<Bridge>();
		}
		holder.BattlePropsArray = new PackedSprite[2];
		for (int i = 0; i < 2; i++)
		{
			PackedSprite rock = SpritePrefab("Rock" + i, 60, 60);
			rock.transform.localPosition = new Vector3(i == 0 ? -150 : 150, i == 0 ? 60 : -60, 800);
			holder.BattlePropsArray[i] = Asset(rock, true);
		}
		holder.BattleSfxArray = Clips("BattleSfx", 9);
		holder.BattleAmbArray = Clips("BattleAmb", 1);
		GameObject root = new GameObject("NetworkRootReg");
		StandIn.MakePrefab(root);
		holder.NetworkRootReg = root;
		holder.LifeSquare = Asset(SpritePrefab("LifeSquare", 6, 6), true);
		return Asset(holder, true);
	}
}
