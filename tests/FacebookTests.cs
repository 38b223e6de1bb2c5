/*
 * Runs the title and Facebook scenes as a web player and checks three things: the scene cameras
 * draw into a texture shown on a plane, user, friends and score reach a delegate, and the pieces
 * screen animates and plays its gag on taps. The constructor and Dispose bracket every test
 * because xUnit builds a new instance for each one. The platform is therefore set before each
 * title starts and put back afterwards for the other test classes.
 */
using System;
using System.Collections.Generic;
using Soldat;
using UnityEngine;
using Xunit;

// The web build's parts (jobs X1, X2, X4), started as a web player as the example's --webplayer option does.
public class FacebookTests : IDisposable
{
	public FacebookTests()
	{
		Host.NewSaveFolder();
		StandIn.Platform = RuntimePlatform.WindowsWebPlayer;
		FacebookScreen.m_bLoaded = false;	// a new process
	}

	public void Dispose() { StandIn.Platform = RuntimePlatform.WindowsPlayer; }

	[Fact]
	public void TheScenesCamerasRenderIntoTheFacebookScreenTexture()
	{
		Host.StartTitle();
		StandIn.Frame();
		Camera fbCam = GameObject.Find("FacebookCamera").GetComponent<Camera>();
		Camera cam = GameObject.Find("Main Camera").GetComponent<Camera>();
		Assert.Equal(960, cam.targetTexture.width);
		Assert.Same(cam.targetTexture, GameObject.Find("RenderPlane").renderer.material.mainTexture);
		Assert.Equal(384.0, cam.orthographicSize, 3);
		Assert.Equal(new Rect(0, 0, 1, 1), cam.rect);	// the whole texture
		// The Facebook camera draws straight to the screen and is in the UI manager's camera list,
		// so it is the one that takes UI input.
		Assert.Null(fbCam.targetTexture);
		Assert.Contains(fbCam, UIManager.instance.uiCameras);

		Host.Press("m_optionsBtn");
		Assert.Equal("Options", StandIn.LoadedScene);
		// The Options scene's own main camera is pointed at the same texture, so the plane keeps
		// showing whichever scene is loaded.
		Assert.Same(cam.targetTexture, GameObject.Find("Main Camera").GetComponent<Camera>().targetTexture);
	}

	[Fact]
	public void TheUserFriendsAndScoreComeFromThePageAndTheServer()
	{
		List<string> events = new List<string>();
		// Each event becomes one "number flag text" string, so an assert can match all three
		// arguments at once.
		FacebookEventDelegate dlg = (n, b, s) => events.Add(n + " " + b + " " + s);
		Host.StartTitle();
		FacebookManager fb = Scenes.UseFacebook(dlg, "1250");
		StandIn.Frame();
		Assert.Equal("Ada Whitcombe", fb.GetUserName());
		Assert.True(fb.IsMyFriend("100003"));
		Assert.NotNull(fb.GetProfilePic("100003"));
		Assert.Contains("6 True 1250", events);

		Host.StartTitle();
		events.Clear();
		// No score is passed this time, yet event 7 still carries 1250, so the value from the
		// first run is read back.
		Scenes.UseFacebook(dlg, null);
		StandIn.Frame();
		Assert.Contains("7 True 1250", events);
	}

	[Fact]
	public void PiecesScrollPlayTheGagOncePerClickAndShowTheItemTexts()
	{
		Host.StartTitle();
		int nGags = 0;
		Scenes.BuildPieces("500", "4.99", () => nGags++);
		StandIn.Frames(30);
		// After 30 frames the background's lower-left pixel has moved to about 30, one pixel per
		// frame.
		Assert.InRange(GameObject.Find("AnimateBkg").GetComponent<Sprite>().lowerLeftPixel.x, 29f, 30f);
		Tap(512, 384);
		// This second tap comes while the first gag is still animating and does not start another.
		Tap(530, 400);		// still animating
		Assert.Equal(1, nGags);
		StandIn.Frames(15);
		Tap(470, 350);
		// A tap outside the box is ignored, so only two of the four taps play the gag.
		Tap(700, 384);		// outside the box
		Assert.Equal(2, nGags);
		Assert.Equal("500", GameObject.Find("m_sCoinValue").GetComponent<SpriteText>().Text);
		Assert.Equal("4.99", GameObject.Find("m_sPriceValue").GetComponent<SpriteText>().Text);
	}

	static void Tap(float x, float y)
	{
		StandIn.SetMouse(new Vector3(x, y, 0), true, true, true);
		StandIn.Frame();
	}
}
