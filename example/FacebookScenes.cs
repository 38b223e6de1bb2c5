// The host's builders of the web build's parts: the "FacebookCamera" scene, one use of the Facebook bridge, the scene pieces.
using System;
using UnityEngine;
using Soldat;

public static partial class Scenes
{
	static partial void RegisterFacebook()
	{
		StandIn.RegisterScene("FacebookCamera", BuildFacebookCamera);
	}

	static void BuildFacebookCamera()
	{
		Camera cam = Make<Camera>("FacebookCamera", null);
		FacebookScreen screen = cam.gameObject.AddComponent<FacebookScreen>();
		Make<Sprite>("RenderPlane", null);
		Make<Sprite>("Wall", null).renderer.material.mainTexture = new Texture2D(64, 64);
		screen.m_FaceBookProfil = Make<FacebookProfil>("m_FaceBookProfil", screen);
		screen.m_FaceBookProfil.m_Photo = Make<Sprite>("m_Photo", screen.m_FaceBookProfil);
		screen.m_FaceBookProfil.m_stName = Make<SpriteText>("m_stName", screen.m_FaceBookProfil);
		MNU_FBTitle title = Make<MNU_FBTitle>("MNU_FBTitle", screen);
		title.m_audioSrc = title.gameObject.AddComponent<AudioSource>();
		title.m_audioArray = Clips("FBTitleSfx", 1);
	}

	// The page's library as a page would use it: the user, the friends, a feed dialog, a score post (when given) and read.
	public static FacebookManager UseFacebook(FacebookEventDelegate dlg, string sScore)
	{
		GameObject go = GameObject.Find("FacebookManager");
		FacebookManager fb = go != null ? go.GetComponent<FacebookManager>() : new GameObject("FacebookManager").AddComponent<FacebookManager>();
		fb.SetEventDelegate(dlg);
		fb.RequestUserInfos();
		fb.RequestUserFriends();
		fb.ShowDialogFeed("", "", "Soldat", "A campaign won", "The Union holds the capital.");
		if (sScore != null)
		{
			fb.PostScore(int.Parse(sScore));
		}
		fb.GetScore();
		return fb;
	}

	// A background scrolling 30 px/s, a hidden gag at the screen centre, and a buy popup's item.
	public static HiddenGagScript BuildPieces(string sCoin, string sPrice, HiddenGagScript.TriggerHiddenGag dlg)
	{
		AnimateBkg bkg = Make<AnimateBkg>("AnimateBkg", null);
		bkg.m_sprite = bkg.gameObject.AddComponent<Sprite>();
		bkg.m_v2OffsetBySecond = new Vector2(30, 0);

		HiddenGagScript gag = Make<HiddenGagScript>("HiddenGag", null);
		gag.gameObject.AddComponent<BoxCollider>().size = new Vector3(100, 100, 1);
		gag.gameObject.AddComponent<PackedSprite>();
		gag.SetTriggerHiddenGag(dlg);

		FacebookBuyPopup popup = Make<FacebookBuyPopup>("FacebookBuyPopup", null);
		BuyItem item = Make<BuyItem>("BuyItem", popup);
		item.m_sCoinValue = Make<SpriteText>("m_sCoinValue", item);
		item.m_sPriceValue = Make<SpriteText>("m_sPriceValue", item);
		item.m_Btn = Btn<UIActionBtn>("m_Btn", item, null, null);
		item.SetInfos(sCoin, sPrice);
		return gag;
	}
}
