/*
 * Keeps one game object alive across scenes that holds the shared services: sound effect channels,
 * the music source, the save data with its per-profile map info, the help and info popups, and the
 * UDP link with its network level loader. The Instance getter builds all of this on first access,
 * and every later call reuses it. Most game-state accessors index m_MapInfoArray by the selected
 * profile in the options, so that selection must be valid before they are called. In an online
 * game the server also sends each popup it shows to the peer through m_NetLvlLoad. A press counter
 * and a return mask then gather both players' answers before the popup's action runs.
 */
using UnityEngine;
using System.Collections;
using System.Xml;
using System.IO;

public class GameSingleton : MonoBehaviour
{
private const MultiMode MaxMultiModeAvailable = MultiMode.Online;
   /// <summary>
   /// Number of sound effect sources created on the singleton. This caps how many effects can play
   /// at once, and a channel number is an index into this range.
   /// </summary>
   public const int AUDIO_SOURCE_COUNT = 10;
   /// <summary>
   /// Seconds since m_StartApplicationTime after which Update opens the in-app popup, but only when
   /// IsFreemiumVersion returns true.
   /// </summary>
   public const float FREEMIUM_TIME_LIMIT = 15.0f;
   public GameConfig gameConfig;
   public AssetHolder AssetHolder;
   public GameContext gameContext;

   /// <summary>
   /// IsServer on this link decides which side counts popup presses and sends popups over the
   /// network.
   /// </summary>
   public UDPConnection				m_UDPServer;
   public NetworkLevelLoad m_NetLvlLoad;
   public string           sNextScene = string.Empty;
   public SaveData saveData;
   public HelpPopup helpPopup;
   public InfoPopup infoPopup;

   /// <summary>
   /// Set from Time.time at the end of the Instance construction.
   /// </summary>
   private float m_StartApplicationTime;
   public bool             m_bClientGame = false;
   /// <summary>
   /// Gates popup mirroring, the press counters and the choice between Network.Instantiate and a
   /// local Instantiate.
   /// </summary>
   public bool             m_bIsOnlineGame = false;
   public bool             m_bDirtyGame = false;
   public InAppPopup inAppPopup;

   public GameSetting m_GameSetting;
   public string m_sDebugMsg = string.Empty;
   /// <summary>
   /// Holds AUDIO_SOURCE_COUNT sources, all added to the singleton's object by Instance.
   /// </summary>
   private AudioSource[]	 m_SfxAudioSrcArray;
   private AudioSource         	 m_MusicAudioSource;

   /// <summary>
   /// Presses received for the current popup. It is reset each time a popup is shown online and
   /// compared against m_nPopupPressToDo.
   /// </summary>
   private int m_nPopupPressCount = 0;
   /// <summary>
   /// Presses needed before the popup action runs: 1 when only the owner may answer, 2 when both
   /// players must, and 0 after CleanOnlineDisconnect.
   /// </summary>
   private int m_nPopupPressToDo = 0;
   /// <summary>
   /// Refusal bits for the current popup: bit 1 when the server refused and bit 2 when the client
   /// refused. A value of 0 means everyone confirmed.
   /// </summary>
   public int m_nHelpPopupReturnMask = 0;

   /// <summary>
   /// Set by StartOnlineGame and cleared either when Update sees a connected player or by
   /// OnCancelOnlinePress.
   /// </summary>
   private bool m_bIsWaitingNetwork = false;

   public delegate void AndroidBackCallBack();
   public AndroidBackCallBack OnBackPressed = null;

   private GameSingleton()
   {
   }
   
   /// <summary>
   /// Filled lazily by the Instance getter.
   /// </summary>
   static GameSingleton _instance = null;

   //////////////////////////////////////////////////////////////////////
   void Update()
   {
      // Whenever the music source is stopped but holds a clip that is ready, it is played again on
      // this frame. A source stopped while it still holds a ready clip therefore resumes one frame
      // later, and a clip loaded by LoadMusic gets started here if it was not already playing.
      if( m_MusicAudioSource != null )
      {
         // Debug ////////////////
         m_sDebugMsg = "Update";
         ////////////////////////
         if( m_MusicAudioSource.isPlaying == false && m_MusicAudioSource.clip != null && m_MusicAudioSource.clip.isReadyToPlay == true )
         {
            // Debug ////////////////
            m_sDebugMsg = "Play ! ";
            ////////////////////////
            m_MusicAudioSource.Play();
         }
         else
         {
            // Debug ////////////////
            m_sDebugMsg = "www.ready : " + ( m_MusicAudioSource.clip != null ) + " ## " + m_MusicAudioSource.isPlaying;
            ////////////////////////
         }
      }

      // Applies the saved fullscreen option every frame. saveData must be loaded, which the
      // Instance getter does.
      SuperCamera.CheckFullScreen( saveData.m_OptionsInfo.bFullScreen );

      // Because IsFreemiumVersion returns false as written, this condition does not pass.
      if( IsFreemiumVersion() == true && Time.time - m_StartApplicationTime > FREEMIUM_TIME_LIMIT  )
      {
         OpenInAppPopup( false );
      }

      // Polled every frame while hosting. The flag is cleared first so the "Map" level starts only
      // once per connection.
      if( m_bIsWaitingNetwork == true && m_UDPServer.IsPlayerConnected() == true )
      {
         m_bIsWaitingNetwork = false;

         // Turns the AI-controlled sides into online sides before the level loads, so the map sees
         // the remote player as the controller.
         ConvertIACtrlToOnlineCtrl();

         m_NetLvlLoad.StartLevel("Map");
      }
   }

   public void LoadNetworkScene( string sName )
   {
      m_NetLvlLoad.StartLevel(sName);
   }

