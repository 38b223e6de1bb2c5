// The host's builders of the mini-game scenes (TrainAttack, FortCapture).
using UnityEngine;

public static partial class Scenes
{
	static partial void RegisterTrainAttack()
	{
		StandIn.RegisterScene("TrainAttack", BuildTrainAttack);
	}

	static partial void RegisterFortCapture()
	{
		StandIn.RegisterScene("FortCapture", BuildFortCapture);
	}

	// A SuperSprite with the named animations, each of one element ("Watch:3": three elements;
	// "Idle*": looping) played by a PackedSprite on the same object.
	static SuperSprite Anims(Component comp, params string[] names)
	{
		SuperSprite ss = comp.gameObject.AddComponent<SuperSprite>();
		PackedSprite ps = comp.gameObject.AddComponent<PackedSprite>();
		ss.animations = new SuperSpriteAnim[names.Length];
		for (int i = 0; i < names.Length; i++)
		{
			// "JumpOut:2" splits into "JumpOut" and "2", which gives elements "JumpOut0" and
			// "JumpOut1" with loopCycles 0. "Idle*" has its star trimmed, which gives one element,
			// "Idle", with loopCycles -1. A non-numeric count after the colon makes int.Parse
			// throw.
			string[] parts = names[i].TrimEnd('*').Split(':');
			int nCount = parts.Length > 1 ? int.Parse(parts[1]) : 1;
			ss.animations[i] = new SuperSpriteAnim();
			ss.animations[i].name = parts[0];
			ss.animations[i].loopCycles = names[i].EndsWith("*") ? -1 : 0;
			ss.animations[i].spriteAnims = new SuperSpriteAnimElement[nCount];
			for (int j = 0; j < nCount; j++)
			{
				ss.animations[i].spriteAnims[j] = new SuperSpriteAnimElement();
				// A single element uses the bare animation name. Several elements get the name
				// followed by their index.
				ss.animations[i].spriteAnims[j].animName = nCount > 1 ? parts[0] + j : parts[0];
				ss.animations[i].spriteAnims[j].sprite = ps;
			}
		}
		return ss;
	}

	/// <summary>
	/// Makes nCount child sprites named sName followed by the index. For example, ("m_Heart", 8)
	/// makes m_Heart0 to m_Heart7.
	/// </summary>
	static PackedSprite[] Sprites(string sName, Component parent, int nCount)
	{
		PackedSprite[] array = new PackedSprite[nCount];
		for (int i = 0; i < nCount; i++)
			array[i] = Make<PackedSprite>(sName + i, parent);
		return array;
	}

	/// <summary>
	/// Only this object's own active flag is cleared. It is not SetActiveRecursively.
	/// </summary>
	static PackedSprite Hidden(string sName, Component parent)
	{
		PackedSprite ps = Make<PackedSprite>(sName, parent);
		ps.gameObject.active = false;
		return ps;
	}

	static void BuildTrainAttack()
	{
		MainCamera();
		ATT_Engine eng = Make<ATT_Engine>("ATT_Engine", null);
		eng.gameObject.AddComponent<NetworkView>();	// the online relay (NetworkAttInterface)
		eng.m_Player = Make<ATT_Player>("m_Player", eng);
		eng.m_Player.transform.localPosition = new Vector3(-312f, -204f, 0f);
		// The player's SuperSprite and PackedSprite are added to the player's own object at (-312,
		// -204).
		Anims(eng.m_Player, "Run*", "Shoot", "Crouch*", "Jump", "HitFall", "HitRock", "HitTree", "Reload", "Win", "Lose");

		// The enemy is built as an inactive prefab root. Its animation components are added before
		// Asset finishes it.
		ATT_Enemy enemy = Prefab<ATT_Enemy>("m_Enemy");
		Anims(enemy, "Idle*", "RoofIdle*", "JumpOut:2", "RoofJump:2", "JumpAttack*", "Ground*", "Watch:3", "RoofWatch:3", "Hit");
		eng.m_EnemyPrefab = Asset(enemy, true);

		// Both obstacles get the same seven looping animations.
		eng.m_ObstacleArray = new ATT_Obstacle[2];
		for (int i = 0; i < eng.m_ObstacleArray.Length; i++)
		{
			eng.m_ObstacleArray[i] = Make<ATT_Obstacle>("m_Obstacle" + i, eng);
			Anims(eng.m_ObstacleArray[i], "Rock_0*", "Rock_1*", "Rock_2*", "Tree_0*", "Tree_1*", "Tree_2*", "Crack_0*");
		}
		eng.m_HeartArray = Sprites("m_Heart", eng, 8);
		eng.m_WarningPs = Hidden("m_WarningPs", eng);
		eng.m_HitCursorPs = Hidden("m_HitCursorPs", eng);
		// The clip count comes from the SFX_TYPE enum's SFX_COUNT value.
		eng.m_SfxArray = Clips("AttSfx", (int)ATT_Engine.SFX_TYPE.SFX_COUNT);
	}

	static void BuildFortCapture()
	{
		MainCamera();
		CAP_Engine eng = Make<CAP_Engine>("CAP_Engine", null);
		eng.gameObject.AddComponent<NetworkView>();	// the online relay (NetworkCapInterface)
		// Place i holds nCapacityArray[i] enemies, so places 0 and 2 hold one and places 1 and 3
		// hold two.
		int[] nCapacityArray = { 1, 2, 1, 2 };
		eng.m_HidingPlaceArray = new CAP_HidingPlace[nCapacityArray.Length];
		for (int i = 0; i < nCapacityArray.Length; i++)
		{
			CAP_HidingPlace place = Make<CAP_HidingPlace>("m_HidingPlace" + i, eng);
			// The sprite x offset is -360 + 240i, which gives -360, -120, 120 and 360. The y
			// offset alternates between 150 for even places and 50 for odd ones.
			place.gameObject.AddComponent<PackedSprite>().offset = new Vector3(-360f + i * 240f, i % 2 == 0 ? 150f : 50f, 0f);
			place.m_nEnemyCount = nCapacityArray[i];
			place.m_v3Offset = new Vector3(0f, 40f, 0f);
			eng.m_HidingPlaceArray[i] = place;
		}
		eng.m_Player = Make<CAP_Player>("m_Player", eng);
		Anims(eng.m_Player, "Idle", "Attack", "Hide", "Show", "Reload*", "ReloadBegin", "ReloadEnd", "Hit", "Win", "Lose");

		CAP_Enemy enemy = Prefab<CAP_Enemy>("m_Enemy");
		Anims(enemy, "Appear", "Aim*", "Shoot", "Hide", "Hit");
		enemy.m_WarningPs = Make<PackedSprite>("m_WarningPs", enemy);
		enemy.m_WarningPs.transform.localPosition = new Vector3(0f, 80f, 0f);
		eng.m_EnemyPrefab = Asset(enemy, true);

		eng.m_HideButton = Make<UIButton>("m_HideButton", eng);
		eng.m_GaugeSlider = Make<UISlider>("m_GaugeSlider", eng);
		// The gauge slider starts inactive. The bullet sprites and heart sprites, made below,
		// start active.
		eng.m_GaugeSlider.gameObject.active = false;
		eng.m_HeartArray = Sprites("m_Heart", eng, 8);
		eng.m_BulletArray = Sprites("m_Bullet", eng, 8);
		eng.m_ShotPs = Hidden("m_ShotPs", eng);
		eng.m_NopCursorPs = Hidden("m_NopCursorPs", eng);
		eng.m_SfxArray = Clips("CapSfx", CAP_Engine.SFX_COUNT);
	}
}
