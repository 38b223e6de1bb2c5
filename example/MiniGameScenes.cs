// The host's builders of the mini-game scenes (TrainAttack, FortCapture).
using UnityEngine;

public static partial class Scenes
{
	static partial void RegisterTrainAttack()
	{
		StandIn.RegisterScene("TrainAttack", BuildTrainAttack);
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
			string[] parts = names[i].TrimEnd('*').Split(':');
			int nCount = parts.Length > 1 ? int.Parse(parts[1]) : 1;
			ss.animations[i] = new SuperSpriteAnim();
			ss.animations[i].name = parts[0];
			ss.animations[i].loopCycles = names[i].EndsWith("*") ? -1 : 0;
			ss.animations[i].spriteAnims = new SuperSpriteAnimElement[nCount];
			for (int j = 0; j < nCount; j++)
			{
				ss.animations[i].spriteAnims[j] = new SuperSpriteAnimElement();
				ss.animations[i].spriteAnims[j].animName = nCount > 1 ? parts[0] + j : parts[0];
				ss.animations[i].spriteAnims[j].sprite = ps;
			}
		}
		return ss;
	}

	static PackedSprite[] Sprites(string sName, Component parent, int nCount)
	{
		PackedSprite[] array = new PackedSprite[nCount];
		for (int i = 0; i < nCount; i++)
			array[i] = Make<PackedSprite>(sName + i, parent);
		return array;
	}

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
		eng.m_Player = Make<ATT_Player>("m_Player", eng);
		eng.m_Player.transform.localPosition = new Vector3(-312f, -204f, 0f);
		Anims(eng.m_Player, "Run*", "Shoot", "Crouch*", "Jump", "HitFall", "HitRock", "HitTree", "Reload", "Win", "Lose");

		ATT_Enemy enemy = Prefab<ATT_Enemy>("m_Enemy");
		Anims(enemy, "Idle*", "RoofIdle*", "JumpOut:2", "RoofJump:2", "JumpAttack*", "Ground*", "Watch:3", "RoofWatch:3", "Hit");
		eng.m_EnemyPrefab = Asset(enemy, true);

		eng.m_ObstacleArray = new ATT_Obstacle[2];
		for (int i = 0; i < eng.m_ObstacleArray.Length; i++)
		{
			eng.m_ObstacleArray[i] = Make<ATT_Obstacle>("m_Obstacle" + i, eng);
			Anims(eng.m_ObstacleArray[i], "Rock_0*", "Rock_1*", "Rock_2*", "Tree_0*", "Tree_1*", "Tree_2*", "Crack_0*");
		}
		eng.m_HeartArray = Sprites("m_Heart", eng, 8);
		eng.m_WarningPs = Hidden("m_WarningPs", eng);
		eng.m_HitCursorPs = Hidden("m_HitCursorPs", eng);
		eng.m_SfxArray = Clips("AttSfx", (int)ATT_Engine.SFX_TYPE.SFX_COUNT);
	}
}