   /// <summary>
   /// Builds the singleton on first access. AssetHolder must be instantiated before the popups,
   /// because they come from its prefabs. saveData must be loaded before anything reads the
   /// options, and ReadSetting runs last.
   /// </summary>
   public static GameSingleton Instance
   {
      get
      {
         if( _instance == null )
         {
            GameObject obj = new GameObject();
            _instance = obj.AddComponent<GameSingleton>();
            obj.name = "GameSingleton";

            // Keeps the object and all the components added below alive across scene loads.
            DontDestroyOnLoad(obj);

            _instance.m_SfxAudioSrcArray = new AudioSource[AUDIO_SOURCE_COUNT];
            for( int i = 0; i < AUDIO_SOURCE_COUNT; ++i )
            {
               _instance.m_SfxAudioSrcArray[i] = obj.AddComponent<AudioSource>();
               // Keeps each channel silent until PlaySfx or PlaySfxInChannel assigns a clip and
               // calls Play.
               _instance.m_SfxAudioSrcArray[i].playOnAwake = false;
            }

            _instance.m_MusicAudioSource = obj.AddComponent<AudioSource>();

            obj.AddComponent<OrientationScript>();
				
				_instance.m_UDPServer = obj.AddComponent<UDPConnection>();

            _instance.m_NetLvlLoad = obj.AddComponent<NetworkLevelLoad>();

            _instance.AssetHolder = (AssetHolder)MonoBehaviour.Instantiate(Resources.Load("AssetHolder", typeof(AssetHolder)));
            DontDestroyOnLoad(_instance.AssetHolder);

            _instance.gameConfig = (GameConfig)MonoBehaviour.Instantiate(Resources.Load("GameConfig", typeof(GameConfig)));
            DontDestroyOnLoad(_instance.gameConfig);

            _instance.gameContext = new GameContext();

            _instance.saveData = SaveLoad.Load();

            // The popups are not passed to DontDestroyOnLoad, so a scene change can destroy them.
            // The show methods re-instantiate a popup whenever its reference compares equal to
            // null.
            _instance.helpPopup = (HelpPopup)MonoBehaviour.Instantiate(_instance.AssetHolder.HelpPopupPrefab);

            _instance.infoPopup = (InfoPopup)MonoBehaviour.Instantiate(_instance.AssetHolder.InfoPopupPrefab);
            // The info popup starts hidden until one of the ShowInfoText or ShowYesNoPopup methods
            // opens it.
            _instance.infoPopup.ShowHide( false );

				// Static call that only ensures the FreemiumVersion key exists in PlayerPrefs.
				CheckFreemiumVersion();

            _instance.m_StartApplicationTime = Time.time;

            _instance.ReadSetting();
         }

         return _instance;
      }
   }

   //////////////////////////////////////////////////////////////////////
   public MapInfo GetMapInfo()
   {
      // Returns the map info of the selected profile. An out-of-range profile index throws at the
      // array access.
      return saveData.m_MapInfoArray[saveData.m_OptionsInfo.nSelectedProfile];
   }

   public MapInfo GetMapInfo( int nProfilId )
   {
      return saveData.m_MapInfoArray[nProfilId];
   }

   //////////////////////////////////////////////////////////////////////
   public ARMY_SIDE GetSideTurn()
   {
      return saveData.m_MapInfoArray[saveData.m_OptionsInfo.nSelectedProfile].nSideTurn;
   }

   //////////////////////////////////////////////////////////////////////
   public int GetArmyMoney( ARMY_SIDE As )
   {
      // Any side other than AS_South reads the North gold.
      if( As == ARMY_SIDE.AS_South )
      {
         return saveData.m_MapInfoArray[saveData.m_OptionsInfo.nSelectedProfile].nSouthGold;
      }

      return saveData.m_MapInfoArray[saveData.m_OptionsInfo.nSelectedProfile].nNorthGold;
   }


   //////////////////////////////////////////////////////////////////////
   public bool SpendArmyMoney( ARMY_SIDE As, int nCost )
   {
      // Deducts only when the side can afford the cost. For example, with 100 gold, a cost of 30
      // leaves 70 and returns true. A cost of 120 returns false and leaves the gold unchanged.
      if( As == ARMY_SIDE.AS_South )
      {
         if( nCost <= saveData.m_MapInfoArray[saveData.m_OptionsInfo.nSelectedProfile].nSouthGold )
         {
            saveData.m_MapInfoArray[saveData.m_OptionsInfo.nSelectedProfile].nSouthGold -= nCost;

            return true;
         }
      }
      else if( nCost <= saveData.m_MapInfoArray[saveData.m_OptionsInfo.nSelectedProfile].nNorthGold )
      {
         saveData.m_MapInfoArray[saveData.m_OptionsInfo.nSelectedProfile].nNorthGold -= nCost;

         return true;
      }

      return false;
   }

   //////////////////////////////////////////////////////////////////////
   public void GainArmyMoney( ARMY_SIDE As, int nGain )
   {
      // Adds nGain with no upper limit. Any side other than AS_South credits the North.
      if( As == ARMY_SIDE.AS_South )
      {
         saveData.m_MapInfoArray[saveData.m_OptionsInfo.nSelectedProfile].nSouthGold += nGain;

      }
      else
      {
         saveData.m_MapInfoArray[saveData.m_OptionsInfo.nSelectedProfile].nNorthGold += nGain;
      }
   }

   public int GetDate()
   {
      return saveData.m_MapInfoArray[saveData.m_OptionsInfo.nSelectedProfile].nDate;
   }

   public int GetWarTime()
   {
      return saveData.m_MapInfoArray[saveData.m_OptionsInfo.nSelectedProfile].GetWarTime();
   }

   public void SetDate( int nDate )
   {
      saveData.m_MapInfoArray[saveData.m_OptionsInfo.nSelectedProfile].nDate = nDate;
   }

   public bool SetCountrySide( int nId, ARMY_SIDE As )
   {
      return saveData.m_MapInfoArray[saveData.m_OptionsInfo.nSelectedProfile].SetCountrySide( nId, As );
   }

   public void SetWeatherMapId( int nId )
   {
      saveData.m_MapInfoArray[saveData.m_OptionsInfo.nSelectedProfile].SetWeatherMapId(nId);
   }

   public int GetWeatherMapId( )
   {
      return saveData.m_MapInfoArray[saveData.m_OptionsInfo.nSelectedProfile].GetWeatherMapId();
   }

