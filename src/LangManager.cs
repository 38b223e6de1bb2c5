using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

public class LangManager : MonoBehaviour
{
    private static LangManager m_instance = null;

    private void AddLanguage(string sId, SystemLanguage nId)
    {
        m_langNames.Add(sId);
        m_langId.Add(nId);
    }

    static int m_nCurrentLanguage = 0;
    public static bool m_bIsInitialized = false;
    static bool m_bIsInitializing = false;
    LanguageChangedDelegate m_languageDelegate = null;

    static List<string> m_langNames = null;
    static List<SystemLanguage> m_langId = null;
    static List<Dictionary<string, string>> m_texts = null;
    Dictionary<string, Texture> m_fontsTexture = null;
    Dictionary<string, TextAsset> m_fontsText = null;
    readonly string[] m_sFontsName = new string[] { "Edmunds_32", "Edmunds_48", "Eurosti_32", "InGamePopup"};
    readonly string[] latinLangs = new string[] {"EN", "FR", "SP", "GE", "IT", "NL", "PO", "SW" };

    /// <summary>
    /// Precise the system language if not. Encode lang.txt in UTF8
    /// </summary>
    private void InitLanguageList()
    {
        if (!m_bIsInitialized && !m_bIsInitializing)
        {
            m_langNames = new List<string>();
            m_langId = new List<SystemLanguage>();
            string sFile = Tools.LoadEncryptedTextFile("External/Langs");
            if (string.IsNullOrEmpty(sFile))
            {
                Debug.LogError("Unable to load Langs.txt");
                return;
            }
            string[] sLineArray = sFile.Split(new char[] { '\n' });
            foreach (string sLine in sLineArray)
            {
                if (string.IsNullOrEmpty(sLine))
                {
                    break;
                }
                string sId = sLine.Substring(0, 2);
                SystemLanguage nId;
                switch (sId)
                {
                    case "ID": continue;
                    case "EN": nId = SystemLanguage.English; break;
                    case "FR": nId = SystemLanguage.French; break;
                    case "GE": nId = SystemLanguage.German; break;
                    case "IT": nId = SystemLanguage.Italian; break;
                    case "SP": nId = SystemLanguage.Spanish; break;
                    case "NL": nId = SystemLanguage.Dutch; break;
                    case "PO": nId = SystemLanguage.Portuguese; break;
                    case "SW": nId = SystemLanguage.Swedish; break;
                    case "RU": nId = SystemLanguage.Russian; break;
                    case "CN": nId = SystemLanguage.Chinese; break;
                    case "JP": nId = SystemLanguage.Japanese; break;
                    case "KR": nId = SystemLanguage.Korean; break;
                    default:
                        Debug.LogError("Unknown language : " + sLine);
                        continue;
                }
                AddLanguage(sId, nId);
            }
        }
    }

    void Awake()
    {
        InitLanguageList();

        int nDefaultId = GetLanguageIndex(Application.systemLanguage);
        if (nDefaultId < 0)
        {
            nDefaultId = GetLanguageIndex(SystemLanguage.English);
        }
        if (nDefaultId < 0)
            //Si indisponible ou non supporté, on prends la premiere Langue
        {
            nDefaultId = 0;
        }

        m_nCurrentLanguage = PlayerPrefs.GetInt("Language", nDefaultId);
        if (m_nCurrentLanguage >= m_langNames.Count)
        {
            m_nCurrentLanguage = 0;
        }

        // avoid double init
        if (!m_bIsInitialized && !m_bIsInitializing)
        {
            m_bIsInitializing = true;
            // Read language file
            m_texts = new List<Dictionary<string, string>>();
            m_fontsTexture = new Dictionary<string, Texture>();
            m_fontsText = new Dictionary<string, TextAsset>();
            string[] sLineArray = LoadCSV("Texts/Texts");
            string[] headers = sLineArray[0].Split(new char[] { ';' });
            for (int i = 0; i < m_langNames.Count; i++)
            {
                m_texts.Add(new Dictionary<string, string>());

                int nLang = 0;
                for (; nLang < headers.Length; nLang++)
                {
                    if (m_langNames[i].ToUpper() == headers[nLang].ToUpper())
                    {
                        break;
                    }
                }

                if (nLang < headers.Length && !string.IsNullOrEmpty(headers[nLang]))
                {
                    ParseCSV(sLineArray, nLang, m_texts[i]);
                }
                else
                {
                    Debug.LogWarning("WARNING : Can't find langage '" + m_langNames[i] + "' in texts files.");
                }
            }
            m_bIsInitialized = true;

            m_nCurrentLanguage = Mathf.Max(0, Mathf.Min(m_nCurrentLanguage, m_langNames.Count - 1));

#if UNITY_WEBPLAYER
            StartCoroutine(InitFonts(true));
#else
            StartCoroutine(InitFonts(false));
#endif
        }
    }

