using UnityEngine;

public class Battle : MonoBehaviour
{
    /// <summary>
    /// Seconds to wait after EndBattle stamps m_fBattleEndTimer before Update shows the result
    /// popup.
    /// </summary>
    public const    float                   ENDBATTLE_TEMPO = 1f;
    /// <summary>
    /// Seconds during which Update skips army updates after the battle starts running or resumes
    /// from the help popup; m_fInputTimer holds the start stamp, or -1 once the delay has passed.
    /// </summary>
    public const    float                   INPUT_TEMPO = 0.3f;

    public          Sprite                  m_BkgSprite;
    public          HudInfos                m_HudLeftSide;
    public          HudInfos                m_HudRightSide;
    public          UIActionBtn             m_PauseButton;
    public          GameObject              m_TouchPad;
    public          GameObject              m_TouchPadP1;
    public          GameObject              m_TouchPadP2;
    public          GameObject              m_TactPad;
    /// <summary>
    /// Set only by OnEndPopPress when the battle was not launched from the map; together with
    /// BS_Pause it stops Update from driving the armies.
    /// </summary>
    public          bool                    m_bIsBattleEnded;
    public          Camera                  m_MainCamera;

    /// <summary>
    /// Created in Awake and released in OnDestroy; Update ticks it every frame once networking is
    /// initialized, and its Resolve result tells the armies whether bridges changed.
    /// </summary>
    private         BattleField             m_BattleField;
    /// <summary>
    /// Two armies: index 0 is always North on the left and index 1 South on the right, as built by
    /// InitController; null before InitBattle and after DestroyArmy.
    /// </summary>
    private         Army[]                  m_ArmyArray;
    private         BattleState             m_BattleState;
    /// <summary>
    /// Troop counts for each army, filled in by either LoadArmy or the debug defaults in
    /// InitBattle, and read by InitController at the same index.
    /// </summary>
    private         ArmyInfo[]              m_ArmyInfoArray;
    /// <summary>
    /// -1 while the battle runs; EndBattle sets it to Time.time, and Update then stops simulating
    /// and only counts down to the result popup.
    /// </summary>
    private         float                   m_fBattleEndTimer;
    private         float                   m_fInputTimer;
    /// <summary>
    /// Keeps Update from opening the result popup more than once after the end delay has passed.
    /// </summary>
    private         bool                    m_bEndPopupShow;

    public          NetworkBattleInterface  m_NetInterface;
    public          NetworkBehavior         m_NetBehavior;
    public          bool                    m_bNetInitialized;
    public          BattleClientListener    BattleListenerPrefab;
    public          BattleClientListener    m_BattleClientListener;
    /// <summary>
    /// Index of the army whose controller mode is Ctrl_Online, set in InitController; stays -1 when
    /// no army is driven online.
    /// </summary>
    public          int                     m_nClientArmyId = -1;

    void Awake()
    {
        // The resolution setup has to run before anything else in the scene is built.
        GameSingleton pGame = GameSingleton.Instance;
        pGame.ManageResolution(true);

        // -1 is the "battle not ended" sentinel that Update tests against.
        m_fBattleEndTimer = -1f;

        // All input pads start hidden; InitClientListenerSide shows the tactical pad later on an
        // online client.
        m_TouchPad = GameObject.Find("TouchPad");
        if (m_TouchPad != null)
            m_TouchPad.SetActiveRecursively(false);

        if (m_PauseButton != null)
            m_PauseButton.SetValueChangedDelegate(OnPausePress);

        if (m_TouchPadP1 != null)
            m_TouchPadP1.SetActiveRecursively(false);

        if (m_TouchPadP2 != null)
            m_TouchPadP2.SetActiveRecursively(false);

        if (m_TactPad != null)
            m_TactPad.SetActiveRecursively(false);

        // The battlefield needs the main camera transform, so m_MainCamera must be assigned in the
        // inspector before Awake runs.
        m_BattleField = new BattleField(m_BkgSprite, m_MainCamera.transform, this);

        m_NetBehavior = NetworkBehavior.None;
        // Online games get a NetworkBattleInterface component, and the UDP server decides whether
        // this instance acts as Server or Client.
        if (pGame.m_bIsOnlineGame)
        {
            m_NetInterface = gameObject.AddComponent<NetworkBattleInterface>();
            m_NetInterface.m_Battle = this;
            m_NetBehavior = pGame.m_UDPServer.IsServer() ? NetworkBehavior.Server : NetworkBehavior.Client;
        }
    }

    void Start()
    {
        // Offline games build the battle at once. A client only announces that it is ready; the
        // server case is absent here, so its InitBattle must be triggered from outside this
        // method.
        switch (m_NetBehavior)
        {
            case NetworkBehavior.None:
                InitBattle();
                break;
            case NetworkBehavior.Client:
                m_NetInterface.SendServeurImReady();
                break;
        }
    }