   public ARMY_SIDE GetArmyOnMapId( int nMapId, ref int nArmyId )
   {
      return saveData.m_MapInfoArray[saveData.m_OptionsInfo.nSelectedProfile].GetArmyOnMapId( nMapId, ref nArmyId );
   }

   public ARMY_SIDE GetArmyOnMapId( int nMapId )
   {
      return saveData.m_MapInfoArray[saveData.m_OptionsInfo.nSelectedProfile].GetArmyOnMapId( nMapId );
   }

   public ControllerMode GetArmyController( ARMY_SIDE As )
   {
      MapInfo mi = saveData.m_MapInfoArray[saveData.m_OptionsInfo.nSelectedProfile];

      if( As == ARMY_SIDE.AS_North )
      {
         return mi.NorthCtrl;
      }

      return mi.SouthCtrl;
   }

   public bool AddBonus( ARMY_SIDE AS, ShopItemList Si, int nIncr )
   {
      return saveData.m_MapInfoArray[saveData.m_OptionsInfo.nSelectedProfile].AddBonus( AS, Si, nIncr );
   }

   public int GetBonusCount( ARMY_SIDE AS, ShopItemList Si )
   {
      return saveData.m_MapInfoArray[saveData.m_OptionsInfo.nSelectedProfile].GetBonusCount( AS, Si );
   }

   public bool IsFreeCountry( ARMY_SIDE As )
   {
      return saveData.m_MapInfoArray[saveData.m_OptionsInfo.nSelectedProfile].IsFreeCountry( As );
   }

   public bool IsBonusAvailable( ARMY_SIDE AS, ShopItemList Si )
   {
      return saveData.m_MapInfoArray[saveData.m_OptionsInfo.nSelectedProfile].IsBonusAvailable(AS, Si);
   }

   public bool IsSavedGame()
   {
      // A date of 0 marks a profile with no game in progress. SetNewGame writes that 0.
      return saveData.m_MapInfoArray[saveData.m_OptionsInfo.nSelectedProfile].nDate != 0;
   }

   public void SetNewGame()
   {
      saveData.m_MapInfoArray[saveData.m_OptionsInfo.nSelectedProfile].nDate = 0;

      // Clears the date first, then lets MapInfo.Reset restore the rest of the profile's state.
      saveData.m_MapInfoArray[saveData.m_OptionsInfo.nSelectedProfile].Reset();
   }

   /// <summary>
   /// Uses the first channel that is not playing and returns its index, or -1 when the clip is null
   /// or all AUDIO_SOURCE_COUNT channels are busy. For example, if channels 0 and 1 are playing,
   /// the clip goes to channel 2 and 2 is returned. The current sound effect volume option is
   /// applied each time.
   /// </summary>
   public int PlaySfx( AudioClip clip, bool bLoop )
   {
      if( clip != null )
      {
         for( int i = 0; i < AUDIO_SOURCE_COUNT; ++i )
         {
            if( m_SfxAudioSrcArray[i] != null && m_SfxAudioSrcArray[i].isPlaying == false )
            {
               m_SfxAudioSrcArray[i].volume = saveData.m_OptionsInfo.fSfxVolume;
               m_SfxAudioSrcArray[i].clip = clip;
               m_SfxAudioSrcArray[i].loop = bLoop;
               m_SfxAudioSrcArray[i].Play();
	               return i;
            }
         }

      }

      return -1;
   }

   /// <summary>
   /// Replaces whatever the given channel is playing. nChannel is used directly as an index, so it
   /// must be between 0 and AUDIO_SOURCE_COUNT - 1.
   /// </summary>
   public int PlaySfxInChannel( AudioClip clip, bool bLoop, int nChannel )
   {
      if( clip != null )
      {
         if( m_SfxAudioSrcArray[nChannel] != null )
         {
            m_SfxAudioSrcArray[nChannel].volume = saveData.m_OptionsInfo.fSfxVolume;
            m_SfxAudioSrcArray[nChannel].clip = clip;
            m_SfxAudioSrcArray[nChannel].loop = bLoop;
            m_SfxAudioSrcArray[nChannel].Play();

	            return nChannel;
         }

      }

      return -1;
   }

   public void StopSfx( int nChannel )
   {
      if( m_SfxAudioSrcArray != null )
      {
         // -1 stops every channel. Any other value outside the array range does nothing.
         if( nChannel == -1 )
         {
            for( int i = 0; i < AUDIO_SOURCE_COUNT; ++i )
            {
               if( m_SfxAudioSrcArray[i] != null )
               {
                  m_SfxAudioSrcArray[i].Stop();
               }
            }
         }
         else if( nChannel >= 0 && nChannel < m_SfxAudioSrcArray.Length )
         {
            m_SfxAudioSrcArray[nChannel].Stop();
         }
      }
   }

   /// <summary>
   /// Returns false for an out-of-range channel or when the channels were never created.
   /// </summary>
   public bool IsChannelPlaying( int nChannel )
   {
      if( m_SfxAudioSrcArray != null )
      {
         if( nChannel >= 0 && nChannel < m_SfxAudioSrcArray.Length )
         {
            return m_SfxAudioSrcArray[nChannel].isPlaying;
         }
      }

      return false;
   }

   public void Save( bool bUpdateDate )
   {
      // When asked, stores the current local time, formatted with DateTime.ToString, in the
      // selected profile before the whole save is written.
      if( bUpdateDate == true )
      {
      System.DateTime dt = System.DateTime.Now;
      saveData.m_MapInfoArray[saveData.m_OptionsInfo.nSelectedProfile].sSaveDate = dt.ToString();
      }
      SaveLoad.Save(saveData);
   }

