// Stand-in for the web page that hosts the web build in its Facebook canvas (the page's script and the Facebook
// sign-in), not for the engine. On a web player Application.ExternalCall reaches it; it answers each call with the
// matching callback, sent to the "FacebookManager" object as the page's script does. The signed-in user (first line)
// and the friends (next lines), "id,name" each, come from FacebookPage.txt beside the build.
using System;
using System.IO;

namespace UnityEngine
{
	internal static class FacebookPage
	{
		const string OBJECT_NAME = "FacebookManager";
		static int s_nPosts, s_nRequests;

		internal static void Call(string sFunction, object[] args)
		{
			string[] sLines = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "FacebookPage.txt"));
			string sUserId = sLines[0].Split(',')[0];
			switch (sFunction)
			{
				case "GetUserInfos": Answer("onGetUserInfosComplete", sLines[0]); break;
				case "GetUserFriends": Answer("onGetUserFriendsComplete", string.Join(";", sLines, 1, sLines.Length - 1)); break;
				case "DialogFeed": Answer("onDialogFeedComplete", sUserId + "_" + (++s_nPosts)); break;		// the new post's id
				case "DialogFriend": Answer("onDialogFriendComplete", args[0].ToString()); break;			// the friend asked
				case "DialogPay": Answer("onDialogPayComplete", ""); break;								// unpaid
				case "DialogAppReq": Answer("onDialogAppReqComplete", (++s_nRequests).ToString()); break;	// the request's id
			}
		}

		static void Answer(string sCallback, string sData)
		{
			GameObject go = GameObject.Find(OBJECT_NAME);
			if (go != null) go.SendMessage(sCallback, sData);
		}
	}
}