    public void InitBattle()
    {
        // m_bNetInitialized doubles as a run-once guard, so repeated calls from the network layer
        // build the armies only once.
        if (m_bNetInitialized)
            return;

        m_bNetInitialized = true;

        GameSingleton   pGame = GameSingleton.Instance;
        GameContext     pContext = GameSingleton.Instance.gameContext;
        MapInfo         pMap = GameSingleton.Instance.GetMapInfo();

        m_ArmyArray = new Army[2];

        // Battle reloads and maps that need no help start running directly; otherwise the battle
        // starts paused behind the help popup, and OnHelpPress resumes it.
        m_BattleState = (pContext.m_bIsBattleReload || !pMap.IsHelpShow(SceneFrom.From_Battle)) ? BattleState.BS_Run : BattleState.BS_Pause;
        m_fInputTimer = Time.time;
        if (m_BattleState == BattleState.BS_Pause)
            pGame.ShowHelp(true, SceneFrom.From_Battle, OnHelpPress, false);

        m_bIsBattleEnded = false;
        // The reload flag is consumed here, so a later fresh battle goes through the help check
        // again.
        pContext.m_bIsBattleReload = false;

        // Only a real map launch takes the armies from the map; debug launches and other scenes
        // get two identical armies of 3 cavalry, 6 infantry and 2 artillery with no map id.
        if (pContext.m_FromScene == SceneFrom.From_Map && !pContext.m_bIsDebugLaunch)
        {
            LoadArmy();
        }
        else
        {
            m_ArmyInfoArray = new ArmyInfo[2];

            m_ArmyInfoArray[0] = new ArmyInfo();
            m_ArmyInfoArray[0].nCav = 3;
            m_ArmyInfoArray[0].nInf = 6;
            m_ArmyInfoArray[0].nArt = 2;
            m_ArmyInfoArray[0].nMapId = -1;
            m_ArmyInfoArray[0].bAlreadyPlay = false;
            m_ArmyInfoArray[0].nSide = ARMY_SIDE.AS_North;

            m_ArmyInfoArray[1] = new ArmyInfo();
            m_ArmyInfoArray[1].nCav = 3;
            m_ArmyInfoArray[1].nInf = 6;
            m_ArmyInfoArray[1].nArt = 2;
            m_ArmyInfoArray[1].nMapId = -1;
            m_ArmyInfoArray[1].bAlreadyPlay = false;
            m_ArmyInfoArray[1].nSide = ARMY_SIDE.AS_South;
        }

        // Offline with two human players: the defender is driven by the computer
        bool bBothHuman = !pGame.m_bIsOnlineGame && pMap.NorthCtrl != ControllerMode.Ctrl_IA && pMap.SouthCtrl != ControllerMode.Ctrl_IA;
        // bBothHuman is passed only for the side that is not the attacker. With North attacking,
        // army 1 (South) is forced to AI and army 0 keeps its map controller.
        InitController(0, ARMY_SIDE.AS_North, BATTLE_SIDE.BS_Left, pMap, bBothHuman && pContext.m_BattleInfo.AttackerSide != ARMY_SIDE.AS_North);
        InitController(1, ARMY_SIDE.AS_South, BATTLE_SIDE.BS_Right, pMap, bBothHuman && pContext.m_BattleInfo.AttackerSide != ARMY_SIDE.AS_South);

        // On the server, a listener that arrived before the armies existed was parked in
        // m_BattleClientListener by SetBattleListener; it is attached now and the slot is cleared
        // once attachment succeeds.
        if (m_NetBehavior == NetworkBehavior.Server && m_BattleClientListener != null && SetBattleListener(m_BattleClientListener))
            m_BattleClientListener = null;
    }

    /// <summary>
    /// Callback of the help popup: resumes the battle and restarts the input delay, so armies start
    /// updating INPUT_TEMPO seconds after the popup closes.
    /// </summary>
    public void OnHelpPress()
    {
        m_BattleState = BattleState.BS_Run;
        m_fInputTimer = Time.time;
        BattleSingleton.Instance.SetPause(false);
    }

    public bool IsHelpShow()
    {
        // Reports whether the help popup object exists and its GameObject is active; false when
        // the popup was never created.
        if (GameSingleton.Instance.helpPopup != null)
            return GameSingleton.Instance.helpPopup.gameObject.active;

        return false;
    }

    /// <summary>
    /// Quit callback installed on the help popup by OnPausePress; it resumes the state and ends the
    /// battle as a retreat of one army.
    /// </summary>
    public void OnQuitPress()
    {
        GameContext pContext = GameSingleton.Instance.gameContext;
        m_BattleState = BattleState.BS_Run;
        m_fInputTimer = Time.time;

        GameSingleton pGame = GameSingleton.Instance;
        if (pGame.m_bIsOnlineGame)
        {
            Debug.Log("m_nHelpPopupReturnMask : " + pGame.m_nHelpPopupReturnMask);
            // The popup's return mask picks the retreating army online. For example, mask 1 with
            // army 0 as the client ends the battle with army 1 retreating; mask 3 makes the
            // attacker's index (0 for North, otherwise 1) retreat.
            switch (pGame.m_nHelpPopupReturnMask)
            {
                case 1:
                    EndBattle(m_ArmyArray[0].m_bIsClient ? 1 : 0, true);
                    break;
                case 2:
                    EndBattle(m_ArmyArray[1].m_bIsClient ? 1 : 0, true);
                    break;
                case 3:
                    EndBattle(pContext.m_BattleInfo.AttackerSide == ARMY_SIDE.AS_North ? 0 : 1, true);
                    break;
            }
        }
        else
        {
            // Offline, the human side retreats: army 1 if army 0 is computer-driven, otherwise
            // army 0.
            EndBattle(m_ArmyArray[0].m_bIsIA ? 1 : 0, true);
        }
    }