   public void ShowHelp( bool bIsShow, SceneFrom Sce, DelegateOnHelpPress Dlg, bool bQuitEnable )
   {
      // Show !
      
      if( helpPopup == null )
      {
         helpPopup = (HelpPopup)MonoBehaviour.Instantiate(AssetHolder.HelpPopupPrefab);
         helpPopup.m_SceneFrom = Sce;
         // The prefab is hidden: the new popup (the last one went with its scene) is shown too.
         helpPopup.ShowHide( bIsShow, Sce );
      }
      else
      {
         helpPopup.ShowHide( bIsShow, Sce );
      }

      helpPopup.m_OnHelpDlg = Dlg;

      helpPopup.EnableQuitButton( bQuitEnable );


         // In an online game both players must press, so the counters are reset even when the
         // popup is being hidden. Only the server sends the popup to the client.
         if( m_bIsOnlineGame == true )
         {
         m_nPopupPressCount = 0;
         m_nHelpPopupReturnMask = 0;
         m_nPopupPressToDo = 2;

            // Network !
            if( m_UDPServer.IsServer() == true )
            {
               m_NetLvlLoad.ShowHelpPopup( bIsShow, Sce, bQuitEnable );
            }
         }
      }

   public void ShowInfoText( bool bIsShow, DelegateOnInfoBtnPress Dlg, string sTxtId, bool bIsTxtId, bool bOnlyOwner, bool bServerOwner )
   {
      // Uses the same text for both players.
      ShowInfoTextWithOwnerAndDifferentTextForClient( bIsShow, Dlg, sTxtId, sTxtId, bIsTxtId, bOnlyOwner, bServerOwner );
   }

   /// <summary>
   /// The popup owner sees sTxtId and the other player sees sTxtClient. On the server, when
   /// bServerOwner is true it shows sTxtId locally and sends sTxtClient. When bServerOwner is false
   /// it shows sTxtClient and sends sTxtId to the client, which is the owner.
   /// </summary>
   public void ShowInfoTextWithOwnerAndDifferentTextForClient( bool bIsShow, DelegateOnInfoBtnPress Dlg, string sTxtId, string sTxtClient, bool bIsTxtId, bool bOnlyOwner, bool bServerOwner )
   {
      if( infoPopup == null )
      {
         infoPopup = (InfoPopup)MonoBehaviour.Instantiate(AssetHolder.InfoPopupPrefab);
      }


      if( infoPopup != null )
      {
         infoPopup.ShowHide( bIsShow );
         // Text is set only when showing. bIsTxtId chooses between a text id passed to SetTextId
         // and literal text passed to SetText.
         if( bIsShow == true )
         {
            if( bIsTxtId == true )
            {
               infoPopup.SetTextId( bServerOwner?sTxtId:sTxtClient );
            }
            else
            {
               infoPopup.SetText( bServerOwner?sTxtId:sTxtClient );
            }
         }
      }

      infoPopup.OnInfoPopDlg = Dlg;

      if( m_bIsOnlineGame == true )
      {
         m_nHelpPopupReturnMask = 0;
         m_nPopupPressCount = 0;
         // With bOnlyOwner set, one press from the owner is enough; otherwise both players must
         // press.
         m_nPopupPressToDo = bOnlyOwner?1:2;
 Debug.Log( "### m_nPopupPressToDo : " + m_nPopupPressToDo );
         bool bIsServer = m_UDPServer.IsServer();
         // The player who is not the owner gets a popup whose button is deactivated.
         if( bOnlyOwner == true && bIsServer != bServerOwner )
         {
            infoPopup.activateButton( false );
         }

         // Network !
         if( bIsServer == true )
         {
            m_NetLvlLoad.ShowInfoText( bIsShow, bServerOwner?sTxtClient:sTxtId, bIsTxtId, bOnlyOwner, bServerOwner );
         }
      }
   }

   public void ShowInfoText( bool bIsShow, DelegateOnInfoBtnPress Dlg, string sTxtId, bool bIsTxtId )
   {
      // Goes through the variant without an owner, so an online game always waits for two presses.
      ShowInfoTextWithDifferentTextForClient( bIsShow, Dlg, sTxtId, sTxtId, bIsTxtId );
   }

   public void ShowInfoText( bool bIsShow, DelegateOnInfoBtnPress Dlg )
   {
      // Shows an empty literal text. Only the server may answer, and in an online game the
      // client's button is deactivated.
      ShowInfoText( bIsShow, Dlg, string.Empty, false, false, true );
   }

   public void ShowInfoTextWithDifferentTextForClient( bool bIsShow, DelegateOnInfoBtnPress Dlg, string sTxtId, string sTxtIdClient, bool bIsTxtId )
   {
      if( infoPopup == null )
      {
         infoPopup = (InfoPopup)MonoBehaviour.Instantiate(AssetHolder.InfoPopupPrefab);
      }


      if( infoPopup != null )
      {
         infoPopup.ShowHide( bIsShow );
         if( bIsShow == true )
         {
            if( bIsTxtId == true )
            {
               infoPopup.SetTextId( sTxtId );
            }
            else
            {
               infoPopup.SetText( sTxtId );
            }
         }
      }

      infoPopup.OnInfoPopDlg = Dlg;

      // The server sends sTxtIdClient to the peer while it shows sTxtId itself.
      if( m_bIsOnlineGame == true )
      {
         m_nHelpPopupReturnMask = 0;
         m_nPopupPressCount = 0;
         m_nPopupPressToDo = 2;

         // Network !
         if( m_UDPServer.IsServer() == true )
         {
            m_NetLvlLoad.ShowInfoText( bIsShow, sTxtIdClient, bIsTxtId);
         }
      }
   }

   public void SetInfoPopupTextAlignement( SpriteText.Alignment_Type Alignment )
   {
      if( infoPopup != null )
      {
         infoPopup.SetTextAlignement( Alignment );
      }

      // In an online game the server also sends the alignment, as its int value, to the client.
      if( m_bIsOnlineGame == true )
      {
         // Network !
         if( m_UDPServer.IsServer() == true )
         {
            m_NetLvlLoad.SetInfoTextAlignement( ( int)Alignment );
         }
      }
   }

   public void ChangeInfoPopupBtnText(string sTxtId)
   {
      // Both players get the same button text id.
      infoPopup.ChangeBtnText(sTxtId);

      if (m_bIsOnlineGame == true)
      {
         // Network !
         if (m_UDPServer.IsServer() == true)
         {
            m_NetLvlLoad.ChangeInfoPopupBtnText(sTxtId);
         }
      }
   }

