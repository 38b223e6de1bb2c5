/*
 * Describes one hosted game and converts it to and from the seven-field, semicolon-separated text
 * broadcast for discovery. Both methods rely on the same fixed field order and must be kept in
 * step.
 */
using UnityEngine;

public class ServerInfo {

	public string ip;
	public bool bJoinNordist;
	public int nEventMask;
	public int nServerDiff;
	public int nClientDiff;
	public int nDate;
	public bool bNewGame;

    public ServerInfo()
    {

    }
    public ServerInfo(string sIp, bool bNordiste, int nMask, int nSerDiff, int nClDiff, int Date, bool bNew)
    {
        ip = sIp;
        bJoinNordist = bNordiste;
        nEventMask = nMask;
        nServerDiff = nSerDiff;
        nClientDiff = nClDiff;
        nDate = Date;
        bNewGame = bNew;
    }

	public string GetEncodedString()
	{
		// Booleans are written as "true" or "false", so a host "h" with true, 5, 1, 2, 3 and false
		// encodes as "h;true;5;1;2;3;false".
		string sData 
		= ip + ";"  
		+ (bJoinNordist?"true":"false") + ";" 
		+ nEventMask.ToString() + ";"
        + nServerDiff.ToString() + ";" 
		+ nClientDiff.ToString() + ";" 
		+ nDate.ToString() + ";" 
		+ (bNewGame?"true":"false") ;
		return sData;
	}

	public static ServerInfo DecodeString( string sTxt)
	{
		string[] sSplits = sTxt.Split(new string[] {";"}, System.StringSplitOptions.None);
		// Any other field count returns null, while a non-numeric number field makes int.Parse
		// throw instead.
		if( sSplits.Length == 7)
		{
			ServerInfo retInfo = new ServerInfo();
			retInfo.ip = sSplits[0];
			retInfo.bJoinNordist = Tools.ReadBool(sSplits[1]);
			retInfo.nEventMask = int.Parse(sSplits[2]);
			retInfo.nServerDiff = int.Parse(sSplits[3]);
			retInfo.nClientDiff = int.Parse(sSplits[4]);
			retInfo.nDate = int.Parse(sSplits[5]);
            retInfo.bNewGame = Tools.ReadBool(sSplits[6]);

            return retInfo;
		}
        else
        {
            return null;
        }
	}
}