    public void OnPausePress(IUIObject obj)
    {
        // A client does not pause locally; the request goes through the network interface.
        if (m_NetBehavior == NetworkBehavior.Client)
        {
            m_NetInterface.OnPausePress();
            return;
        }

        m_BattleState = BattleState.BS_Pause;
        // Armies are halted before the pause, so no unit keeps acting while the popup is open.
        HalteArmy();
        BattleSingleton.Instance.SetPause(true);
        GameSingleton.Instance.ShowHelp(true, SceneFrom.From_Battle, OnHelpPress, true);
        // Setting the quit callback after ShowHelp relies on helpPopup existing once ShowHelp has
        // run.
        GameSingleton.Instance.helpPopup.m_OnQuitDlg = OnQuitPress;
    }

    public void InitController(int nId, ARMY_SIDE As, BATTLE_SIDE Bs, MapInfo pMap, bool bForceIA)
    {
        // bForceIA overrides the map's controller setting for this side; otherwise North reads
        // NorthCtrl and South reads SouthCtrl.
        ControllerMode  Mode = bForceIA ? ControllerMode.Ctrl_IA : (As == ARMY_SIDE.AS_North ? pMap.NorthCtrl : pMap.SouthCtrl);
        GameObject      Pad = m_TouchPad;

        // Every mode that is not AI ends up as either Ctrl_Online or Ctrl_Touch, and both use the
        // tactical pad; AI armies keep m_TouchPad. Only the online branch records the army index
        // in m_nClientArmyId.
        if (Mode != ControllerMode.Ctrl_IA)
        {
            if (Mode == ControllerMode.Ctrl_Online)
            {
                m_nClientArmyId = nId;
                Mode = ControllerMode.Ctrl_Online;
                Pad = m_TactPad;
            }
            else
            {
                Mode = ControllerMode.Ctrl_Touch;
                Pad = m_TactPad;
            }
        }

        // The HUD is chosen by battle side, so a left-side army always drives m_HudLeftSide.
        m_ArmyArray[nId] = new Army(new TeamInfos(As, Bs), Mode, Bs == BATTLE_SIDE.BS_Left ? m_HudLeftSide : m_HudRightSide, Pad, m_ArmyInfoArray[nId], Bs, m_MainCamera.transform, this);
    }

    public void OnDestroy()
    {
        // Only the battlefield is released here; the armies are released by DestroyArmy, which
        // OnEndPopPress calls before leaving for the map.
        m_BattleField.Destroy();
        m_BattleField = null;
    }

    /// <summary>
    /// Destroys each non-null army and then drops the array, which makes later null checks such as
    /// HalteArmy's see no armies.
    /// </summary>
    public void DestroyArmy()
    {
        if (m_ArmyArray != null)
        {
            for (int i = 0; i < m_ArmyArray.Length; ++i)
            {
                if (m_ArmyArray[i] != null)
                {
                    m_ArmyArray[i].Destroy();
                    m_ArmyArray[i] = null;
                }
            }
        }
        m_ArmyArray = null;
    }

    void LoadArmy()
    {
        GameContext pContext = GameSingleton.Instance.gameContext;
        MapInfo     pMap = GameSingleton.Instance.GetMapInfo();

        m_ArmyInfoArray = new ArmyInfo[2];
        // Slot 0 must hold North's troops. A North attacker therefore puts the attacker's map army
        // at 0 and the defender's at 1, and a South attacker swaps them.
        if (pContext.m_BattleInfo.AttackerSide == ARMY_SIDE.AS_North)
        {
            m_ArmyInfoArray[0] = pMap.ArmyArray[pContext.m_BattleInfo.nArmyIdAtt];
            m_ArmyInfoArray[1] = pMap.ArmyArray[pContext.m_BattleInfo.nArmyIdDef];
        }
        else
        {
            m_ArmyInfoArray[0] = pMap.ArmyArray[pContext.m_BattleInfo.nArmyIdDef];
            m_ArmyInfoArray[1] = pMap.ArmyArray[pContext.m_BattleInfo.nArmyIdAtt];
        }
    }