   /// <summary>
   /// The server counts its own press right away. A client hands its press to m_NetLvlLoad instead.
   /// </summary>
   public void CheckOnePressOnInfoPopup(bool bConfirm)
   {
      if (m_UDPServer.IsServer() == true)
      {
         ServerCheckOnePressOnInfoPopup(bConfirm, true);
      }
      else
      {
         m_NetLvlLoad.AddOnePopupPress(bConfirm);
      }
   }

   /// <summary>
   /// Records a refusal bit for the side that pressed, then counts the press. For example, if the
   /// server confirms and the client refuses, the mask is 2 and the count reaches 2, so
   /// PlayPressAction receives false.
   /// </summary>
   public void ServerCheckOnePressOnInfoPopup(bool bConfirm, bool bServer)
   {
      if (bConfirm == false)
      {
         if (bServer == true)
            m_nHelpPopupReturnMask |= 1;
         else
            m_nHelpPopupReturnMask |= 2;
      }

      ++m_nPopupPressCount;
  Debug.Log( "### m_nPopupPressToDo : " + m_nPopupPressToDo + " ## m_nPopupPressCount : " + m_nPopupPressCount);
      // The test uses >=, so any press after the threshold calls PlayPressAction again. The help
      // popup path below uses ==.
      if (m_nPopupPressCount >= m_nPopupPressToDo)
      {
         // Each popup clears the return mask when it opens, so only its own refusals count.
         infoPopup.PlayPressAction(m_nHelpPopupReturnMask == 0);
      }
   }

   public void CheckOnePressOnHelpPopup(bool bConfirm)
   {
      if (m_UDPServer.IsServer() == true)
      {
         ServerCheckOnePressOnHelpPopup(bConfirm, true);
      }
      else
      {
         m_NetLvlLoad.AddOneHelpPopupPress(bConfirm);
      }
   }

   /// <summary>
   /// Same counting as the info popup. When the count reaches the target, it runs the help action
   /// and tells m_NetLvlLoad to hide the help popup, passing SceneFrom.From_Count.
   /// </summary>
   public void ServerCheckOnePressOnHelpPopup(bool bConfirm, bool bServer)
   {
      if (bConfirm == false)
      {
         m_nHelpPopupReturnMask |= bServer?1:2;
      }

      ++m_nPopupPressCount;

      if (m_nPopupPressCount == m_nPopupPressToDo)
      {
         helpPopup.PlayPressAction(m_nHelpPopupReturnMask == 0);
         m_NetLvlLoad.ShowHelpPopup(false, SceneFrom.From_Count, false );
      }
   }

   public void ShowYesNoPopup( bool bIsShow, string sTxt, DelegateOnInfoBtnPress Dlg, DelegateOnInfoBtnPress DlgCancel, bool bIsTxtId, bool bOnlyOwner, bool bServerOwner )
   {
      // Same text for both players. Dlg is called on confirm and DlgCancel on cancel.
      ShowYesNoPopupWithSeparateTextForClient( bIsShow, sTxt, sTxt, Dlg, DlgCancel, bIsTxtId, bOnlyOwner, bServerOwner );
   }

   public void ShowYesNoPopup( bool bIsShow )
   {
      // Empty text and no callbacks. Only the server owns the popup.
      ShowYesNoPopup( bIsShow, string.Empty, null, null, false, false, true );
   }

   public void ShowYesNoPopup( bool bIsShow, string sTxt, DelegateOnInfoBtnPress Dlg, DelegateOnInfoBtnPress DlgCancel )
   {
      ShowYesNoPopup( bIsShow, sTxt, Dlg, DlgCancel, false, false, true );
   }

   /// <summary>
   /// Chooses text with the same owner rule as ShowInfoTextWithOwnerAndDifferentTextForClient. The
   /// confirm and cancel callbacks are stored even when the popup is being hidden.
   /// </summary>
   public void ShowYesNoPopupWithSeparateTextForClient( bool bIsShow, string sTxt, string sTxtClient, DelegateOnInfoBtnPress Dlg, DelegateOnInfoBtnPress DlgCancel, bool bIsTxtId, bool bOnlyOwner, bool bServerOwner )
   {
      if( infoPopup == null )
      {
         infoPopup = (InfoPopup)MonoBehaviour.Instantiate(AssetHolder.InfoPopupPrefab);
      }


      if( infoPopup != null )
      {
         infoPopup.ShowHide( bIsShow );

         if( bIsShow == true )
         {
            if( bIsTxtId == true )
            {
               infoPopup.OpenYesNoPopupWithTxtId( bServerOwner?sTxt:sTxtClient);
            }
            else
            {
               infoPopup.OpenYesNoPopup( bServerOwner?sTxt:sTxtClient);
            }
         }

         infoPopup.OnInfoPopDlg = Dlg;
         infoPopup.OnCancelInfoPopDlg = DlgCancel;

      }

      if( m_bIsOnlineGame == true )
      {
         m_nPopupPressCount = 0;
         // One press when only the owner answers, two otherwise. The mask is cleared so that only
         // refusals on this popup count.
         m_nPopupPressToDo = bOnlyOwner?1:2;
         m_nHelpPopupReturnMask = 0;

         bool bIsServer = m_UDPServer.IsServer();
         if( bOnlyOwner == true && bIsServer != bServerOwner )
         {
            infoPopup.activateButton( false );
         }

         // Network !
         if( bIsServer == true )
         {
            m_NetLvlLoad.ShowYesNoPopup( bIsShow, bServerOwner?sTxtClient:sTxt, bOnlyOwner, bServerOwner, bIsTxtId );
         }
      }
   }