    void Start()
    {

    }

    private IEnumerator InitFonts(bool bAsync)
    {
        string sLang = string.Empty;
        switch ( GetCurrentLanguageName() )
        {
            case "JP" :
            case "KR" :
            case "CN" :
            case "RU" :
            sLang = "_" + GetCurrentLanguageName();
            break;
        }
        string sPath = GameContext.GetAssetBundlePath("Fonts" + sLang);
        Debug.Log("Loading " + sPath);
        WWW download = new WWW(sPath);
        if (bAsync)
        {
            yield return download;
        }
        foreach (string sFontName in m_sFontsName)
        {
            m_fontsTexture.Remove(sFontName);
            m_fontsText.Remove(sFontName);

            m_fontsTexture.Add(sFontName, download.assetBundle.Load(sFontName, typeof(Texture)) as Texture);
            m_fontsText.Add(sFontName, download.assetBundle.Load(sFontName, typeof(TextAsset)) as TextAsset);
        }
        download.assetBundle.Unload(false);
        download.Dispose();
        download = null;
    }

    public static int GetLanguageCount()
    {
        if (m_langNames == null)
        {
            return 0;
        }
        return m_langNames.Count;
    }

    /// <summary>
    /// Load language texts files.
    /// /!\ Support linefeed in strings via "\n".
    /// </summary>
    /// <param name="sPath">File path without extension</param>
    /// <returns>List of strings.</returns>
    private string[] LoadCSV(string sPath)
    {
        bool bFound = false;
        string[] output = null;
        string sData = Tools.LoadTextFile(sPath, ".txt", ref bFound);
        if (string.IsNullOrEmpty(sData))
        {
            Debug.LogError(sPath + " is missing !");
        }
        else
        {
            output = sData.Split(new char[] { '\n', '\r' });
        }
        return output;
    }

    /// <summary>
    /// Parse texts file columns and add values to a dictionnary using the id as the key.
    /// /!\ Convert "\n" in linefeeds
    /// </summary>
    /// <param name="sLineArray">File content (String array).</param>
    /// <param name="nColumn">Column of the needed text.</param>
    /// <param name="dictionnary">Output dictionnary.</param>
    private void ParseCSV(string[] sLineArray, int nColumn, Dictionary<string, string> dictionnary)
    {
        for (int i = 1; i < sLineArray.Length; i++)
        {
            string[] data = sLineArray[i].TrimEnd(new char[] { '\r' }).Replace("\\n", "\n").Split(new char[] { ';' });
            if (data.Length > nColumn)
            {
                dictionnary.Add(data[0], data[nColumn]);
            }
        }
    }

    public void SetText(SpriteText spriteText, string sText)
    {
        SetCurrentLangFontForSpriteText(spriteText);
        spriteText.Text = sText;
    }

    public string GetString(string sId)
    {
        string result = string.Empty;
        if(m_texts != null && m_texts.Count > 0)
            m_texts[m_nCurrentLanguage].TryGetValue(sId, out result);
        return result == null ? string.Empty : result;
    }
    public static string GetLanguageName(int nIndex)
    {
        if (nIndex < m_langNames.Count)
        {
            return m_langNames[nIndex];
        }
        return string.Empty;
    }