    void Update()
    {
        GameSingleton pGame = GameSingleton.Instance;

        // Until InitBattle or SetNetInitialized runs, a client resends its ready message every
        // frame and nothing is simulated.
        if (!m_bNetInitialized)
        {
            if (m_NetBehavior == NetworkBehavior.Client)
                m_NetInterface.SendServeurImReady();
            return;
        }

        m_BattleField.Update();

        // After the battle has ended, Update only ticks the battlefield. It waits ENDBATTLE_TEMPO
        // seconds and for any transition to close, then opens the result popup once.
        if (m_fBattleEndTimer != -1f)
        {
            float fTime = Time.time;
            if (fTime - m_fBattleEndTimer > ENDBATTLE_TEMPO && !m_bEndPopupShow && !BattleSingleton.Instance.IsTransitionVisible())
            {
                m_bEndPopupShow = true;

                GameContext pContext = GameSingleton.Instance.gameContext;
                // The attacker is looked up by casting AttackerSide to an index into m_ArmyArray.
                // It counts as not local when it is computer-driven or belongs to the remote
                // client.
                Army        pAttacker = m_ArmyArray[(int)pContext.m_BattleInfo.AttackerSide];
                bool        bAttackerNotLocal = pAttacker.m_bIsIA || pAttacker.m_bIsClient;
                bool        bWon = false;
                string      strText = string.Empty;
                string      strClientText = string.Empty;

                // strText is the local player's message and strClientText is its mirror for the
                // client. For example, with BR_Att_Defeat and an AI attacker, the local player
                // sees the win text and the client text is the lose text.
                switch (pContext.m_BattleInfo.Br)
                {
                    case BattleResult.BR_Att_Defeat:
                        strText = bAttackerNotLocal ? "str_battle_win_ko" : "str_battle_lose_ko";
                        strClientText = !bAttackerNotLocal ? "str_battle_win_ko" : "str_battle_lose_ko";
                        bWon = bAttackerNotLocal;
                        break;
                    case BattleResult.BR_Att_Retreat:
                        strText = bAttackerNotLocal ? "str_battle_win_retreat" : "str_battle_lose_retreat";
                        strClientText = !bAttackerNotLocal ? "str_battle_win_retreat" : "str_battle_lose_retreat";
                        bWon = bAttackerNotLocal;
                        break;
                    case BattleResult.BR_Def_Defeat:
                        strText = bAttackerNotLocal ? "str_battle_lose_ko" : "str_battle_win_ko";
                        strClientText = !bAttackerNotLocal ? "str_battle_lose_ko" : "str_battle_win_ko";
                        bWon = !bAttackerNotLocal;
                        break;
                    case BattleResult.BR_Def_Retreat:
                        strText = bAttackerNotLocal ? "str_battle_lose_retreat" : "str_battle_win_retreat";
                        strClientText = !bAttackerNotLocal ? "str_battle_lose_retreat" : "str_battle_win_retreat";
                        bWon = !bAttackerNotLocal;
                        break;
                }

                // A local win awards the achievement here. When the local side lost on a server,
                // the achievement is sent through m_NetLvlLoad instead.
                if (bWon)
                    pGame.AddAchievement(GameCenterAchievement.GC_BattleWon, 1);
                else if (m_NetBehavior == NetworkBehavior.Server)
                    pGame.m_NetLvlLoad.SendAchievement(GameCenterAchievement.GC_BattleWon, 1);

                GameSingleton.Instance.ShowInfoTextWithDifferentTextForClient(true, OnEndPopPress, strText, strClientText, true);
                GameSingleton.Instance.SetInfoPopupTextAlignement(SpriteText.Alignment_Type.Center);
            }
            return;
        }

        // Simulation halts while paused or after OnEndPopPress has marked the battle ended.
        if (m_BattleState == BattleState.BS_Pause || m_bIsBattleEnded)
            return;

        // This consumes the input delay. Once INPUT_TEMPO seconds have passed since the stamp, the
        // timer is cleared to -1 and simulation resumes on the same frame.
        if (m_fInputTimer != -1f)
        {
            if (Time.time - m_fInputTimer > INPUT_TEMPO)
                m_fInputTimer = -1f;
            else
                return;
        }

        int nRetreatMask = 0;
        if (m_ArmyArray != null)
        {
            // Each army is updated against the opposing army (index Length-1-i), and a false
            // result sets bit i in the retreat mask. With two armies, army 0 retreating gives mask
            // 1 and both retreating give mask 3.
            for (int i = 0; i < m_ArmyArray.Length; ++i)
                nRetreatMask |= !m_ArmyArray[i].Update(m_BattleField, m_ArmyArray[m_ArmyArray.Length - 1 - i]) ? 1 << i : 0;
        }

        if (nRetreatMask != 0)
        {
            // A full mask (3 for two armies) goes to EndBattle as one call, which turns a joint
            // retreat into a retreat of the attacker. Otherwise EndBattle runs once per set bit
            // with that army's index.
            if (nRetreatMask == (1 << m_ArmyArray.Length) - 1)
            {
                EndBattle(nRetreatMask, true);
            }
            else
            {
                for (int i = 0; i < m_ArmyArray.Length; ++i)
                {
                    if ((nRetreatMask & (1 << i)) != 0)
                        EndBattle(i, true);
                }
            }
        }
        else
        {
            // Shots are resolved only on frames where no army retreated: the battlefield first,
            // then each army. Clean runs after every army has seen the shot list.
            ShotContainer pShots = ShotContainer.Instance;
            pShots.Update();

            int nDefeatMask = 0;
            bool bBridgeChanged = m_BattleField.Resolve(ref pShots, this);
            if (m_ArmyArray != null)
            {
                for (int i = 0; i < m_ArmyArray.Length; ++i)
                {
                    // Bridge changes reported by the battlefield are passed to every army before
                    // it resolves shots.
                    if (bBridgeChanged)
                        m_ArmyArray[i].ResolveBridge(m_BattleField);
                    // A true result from Army.Resolve means that army is defeated, which sets bit
                    // i in the defeat mask.
                    nDefeatMask |= m_ArmyArray[i].Resolve(ref pShots, m_BattleField) ? 1 << i : 0;
                }
            }
            pShots.Clean();

            if (nDefeatMask != 0)
            {
                // If both armies fall on the same frame, EndBattle receives the full mask and
                // records the attacker as defeated.
                if (nDefeatMask == (1 << m_ArmyArray.Length) - 1)
                {
                    EndBattle(nDefeatMask, false);
                }
                else
                {
                    for (int i = 0; i < m_ArmyArray.Length; ++i)
                    {
                        if ((nDefeatMask & (1 << i)) != 0)
                            EndBattle(i, false);
                    }
                }
            }
        }
    }

