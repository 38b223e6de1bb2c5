/*
 * Bridges the game to a hosting web page and a score server. Request methods either call page
 * functions through Application.ExternalCall or start WWW downloads. Results come back in two
 * ways: through the public on...Complete methods, which each receive one string, or through Update
 * polling the pending downloads. Every result goes to one registered delegate as an event id, a
 * success flag and a data string, and success always means the returned string was non-empty. The
 * user id stored from a user-infos reply gates the score calls, and a friends reply queues one
 * profile picture download per friend.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using Soldat;


public class FacebookManager: MonoBehaviour  {

	public const int EVENT_GETINFOS = 0;
	public const int EVENT_GETFRIENDS = 1;
	public const int EVENT_DIALOG_FEED = 2;
	public const int EVENT_DIALOG_FRIEND = 3;
	public const int EVENT_DIALOG_PAY = 4;
	public const int EVENT_DIALOG_APPREQ = 5;
	public const int EVENT_POSTSCORE = 6;
	public const int EVENT_GETSCORE = 7;
	public const int EVENT_GETPIC = 8;

	/// <summary>
	/// Sole listener for results. It is null until SetEventDelegate is called and is cleared in
	/// OnDestroy, so no event fires after the object is gone.
	/// </summary>
	FacebookEventDelegate m_eventDelegate;
	
	string m_sUserId;
	string m_sUserName;

	/// <summary>
	/// Maps friend id to name. It stays null until the first friends reply, and IsMyFriend treats
	/// null as having no friends.
	/// </summary>
	Dictionary<string, string>	m_friendsList;
    /// <summary>
    /// Picture downloads still in flight, keyed by user id. An id leaves this map once Update has
    /// loaded its texture, and after that it can be requested again.
    /// </summary>
    Dictionary<string, WWW> m_imgReqsList = new Dictionary<string, WWW>();
    /// <summary>
    /// Texture per user id. It holds null while the download is pending, so GetProfilePic returns
    /// null until the image is ready.
    /// </summary>
    Dictionary<string, Texture2D> m_imgTexsList = new Dictionary<string, Texture2D>();
	
	/// <summary>
	/// At most one pending score post and one score fetch. Starting a new one replaces the
	/// reference, so Update reports only the latest.
	/// </summary>
	WWW				m_wwwPostScore;
    WWW             m_wwwGetScore;

    string m_sLog = string.Empty;
	
	public string GetUserId() { return m_sUserId; }
	public string GetUserName() { return m_sUserName; }
	public Dictionary<string, string> GetFriendsList() { return m_friendsList; }
	public bool IsMyFriend( string sId) {
	    if (m_friendsList != null)
	    {
	        return m_friendsList.ContainsKey(sId);
	    }
	    else
	    {
	        return false;
	    }
	}
	
	//// CALL JAVASCRIPT FUNCTIONS ...
	public void RequestUserInfos()
	{
		AddLog("RequestUserInfos...");
         Debug.Log("##### RequestUserInfos ");	    
		Application.ExternalCall("GetUserInfos");
	}
	
	public void RequestUserFriends()
	{
		AddLog("RequestUserFriends...");
		Application.ExternalCall("GetUserFriends");
	}
	
	public void ShowDialogFeed( string sLinkUrl, string sPictureUrl, string sName, string sCaption, string sDescription)
	{
		AddLog("ShowDialogFeed...");
		object[] oParams =  new object[5] { sLinkUrl, sPictureUrl, sName, sCaption, sDescription};
		Application.ExternalCall("DialogFeed",oParams );
	}

	public void ShowDialogFriend( string sId)
	{
		AddLog("ShowDialogFriend...");
		object[] oParams =  new object[1] { sId, };
		Application.ExternalCall("DialogFriend", oParams );
	}

	public void ShowDialogPay( string sUserId, string sProductId)
	{
		AddLog("ShowDialogPay...");
		object[] oParams =  new object[2] { sUserId, sProductId};
		Application.ExternalCall("DialogPay", oParams);
	}
	
	public void ShowDialogAppReq( string sId, string sMessage, string sTitle, string sData)
	{
		AddLog("ShowDialogAppReq...");
		object[] oParams =  new object[4] { sId, sMessage, sTitle, sData};
		Application.ExternalCall("DialogAppReq", oParams);
	}
	
	// CALL SERVER PHP FUNCTIONS ...
	public bool PostScore(int nScore) 
	{
		// A user-infos reply must have set the id first; otherwise nothing is sent and false is
		// returned.
		if( GetUserId() != null )
		{
			AddLog("PostScore...");
			m_wwwPostScore = new WWW("addscore.php?id=" + GetUserId() + "&score=" + nScore);
			return true;
		}
		AddLog("PostScore : use 'Get info' first");
		return false;
	}
	
	public bool GetScore()
	{
        if (GetUserId() != null)
        {
		
            AddLog("GetScore...");
            m_wwwGetScore = new WWW("getscore.php?id=" + GetUserId());
            return true;
        }
        AddLog("GetScore : use 'Get info' first");
        return false;
	}

    public Texture2D GetProfilePic(string sId)
    {
        if (m_imgTexsList.ContainsKey(sId))
        {
            return m_imgTexsList[sId];
        }
        return null;
    }
    public bool IsProfilePicRequested(string sId)
    {
        return m_imgReqsList.ContainsKey(sId);
    }
    public bool RequestProfilePic(string sId)
    {
        if (!IsProfilePicRequested(sId))
        {
            WWW www = new WWW("http://graph.facebook.com/" + sId + "/picture");
            m_imgReqsList.Add(sId, www);

            // Re-requesting an id that already has a loaded texture resets its entry to null, so
            // no picture is reported until the new download finishes.
            if (m_imgTexsList.ContainsKey(sId))
            {
                m_imgTexsList[sId] = null;
            }
            else
            {
                m_imgTexsList.Add(sId, null);
            }
            return true;
        }
        return false;
    }

	
	public void SetEventDelegate( FacebookEventDelegate del) { m_eventDelegate = del; }
	
	// CALLBACK FROM JAVASCRIPT ...
	
	public void onGetUserInfosComplete( string sFBdata)
	{
		// Expects "id,name": for "12,A" the id is "12" and the name is "A". A reply without a
		// comma leaves the name empty.
		string[] sSplits = sFBdata.Split(',');
		m_sUserId = sSplits[0];
		m_sUserName = sSplits.Length > 1 ? sSplits[1] : string.Empty;

        Debug.Log("#### onGetUserInfosComplete : id=" + m_sUserId + ", name=" + m_sUserName);
		
		CallDelegate( EVENT_GETINFOS, sFBdata != string.Empty);
		
		AddLog("onGetUserInfosComplete : id=" + m_sUserId + ", name=" + m_sUserName);
	}
	
	public void onGetUserFriendsComplete( string sFBdata)
	{
		m_friendsList = new Dictionary<string, string>();
		
		// Expects ";"-separated "id,name" pairs with empty entries dropped, so "12,A;34,B;" yields
		// two friends and two picture requests. The list is rebuilt from scratch on every reply.
		string[] arrFriends = sFBdata.Split(new char[1] {';'}, StringSplitOptions.RemoveEmptyEntries);
		
		foreach( string sFriend in arrFriends)
		{
			string[] arrFriend = sFriend.Split(',');
			string sId = arrFriend[0];
			m_friendsList.Add( sId, arrFriend[1]);
			
			RequestProfilePic( sId);
		}
		
		CallDelegate( EVENT_GETFRIENDS, sFBdata != string.Empty);
		
		AddLog("onGetUserFriendsComplete : friends=" + m_friendsList.Count);
	}
	
	public void onDialogFeedComplete( string sPostId)
	{
		CallDelegate( EVENT_DIALOG_FEED, sPostId != string.Empty, sPostId);
		
		AddLog("onDialogFeedComplete : result=" + sPostId);
	}
	
	public void onDialogFriendComplete( string sResult)
	{
		CallDelegate( EVENT_DIALOG_FRIEND, sResult != string.Empty, sResult);
		
		AddLog("onDialogFriendComplete : result=" + sResult);
	}

	public void onDialogPayComplete( string sResult)
	{
		CallDelegate( EVENT_DIALOG_PAY, sResult != string.Empty, sResult);
		
		AddLog("onDialogPayComplete : result=" + sResult);
	}
	
	public void onDialogAppReqComplete( string sResult)
	{
		CallDelegate( EVENT_DIALOG_APPREQ, sResult != string.Empty, sResult);
		
		AddLog("onDialogAppReqComplete : result=" + sResult);
	}



	// INTERNAL PRIVATE FUNCTIONS ....
	private void CallDelegate( int nEvent, bool bSuccess, string sData = "")
	{
        Debug.Log("#### CallDelegate " + nEvent + " ## " + bSuccess + " ## " + sData);
		if( m_eventDelegate != null)
		{
			m_eventDelegate( nEvent, bSuccess, sData);
		}
	}
	
	private void AddLog( string sText)
	{
		// Prepends, so the most recent entry is always first.
		m_sLog =  sText + "\n" + m_sLog;		
	}

    void OnDestroy()
    {
        m_eventDelegate = null;
    }

	// UNITY FUNCTIONS ...
	public virtual void Update()
    {
        // Iterates over a copy because finished requests are removed from the live map inside the
        // loop.
        foreach (KeyValuePair<string, UnityEngine.WWW> imgReq in new List<KeyValuePair<string, UnityEngine.WWW>>(m_imgReqsList))
        {
            WWW imgWWW = imgReq.Value;
            if (imgWWW.isDone)
            {
                // The texture is created at a placeholder size, and LoadImageIntoTexture replaces
                // its contents with the downloaded image.
                m_imgTexsList[imgReq.Key] = new Texture2D(50, 50);
                imgWWW.LoadImageIntoTexture(m_imgTexsList[imgReq.Key]);

                m_imgReqsList.Remove(imgReq.Key);
                Debug.Log("##### Pic Loaded : " + imgReq.Key);

                CallDelegate(EVENT_GETPIC, true, imgReq.Key);
            }
        }
        
        if (m_wwwPostScore != null && m_wwwPostScore.isDone)
		{
            // A non-empty reply body counts as success. Clearing the field afterwards means each
            // result is reported exactly once.
            CallDelegate( EVENT_POSTSCORE, m_wwwPostScore.text != string.Empty, m_wwwPostScore.text);
	
			AddLog( "PostScore : result=" + m_wwwPostScore.text);
			
			m_wwwPostScore = null;
		}
		
		if (m_wwwGetScore != null && m_wwwGetScore.isDone)
		{
            CallDelegate( EVENT_GETSCORE, m_wwwGetScore.text != string.Empty, m_wwwGetScore.text);
	
			AddLog( "GetScore : result=" + m_wwwGetScore.text);
			
			m_wwwGetScore = null;
		}
	}
}