   /// <summary>
   /// Variant without an owner: both players see sTxt, and an online game always waits for two
   /// presses.
   /// </summary>
   public void ShowYesNoPopup( bool bIsShow, string sTxt, DelegateOnInfoBtnPress Dlg, DelegateOnInfoBtnPress DlgCancel, bool bIsTxtId )
   {
      if( infoPopup == null )
      {
         infoPopup = (InfoPopup)MonoBehaviour.Instantiate(AssetHolder.InfoPopupPrefab);
      }


      if( infoPopup != null )
      {
         infoPopup.ShowHide( bIsShow );

         if( bIsShow == true )
         {
            if( bIsTxtId == true )
            {
               infoPopup.OpenYesNoPopupWithTxtId( sTxt );
            }
            else
            {
               infoPopup.OpenYesNoPopup( sTxt );
            }
         }

         infoPopup.OnInfoPopDlg = Dlg;
         infoPopup.OnCancelInfoPopDlg = DlgCancel;

      }

      if( m_bIsOnlineGame == true )
      {
         m_nPopupPressCount = 0;
         m_nPopupPressToDo = 2;
         m_nHelpPopupReturnMask = 0;
         
         // Network !
         if( m_UDPServer.IsServer() == true )
         {
            m_NetLvlLoad.ShowYesNoPopup( bIsShow, sTxt, bIsTxtId );
         }
      }
   }

   /// <summary>
   /// Moves the info popup along z only, keeping x and y. The popup is created first if it was
   /// destroyed.
   /// </summary>
   public void SetInfoPopupZ(float fz)
   {
      if( infoPopup == null )
      {
         infoPopup = (InfoPopup)MonoBehaviour.Instantiate(AssetHolder.InfoPopupPrefab);
      }


      if( infoPopup != null )
      {
         Vector3 vPos = infoPopup.gameObject.transform.position;
         vPos.z = fz;
         infoPopup.gameObject.transform.position = vPos;
      }
   }

   public void PlayAmbiance( AudioClip clip )
   {
      if (clip == null)
         return;

      // Restarts only when the clip differs or the source has stopped, so calling it again with
      // the playing clip does not restart it. Any other case, including a missing source, goes to
      // the log branch.
      if( m_MusicAudioSource != null && ( m_MusicAudioSource.clip != clip || m_MusicAudioSource.isPlaying == false ) )
      {
         float fMusicVol = saveData.m_OptionsInfo.fMusicVolume;
         // ignoreListenerVolume makes the music ignore AudioListener.volume, so only the music
         // volume option controls it.
         m_MusicAudioSource.ignoreListenerVolume = true; // No mute !
         m_MusicAudioSource.Stop();
         m_MusicAudioSource.clip = clip;
         m_MusicAudioSource.loop = true;
         m_MusicAudioSource.volume = fMusicVol;
         m_MusicAudioSource.Play();
      }
      else
      {
          Debug.Log("audioSrc not found !!!");
      }
   }


   public void PlayAmbiance( string sName )
   {
      // Nothing happens when the named clip is already playing. Otherwise the source is stopped
      // and configured, and LoadMusic fetches and starts the clip.
      if( m_MusicAudioSource != null )
      {
         if( m_MusicAudioSource.clip != null && m_MusicAudioSource.clip.name == sName  )
         {
            if( m_MusicAudioSource.isPlaying == true )
            {
               // Rien a faire ....
               return;
            }
         }

         float fMusicVol = saveData.m_OptionsInfo.fMusicVolume;
         m_MusicAudioSource.ignoreListenerVolume = true; // No mute !
         m_MusicAudioSource.Stop();
         m_MusicAudioSource.loop = true;
         m_MusicAudioSource.volume = fMusicVol;
         StartCoroutine( LoadMusic( sName ) );
      }
   }

   public IEnumerator LoadMusic( string sName )
   {
      m_sDebugMsg = sName;
      // sName is passed to WWW as its URL. The yield suspends the coroutine until the download
      // finishes.
      WWW www = new WWW( sName );

      // Wait for download to complete
      yield return www;
      // assign the downloaded AudioClip to your AudioSource and play it
      m_MusicAudioSource.clip = www.audioClip;
      m_MusicAudioSource.Play();
      m_sDebugMsg = "www.size : " + www.size + " ## " + m_MusicAudioSource.isPlaying;
   }

   public void MuteAmb()
   {
      // Ducks the music to a third of the smaller of the music and sound effect volumes. For
      // example, music 0.9 and effects 0.6 give 0.2. Nothing changes when the sound effect volume
      // is 0.
      if( saveData.m_OptionsInfo.fSfxVolume > 0 )
      {
         m_MusicAudioSource.volume = Mathf.Min(saveData.m_OptionsInfo.fMusicVolume, saveData.m_OptionsInfo.fSfxVolume) / 3;
      }
   }
   
   public void UnMuteAmb()
   {
      // Restores the saved music volume, under the same non-zero sound effect volume condition as
      // MuteAmb.
      if( saveData.m_OptionsInfo.fSfxVolume > 0 )
      {
         m_MusicAudioSource.volume = saveData.m_OptionsInfo.fMusicVolume;
      }
   }
   
   //////////////////////////////////////////////////////////////////////
   // OPTIONS /////////////////////////////////////////////////////////
   //////////////////////////////////////////////////////////////////////

   public void SetMusicVolume( float fVolume )
   {
      // Only updates the in-memory option; it reaches disk on the next Save.
      saveData.m_OptionsInfo.fMusicVolume = fVolume;

      if( m_MusicAudioSource != null )
      {
         m_MusicAudioSource.volume = fVolume;
      }
   }

   //////////////////////////////////////////////////////////////////////
   // ACHIEVEMENT /////////////////////////////////////////////////////
   //////////////////////////////////////////////////////////////////////

   //////////////////////////////////////////////////////////////////////
   public void AddAchievement( GameCenterAchievement GC_Ach, int nAdd )
   {
      // Forwards to the achievement info held in the save data, so it is persisted by Save.
      saveData.m_AchievementInfo.AddAchievement( GC_Ach, nAdd );
   }

   // WIN
   //////////////////////////////////////////////////////////////////////
   public void SetAchWin( string sLbl )
   {
   }

   //////////////////////////////////////////////////////////////////////
   public void LoadScene( string sSceneLbl )
   {
      // Loads the scene by name. The singleton survives because its object is marked
      // DontDestroyOnLoad.
      Application.LoadLevel( sSceneLbl );
   }