    /// <summary>
    /// True only while the battle is neither paused nor marked ended by OnEndPopPress.
    /// </summary>
    public bool IsPlaying()
    {
        return m_BattleState != BattleState.BS_Pause && !m_bIsBattleEnded;
    }

    void OnEndPopPress()
    {
        // Hides the result popup before the scene change or the local freeze.
        GameSingleton.Instance.ShowInfoText(false, null, string.Empty, false);

        GameContext pContext = GameSingleton.Instance.gameContext;
        // A battle launched from the map returns there: it records that the scene came from the
        // battle, frees armies and shots, and loads "Map" through the network loader when online.
        // Any other launch just freezes the battle.
        if (pContext.m_FromScene == SceneFrom.From_Map)
        {
            pContext.m_FromScene = SceneFrom.From_Battle;
            GameSingleton pGame = GameSingleton.Instance;
            DestroyArmy();
            ShotContainer.Instance.Destroy();

            if (m_NetBehavior == NetworkBehavior.None)
                pGame.LoadScene("Map");
            else
                pGame.LoadNetworkScene("Map");
        }
        else
        {
            m_bIsBattleEnded = true;
            m_BattleState = BattleState.BS_Pause;
        }
    }

    /// <summary>
    /// nDefeatArmyId is either an army index or, from Update, the full mask meaning all armies. It
    /// records the BattleResult, writes survivors back to the map and starts the end timer. It
    /// returns true only when nothing is written back to the map.
    /// </summary>
    bool EndBattle(int nDefeatArmyId, bool bIsRetreat)
    {
        GameContext pContext = GameSingleton.Instance.gameContext;
        // Every army is halted first, so no unit moves during the end delay.
        HalteArmy();

        bool bAllDefeated = nDefeatArmyId == (1 << m_ArmyArray.Length) - 1;
        // A joint retreat (mask 3) is treated as the attacker's retreat: index 0 for a North
        // attacker, otherwise 1.
        if (bAllDefeated && bIsRetreat)
            nDefeatArmyId = pContext.m_BattleInfo.AttackerSide == ARMY_SIDE.AS_North ? 0 : 1;

        m_fBattleEndTimer = Time.time;

        // A retreating army that has no artillery, cavalry or infantry left is scored as defeated
        // instead.
        if (bIsRetreat && nDefeatArmyId != 3)
        {
            ArmyRegimentInfo Survivor = m_ArmyArray[nDefeatArmyId].GetSurvivor();
            if (Survivor.nArt == 0 && Survivor.nCav == 0 && Survivor.nInf == 0)
                bIsRetreat = false;
        }

        if (bAllDefeated && !bIsRetreat)
        {
            pContext.m_BattleInfo.Br = BattleResult.BR_Att_Defeat;
        }
        else
        {
            // The case value encodes retreat as 0 and defeat as 2, plus the army index. For
            // example, army 1 defeated with a North attacker gives 3, which yields BR_Def_Defeat
            // because army 1 is the South defender.
            int nResult = (bIsRetreat ? 0 : 2) + nDefeatArmyId;
            switch (nResult)
            {
                case 0:
                    pContext.m_BattleInfo.Br = pContext.m_BattleInfo.AttackerSide == ARMY_SIDE.AS_North ? BattleResult.BR_Att_Retreat : BattleResult.BR_Def_Retreat;
                    break;
                case 1:
                    pContext.m_BattleInfo.Br = pContext.m_BattleInfo.AttackerSide != ARMY_SIDE.AS_North ? BattleResult.BR_Att_Retreat : BattleResult.BR_Def_Retreat;
                    break;
                case 2:
                    pContext.m_BattleInfo.Br = pContext.m_BattleInfo.AttackerSide == ARMY_SIDE.AS_North ? BattleResult.BR_Att_Defeat : BattleResult.BR_Def_Defeat;
                    break;
                case 3:
                    pContext.m_BattleInfo.Br = pContext.m_BattleInfo.AttackerSide != ARMY_SIDE.AS_North ? BattleResult.BR_Att_Defeat : BattleResult.BR_Def_Defeat;
                    break;
            }
        }

        // Survivors are written back to the map armies by role. Army 0 is North, so it holds the
        // attacker when North attacks and the defender otherwise.
        if (pContext.m_FromScene == SceneFrom.From_Map && !pContext.m_bIsDebugLaunch)
        {
            MapInfo pMap = GameSingleton.Instance.GetMapInfo();
            if (pContext.m_BattleInfo.AttackerSide == ARMY_SIDE.AS_North)
            {
                ArmyRegimentInfo Survivor = m_ArmyArray[0].GetSurvivor();
                pMap.UpdateArmy(pContext.m_BattleInfo.nArmyIdAtt, Survivor);
                Survivor = m_ArmyArray[1].GetSurvivor();
                pMap.UpdateArmy(pContext.m_BattleInfo.nArmyIdDef, Survivor);
            }
            else
            {
                ArmyRegimentInfo Survivor = m_ArmyArray[1].GetSurvivor();
                pMap.UpdateArmy(pContext.m_BattleInfo.nArmyIdAtt, Survivor);
                Survivor = m_ArmyArray[0].GetSurvivor();
                pMap.UpdateArmy(pContext.m_BattleInfo.nArmyIdDef, Survivor);
            }
        }
        else
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Tolerates a null army array and null entries, so it can be called before InitBattle and
    /// after DestroyArmy.
    /// </summary>
    public void HalteArmy()
    {
        if (m_ArmyArray != null)
        {
            for (int i = 0; i < m_ArmyArray.Length; ++i)
            {
                if (m_ArmyArray[i] != null)
                    m_ArmyArray[i].Halte();
            }
        }
    }

    /// <summary>
    /// Assigning transform.parent keeps the world transform and recomputes the local values. The
    /// saved local scale and position are restored so the object keeps the same offset relative to
    /// the camera.
    /// </summary>
    public void SetParentCamera(GameObject obj)
    {
        Vector3 vPosSave = obj.transform.localPosition;
        Vector3 vScaleSave = obj.transform.localScale;
        obj.transform.parent = m_MainCamera.transform;
        obj.transform.localScale = vScaleSave;
        obj.transform.localPosition = vPosSave;
    }

    public BattleField GetBattleField()
    {
        return m_BattleField;
    }

    /// <summary>
    /// Marks networking as ready, which lets Update start simulating. Off the server, it also
    /// spawns a networked listener flagged as the client's sender and hands it to the network
    /// interface.
    /// </summary>
    public void SetNetInitialized()
    {
        m_bNetInitialized = true;

        if (m_NetBehavior != NetworkBehavior.Server && BattleListenerPrefab != null)
        {
            m_BattleClientListener = Network.Instantiate(BattleListenerPrefab, Vector3.zero, Quaternion.Euler(Vector3.zero), 0) as BattleClientListener;
            m_BattleClientListener.m_bClient = true;
            m_NetInterface.SetBattleClientListener(m_BattleClientListener);
        }
    }

    /// <summary>
    /// Attaches the listener to the first army whose controller type is exactly
    /// BattleControllerOnline and marks it as the receiving side. On the server, it also tells the
    /// interface which battle side the client plays. Before the armies exist, the listener is
    /// stored for InitBattle to attach, and false is returned.
    /// </summary>
    public bool SetBattleListener(BattleClientListener Lst)
    {
        if (m_ArmyArray != null)
        {
            for (int i = 0; i < m_ArmyArray.Length; ++i)
            {
                if (m_ArmyArray[i].m_Controller.GetType() == typeof(BattleControllerOnline))
                {
                    Lst.m_bClient = false;
                    ((BattleControllerOnline)m_ArmyArray[i].m_Controller).SetListener(Lst);
                    if (m_NetBehavior == NetworkBehavior.Server)
                        m_NetInterface.SetClientSide(m_ArmyArray[i].GetBattleSide());
                    return true;
                }
            }
        }
        else
        {
            m_BattleClientListener = Lst;
        }

        return false;
    }

    /// <summary>
    /// Only a client shows the tactical pad here; it then sets up the retreat button and target
    /// markers for the given side.
    /// </summary>
    public void InitClientListenerSide(BATTLE_SIDE Bs)
    {
        Debug.Log("#### InitClientListenerSide : " + Bs);

        if (m_NetBehavior == NetworkBehavior.Client && m_TactPad != null)
        {
            m_TactPad.SetActiveRecursively(true);
            if (m_BattleClientListener != null)
                m_BattleClientListener.InitRetreatButton(Bs, m_MainCamera.transform);
        }
    }
}

public class BattleAssetHolder : MonoBehaviour
{
    //WARNING: watch out for the order
    public PackedSprite         NorthInfPrefab;
    public PackedSprite         SouthInfPrefab;      //1
    public PackedSprite         NorthArtPrefab;
    public PackedSprite         SouthArtPrefab;      //3
    public PackedSprite         NorthCavPrefab;
    public PackedSprite         SouthCavPrefab;      //5
    public PackedSprite         NorthHorsePrefab;
    public PackedSprite         SouthHorsePrefab;    //7
    public PackedSprite         BattleBullet;
    public PackedSprite         BattleCannonBall;    //9
    public PackedSprite         BattleCannonBallImpact;
    public PackedSprite         BattleCrater;        //11
    public PackedSprite         BattlePosition;
    public PackedSprite         BattleExplosion;     //13

