// The host's builders of the Ending scene (MNU_End) and of the map's attack popup.
using UnityEngine;

public static partial class Scenes
{
	static partial void RegisterEnding()
	{
		// Each texture is registered under "BKG_" plus its name, for example "BKG_Lose_N", as a
		// blank 1024x768 texture.
		StandIn.RegisterScene("Ending", BuildEnding);
		// The background textures MNU_End loads by name: blank art.
		foreach (string sName in new string[] { "Win_N_Back", "Win_N_Front", "Win_S_Back", "Win_S_Front", "Lose_N", "Lose_S" })
		{
			Texture2D tex = new Texture2D(1024, 768);
			// The texture's own name is also used as the resource key, so the two always match.
			tex.name = "BKG_" + sName;
			StandIn.RegisterResource(tex.name, tex);
		}
	}

	static void BuildEnding()
	{
		MNU_End end = Make<MNU_End>("MNU_End", null);
		end.MainCamera = MainCamera();
		end.BkgSprite = Make<Sprite>("BkgSprite", end);
		end.FgSprite = Make<Sprite>("FgSprite", end);
		end.ST_Title = Make<SpriteText>("ST_Title", end);
		// The skip button is created with no target script and no method name.
		end.SkipButton = Btn<UIActionBtn>("SkipButton", end, null, null);
		// The sprites it clones, hidden in the scene.
		end.BirdSprite = Template(Make<PackedSprite>("BirdSprite", end));
		end.NorthCav = Template(Make<PackedSprite>("NorthCav", end));
		end.NorthInfFg = Template(Make<PackedSprite>("NorthInfFg", end));
		end.NorthInfBkg = Template(Make<PackedSprite>("NorthInfBkg", end));
		end.SouthCav = Template(Make<PackedSprite>("SouthCav", end));
		end.SouthInfFg = Template(Make<PackedSprite>("SouthInfFg", end));
		end.SouthInfBkg = Template(Make<PackedSprite>("SouthInfBkg", end));
		end.NorthLoser = Template(Loser("NorthLoser", end));
		end.SouthLoser = Template(Loser("SouthLoser", end));
	}

	/// <summary>
	/// Deactivates the component's object and all its children, then returns the same component so
	/// the call can be used inline in an assignment.
	/// </summary>
	static T Template<T>(T comp) where T : Component
	{
		comp.gameObject.SetActiveRecursively(false);
		return comp;
	}

	// A loser: one animation of its flag sprite.
	static SuperSprite Loser(string sName, Component parent)
	{
		// The element's animName and the animation's name are both "Wave". Its sprite is a child
		// PackedSprite named "Flag".
		SuperSprite ss = Make<SuperSprite>(sName, parent);
		SuperSpriteAnimElement elt = new SuperSpriteAnimElement();
		elt.animName = "Wave";
		elt.sprite = Make<PackedSprite>("Flag", ss);
		SuperSpriteAnim anim = new SuperSpriteAnim();
		anim.name = "Wave";
		anim.spriteAnims = new SuperSpriteAnimElement[] { elt };
		ss.animations = new SuperSpriteAnim[] { anim };
		return ss;
	}

	static AttackPopup AttackPopupPrefab()
	{
		// Also used by BuildMap for map.AttackPopupPrefab. The popup is finished as an active
		// prefab.
		AttackPopup popup = Prefab<AttackPopup>("AttackPopupPrefab");
		popup.m_SidePs = Make<PackedSprite>("m_SidePs", popup);
		popup.m_ChanceText = Make<SpriteText>("m_ChanceText", popup);
		popup.m_ValueText = Make<SpriteText>("m_ValueText", popup);
		return Asset(popup, true);
	}
}