   public void ManageResolution( bool bHideIndicator )
   {
      // Passes the saved fullscreen flag; bHideIndicator is not read here.
      SuperCamera.CheckResolution( saveData.m_OptionsInfo.bFullScreen );
   }

   public static void CheckFreemiumVersion( )
   {
      // Creates the key with 0 only when it is absent, so an existing value is kept.
      if(PlayerPrefs.HasKey("FreemiumVersion")==false){
         PlayerPrefs.SetInt("FreemiumVersion",0);
      }
   }

   public static bool IsFreemiumVersion( )
   {
      // Returns false whatever the FreemiumVersion key holds.
      return false;
   }

   public static void SetFremiumVersion(bool bFreemium)
   {
      // Stores true as 1 and false as 0.
      PlayerPrefs.SetInt("FreemiumVersion",( bFreemium == true)?1:0 );
   }

   public void OpenInAppPopup( bool bCancelAccept )
   {
      if( IsFreemiumVersion() == true )
      {
         if( AssetHolder.InAppPopupPrefab != null )
         {
            // The in-app popup is created once from its prefab and then reused.
            if( inAppPopup == null )
            {
               inAppPopup = MonoBehaviour.Instantiate(AssetHolder.InAppPopupPrefab) as InAppPopup;
            }

            inAppPopup.Open(bCancelAccept);
         }
      }

   }
   
   /// <summary>
   /// Replaces m_GameSetting before reading, so a failed read still leaves a fresh GameSetting with
   /// its defaults. It returns false when the decrypted text is empty.
   /// </summary>
   public bool ReadSetting()
   {
      Debug.Log( "#### ReadSetting " );
      m_GameSetting = new GameSetting();

      string text = Tools.LoadEncryptedTextFile("External/Settings");

      if (text != string.Empty)
      {
         StringReader stringReader = new StringReader(text);

         XmlReader xmlReader = XmlReader.Create(stringReader);

         while (xmlReader.Read())
         {
            if (xmlReader.NodeType == XmlNodeType.Element)
            {
               // Element names are matched without regard to case, but the name attribute must be
               // exactly SPLASH or DEBUG. Their value attributes go through Tools.ReadBool with
               // false as the default.
               switch( xmlReader.Name.ToUpper() )
               {
                  case "VARIABLE":
                     string sName = xmlReader.GetAttribute("name");
                     if (sName == "SPLASH")
                     {
                        string sValue = xmlReader.GetAttribute("value");
                        m_GameSetting.bIsSplash = Tools.ReadBool(sValue, false);
                     }
                     if (sName == "DEBUG")
                     {
                        string sValue = xmlReader.GetAttribute("value");
                        m_GameSetting.bIsDebugMenu = Tools.ReadBool(sValue, false);
                     }
                  break;
               }
            }
         }

         return true;
      }

      return false;
   }

   //////////////////////////////////////////////////////////////////////
   public MultiMode GetMaxMultiModeAvailable()
   {
      return MaxMultiModeAvailable;
   }

   public void    StartOnlineGame( int nProfil, bool bNew )
   {
      MapInfo mi = GetMapInfo(nProfil);
      
      Debug.Log("##### StartOnlineGame ");
      // The host takes North unless North is AI-controlled, in which case it takes South. The
      // client gets the other side.
      ARMY_SIDE asPlayer = (mi.NorthCtrl != ControllerMode.Ctrl_IA?ARMY_SIDE.AS_North:ARMY_SIDE.AS_South);
      ARMY_SIDE asClient = (asPlayer == ARMY_SIDE.AS_North?ARMY_SIDE.AS_South:ARMY_SIDE.AS_North);
      // Describes the hosted game with the local IP, the client's side, environment mask and both
      // difficulties. The date is the context start date for a new game, or the profile's war time
      // when resuming.
      ServerInfo server = new ServerInfo(Network.player.ipAddress.ToString(),
         (asClient==ARMY_SIDE.AS_North),
         mi.nEnvironmentMask, (int)mi.GetDifficulty(asPlayer),
         (int)mi.GetDifficulty(asClient),
         bNew?gameContext.m_nStartDate:mi.GetWarTime(),
         bNew);

      // Shows the waiting popup owned by the server alone, with its button relabelled as cancel.
      // The waiting flag is then set before hosting begins, so Update can detect the connection.
      ShowInfoText(true, new DelegateOnInfoBtnPress(OnCancelOnlinePress), "Multi_Wait", true, true, true);
      ChangeInfoPopupBtnText("str_menus_cancel");
      gameContext.m_NetInfo.SetInfo(server, true);

      m_bIsWaitingNetwork = true;
      m_UDPServer.Host(server);
   }

   /// <summary>
   /// Disconnects right away, hides the waiting popup, restores the button text and stops Update
   /// from waiting for a player.
   /// </summary>
   public void OnCancelOnlinePress()
   {
      // Barbare ! :)
      m_UDPServer.Disconnect();

      // Normalement il faut attendre la callback onDisconnect !
      ShowInfoText(false, null, string.Empty, false );
      ChangeInfoPopupBtnText("str_menus_continue");

      m_bIsWaitingNetwork = false;
   }

   public void ConvertIACtrlToOnlineCtrl()
   {
      // Every AI side of the selected profile becomes an online side. Human-controlled sides are
      // left unchanged.
      MapInfo mi = GetMapInfo();

      if (mi.NorthCtrl == ControllerMode.Ctrl_IA)
      {
         mi.NorthCtrl = ControllerMode.Ctrl_Online;
      }
         
      if (mi.SouthCtrl == ControllerMode.Ctrl_IA)
      {
         mi.SouthCtrl = ControllerMode.Ctrl_Online;
      }
   }

   public void CleanOnlineDisconnect()
   {
      // Drops the online flag and press target so later popups behave as offline. The UDP link is
      // reset when it exists.
      m_bIsOnlineGame = false;
      m_nPopupPressToDo = 0;

      if (m_UDPServer != null)
         m_UDPServer.Reset();
   }