    /// <summary>
    /// The arrays start empty rather than null, and OnDestroy drops them; BattleSfxArray is read by
    /// index, with index 8 used for the attack sound in ShowRegTarget.
    /// </summary>
    public PackedSprite[]       RiverPrefabArray = new PackedSprite[0];
    public Bridge[]             BridgePrefabArray = new Bridge[0];
    public PackedSprite[]       BattlePropsArray = new PackedSprite[0];
    public AudioClip[]          BattleSfxArray = new AudioClip[0];
    public AudioClip[]          BattleAmbArray = new AudioClip[0];
    public GameObject           NetworkRootReg;
    public PackedSprite         LifeSquare;

    public TransitionPopup		TransitionPopupPrefab;

    /// <summary>
    /// Only the array references are cleared; the single prefab fields are left as they are.
    /// </summary>
    void OnDestroy()
    {
        RiverPrefabArray = null;
        BridgePrefabArray = null;
        BattlePropsArray = null;
        BattleSfxArray = null;
        BattleAmbArray = null;
    }
}

//------------------------ BATTLE CLIENT LISTENER ---------------------------
// In online mode, the client listener forwards this client's input to the server
//---------------------------------------------------------------------------

public class BattleClientListener : MonoBehaviour
{
    /// <summary>
    /// Minimum number of seconds between two attack sounds played by ShowRegTarget.
    /// </summary>
    private const 	float 				TIME_BETWEEN_TWO_ATTACKSOUND = 0.5f;