    public string GetCurrentLanguageName()
    {
        return GetLanguageName(m_nCurrentLanguage);
    }

    public int GetCurrentLanguageId()
    {
        return m_nCurrentLanguage;
    }

    public static int GetLanguageIndex(SystemLanguage nLang)
    {
        for (int i = 0; i < m_langId.Count; i++)
        {
            if (m_langId[i] == nLang)
            {
                return i;
            }
        }
        return -1;
    }

    public static int GetLanguageIndex(string sId)
    {
        for (int i = 0; i < m_langNames.Count; i++)
        {
            if (m_langNames[i] == sId)
            {
                return i;
            }
        }
        return -1;
    }

    public static int GetLanguageCount(SystemLanguage nLang)
    {
        return m_langId.Count;
    }

    public void ChangeCurrentLanguage(bool bForward)
    {
        ChangeCurrentLanguage(m_nCurrentLanguage + (bForward ? 1 : -1));
    }

    public void ChangeCurrentLanguage(string sId)
    {
        int nLang = GetLanguageIndex(sId);
        if (nLang != -1)
        {
            ChangeCurrentLanguage(nLang);
        }
	}

	public void ChangeCurrentLanguage(int nId)
	{
        int nOldLangId = m_nCurrentLanguage;
        m_nCurrentLanguage = nId;
        // Reajust ID in case of it was out of list
        if (m_langNames != null)
        {
            m_nCurrentLanguage = Mathf.Max(0, Mathf.Min(m_nCurrentLanguage, m_langNames.Count - 1));
        }

        //On charge les fonts que, lorsqu'on passe un language en latin a non latin ou le contraire , on charge les fonts, sinon, non
        if (m_fontsText != null && m_fontsTexture != null && NeedChangeFont(GetLanguageName(nOldLangId), GetLanguageName(m_nCurrentLanguage)) )
        {
#if UNITY_WEBPLAYER
            StartCoroutine(InitFonts(true));
#else
            StartCoroutine(InitFonts(false));
#endif
        }

        if (m_languageDelegate != null)
        {
            m_languageDelegate();
        }
        PlayerPrefs.SetInt("Language", m_nCurrentLanguage);
    }

    public TextAsset GetFontText(string sFontName)
    {
        TextAsset txt = null;
        m_fontsText.TryGetValue(sFontName, out txt);
        return txt;
    }

    public Texture GetFontTexture(string sFontName)
    {
        Texture txt = null;
        m_fontsTexture.TryGetValue(sFontName, out txt);
        return txt;
    }

    public void SetCurrentLangFontForSpriteText(SpriteText spriteText)
    {
        Texture fontTexture = GetFontTexture(spriteText.font.name);
        TextAsset fontText = GetFontText(spriteText.font.name);
        if (fontTexture != null && fontText != null)
        {
            spriteText.renderer.material.mainTexture = fontTexture;
            spriteText.SetFont(fontText, spriteText.renderer.material);
        }
    }

    private bool NeedChangeFont(string sLastLang, string sNewLang)
    {
        int nLatinCount = 0;
        foreach (string sLang in latinLangs)
        {
            if (sLang == sLastLang || sLang == sNewLang)
                nLatinCount++;
        }
        return nLatinCount < 2 ? true : false;
    }
    
    public bool IsInLatinLangue()
    {
        string sLang = GetCurrentLanguageName();
        foreach (string s in latinLangs)
        {
            if (s == sLang)
                return true;
        }
        return false; 
    }
 
    public static LangManager GetInstance()
    {
        if (m_instance == null)
        {
            GameObject go = new GameObject("LangManager");
            DontDestroyOnLoad(go);
            m_instance = go.AddComponent<LangManager>();
        }
        return m_instance;
    }

    public void SetLanguageChangedDelegate(LanguageChangedDelegate del)
    {
        m_languageDelegate = del;
    }

    public void AddLanguageChangedDelegate(LanguageChangedDelegate del)
    {
        m_languageDelegate += del;
    }

    public void RemoveLanguageChangedDelegate(LanguageChangedDelegate del)
    {
        m_languageDelegate -= del;
    }
}