   public PackedSprite InstantiatePackedSprite(PackedSprite prefab)
   {
      PackedSprite ret = null;

      // Online, Network.Instantiate in group 0 spawns the sprite on the peers too. Offline, a
      // local copy is made and its NetworkView is destroyed.
      if (m_bIsOnlineGame)
      {
          ret = UnityEngine.Network.Instantiate(prefab,
              Vector3.zero,
              Quaternion.Euler(Vector3.zero), 0) as PackedSprite;
      }
      else
      {
         ret = Object.Instantiate(prefab) as PackedSprite;          

         NetworkView nv = ret.gameObject.GetComponent<NetworkView>();
         Destroy(nv);
      }
      return ret;
   }

   public void DestroyNetworkObject(GameObject obj)
    {
        // Mirrors InstantiatePackedSprite: a local Destroy offline, Network.Destroy online.
        if (!m_bIsOnlineGame)
            Destroy(obj);
        else
            Network.Destroy(obj);
   }

   public int GetPressToMaskPopup()
   {
      return m_nPopupPressToDo;
   }

   public void SetHelpMask(int nMask)
   {
      // Applies the mask to profiles 0 to 5, so m_MapInfoArray must hold at least six profiles.
      for (int i = 0; i < 6; i++)
      {
         MapInfo mi = GameSingleton.Instance.GetMapInfo(i);

         mi.SetHelpMask(nMask);
      }
   }

   /// <summary>
   /// Repairs the selected profile after a disconnect. Each army standing on a region that is not
   /// its side's is treated in one of three ways. An army on the fort region goes back to its
   /// origin. An army on the battle region is settled by the two armies' strengths. An army
   /// anywhere else is removed if its strength is 0. Listed armies are then removed from the array.
   /// </summary>
   public void CleanSaveWithDisconnect()
   {
      MapInfo mi = GetMapInfo();
      System.Collections.Generic.List<int> aArmyListToRemove = new System.Collections.Generic.List<int>();

      if (mi.ArmyArray != null)
      {
         int nArmyCount = mi.ArmyArray.Length;

         for (int i = 0; i < nArmyCount; ++i)
         {
            if (aArmyListToRemove.Contains(i) == true)
               continue;

            int nMapId = mi.ArmyArray[i].nMapId;

            // An army on a region that already belongs to its side is left unchanged.
            if (mi.GetCountrySide(nMapId) != mi.ArmyArray[i].nSide) // Countryside different to armyside, we can check
            {
               // It's a fort !
               if (gameContext.m_FortInfo.nMapId == nMapId)
               {
                  mi.ArmyArray[i].nMapId = gameContext.m_FortInfo.nMapIdFrom;
                  mi.ArmyArray[i].bAlreadyPlay = false;
               }
               // It's on battle map
               else if (nMapId == gameContext.m_BattleInfo.nMapId)
               {
                  // The attacker and defender indices come from the battle context, not from i, so
                  // both battle armies are judged whichever army index reached this region.
                  int nAttStrength = mi.ArmyArray[gameContext.m_BattleInfo.nArmyIdAtt].GetArmyStrength();
                  int nDefStrength = mi.ArmyArray[gameContext.m_BattleInfo.nArmyIdDef].GetArmyStrength();

                  if (nAttStrength == 0 && aArmyListToRemove.Contains(gameContext.m_BattleInfo.nArmyIdAtt) == false)
                     aArmyListToRemove.Add(gameContext.m_BattleInfo.nArmyIdAtt);

                  if (nDefStrength == 0)
                  {
                     if (aArmyListToRemove.Contains(gameContext.m_BattleInfo.nArmyIdDef) == false)
                        aArmyListToRemove.Add(gameContext.m_BattleInfo.nArmyIdDef);

                     // When the defender is wiped out and the attacker survives, the region goes
                     // to the attacker, which is marked as having played.
                     if (nAttStrength != 0)
                     {
                        mi.SetCountrySide(nMapId, gameContext.m_BattleInfo.AttackerSide);
                        mi.ArmyArray[gameContext.m_BattleInfo.nArmyIdAtt].bAlreadyPlay = true;
                     }
                  }

                  // When both survive, the attacker returns to the region it attacked from and may
                  // play again.
                  if (nDefStrength != 0 && nAttStrength != 0)
                  {
                     mi.ArmyArray[gameContext.m_BattleInfo.nArmyIdAtt].nMapId = gameContext.m_BattleInfo.nMapIdFrom;
                     mi.ArmyArray[gameContext.m_BattleInfo.nArmyIdAtt].bAlreadyPlay = false;
                  }
               }
               else // it's building or other market ... anyway error !
               {
                  int nStrength = mi.ArmyArray[i].GetArmyStrength();

                  if (nStrength == 0)
                     aArmyListToRemove.Add(i);
               }
            }
         }

         // Removing from the highest index down makes each swap with the last element safe. For
         // example, with 5 armies and removals {1, 4}, index 4 is already last and the array
         // shrinks to 4. Index 1 then takes army 3 and the array shrinks to 3.
         int[] aIdToRemove = aArmyListToRemove.ToArray();
         System.Array.Sort(aIdToRemove);
         for (int i = aIdToRemove.Length - 1; i >= 0; --i)
         {
            if (aIdToRemove[i] != nArmyCount - 1) // Not the last !
            {
               mi.ArmyArray[aIdToRemove[i]] = mi.ArmyArray[nArmyCount - 1];
            }
            --nArmyCount;
            // Each removal allocates a shorter array and drops the final slot, which was copied
            // into the freed index.
            System.Array.Resize(ref mi.ArmyArray, nArmyCount);
         }

      }
   }

    public bool IsInfoPopupOpen()
    {
        // The popup counts as open only when it exists and its game object is active.
        return (infoPopup != null && infoPopup.gameObject.active);
    }

    public static void OnClosePopup()
    {
        // Static helper that hides the info popup, and creates the singleton when none exists yet.
        GameSingleton.Instance.ShowInfoText(false, null, string.Empty, false);
    }

}