    /// <summary>
    /// Set on the receiving side by BattleControllerOnline.SetListener; the RPC handlers ignore
    /// input while it is null.
    /// </summary>
    public 			BattleControllerOnline	m_Ctrl = null;
    /// <summary>
    /// True on the sending client, where Update forwards mouse input; SetBattleListener sets it to
    /// false on the receiving side.
    /// </summary>
    public 			bool 					m_bClient = false;
    public  		UIActionBtn 			m_RetreatButton = null;
    /// <summary>
    /// One marker sprite per index passed to ShowRegTarget, built by InitTargetSprites.
    /// </summary>
    public 			PackedSprite[]			m_RegTargetArray = null;
    /// <summary>
    /// Time of the last attack sound; -1 lets the first attack sound play at once.
    /// </summary>
    public			float					m_fLastSoundTime = -1f;

    void Start()
    {
    }

    /// <summary>
    /// Destroys the marker objects and clears all references; each entry is checked for null, so
    /// this works on a partly built array.
    /// </summary>
    void Destroy()
    {
        m_Ctrl = null;
        m_RetreatButton = null;

        if (m_RegTargetArray != null)
        {
            for (int i = 0; i < m_RegTargetArray.Length; ++i)
            {
                if (m_RegTargetArray[i] != null)
                {
                    Object.Destroy(m_RegTargetArray[i].gameObject);
                    m_RegTargetArray[i] = null;
                }
            }
            m_RegTargetArray = null;
        }
    }

    public void InitRetreatButton(BATTLE_SIDE Bs, Transform ParentTransform)
    {
        // The button is looked up by name in the scene. For the right side its x position is
        // mirrored around the parent's origin.
        m_RetreatButton = GameObject.Find("Tact_RetreatButton").GetComponent<UIActionBtn>();
        if (m_RetreatButton != null)
        {
            m_RetreatButton.SetValueChangedDelegate(OnRetreatPress);

            if (Bs == BATTLE_SIDE.BS_Right)
            {
                Vector3     vPos = m_RetreatButton.transform.localPosition;
                vPos.x = -vPos.x;
                m_RetreatButton.transform.localPosition = vPos;
            }
        }

        InitTargetSprites(ParentTransform);
    }

    /// <summary>
    /// Creates three hidden markers under the given parent. Only the local scale is restored after
    /// reparenting, because ShowRegTarget sets the local position when a marker is shown.
    /// </summary>
    public void InitTargetSprites(Transform ParentTransform)
    {
        BattleAssetHolder pBah = BattleSingleton.Instance.AssetHolder;
        m_RegTargetArray = new PackedSprite[3];

        if (pBah.BattlePosition != null)
        {
            for (int i = 0; i < 3; ++i)
            {
                m_RegTargetArray[i] = Instantiate(pBah.BattlePosition) as PackedSprite;

                Vector3 vScaleSave = m_RegTargetArray[i].transform.localScale;
                m_RegTargetArray[i].transform.parent = ParentTransform;

                // The names come out as "0_Client", "1_Client" and "2_Client".
                m_RegTargetArray[i].name = "" + i + "_Client";
                m_RegTargetArray[i].transform.localScale = vScaleSave;
                m_RegTargetArray[i].gameObject.SetActiveRecursively(false);
            }
        }
    }

    void Update()
    {
        if (!GameSingleton.Instance.m_bIsOnlineGame)
            return;

        // Only the sending client forwards input. Presses that land on the retreat button are not
        // sent as battle clicks.
        if (m_bClient)
        {
            Vector3 vPos = (Vector3)Tools.GetTouchPosition(Input.mousePosition, true);
            if (!TouchButton(vPos))
            {
                // The first frame of a press sends true and later held frames send false.
                // OthersBuffered means the RPC is buffered for peers that connect later as well as
                // sent to current ones.
                if (Input.GetMouseButtonDown(0))
                    networkView.RPC("ClickRPC", RPCMode.OthersBuffered, vPos, true);
                else if (Input.GetMouseButton(0))
                    networkView.RPC("ClickRPC", RPCMode.OthersBuffered, vPos, false);
            }
        }
    }

    /// <summary>
    /// The hit box is centred horizontally on the button's world x and spans from its y minus its
    /// height up to its y. For example, a button at (10, 5) with width 4 and height 2 covers x 8 to
    /// 12 and y 3 to 5.
    /// </summary>
    bool TouchButton(Vector3 vPos)
    {
        if (m_RetreatButton)
        {
            float fWidth    = m_RetreatButton.width;
            float fHeight   = m_RetreatButton.height;
            float fPosX     = m_RetreatButton.transform.position.x-fWidth/2;
            float fPosY     = m_RetreatButton.transform.position.y-fHeight;
            if (vPos.x >= fPosX && vPos.x <= fPosX + fWidth &&
                vPos.y >= fPosY && vPos.y <= fPosY + fHeight)
                return true;
        }

        return false;
    }

    /// <summary>
    /// Runs on the receiving side and passes the click to the online controller with its press
    /// flag.
    /// </summary>
    [RPC]
    public void ClickRPC(Vector3 vPos, bool bPress)
    {
        if (m_Ctrl != null)
            m_Ctrl.SetTouchAtPos(vPos, bPress);
    }

    /// <summary>
    /// The retreat press is sent as an RPC rather than applied locally; the receiver sets the
    /// controller's retreat flag.
    /// </summary>
    public void OnRetreatPress(IUIObject obj)
    {
        networkView.RPC("OnRetreatRPC", RPCMode.OthersBuffered);
    }

    [RPC]
    public void OnRetreatRPC()
    {
        if (m_Ctrl != null)
            m_Ctrl.m_bRetreatPress = true;
    }

    /// <summary>
    /// uType selects the marker and is range-checked against the array. A zero vector keeps the
    /// marker's previous position, and shown markers are placed at z 200.
    /// </summary>
    public void ShowRegTarget(int uType, bool bShow, bool bIsTgtPos, Vector3 vPos)
    {
        if (m_RegTargetArray != null && uType < m_RegTargetArray.Length && m_RegTargetArray[uType] != null)
        {
            m_RegTargetArray[uType].gameObject.SetActiveRecursively(bShow);
            if (bShow)
            {
                if (vPos != Vector3.zero)
                {
                    vPos.z = 200f;
                    m_RegTargetArray[uType].gameObject.transform.localPosition = vPos;
                }

                // Animation 0 marks a target position and animation 1 an attack. Only attacks play
                // the sound, at most once per 0.5 seconds: a sound at 1.0 s blocks a call at 1.3
                // s, and a call at 1.6 s plays.
                m_RegTargetArray[uType].PlayAnim(bIsTgtPos ? 0 : 1);
                if (!bIsTgtPos)
                {
                    float fTempoTime = Time.time;
                    if (fTempoTime - m_fLastSoundTime > TIME_BETWEEN_TWO_ATTACKSOUND)
                    {
                        BattleAssetHolder pBah = BattleSingleton.Instance.AssetHolder;
                        GameSingleton.Instance.PlaySfx(pBah.BattleSfxArray[8], false);
                        m_fLastSoundTime = fTempoTime;
                    }
                }
            }
        }
    }
}

//-----------------------
// COMPUTER STRATEG LOGIC
//-----------------------
public class RegStrategieInfo
{
    /// <summary>
    /// Plain data record with no behaviour; every field is public and set by its users.
    /// </summary>
    public bool             m_bIsActive;
    public UNIT_TYPE        m_ThisTroup;                // From which troup, I am from
    public UNIT_TYPE        m_TargetTroup;              // Which troup I will follow
    public UNIT_TYPE        m_LastTargetTroup;          // Which troup I followed last time
    public Vector2          m_TargetPos;                // Position I will go to
    public TroupAction      m_LastAction;               // What my last action was
    public SubAction        m_LastSubAction;
    public float            m_fLastTimeDecision;        // When the last decision was taken
    public float            m_fLastTimeSub;
    public float            m_fLastArtShootTime;        // When the last time Regiment shoot
    public float            m_fTimeBeetwentwoShoot;     // How long for the regiment be ready to shoot(artillery)
    public float            m_fHitPrecision;
    public RegStrategieMove m_StratMove;                // A move strategie for pathfindingrythm
}
