/*
 * Runs one level of play as a state machine. SetupActions maps each GAME_STATE to a coroutine
 * name, and ChangeState stores the new state and starts that coroutine. The flow goes load, then
 * tutorial, then play. During play, Update polls touch input; a finished move or item drop goes to
 * a rule-apply coroutine that calls RuleManager, plays removal effects and repeats while matches
 * cascade, then returns to play. End conditions lead to the extra-move offer, game over or win,
 * each waiting on a dialog's RESULT before loading the level-select scene. Board, score, combo and
 * pause data live in static GamePlaySetting fields shared with RuleManager and LevelManager, and
 * Update refreshes the HUD every frame whatever the state.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;

public class GamePlayManager : MonoBehaviour
{
    /// <summary>
    /// Counts how many GamePlayManager components have run Start; only the first one to start
    /// becomes myInstance, and later ones just log a warning.
    /// </summary>
    static int instances = 0;
    /// <summary>
    /// Every value except GS_None is a key in executeActions, so entering it starts the coroutine
    /// of the mapped name; GS_None starts nothing and is used as a neutral state before setup.
    /// </summary>
    public enum GAME_STATE
    {
        GS_None,
        GS_LOADLEVEL,
        GS_TUTORIAL,
        GS_PLAY,
        GS_RULE_APPLY,
        GS_RULE_ITEM_APPLY,
        GS_APPEAR_FLOWER,
        GS_GAMEOVER,
        GS_GAMEWINNER,
        GS_ENDGAME_WAIT,
    }
	/// <summary>
	/// Its button handler is set to OnPauseGame in Start, so pressing it goes through the same lock
	/// checks as the Escape key.
	/// </summary>
	public GeneralButton gamePauseButton;
	public GameObject gameBackgroundParent;
    public GameBoardView gameBoardView;
    public GameObject markerContainer;
    public GameObject pathMarkerContainer;
    public TextMeshPro currentCoin;
    public TextMeshPro currentDiamond;
    public TextMeshPro currentCombo;
    public TextMeshPro currentLevel;
    //Limitation panel
    public TextMeshPro limitType;
    /// <summary>
    /// Shows the number behind limitType: moves left as a count, or remaining time formatted from
    /// whole seconds.
    /// </summary>
    public TextMeshPro limitValue;
    /// <summary>
    /// Switched on by UpdateLimitation as a warning when 1 to 3 moves or at most 5000 ms remain,
    /// and off otherwise.
    /// </summary>
    public GameObject limitParticle;
    //Experiance ProgrssBar
    public ScoreProgressBar1 scoreProgressBar;

    /// <summary>
    /// Shown and awaited during level load only for levels whose goal is to clear all grass,
    /// thistles or vines.
    /// </summary>
    public LevelSubTargetDialog levelSubDialog;
    //Dialog
    public LevelCompleteDialog levelCompleteDialogObject;
    /// <summary>
    /// Offers extra moves, extra time or flower removal in EndGameWaitAction; its RESULT is polled
    /// every frame until it leaves Waiting.
    /// </summary>
    public MoreMoveDialog moreMoveDialog;
    public GameWinDialog  gameWinDialog;
    public GameOverDialog gameOverDialog;
    public PauseDialogScript pauseDialog;

    //For Award
    public GameObject getCoinEffect;
    /// <summary>
    /// Coin banner text, filled with the coins earned in the current match step when getCoinEffect
    /// is shown.
    /// </summary>
    public TextMeshPro earnedCoin;
    public GameObject getComboEffect;
    public TextMeshPro getComboText;
    public GameObject getLinesEffect;
    public TextMeshPro getLineText;
    public GameObject getFlowerEffect;
    public TextMeshPro getFlowerEffectText;

    /// <summary>
    /// Not referenced by any method of this class; it is only wired up as an inspector field.
    /// </summary>
    public PurchaseDialog   purchaseCoinDialog;

    //Tutorial
    public GameObject tutorialSlot;

    /// <summary>
    /// Provides goal positions that picked-up flowers fly to, and is refreshed every frame by
    /// UpdateTargets.
    /// </summary>
    public TargetPanel targetPanel;

    [HideInInspector]
    public Vector3[] goalFlowerPoints = new Vector3[0];


    /// <summary>
    /// Current state. It starts at GS_LOADLEVEL, but SetupActions resets it to GS_None before the
    /// first ChangeState so that the game-over and win guard does not apply on entry.
    /// </summary>
    [HideInInspector]
    public GAME_STATE state = GAME_STATE.GS_LOADLEVEL;

    /// <summary>
    /// The flower the player has picked up. While it is non-null a move is in progress: taps, drags
    /// and releases are read against it, and it is set back to null once the move completes or is
    /// cancelled.
    /// </summary>
    FlowerObject selectedFlower;

    /// <summary>
    /// The dragged item object created by SelectGameItemAction. While it is non-null, a touch-down
    /// skips flower selection and a release is treated as an item drop.
    /// </summary>
    GameItemMoving selectedGameItem;
	/// <summary>
	/// Handed from FinishMoveGameItemAction to ItemRuleApplyAction so that the item can be used or
	/// cancelled once the rule result is known; it is cleared after a successful use or a cancelled
	/// drop.
	/// </summary>
	GameItemMoving lastSelectedGameItem=null;
	/// <summary>
	/// The target cell and flower data of the last finished action. RuleApplyAction reads them to
	/// decide whether a move is spent and which special-item rule to run at which cell.
	/// </summary>
	GameCell lastMovingCell;
    Flower  lastMovingFlower;
    /// <summary>
    /// Set when a flower is selected, so that the per-frame drag branch of OnTouchProcess redraws
    /// the path preview.
    /// </summary>
    bool    isCellMoving = false;
    /// <summary>
    /// Set while an item is being dragged; it lets the drag branch of OnTouchProcess call
    /// MoveGameItemAction each frame.
    /// </summary>
    bool    isItemMoving = false;
    /// <summary>
    /// Reset at the start of every OnTouchProcess call and set only when an item drop succeeds, so
    /// FinishPlayAction sends the turn to the item rule state instead of the normal rule state.
    /// </summary>
    bool    isItemUse = false;
    bool    isBombDestroy = false;

    /// <summary>
    /// Overwritten with ChangeState's second argument on every state change.
    /// </summary>
    GAME_STATE next_state = GAME_STATE.GS_APPEAR_FLOWER;
    /// <summary>
    /// The cell last highlighted while dragging an item. A value of -1 means none, so the first
    /// cell hovered always triggers a highlight.
    /// </summary>
    int prev_sel_col = -1;
    int prev_sel_row = -1;

    /// <summary>
    /// Set while paused and during the win sequence. OnContinueGame, OnReplayGame, OnMainButton and
    /// OnPauseGame return at once while it is true.
    /// </summary>
    bool    isLockedButton = false;
    /// <summary>
    /// Set by GameWinnerAction from GameSetting.IncreaseLevel and read by OnContinueGame to decide
    /// which level and level-select status to use next.
    /// </summary>
    bool    isLevelUp = false;

    /// <summary>
    /// The combo value at the last combo banner check. The banner shows only when play_combo has
    /// changed since then.
    /// </summary>
    int     prev_combo = 0;

    /// <summary>
    /// Maps each state to the name of an IEnumerator method on this component. StartCoroutine with
    /// a string finds the method by name, so renaming a coroutine breaks its state. A state that is
    /// missing from the map makes the dictionary lookup in ChangeState throw.
    /// </summary>
    public Dictionary<GAME_STATE, string> executeActions = new Dictionary<GAME_STATE, string>();
    /// <summary>
    /// Time.time of the last AnimationEffect burst, used to space bursts at least 3 seconds apart.
    /// </summary>
    float animatedTime = 0f;

    bool    usedLastItem = false;
    bool    usedBoostItem = false;
    /// <summary>
    /// Together with updateMilisecond this forms the board-swing timer. It uses wall-clock DateTime
    /// rather than game time, and an interval of 0 means the timer is not armed.
    /// </summary>
    DateTime beforeTime;
    float   updateMilisecond = 0f;

    /// <summary>
    /// Swings the board at random intervals while play is active (play, rule apply, item rule apply
    /// and appear states). In every other listed state it disarms the timer, so the next active
    /// frame swings at once and arms a new interval. The int overload of Random.Range excludes
    /// 8000, so each interval is 5000 to 7999 ms.
    /// </summary>
    public void UpdateSwingStatus()
    {
		if (state == GAME_STATE.GS_None || state == GAME_STATE.GS_LOADLEVEL || state == GAME_STATE.GS_TUTORIAL || state == GAME_STATE.GS_ENDGAME_WAIT || state == GAME_STATE.GS_GAMEOVER || state == GAME_STATE.GS_GAMEWINNER)
        {
            updateMilisecond = 0f;
            beforeTime = DateTime.Now;
            return;
        }
        // First active frame after a disarm: the board swings immediately and the countdown starts
        // from now.
        if (updateMilisecond == 0f)
        {
            updateMilisecond = UnityEngine.Random.Range(5000, 8000);
            beforeTime = DateTime.Now;
            GamePlaySetting.gameBoard.RandomSwing();
            return;
        }
        TimeSpan ts = DateTime.Now.Subtract(beforeTime);
        // When the interval has passed, the board swings again and the timer takes a new random
        // interval.
        if (ts.TotalMilliseconds >= updateMilisecond)
        {
            GamePlaySetting.gameBoard.RandomSwing();
            updateMilisecond = UnityEngine.Random.Range(5000, 8000);
            beforeTime = DateTime.Now;
        }
     }

    /// <summary>
    /// Input is handled only in GS_PLAY when not paused. The HUD, the countdown, the swing timer,
    /// the goals and the limit display update on every frame in every state, so the labels stay
    /// current during dialogs and rule coroutines.
    /// </summary>
    void Update()
    {
        if (state == GAME_STATE.GS_PLAY && GamePlaySetting.isPaused==false)
        {
            OnUpdateGamePlayState();
        }

        CheckPressExitGameButton();
        UpdatePlayTime();
        UpdateSwingStatus();
        UpdateCoinData();
        UpdateTargets();
        UpdateLimitation();
    }

    /// <summary>
    /// Returns true when it opened the level-complete dialog or changed state this frame, and false
    /// when it did nothing or only processed touch. The checks run in a fixed order: it pauses
    /// while an item is being applied or play is held, shows the complete dialog once, then handles
    /// the end of the game. Only when none of these fire does touch input reach OnTouchProcess.
    /// </summary>
    public bool OnUpdateGamePlayState()
    {
        if (GamePlaySetting.isItemApplying == true) 
        {
            return false;
        }
        if (GamePlaySetting.isWaitingPlay == true)
        {
            return false;

        }
        // When LevelManager reports IsOvercomeLimit and the level is not yet in hero mode, hero
        // mode switches on and the dialog opens. Because isHeroMode is now true, this branch
        // cannot fire again in later frames.
        if(LevelManager.Instance().IsOvercomeLimit()==true && GamePlaySetting.isHeroMode==false)
        {
            Util.Log("Show complete dialog");
            GamePlaySetting.isHeroMode = true;
            SoundManager.PlaySound((int)SoundIndex.SoundIdx.game_middle_success);
            levelCompleteDialogObject.ShowDialog();
            return true;
        }
        else if(LevelManager.Instance().IsEndGame() == true)
        {
            // In hero mode the end of the game counts as a win. Without it, the player first gets
            // any remaining boost, then the extra-move offer, then game over.
            if(GamePlaySetting.isHeroMode == true)
            {
                ChangeState(GAME_STATE.GS_GAMEWINNER, GAME_STATE.GS_None);
                return true;
            }
            else
            {
                // The boost is spent only once, because isUsedBoost is cleared. StartCoroutine
                // runs DoItemRuleApplyAction up to its first yield at once, so isItemApplying is
                // already true and the following frames return early at the top.
                if (GamePlaySetting.isUsedBoost == true && GamePlaySetting.boostItem == GameItem.BoostItemType.more_flower_after_end)
                {
                    StartCoroutine(DoItemRuleApplyAction(null, null, GameItem.ItemType.more_flower_after_end));

                    GamePlaySetting.isUsedBoost = false;
                }
                else
                {
                    // isUsedLastItem false means the extra-move offer has not been taken yet, so
                    // GS_ENDGAME_WAIT asks for it; otherwise the game is over.
                    if (GamePlaySetting.isUsedLastItem == false)
                    {
                        ChangeState(GAME_STATE.GS_ENDGAME_WAIT, GAME_STATE.GS_None);

                    }
                    else
                    {
                        ChangeState(GAME_STATE.GS_GAMEOVER, GAME_STATE.GS_None);
                        return true;
                    }
                  
                }
                return true;
            }

        }
        OnTouchProcess();

        return false;
    }

    IEnumerator ShowCompleteDialog()
    {
        yield return null;
    }
    /// <summary>
    /// Copies coin, diamond and level numbers to the HUD each frame. The combo label is hidden for
    /// combos of 0 or 1 and shows, for example, "x3" for a combo of 3.
    /// </summary>
    public void UpdateCoinData()
    {
        currentCoin.text = GameSetting.coin.ToString();
        currentDiamond.text = GameSetting.diamond.ToString();
        if(LevelManager.Instance().levelData!=null)
            currentLevel.text = LevelManager.Instance().levelData.level.ToString();

        if (GamePlaySetting.play_combo<=1)
            currentCombo.gameObject.SetActive(false);
        else
        {
            currentCombo.gameObject.SetActive(true);
            currentCombo.text = "x" + GamePlaySetting.play_combo.ToString();
        }
            
    }

    /// <summary>
    /// A move limit takes priority over a time limit when a level has both. The time is held in
    /// milliseconds and passed to TimeLimitToString as whole seconds by integer division: 4500 ms
    /// gives 4, and because 4500 is at most 5000 the warning particle and warning music are
    /// switched on.
    /// </summary>
    public void UpdateLimitation()
    {
        if(LevelManager.Instance().levelData != null)
        {
            if(LevelManager.Instance().levelData.moveLimit>0)
            {
                limitType.text = "MOVE";
                limitValue.text = GamePlaySetting.play_move_count.ToString();
                if(GamePlaySetting.play_move_count <= 3 && GamePlaySetting.play_move_count >0)
                {
                    limitParticle.gameObject.SetActive(true);
                }
                else
                {
                    limitParticle.gameObject.SetActive(false);
                }
            }
            else if(LevelManager.Instance().levelData.timeLimit>0)
            {
                limitType.text = "TIME";
                limitValue.text = LevelManager.Instance().TimeLimitToString(GamePlaySetting.play_time_remind/1000);
                if (GamePlaySetting.play_time_remind <= 5000 && GamePlaySetting.play_time_remind>0)
                {
                    limitParticle.gameObject.SetActive(true);
                    SoundManager.PlayMusic((int)SoundIndex.MusicIdx.playback_time_warning, true);
                }
                else
                {
                    SoundManager.StopMusic((int)SoundIndex.MusicIdx.playback_time_warning);
                    limitParticle.gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Refreshes every target-panel goal display each frame; nothing is refreshed until level data
    /// is loaded.
    /// </summary>
    public void UpdateTargets()
    {
        if(LevelManager.Instance().levelData!=null)
        {
            targetPanel.UpdateFlowerGoals();
            targetPanel.UpdateMaxCombos();
            targetPanel.UpdateMaxFlowers();
			targetPanel.UpdateMaxLines();
			targetPanel.UpdateRemoveAllGrass();
			targetPanel.UpdateRemoveAllVines();
			targetPanel.UpdateRemoveAllthistles();
        }

    }

    //
    //  Methodes for Level Load , and Play Game
    //
    public void LoadLevel()
    {
        // If LoadAll fails, the method returns before touching the panels or markers. On success
        // the level's appear count is copied into the shared play settings first.
        if (LevelManager.Instance().LoadAll(GameSetting.curLevel, this.gameBoardView, false))
        {
            GamePlaySetting.appearCount = LevelManager.Instance().levelData.appearFlowerCount;
        }
        else
            return;

        if (this.targetPanel != null && LevelManager.Instance().levelData != null)
        {
            this.targetPanel.InitTargetPanel(LevelManager.Instance().levelData, false, TargetPanel.PanelType.play_top_panel);
        }

        // The progress bar is reset to a score of 0 for the new level.
        if (scoreProgressBar != null && LevelManager.Instance().levelData != null)
            this.scoreProgressBar.UpdateProgressBar(LevelManager.Instance().levelData, 0, true);

        //Update coin , diamond
        UpdateCoinData();

        // Marker containers are emptied so that none from a previous level remain.
        // ShowUnreachableCells(false) also resets the board's reachability data, so it needs the
        // board that LoadAll has just built.
        ClearMovePathMarkers();
        ShowUnreachableCells(false);

        ScreenManager.Instance.Update2DCameras(0, 0, Screen.width, Screen.height);

    }

    /// <summary>
    /// The dictionary is cleared before the entries are added, so calling this a second time does
    /// not throw on a duplicate key. It ends by entering GS_LOADLEVEL, which starts the whole state
    /// chain.
    /// </summary>
    public void SetupActions()
    {
		state = GAME_STATE.GS_None;
        Util.Log("Process SetupAction");
        executeActions.Clear();

        executeActions.Add(GAME_STATE.GS_LOADLEVEL, "LoadLevelAction");
        executeActions.Add(GAME_STATE.GS_TUTORIAL, "GameTutorialAction");
        executeActions.Add(GAME_STATE.GS_PLAY, "GamePlayAction");
        executeActions.Add(GAME_STATE.GS_RULE_APPLY, "RuleApplyAction");
        executeActions.Add(GAME_STATE.GS_RULE_ITEM_APPLY, "ItemRuleApplyAction");
        executeActions.Add(GAME_STATE.GS_APPEAR_FLOWER, "AppearFlowerAction");
        executeActions.Add(GAME_STATE.GS_GAMEOVER, "GameOverAction");
        executeActions.Add(GAME_STATE.GS_GAMEWINNER, "GameWinnerAction");
        executeActions.Add(GAME_STATE.GS_ENDGAME_WAIT, "EndGameWaitAction");

        ChangeState(GAME_STATE.GS_LOADLEVEL, GAME_STATE.GS_None);

    }

    /// <summary>
    /// Once the state is GS_GAMEOVER or GS_GAMEWINNER, only GS_LOADLEVEL is accepted; any other
    /// request is ignored without notice. Starting the new state's coroutine does not stop
    /// coroutines already running, so each state coroutine calls ChangeState as one of its final
    /// steps.
    /// </summary>
    public void ChangeState(GAME_STATE newState, GAME_STATE next_state)
    {
        if((state == GAME_STATE.GS_GAMEOVER || state == GAME_STATE.GS_GAMEWINNER) )
        {
            if(newState != GAME_STATE.GS_LOADLEVEL)
            {
                return;
            }
        }

        GAME_STATE oldState = state;
        this.state = newState;
        this.next_state = next_state;
        Util.Log("[Change Status] :  from " + oldState.ToString() + " to " + state.ToString());
        if (this.state != GAME_STATE.GS_None)
            this.StartCoroutine(this.executeActions[this.state]);
    }

    /// <summary>
    /// Level select is disabled here and enabled again in FinishTutorial, and OnPauseGame refuses
    /// to pause while it is disabled, so the game cannot be paused during load or tutorial.
    /// </summary>
    IEnumerator LoadLevelAction()
    {
        Singleton<GameManager>.Instance.isDisableLevelSelect = true;
        Util.Log("Enter load level status.");
        LoadLevel();
        if (LevelManager.Instance().levelData.IsRemoveAllGrass == true  || LevelManager.Instance().levelData.IsRemoveAllthistle == true || LevelManager.Instance().levelData.IsRemoveAllVine==true)
        {
            // The coroutine waits for the sub-target dialog to finish before moving on to the
            // tutorial.
            yield return StartCoroutine(levelSubDialog.ShowDialogCoroutine());
        }
        
        ChangeState(GAME_STATE.GS_TUTORIAL, GAME_STATE.GS_None);
    }
    /*
     *   GameTutoral State
     * */
    IEnumerator GameTutorialAction()
    {
        // Old tutorial panes are destroyed from the last child down. The prefab name is built from
        // the level number, so level 7 loads "Tutorial/Tutorial7". With no prefab or no Tutorial
        // component, play starts at once; otherwise the state stays GS_TUTORIAL until
        // FinishTutorial is called.
        Util.Log("Enter Game Tutorial State");

        if (this.tutorialSlot != null)
        {
            int count = this.tutorialSlot.transform.childCount;
            for (int i = count - 1; i >= 0; i--)
            {
                Destroy(this.tutorialSlot.transform.GetChild(i).gameObject);
            }
        }
        
        GameObject prefab = Resources.Load("Tutorial/Tutorial" + LevelManager.Instance().levelData.level.ToString()) as GameObject;
        if (prefab != null)
        {
            GameObject tutorialPane = Instantiate(prefab) as GameObject;
            tutorialPane.transform.parent = this.tutorialSlot.transform;
            tutorialPane.transform.localPosition = Vector3.zero;
            tutorialPane.transform.localScale = Vector3.one;
            tutorialPane.transform.localRotation = Quaternion.identity;
            Tutorial tutorialObject = tutorialPane.GetComponent<Tutorial>();
            if (tutorialObject != null)
            {
                tutorialObject.LoadTutorial();
            }
            else
                FinishTutorial();
        }
        else
            FinishTutorial();

        yield return null;
    }
    /// <summary>
    /// Resets the clock base, enables level select and pausing again, and enters GS_PLAY, where
    /// Update starts reading touches.
    /// </summary>
    public void FinishTutorial()
    {
        GamePlaySetting.startTime = DateTime.Now;
        Singleton<GameManager>.Instance.isDisableLevelSelect =false;
        ChangeState(GAME_STATE.GS_PLAY, GAME_STATE.GS_None);
    }
    /*
     *   GamePlay State
     * */
    IEnumerator GamePlayAction()
    {
        // Only logs. Play itself is driven from Update through OnUpdateGamePlayState for as long
        // as the state is GS_PLAY.
        Util.Log("Enter Game Play State");
        yield return null;
    }
    /*
     *   GameEndWait State
     * */
    IEnumerator EndGameWaitAction()
    {
        // The offer matches the reason the game ended: out of time asks for time, out of moves
        // asks for moves, a full board asks to remove flowers, and any other type keeps the
        // default move offer. The one-second wait lets the last board changes settle before the
        // dialog appears.
        MoreMoveDialog.MoreMoveDlgType moreMoveType = MoreMoveDialog.MoreMoveDlgType.ask_more_extra_move;

        Util.Log("Enter EndGameWait Action");
        GameSetting.GameOverType overType = LevelManager.Instance().CheckGameOverType();

        switch (overType)
        {
            case GameSetting.GameOverType.OutOfTime:
                moreMoveType = MoreMoveDialog.MoreMoveDlgType.ask_more_extra_time;
                break;
            case GameSetting.GameOverType.OutOfMove:
                moreMoveType = MoreMoveDialog.MoreMoveDlgType.ask_more_extra_move;
                break;
            case GameSetting.GameOverType.FullBoard:
                moreMoveType = MoreMoveDialog.MoreMoveDlgType.ask_more_remove_flower;
                break;
        }
        yield return new WaitForSeconds(1.0f);

        moreMoveDialog.ShowDialog(moreMoveType);

        // The coroutine polls every frame until the dialog reports a result. It assumes the dialog
        // resets RESULT to Waiting when shown.
        while (moreMoveDialog.RESULT == MoreMoveDialog.DialogResult.Waiting)
        {
            // Waits one frame per check.
            yield return null;
        }

        // On Ok, the item is bought with diamonds, marked used and end_reply_count is increased.
        // The limit is set, not added: exactly 3 moves, or 20000 ms, which is 20 seconds.
        if(moreMoveDialog.RESULT == MoreMoveDialog.DialogResult.Ok)
        {
            //spend diamond
            if (moreMoveType == MoreMoveDialog.MoreMoveDlgType.ask_more_extra_move)
            {
                Singleton<GameManager>.Instance.PurchasePlayingGameItemUsingDiamond(GameItem.ItemType.more_move);
                GameSetting.UseItem(GameItem.ItemType.more_move);
                GamePlaySetting.play_move_count = 3;

                //save   move_count 
                GamePlaySetting.end_reply_count++;

            }
            else if (moreMoveType == MoreMoveDialog.MoreMoveDlgType.ask_more_extra_time)
            {
                Singleton<GameManager>.Instance.PurchasePlayingGameItemUsingDiamond(GameItem.ItemType.more_time);
                GameSetting.UseItem(GameItem.ItemType.more_time);
                GamePlaySetting.play_time_remind = 20000;

                //save
                GamePlaySetting.end_reply_count++;
            }
            else if (moreMoveType == MoreMoveDialog.MoreMoveDlgType.ask_more_remove_flower)
            {
                Singleton<GameManager>.Instance.PurchasePlayingGameItemUsingDiamond(GameItem.ItemType.more_flower_after_end);
                GamePlaySetting.end_reply_count++;

                GameSetting.UseItem(GameItem.ItemType.more_flower_after_end);
                Util.Log("Enter calculate item apply action state");
                // The flower-removal offer runs the item rule with no target cell and no dragged
                // item, and waits for the whole cascade to finish before play resumes.
                yield return StartCoroutine(DoItemRuleApplyAction(null, null, GameItem.ItemType.more_flower_after_end));
            }
            yield return new WaitForSeconds(0.3f);
            ChangeState(GAME_STATE.GS_PLAY, GAME_STATE.GS_None);
        }
        else if (moreMoveDialog.RESULT == MoreMoveDialog.DialogResult.Cancel)
        {
            // Cancel leads to game over. If RESULT is neither Ok nor Cancel, the coroutine ends
            // and the state stays GS_ENDGAME_WAIT.
            yield return new WaitForSeconds(0.3f);
            ChangeState(GAME_STATE.GS_GAMEOVER, GAME_STATE.GS_None);

        }
        yield return null;
    }


    /// <summary>
    /// Handles one kind of input per frame: press, release, or drag while held. On press, an item
    /// button takes priority over the board, because a created item makes selectedGameItem non-null
    /// and so skips flower selection. A tap-move finished on press, or a drop or drag finished on
    /// release, ends the turn through FinishPlayAction.
    /// </summary>
    public void OnTouchProcess()
    {
        isItemUse = false;
        isBombDestroy = false;
        if (Input.GetMouseButtonDown(0))
        {
            if (this.selectedGameItem == null)
            {
                SelectGameItemAction();
            }
            if (this.selectedGameItem == null && SelectCellFlowerAction() == true)
            {
                FinishPlayAction();
                return;
            }
        }
        else if (Input.GetMouseButtonUp(0))
        {
            if (this.selectedGameItem != null)
            {
                if (FinishMoveGameItemAction() == true)
                {
                    isItemUse = true;
                    FinishPlayAction();
                    return;
                }
            }
            else if (this.selectedFlower != null )
            {
                if(FinishCellMovingAction() == true) 
                {
                    FinishPlayAction();
                    return;
                }
            }
        }
        else if (this.selectedGameItem != null && isItemMoving == true)
        {
            // While the button is held, the dragged item or the selected flower follows the
            // pointer and updates its previews each frame.
            MoveGameItemAction();
        }
        else if (this.selectedFlower != null && isCellMoving == true)
        {
            MoveFlowerAction();
        }
    }


    /// <summary>
    /// Tap logic for the board. Returns true only when a turn-ending action happened: a bomb or
    /// pollen sac used on another cell, or a flower moved to a reachable empty cell. Tapping the
    /// selected flower deselects it, tapping another movable flower switches to it, and tapping an
    /// unreachable empty cell cancels. Every path that ends a selection also clears the
    /// reachability markers.
    /// </summary>
    private bool SelectCellFlowerAction()
    {
        Vector3 mousePos = Input.mousePosition;
        GameCell cell = gameBoardView.GetTouchedCell(mousePos);
        if (cell == null)
            return false;

        if (this.selectedFlower != null && cell.flowerObject == this.selectedFlower)
        {
            this.selectedFlower.SelectFlower(false);
            this.selectedFlower = null;
            ShowUnreachableCells(false);
            this.isCellMoving = false;
        }
        else if (this.selectedFlower != null && cell.flowerObject != this.selectedFlower)
        {
            // Bombs and pollen sacs can be used on any other cell, whether it is empty or holds a
            // flower, with no reachability check. The flower object is destroyed, and the target
            // cell is kept so that RuleApplyAction can run the item rule there.
            if(this.selectedFlower.flower.flowerKind == Flower.FlowerKind.pollen_sac || this.selectedFlower.flower.flowerKind == Flower.FlowerKind.bomb)
            {
                this.selectedFlower.SelectFlower(false);
                ShowUnreachableCells(false);
                ClearMovePathMarkers();

                lastMovingCell = cell;
                lastMovingFlower = this.selectedFlower.flower;
                this.selectedFlower.DestroyFlower();
                this.selectedFlower = null;
                return true;
            }
            else if (cell.flowerObject != null && cell.flowerObject.CanMoveable() == true)
            {
                this.selectedFlower.SelectFlower(false);
                ShowUnreachableCells(false);
                ClearMovePathMarkers();

                this.selectedFlower = cell.flowerObject;
                cell.flowerObject.SelectFlower(true);
                SoundManager.PlaySound((int)SoundIndex.SoundIdx.pickflower_soundeffect);

                // FindNears must run before ShowUnreachableCells(true), because the markers are
                // built from the reachability data it computes around the new flower.
                GamePlaySetting.gameBoard.FindNears(cell.col, cell.row);
                ShowUnreachableCells(true);
                this.isCellMoving = true;
            }
            else if (cell.flowerObject == null)
            {
				if (GamePlaySetting.gameBoard.IsCanGo (cell.col, cell.row)) {
					// If the board refuses the move, the method returns false with the selection
					// kept, so no turn is spent.
					if (!GamePlaySetting.gameBoard.MoveFlowerObject (this.selectedFlower.flower.col, this.selectedFlower.flower.row, cell.col, cell.row)) {
						return false;
					}
					this.selectedFlower.SelectFlower (false);
					lastMovingFlower = this.selectedFlower.flower;
					lastMovingCell = cell;
					this.selectedFlower = null;

					ClearMovePathMarkers ();
					ShowUnreachableCells (false);

					return true;
				} else {
					this.selectedFlower.SelectFlower (false);
					this.selectedFlower = null;
					ShowUnreachableCells (false);
				}
            }
        }
        else if (this.selectedFlower == null && cell.flowerObject != null && cell.flowerObject.CanMoveable()==true)
        {
            this.selectedFlower = cell.flowerObject;
            this.selectedFlower.SelectFlower(true);
            SoundManager.PlaySound((int)SoundIndex.SoundIdx.pickflower_soundeffect);
            GamePlaySetting.gameBoard.FindNears(cell.col, cell.row);

            ShowUnreachableCells(true);
            // Markers are cleared again for bombs and pollen sacs, because they are not limited to
            // reachable cells.
            if (cell.flowerObject.flower.flowerKind == Flower.FlowerKind.pollen_sac || cell.flowerObject.flower.flowerKind == Flower.FlowerKind.bomb)
            {
                ShowUnreachableCells(false);   
            }
            this.isCellMoving = true;
        }
        else
        {
            if(this.selectedFlower!=null)
                this.selectedFlower.SelectFlower(false);
            this.selectedFlower = null;
            ShowUnreachableCells(false);
        }

        return false;
    } 

    /// <summary>
    /// Chooses which rule coroutine handles the finished turn, based on the isItemUse flag set in
    /// OnTouchProcess.
    /// </summary>
    public void FinishPlayAction()
    {
        if(isItemUse == false)
            ChangeState(GAME_STATE.GS_RULE_APPLY, GAME_STATE.GS_None);
        else
            ChangeState(GAME_STATE.GS_RULE_ITEM_APPLY, GAME_STATE.GS_None);
    }

    /// <summary>
    /// Runs each frame while a selected flower is dragged. It draws a path preview to the cell
    /// under the pointer when that cell is reachable; bombs and pollen sacs preview any cell.
    /// Hovering an unreachable cell or the flower's own cell clears the preview, and leaving the
    /// board keeps the last preview.
    /// </summary>
    void MoveFlowerAction()
    {
        Vector3 mousePos = Input.mousePosition;
        GameCell cell = gameBoardView.GetTouchedCell(mousePos);
        if (cell == null)
            return;

        if (this.selectedFlower != null && this.selectedFlower != cell.flowerObject)
        {
            if (GamePlaySetting.gameBoard.IsCanGo(cell.col, cell.row) == true 
                || this.selectedFlower.flower.flowerKind == Flower.FlowerKind.bomb || this.selectedFlower.flower.flowerKind == Flower.FlowerKind.pollen_sac)
            {
                DrawMovableCell(this.selectedFlower, cell.col, cell.row);
            }
            else
            {
                ClearMovePathMarkers();
            }
        }
        else if (this.selectedFlower != null && this.selectedFlower == cell.flowerObject)
        {
            ClearMovePathMarkers();
        }

    }

    /// <summary>
    /// Release logic, matching SelectCellFlowerAction. Releasing on the selected flower's own cell
    /// keeps the selection, so a press-and-release selects and a later tap can choose the target.
    /// Releasing off the board cancels the selection. Releasing on an occupied cell, or on an
    /// unreachable empty cell, returns false with the selection kept.
    /// </summary>
    bool FinishCellMovingAction()
    {
        Vector3 mousePos = Input.mousePosition;
        GameCell cell = gameBoardView.GetTouchedCell(mousePos);
        

        if (this.selectedFlower != null && cell!=null &&  cell.flowerObject != this.selectedFlower)
        {
            if(this.selectedFlower.flower.flowerKind == Flower.FlowerKind.bomb || this.selectedFlower.flower.flowerKind == Flower.FlowerKind.pollen_sac)
            {
                Util.Log("move from " + this.selectedFlower.flower.col + ", " + this.selectedFlower.flower.row + "  to " + cell.col + ", " + cell.row);

                SoundManager.PlaySound((int)SoundIndex.SoundIdx.pickflower_soundeffect);


                lastMovingCell = cell;
                lastMovingFlower = this.selectedFlower.flower;
                this.selectedFlower.DestroyFlower();
                this.selectedFlower = null;

                ShowUnreachableCells(false);
                ClearMovePathMarkers();
                
                isCellMoving = false;

                return true;
            }
            else if (cell.flowerObject == null)
            {
                if (GamePlaySetting.gameBoard.IsCanGo(cell.col, cell.row))
                {

                    Util.Log("move from " + this.selectedFlower.flower.col + ", " + this.selectedFlower.flower.row + "  to " + cell.col + ", " + cell.row);
                    // As on the tap path, a move the board refuses keeps the selection and spends no turn.
                    if (!GamePlaySetting.gameBoard.MoveFlowerObject(this.selectedFlower.flower.col, this.selectedFlower.flower.row, cell.col, cell.row))
                        return false;

                    SoundManager.PlaySound((int)SoundIndex.SoundIdx.pickflower_soundeffect);

                    lastMovingCell = cell;
                    lastMovingFlower = this.selectedFlower.flower;
                    this.selectedFlower.SelectFlower(false);
                    this.selectedFlower = null;
                    ShowUnreachableCells(false);
                    ClearMovePathMarkers();

                    isCellMoving = false;
                    

                    return true;
                }
            }
        }
        else if (this.selectedFlower != null && cell!=null && cell.flowerObject == this.selectedFlower)
        {
            isCellMoving = false;
            ClearMovePathMarkers();
            return false;
        }
        else if (this.selectedFlower != null)
        {
            this.selectedFlower.SelectFlower(false);
            this.selectedFlower = null;
            ShowUnreachableCells(false);
            ClearMovePathMarkers();
            isCellMoving = false;
            return false;
        }
        return false;
    }

    /// <summary>
    /// Raycasting with a zero direction tests only the pointer position itself. The first collider
    /// tagged FlowerObject decides the result.
    /// </summary>
    FlowerObject GetTouchedFlowerObject()
    {
        FlowerObject touchedObject = null;

        Ray ray;
        RaycastHit2D[] hits;

        Vector3 mousePos = Input.mousePosition; 
        ray = Camera.main.ScreenPointToRay(mousePos);
        hits = Physics2D.RaycastAll(ray.origin, Vector2.zero);

        foreach (RaycastHit2D hit in hits)
        {
            if (hit.collider != null && hit.collider.tag == "FlowerObject")
            {
                touchedObject = hit.collider.gameObject.GetComponent<FlowerObject>();
                return touchedObject;
            }
        }

        return null;
    }

    /// <summary>
    /// Counts down the level timer by the wall-clock time since the previous frame. startTime is
    /// reset on every frame, even while the timer is stopped, so time spent paused, in dialogs or
    /// while applying items is never charged later.
    /// </summary>
    public void UpdatePlayTime()
    {

        if( state == GAME_STATE.GS_LOADLEVEL || state == GAME_STATE.GS_ENDGAME_WAIT || state == GAME_STATE.GS_TUTORIAL || state == GAME_STATE.GS_GAMEWINNER || state == GAME_STATE.GS_GAMEOVER
           || GamePlaySetting.isPaused == true || GamePlaySetting.isWaitingPlay==true || GamePlaySetting.isItemApplying == true
         )
        {
            GamePlaySetting.isStopTimer = true;
        }
        else
        {
            GamePlaySetting.isStopTimer = false;
        }

        if(GamePlaySetting.isStopTimer==false)
        {
            if (LevelManager.Instance().levelData != null && LevelManager.Instance().levelData.timeLimit > 0)
            {
                //compute just diff time
                TimeSpan ts = DateTime.Now.Subtract(GamePlaySetting.startTime);
               
                // For example, a 16.7 ms frame takes 16 ms off play_time_remind, because the cast
                // drops the fraction; the value is clamped at 0 and never goes negative.
                GamePlaySetting.play_time_remind -= (int)ts.TotalMilliseconds;
                if (GamePlaySetting.play_time_remind <= 0)
                {
                    GamePlaySetting.play_time_remind = 0;
                }
            }
        }
        
        GamePlaySetting.startTime = DateTime.Now;
    }

    /// <summary>
    /// Applies the rules after a flower move. A move is charged only for ordinary flowers on
    /// move-limited levels. For bombs and pollen sacs the item rule runs at the target cell, with
    /// the sac's colour passed on. Afterwards, matches keep cascading until the rule pass reports
    /// no further match, and then play resumes.
    /// </summary>
    IEnumerator RuleApplyAction()
    {
        Util.Log("Enter Rule Apply Action");


        //Update and Create Move Limit
        if ( 
            lastMovingFlower != null 
            && lastMovingFlower.flowerKind != Flower.FlowerKind.bomb  
            && lastMovingFlower.flowerKind != Flower.FlowerKind.pollen_sac 
            )
        {
            //Create and Decrease play move only normal state
            if(LevelManager.Instance().levelData.moveLimit > 0)
            {
                // Bomb and pollen-sac uses never spend a move.
                GamePlaySetting.DecreaseMoveLimit();
            }
        }

        if(lastMovingFlower != null && 
           ( 
                lastMovingFlower.flowerKind == Flower.FlowerKind.bomb || lastMovingFlower.flowerKind == Flower.FlowerKind.pollen_sac)
          )
        {
            if(lastMovingFlower.flowerKind == Flower.FlowerKind.bomb) 
            {
                Singleton < RuleManager>.Instance.ApplyGameRule_UseItem(lastMovingCell, GameItem.ItemType.bomb, Flower.ColorType.none);
            }
            else if (lastMovingFlower.flowerKind == Flower.FlowerKind.pollen_sac)
            {
                Singleton < RuleManager>.Instance.ApplyGameRule_UseItem(lastMovingCell, GameItem.ItemType.pollen_sac, lastMovingFlower.colorType);
            }
            else
            {
                Singleton<RuleManager>.Instance.ApplyGameRule_UseItem(lastMovingCell, GameItem.ItemType.none, Flower.ColorType.none);
            }
            
            scoreProgressBar.UpdateProgressBar(LevelManager.Instance().levelData, GamePlaySetting.play_score, false);

            // The combo is advanced on a match and reset on no match, before the removal effects
            // play.
            if(GamePlaySetting.match_result == GamePlaySetting.MatchResult_Type.IsMatched)
            {
                GamePlaySetting.UpdateCombo();
            }
            else if(GamePlaySetting.match_result == GamePlaySetting.MatchResult_Type.IsNotMatched)
            {
                GamePlaySetting.ResetCombo();
            }

            // Each removal group is played in turn, then the rules are applied again to find
            // follow-on matches.
            foreach(RemoveCellGroup cellGroup in GamePlaySetting.removeCellGroupList)
            {   
                yield return StartCoroutine(DestroyMatchedCellGroup(cellGroup));
            }
            Singleton < RuleManager>.Instance.ApplyGameRule(false);

            scoreProgressBar.UpdateProgressBar(LevelManager.Instance().levelData, GamePlaySetting.play_score, false);

        }
        else
        {
            // For an ordinary move the rules run first. On no match the combo is reset, but any
            // groups produced are still played and the rules run again. On a match only the combo
            // is advanced here, and the groups are played by the cascade loop below.
            Singleton < RuleManager>.Instance.ApplyGameRule(false);
            if(GamePlaySetting.match_result == GamePlaySetting.MatchResult_Type.IsNotMatched)
            {
                GamePlaySetting.ResetCombo();
                foreach(RemoveCellGroup cellGroup in GamePlaySetting.removeCellGroupList)
                {   
                    yield return StartCoroutine(DestroyMatchedCellGroup(cellGroup));
                }
                Singleton<RuleManager>.Instance.ApplyGameRule(false);
                scoreProgressBar.UpdateProgressBar(LevelManager.Instance().levelData, GamePlaySetting.play_score, false);
            }
            else if(GamePlaySetting.match_result == GamePlaySetting.MatchResult_Type.IsMatched)
            {
                GamePlaySetting.UpdateCombo();
            }
            scoreProgressBar.UpdateProgressBar(LevelManager.Instance().levelData, GamePlaySetting.play_score, false);

        }

        // The cascade loop. Example: a move that matches calls UpdateCombo once above. The loop
        // plays the groups, and if the next rule pass matches again, UpdateCombo runs a second
        // time. When a pass reports any result other than IsMatched, the loop ends.
        while(GamePlaySetting.match_result == GamePlaySetting.MatchResult_Type.IsMatched)
        {
            foreach(RemoveCellGroup cellGroup in GamePlaySetting.removeCellGroupList)
            {   
                yield return StartCoroutine(DestroyMatchedCellGroup(cellGroup));
            }
            Singleton < RuleManager>.Instance.ApplyGameRule(false);
            if(GamePlaySetting.match_result == GamePlaySetting.MatchResult_Type.IsMatched)
            {
                GamePlaySetting.UpdateCombo();
            }
            scoreProgressBar.UpdateProgressBar(LevelManager.Instance().levelData, GamePlaySetting.play_score, false);
            yield return null;
        }
        ChangeState(GAME_STATE.GS_PLAY, GAME_STATE.GS_None);
   
        yield return null;
    }



    /// <summary>
    /// The flower and obstacle lists are taken before RemoveCells, so the effects still know what
    /// the group held. The effects shown before removal are awaited. The pickup, score and award
    /// effects then start side by side without being awaited. Flower state changes and new flowers
    /// are awaited last, so the cascade continues only after the board is rebuilt.
    /// </summary>
    IEnumerator DestroyMatchedCellGroup(RemoveCellGroup cellGroup)
    {
        
        List<Flower> deletedFlowerObjects = GamePlaySetting.GetFlowerList(cellGroup.removeGameCellList);
        List<Obstacle> deletedObstacleObjects = GamePlaySetting.GetObstacleList(cellGroup.removeGameCellList);

        yield return StartCoroutine(PickupFlowersEffectBeforeDestroy(cellGroup, deletedFlowerObjects, deletedObstacleObjects));
     
        yield return StartCoroutine(RemoveCells(cellGroup.removeGameCellList));

        StartCoroutine(PickupFlowersEffect(cellGroup, deletedFlowerObjects));
        StartCoroutine(PickupFlowersScoreEffect(cellGroup, deletedFlowerObjects));
        StartCoroutine(DoAwardAllEffect());

        //Show or Wait Award Effect

        yield return StartCoroutine(ChangeFlowerStateRoutine(cellGroup.changeFlowerList));

        yield return StartCoroutine(AppearFlowerObjectsRoutine(cellGroup.newFlowerList));

    }

    /// <summary>
    /// Cells that already have no flower and no obstacle are skipped.
    /// </summary>
    IEnumerator RemoveCells(List<GameCell> deletingCells)
    {
        foreach(GameCell cell in deletingCells)
        {
            if(cell.flowerObject!=null || cell.obstacleObject!=null)
                cell.DestoryCell();
        }
        yield return null;
    }

    /// <summary>
    /// Plays the effects that must run while the cells still hold their objects. The group's source
    /// type picks a burst: a cross at the origin plus a coloured burst per flower for stems, bomb
    /// bursts, or a sac burst plus colour-change bursts. Each source-type branch waits 0.5 s. Bud,
    /// seed, vine, lucky, grass and thistle effects follow one at a time, 0.3 s each, so three
    /// lucky flowers add 0.9 s. Positions are the flower container's world position plus the cell
    /// offset, and most are raised 0.5 units.
    /// </summary>
    IEnumerator PickupFlowersEffectBeforeDestroy(RemoveCellGroup cellGroup, List<Flower> deletedFlowerObjects, List<Obstacle> deletedObstacleObjects)
    {
        Vector3 curPos = Vector3.zero;
        if(cellGroup.sourceType == RemoveCellGroup.RemoveCellGroup_SourceType.stem_flower)
        {
            curPos.x = gameBoardView.flowerContainer.transform.position.x + FlowerObject.GetCellPosition(cellGroup.col, cellGroup.row).x;
            curPos.y = gameBoardView.flowerContainer.transform.position.y + FlowerObject.GetCellPosition(cellGroup.col, cellGroup.row).y;

            GameObject StemFlowerEffectPrefab = Resources.Load("Prefabs/Effect/CrossFlower") as GameObject;
            var effectObject = Instantiate(StemFlowerEffectPrefab, Vector3.zero, Quaternion.identity) as GameObject;
            curPos.y+=0.5f;
            effectObject.transform.position = curPos;

            foreach(Flower flowerObject in deletedFlowerObjects)
            {

                Vector3 flowerPos = Vector3.zero;
                flowerPos.x = gameBoardView.flowerContainer.transform.position.x + FlowerObject.GetCellPosition(flowerObject.col, flowerObject.row).x;
                flowerPos.y = gameBoardView.flowerContainer.transform.position.y + FlowerObject.GetCellPosition(flowerObject.col, flowerObject.row).y;
                GameObject StemOtherFlowerEffectPrefab = null;
                // Only red, pink, white and yellow flowers get a disappear effect; any other
                // colour gets none.
                if(flowerObject.colorType == Flower.ColorType.red)
                {
                    StemOtherFlowerEffectPrefab = Resources.Load("Prefabs/Effect/SpecialFlowerDisappearRed") as GameObject;
                }
                else if(flowerObject.colorType == Flower.ColorType.pink)
                {
                    StemOtherFlowerEffectPrefab = Resources.Load("Prefabs/Effect/SpecialFlowerDisappearPink") as GameObject;
                }
                else if(flowerObject.colorType == Flower.ColorType.white)
                {
                    StemOtherFlowerEffectPrefab = Resources.Load("Prefabs/Effect/SpecialFlowerDisappearWhite") as GameObject;
                }
                else if(flowerObject.colorType == Flower.ColorType.yellow)
                {
                    StemOtherFlowerEffectPrefab = Resources.Load("Prefabs/Effect/SpecialFlowerDisappearYellow") as GameObject;
                }

                if(StemOtherFlowerEffectPrefab!=null)
                {

                    var StemOthereffectObject = Instantiate(StemOtherFlowerEffectPrefab, Vector3.zero, Quaternion.identity) as GameObject;
                    flowerPos.y+=0.5f;
                    StemOthereffectObject.transform.position = flowerPos;


                }
            }
            yield return new WaitForSeconds(0.5f);
        }
        else if(cellGroup.sourceType == RemoveCellGroup.RemoveCellGroup_SourceType.item_bomb)
        {
            curPos.x = gameBoardView.flowerContainer.transform.position.x + FlowerObject.GetCellPosition(cellGroup.col, cellGroup.row).x;
            curPos.y = gameBoardView.flowerContainer.transform.position.y + FlowerObject.GetCellPosition(cellGroup.col, cellGroup.row).y;
            
            GameObject BombFlowerEffectPrefab = Resources.Load("Prefabs/Effect/BombFlower") as GameObject;
            GameObject effectObject = Instantiate(BombFlowerEffectPrefab, Vector3.zero, Quaternion.identity) as GameObject;
            curPos.y+=0.5f;
            effectObject.transform.position = curPos;
                
            foreach(Flower flowerObject in deletedFlowerObjects)
            {
                Debug.Log("Create Bomb Other Object - (" + flowerObject.col + "," + flowerObject.row + ")");
                
                Vector3 flowerPos = Vector3.zero;
                flowerPos.x = gameBoardView.flowerContainer.transform.position.x + FlowerObject.GetCellPosition(flowerObject.col, flowerObject.row).x;
                flowerPos.y = gameBoardView.flowerContainer.transform.position.y + FlowerObject.GetCellPosition(flowerObject.col, flowerObject.row).y;
                GameObject BombOtherFlowerEffectPrefab = Resources.Load("Prefabs/Effect/BombOther") as GameObject;
                var bombOthereffectObject = Instantiate(BombOtherFlowerEffectPrefab, Vector3.zero, Quaternion.identity) as GameObject;
                flowerPos.y+=0.5f;
                bombOthereffectObject.transform.position = flowerPos;

                    
            }
                
            yield return new WaitForSeconds(0.5f);
        }
        else if(cellGroup.sourceType == RemoveCellGroup.RemoveCellGroup_SourceType.item_pollen_sac)
        {
            {
                Vector3 flowerPos = Vector3.zero;
                flowerPos.x = gameBoardView.flowerContainer.transform.position.x + FlowerObject.GetCellPosition(cellGroup.col, cellGroup.row).x;
                flowerPos.y = gameBoardView.flowerContainer.transform.position.y + FlowerObject.GetCellPosition(cellGroup.col, cellGroup.row).y;
                GameObject PollensacFlowerEffectPrefab = Resources.Load("Prefabs/Effect/PollenSac") as GameObject;
                var PollensaceffectObject = Instantiate(PollensacFlowerEffectPrefab, Vector3.zero, Quaternion.identity) as GameObject;
                flowerPos.y+=0.5f;
                PollensaceffectObject.transform.position = flowerPos;
            }
            foreach(Flower flowerObject in cellGroup.changeFlowerList)
            {
                Util.Log("Create Polansac Effect Object - (" + flowerObject.col + "," + flowerObject.row + ")");

                Vector3 flowerPos = Vector3.zero;
                flowerPos.x = gameBoardView.flowerContainer.transform.position.x + FlowerObject.GetCellPosition(flowerObject.col, flowerObject.row).x;
                flowerPos.y = gameBoardView.flowerContainer.transform.position.y + FlowerObject.GetCellPosition(flowerObject.col, flowerObject.row).y;
                GameObject BombOtherFlowerEffectPrefab = Resources.Load("Prefabs/Effect/ChangeColor") as GameObject;

                var bombOthereffectObject = Instantiate(BombOtherFlowerEffectPrefab, Vector3.zero, Quaternion.identity) as GameObject;
                bombOthereffectObject.transform.position = flowerPos;

                    
            }
            yield return new WaitForSeconds(0.5f);
        }

        // Reads the live cell rather than the list entry, so the effect matches the object
        // currently on the board. A bud gets an effect only when the incoming kind differs from
        // bud.
        foreach(Flower flowerObject in cellGroup.changeFlowerList)
        {
            GameCell cell = GamePlaySetting.gameBoard.GetCell(flowerObject.col, flowerObject.row);
                    
            if(cell!=null && cell.flowerObject!=null)
            {
                    
                if(cell.flowerObject.flower.flowerKind == Flower.FlowerKind.flower_bud)
                {
                    if(cell.flowerObject.flower.flowerKind != flowerObject.flowerKind)
                    {
                        Debug.Log("Create Bud Effect Object - (" + flowerObject.col + "," + flowerObject.row + ")");
                        Vector3 flowerPos = Vector3.zero;
                        flowerPos.x = gameBoardView.flowerContainer.transform.position.x + FlowerObject.GetCellPosition(flowerObject.col, flowerObject.row).x;
                        flowerPos.y = gameBoardView.flowerContainer.transform.position.y + FlowerObject.GetCellPosition(flowerObject.col, flowerObject.row).y;
                        GameObject BudFlowerEffectPrefab = Resources.Load("Prefabs/Effect/BudFlower") as GameObject;
                        var BudeffectObject = Instantiate(BudFlowerEffectPrefab, Vector3.zero, Quaternion.identity) as GameObject;
                        flowerPos.y+=0.5f;
                        BudeffectObject.transform.position = flowerPos;
                        yield return new WaitForSeconds(0.3f);
                    }
                }
                else if(cell.flowerObject.flower.flowerKind == Flower.FlowerKind.flower_seed )
                {
                    Debug.Log("Create Seed Effect Object - (" + flowerObject.col + "," + flowerObject.row + ")");
                    Vector3 flowerPos = Vector3.zero;
                    flowerPos.x = gameBoardView.flowerContainer.transform.position.x + FlowerObject.GetCellPosition(flowerObject.col, flowerObject.row).x;
                    flowerPos.y = gameBoardView.flowerContainer.transform.position.y + FlowerObject.GetCellPosition(flowerObject.col, flowerObject.row).y;
                    GameObject SeedFlowerEffectPrefab = Resources.Load("Prefabs/Effect/SeedFlower") as GameObject;
                    var SeedeffectObject = Instantiate(SeedFlowerEffectPrefab, Vector3.zero, Quaternion.identity) as GameObject;
                    SeedeffectObject.transform.position = flowerPos;
                    yield return new WaitForSeconds(0.3f);
                }
                else if (cell.flowerObject.flower.flowerKind == Flower.FlowerKind.vine)
                {
                    Util.Log("Create Vine Effect Object - (" + flowerObject.col + "," + flowerObject.row + ")");
                    Vector3 flowerPos = Vector3.zero;
                    flowerPos.x = gameBoardView.flowerContainer.transform.position.x + FlowerObject.GetCellPosition(flowerObject.col, flowerObject.row).x;
                    flowerPos.y = gameBoardView.flowerContainer.transform.position.y + FlowerObject.GetCellPosition(flowerObject.col, flowerObject.row).y;
                    GameObject VineFlowerEffectPrefab = Resources.Load("Prefabs/Effect/VineFlower") as GameObject;
                    var VineeffectObject = Instantiate(VineFlowerEffectPrefab, Vector3.zero, Quaternion.identity) as GameObject;
                    flowerPos.y+=0.5f;
                    VineeffectObject.transform.position = flowerPos;
                    yield return new WaitForSeconds(0.3f);
                }
                    
            }
        }

        //Destroy Flower Effect
        foreach(Flower flowerObject in deletedFlowerObjects)
        {
            // Only lucky flowers that are still on their cell get a destroy effect here.
            GameCell cell = GamePlaySetting.gameBoard.GetCell(flowerObject.col, flowerObject.row);
                    
            if(cell!=null && cell.flowerObject!=null)
            {
                if (cell.flowerObject.flower.flowerKind == Flower.FlowerKind.lucky)
                {
                    Debug.Log("Create Lucky Effect Object - (" + flowerObject.col + "," + flowerObject.row + ")");
                    Vector3 flowerPos = Vector3.zero;
                    flowerPos.x = gameBoardView.flowerContainer.transform.position.x + FlowerObject.GetCellPosition(flowerObject.col, flowerObject.row).x;
                    flowerPos.y = gameBoardView.flowerContainer.transform.position.y + FlowerObject.GetCellPosition(flowerObject.col, flowerObject.row).y;
                    GameObject LuckyFlowerEffectPrefab = Resources.Load("Prefabs/Effect/LuckyFlower") as GameObject;
                    var LuckyeffectObject = Instantiate(LuckyFlowerEffectPrefab, Vector3.zero, Quaternion.identity) as GameObject;
                    flowerPos.y+=0.5f;
                    LuckyeffectObject.transform.position = flowerPos;
                    yield return new WaitForSeconds(0.3f);
                    
                }
            }
        }
                
        //Destroy Obstacle Effect
        foreach(Obstacle obstacleObject in deletedObstacleObjects)
        {
            // Grass and thistle obstacles each get their own destroy effect; other obstacle types
            // get none.
            GameCell cell = GamePlaySetting.gameBoard.GetCell(obstacleObject.col, obstacleObject.row);
                    
            if(cell!=null && cell.obstacleObject!=null)
            {
                if (cell.obstacleObject.obstacle.obstacleType == Obstacle.ObStacleType.grass)
                {
                    Debug.Log("Create Grass Destroy Effect Object - (" + obstacleObject.col + "," + obstacleObject.row + ")");
                    Vector3 flowerPos = Vector3.zero;
                    flowerPos.x = gameBoardView.flowerContainer.transform.position.x + FlowerObject.GetCellPosition(obstacleObject.col, obstacleObject.row).x;
                    flowerPos.y = gameBoardView.flowerContainer.transform.position.y + FlowerObject.GetCellPosition(obstacleObject.col, obstacleObject.row).y;
                    GameObject grassDestroyEffectPrefab = Resources.Load("Prefabs/Effect/GrassDestory") as GameObject;
                    var grassDestroyeffectObject = Instantiate(grassDestroyEffectPrefab, Vector3.zero, Quaternion.identity) as GameObject;
                    grassDestroyeffectObject.transform.position = flowerPos;
                    yield return new WaitForSeconds(0.3f);
                }
                else if (cell.obstacleObject.obstacle.obstacleType == Obstacle.ObStacleType.thistle)
                {
                    Debug.Log("Create thistle Destroy Effect Object - (" + obstacleObject.col + "," + obstacleObject.row + ")");
                    Vector3 flowerPos = Vector3.zero;
                    flowerPos.x = gameBoardView.flowerContainer.transform.position.x + FlowerObject.GetCellPosition(obstacleObject.col, obstacleObject.row).x;
                    flowerPos.y = gameBoardView.flowerContainer.transform.position.y + FlowerObject.GetCellPosition(obstacleObject.col, obstacleObject.row).y;
                    GameObject thistleDestroyEffectPrefab = Resources.Load("Prefabs/Effect/thistleDestory") as GameObject;
                    var thistleDestroyeffectObject = Instantiate(thistleDestroyEffectPrefab, Vector3.zero, Quaternion.identity) as GameObject;
                    thistleDestroyeffectObject.transform.position = flowerPos;
                    yield return new WaitForSeconds(0.3f);
                }
            }
        }
        yield return null;
    }


    /// <summary>
    /// General, score, coin and fairy flowers fly as coloured effects from their cell to the
    /// target-panel element for their colour, ending 0.45 units below it. Each flight runs on its
    /// own for 0.7 s. No effect starts when the panel has no goal element for that colour.
    /// </summary>
    IEnumerator PickupFlowersEffect(RemoveCellGroup cellGroup, List<Flower> deletedFlowerObjects)
    {

        Vector3 curPos = Vector3.zero;

        for (int i = 0; i < deletedFlowerObjects.Count; i++)
        {
            Flower flower = deletedFlowerObjects[i];

            if (flower.flowerKind == Flower.FlowerKind.general || flower.flowerKind == Flower.FlowerKind.score || flower.flowerKind == Flower.FlowerKind.coin || flower.flowerKind == Flower.FlowerKind.fairy)
            {
                
                LevelTargetElement targetElem = targetPanel.GetTargetPanelPosition(targetPanel.FlowerTypeToGoalType( flower.colorType));
                Vector3 toPos;
                if (targetElem == null)
                {
                    curPos.x = gameBoardView.flowerContainer.transform.position.x + FlowerObject.GetCellPosition(flower.col, flower.row).x;
                    curPos.y = gameBoardView.flowerContainer.transform.position.y + FlowerObject.GetCellPosition(flower.col, flower.row).y;
                    toPos = curPos ;
                    toPos.y -= 0.45f; 
                }
                else
                {
                    curPos.x = gameBoardView.flowerContainer.transform.position.x + FlowerObject.GetCellPosition(flower.col, flower.row).x;
                    curPos.y = gameBoardView.flowerContainer.transform.position.y + FlowerObject.GetCellPosition(flower.col, flower.row).y;
                    toPos = targetElem.gameObject.transform.position ;
                    toPos.y -=  0.45f ; 
                    StartCoroutine(DoEffectPickFlower(flower.colorType, curPos, toPos, 0.7f));
                }
                  
                
            }
        }

        yield return null;
    }

    /// <summary>
    /// Splits the step's points into one popup per removed flower. With 100 points over 3 flowers,
    /// the integer share is 33, so the popups show 33, 33 and 34. With 2 points over 3 flowers, the
    /// first two get 0 and show nothing, and the last shows 2. If no flower was removed, nothing is
    /// shown.
    /// </summary>
    IEnumerator PickupFlowersScoreEffect(RemoveCellGroup cellGroup, List<Flower> deletedFlowerObjects)
    {
        Vector3 curPos = Vector3.zero;
        int step_score = 0;
        int step_value = 0;
        // The remaining total starts at the points this match step reported; each share is spent
        // from it, and the last flower shows what is left.
        int total_scores = GamePlaySetting.get_scores;
        int cell_counts = deletedFlowerObjects.Count;

        if(deletedFlowerObjects.Count >0)
        {
            step_score = GamePlaySetting.get_scores / deletedFlowerObjects.Count;
        }

        for (int i = 0; i < deletedFlowerObjects.Count; i++)
        {
            Flower flower = deletedFlowerObjects[i];
            
            curPos.x = gameBoardView.flowerContainer.transform.position.x + FlowerObject.GetCellPosition(flower.col, flower.row).x;
            curPos.y = gameBoardView.flowerContainer.transform.position.y + FlowerObject.GetCellPosition(flower.col, flower.row).y;


            // The last flower (a lone one too) shows the rest of the total, so the popups add up to it.
            if(i == cell_counts - 1)
            {
                step_value = total_scores;
            }
            else
            {
                step_value = step_score;
                total_scores -= step_value;

            }

            // CreateScoreEffect yields a single frame, so the popups appear one frame apart.
            yield return StartCoroutine(CreateScoreEffect(step_value, curPos, flower));
        }

        yield return null;
    }

    

    /// <summary>
    /// Each new flower gets a view object, is placed on its cell, is registered on the board and
    /// plays its appear effect; flowers whose view cannot be created are skipped.
    /// </summary>
    IEnumerator AppearFlowerObjectsRoutine(List<Flower> newFlowerList)
    {
        Util.Log("ApplyGameRule result : GamePlaySetting.newFlowerList " + newFlowerList.Count);
        foreach(Flower f in newFlowerList)
        {
            Util.Log("new Flower : " + f.col + " " + f.row + " " + f.flowerKind + " " + f.colorType + " " + f.bonusType);
            FlowerObject createdObject = gameBoardView.CreateFlowerObject(f, false);
            if (createdObject != null)
            {
                createdObject.UpdateCell();
                GamePlaySetting.gameBoard.AddFlowerObject(createdObject, f.col, f.row);
                createdObject.DoAppearEffect();
            }
        }

        yield return null;
    }

    /// <summary>
    /// ChangeItemType may return a replacement object. The cell then points to the replacement, and
    /// a null result keeps the old one.
    /// </summary>
    IEnumerator ChangeFlowerStateRoutine(List<Flower> changeFlowerList)
    {
        Util.Log("Change flower list count is " + changeFlowerList.Count);

        foreach(Flower f in changeFlowerList)
        {
            Util.Log("change Flower : " + f.col + " " + f.row + " " + f.flowerKind + " " + f.colorType + " " + f.bonusType);
            GameCell cell = GamePlaySetting.gameBoard.GetCell(f.col, f.row);
            if(cell!=null && cell.flowerObject!=null)
            {
                FlowerObject newFlowerObject = cell.flowerObject.ChangeItemType(gameBoardView, f);
                if(newFlowerObject!=null)
                    cell.flowerObject = newFlowerObject;
            }
        }

        yield return null;
    }


    /// <summary>
    /// Only logs; no transition in this class enters this state.
    /// </summary>
    IEnumerator AppearFlowerAction()
    {
        Util.Log("Enter Appear Flower State");


        yield return null;
    }

    /// <summary>
    /// The prefab name comes from the colour, for example "Prefabs/FlowerPrefab/effect_red" for
    /// red. The effect moves to the target and shrinks to 0.8 with iTween, and is destroyed after
    /// delayTime; with a delay of 0 it is destroyed in the same frame.
    /// </summary>
    IEnumerator DoEffectPickFlower(Flower.ColorType colorType, Vector3 from, Vector3 to, float delayTime)
    {
        GameObject effectObj = (GameObject)Instantiate(Resources.Load("Prefabs/FlowerPrefab/effect_" + colorType.ToString()), Vector3.zero, Quaternion.identity);
        effectObj.transform.position = from;
        SoundManager.PlaySound((int)SoundIndex.SoundIdx.flowerget_soundeffect);

        iTween.MoveTo(effectObj, iTween.Hash("time", delayTime, "easetype", "easeOutQuart", "position", to, "isLocal", false));
        iTween.ScaleTo(effectObj, iTween.Hash("time", delayTime, "easetype", "easeOutQuart", "scale", new Vector3(0.8f, 0.8f, 0.8f), "isLocal", false));

        if (delayTime > 0.0f)
        {
            yield return new WaitForSeconds(delayTime);
        }
        DestroyObject(effectObj);
    }

    /// <summary>
    /// Same effect as DoEffectPickFlower, but it stays at its start point and shrinks to 0.1 before
    /// being destroyed.
    /// </summary>
    IEnumerator DoEffectShrinkFlower(Flower.ColorType colorType, Vector3 from, Vector3 to, float delayTime)
    {
        GameObject effectObj = (GameObject)Instantiate(Resources.Load("Prefabs/FlowerPrefab/effect_" + colorType.ToString()), Vector3.zero, Quaternion.identity);
        effectObj.transform.position = from  ;
        SoundManager.PlaySound((int)SoundIndex.SoundIdx.flowerget_soundeffect);

        iTween.ScaleTo(effectObj, iTween.Hash("time", delayTime, "easetype", "easeOutQuart", "scale", new Vector3(0.1f, 0.1f, 0.1f), "isLocal", false));

        if (delayTime > 0.0f)
        {
            yield return new WaitForSeconds(delayTime);
        }
        Destroy (effectObj);
    }


    /// <summary>
    /// Points of zero or less create nothing, which is how the zero shares from
    /// PickupFlowersScoreEffect are skipped.
    /// </summary>
    IEnumerator CreateScoreEffect(int score_vale, Vector3 pos, Flower flower)
    {

        GameObject createdObject = null;
        if (score_vale > 0)
        {
            createdObject = Instantiate(Resources.Load("Prefabs/Effect/ScoreEffectPanel"), Vector3.zero, Quaternion.identity) as GameObject;
            createdObject.transform.position = pos;
            SoundManager.PlaySound((int)SoundIndex.SoundIdx.score_effect_sound);
            ScoreEffect scoreEffect_obj = createdObject.GetComponent<ScoreEffect>();
            scoreEffect_obj.ShowEffect(score_vale, flower);
        }
        yield return null;
    }

    /// <summary>
    /// Starts the four award banners side by side and returns after one frame without waiting for
    /// them.
    /// </summary>
    IEnumerator DoAwardAllEffect()
    {
        StartCoroutine(DoAwardComboEffect());
        StartCoroutine(DoAwardCoinEffect());
        StartCoroutine(DoAwardDirectionEffect());
        StartCoroutine(DoAwardFlowersLinesEffect());
        yield return null;
    }
    /// <summary>
    /// Shows the coin banner for one second when coins were earned in this step. A banner that is
    /// already showing blocks a new one, so awards within that second are not shown again. The
    /// one-frame wait comes before the coin label is refreshed.
    /// </summary>
    IEnumerator DoAwardCoinEffect()
    {

        if(GamePlaySetting.get_coin>0 && getCoinEffect.activeSelf==false)
        {
            earnedCoin.text = "Coin +" + GamePlaySetting.get_coin.ToString ();
            getCoinEffect.SetActive(true);
            yield return null;
            UpdateCoinData();
            yield return new WaitForSeconds(1.0f);
            getCoinEffect.SetActive(false);
        }
    }
    IEnumerator DoAwardDirectionEffect()
    {
        // A banner for lines appears only when more than one line direction was matched.
        if(GamePlaySetting.get_max_direction >1 && getLinesEffect.activeSelf==false)
        {
            getLineText.text = GamePlaySetting.get_max_direction.ToString() + " Lines";
            getLinesEffect.SetActive(true);
            yield return new WaitForSeconds(1.0f);
            getLinesEffect.SetActive(false);
        }
    }

    IEnumerator DoAwardFlowersLinesEffect()
    {

        // A banner for flowers appears only when the longest line is longer than
        // RuleManager.LINE_LENGTH.
        if(GamePlaySetting.get_max_line > RuleManager.LINE_LENGTH && getFlowerEffect.activeSelf==false)
        {
            getFlowerEffectText.text = GamePlaySetting.get_max_line.ToString() + " Flowers";
            getFlowerEffect.SetActive(true);
            yield return new WaitForSeconds(1.0f);
            getFlowerEffect.SetActive(false);
        }
        yield return null;
    }

    /// <summary>
    /// prev_combo is updated even when the banner was skipped because one was already showing. So a
    /// combo that goes from 1 to 3 shows "3 Combo" once, and later groups in the same step with
    /// combo 3 show nothing.
    /// </summary>
    IEnumerator DoAwardComboEffect()
    {
        
        if(prev_combo != GamePlaySetting.play_combo)
        {
            if(GamePlaySetting.play_combo >1 && getComboEffect.activeSelf==false)
            {
                getComboText.text = GamePlaySetting.play_combo.ToString() + " Combo";
                getComboEffect.SetActive(true);
                yield return new WaitForSeconds(1.0f);
                getComboEffect.SetActive(false);
            }
            prev_combo = GamePlaySetting.play_combo;
            yield return null;
        }
        
    }  

    /// <summary>
    /// Runs the item rule only when a drop left both a target cell and an item. Play resumes after
    /// that coroutine ends, which takes at least its one-second wait.
    /// </summary>
    IEnumerator ItemRuleApplyAction()
    {
        Util.Log("Enter calculate item apply action state");
        if (lastMovingCell != null && lastSelectedGameItem != null)
        {
			yield return StartCoroutine(DoItemRuleApplyAction(lastMovingCell, lastSelectedGameItem, lastSelectedGameItem.item_type));
        }

        ChangeState(GAME_STATE.GS_PLAY, GAME_STATE.GS_None);
        yield return null;
    }

	/// <summary>
	/// Applies a dropped or granted item. isItemApplying is set first, which stops input and the
	/// timer until the final wait is over. If the rule removes or changes nothing, the dragged item
	/// is cancelled; otherwise it is used. A null itemMoving, as with end-game flower removal,
	/// skips both. The groups are played and the rules reapplied until no match remains. Unlike
	/// RuleApplyAction, this path does not change the combo.
	/// </summary>
	IEnumerator DoItemRuleApplyAction(GameCell applyCell, GameItemMoving itemMoving, GameItem.ItemType item_type)
    {
        GamePlaySetting.isItemApplying = true;
    
        Util.Log("Enter calculate item apply action state");
        Singleton<RuleManager>.Instance.ApplyGameRule_UseItem(applyCell, item_type, Flower.ColorType.none);

        scoreProgressBar.UpdateProgressBar(LevelManager.Instance().levelData, GamePlaySetting.play_score, false);

        if (GamePlaySetting.HaveRemoveOrChangeList(GamePlaySetting.removeCellGroupList) == false)
        {
            if(itemMoving != null)
                itemMoving.CancelItem();
        }
        else
        {
            if(itemMoving != null)
            {
                itemMoving.UseItem();
                this.lastSelectedGameItem = null;
            }
        }

        foreach(RemoveCellGroup cellGroup in GamePlaySetting.removeCellGroupList)
        {   
            yield return StartCoroutine(DestroyMatchedCellGroup(cellGroup));
        }
        scoreProgressBar.UpdateProgressBar(LevelManager.Instance().levelData, GamePlaySetting.play_score, false);

        Singleton < RuleManager>.Instance.ApplyGameRule(false);

        // When nothing matched and the board holds no flowers, the groups from that rule pass are
        // played as well.
        if (GamePlaySetting.match_result == GamePlaySetting.MatchResult_Type.IsNotMatched && GamePlaySetting.gameBoard.GetAllFlowerObjects().Count <= 0)
        {
            foreach (RemoveCellGroup cellGroup in GamePlaySetting.removeCellGroupList)
            {
                yield return StartCoroutine(DestroyMatchedCellGroup(cellGroup));
            }
            scoreProgressBar.UpdateProgressBar(LevelManager.Instance().levelData, GamePlaySetting.play_score, false);
        }
        while (GamePlaySetting.match_result == GamePlaySetting.MatchResult_Type.IsMatched)
        {
            foreach (RemoveCellGroup cellGroup in GamePlaySetting.removeCellGroupList)
            {
                yield return StartCoroutine(DestroyMatchedCellGroup(cellGroup));
            }
            Singleton < RuleManager>.Instance.ApplyGameRule(false);
            scoreProgressBar.UpdateProgressBar(LevelManager.Instance().levelData, GamePlaySetting.play_score, false);
            yield return null;
        }

        // The one-second wait lets effects finish before input resumes.
        yield return new WaitForSeconds(1.0f);

        GamePlaySetting.isItemApplying = false;

    }

    /// <summary>
    /// Shows a full-screen ad, stops music, plays the game-over sound, opens the dialog, logs the
    /// failed level with a label that depends on the login check, and syncs inventory. It then
    /// waits for the dialog: Replay restarts through level select, Exit goes to the main entry. Any
    /// other result ends the coroutine with nothing more done.
    /// </summary>
    IEnumerator GameOverAction()
    {
        Singleton<AdManager>.Instance.ShowFullScreenAds();

        SoundManager.StopAllMusic();
        
        SoundManager.PlaySound((int)SoundIndex.SoundIdx.game_over_effect);

        this.gameOverDialog.ShowDialog();

        if (Singleton<FacebookManager>.Instance.IsLoggedIn() == true)
            Singleton<GameManager>.Instance.LogScreen("FB FailLevel = " + GameSetting.curLevel.ToString());
        else
            Singleton<GameManager>.Instance.LogScreen("FailLevel = " + GameSetting.curLevel.ToString());

        Singleton<GameManager>.Instance.UpdateInventoryWithFB();

        while (this.gameOverDialog.RESULT == GameOverDialog.DialogResultType.Wait)
        {
            yield return null;
        }

        if (this.gameOverDialog.RESULT == GameOverDialog.DialogResultType.Replay)
        {
            SoundManager.StopAllMusic();
            OnReplayGame();
        }
        else if (this.gameOverDialog.RESULT == GameOverDialog.DialogResultType.Exit)
        {
            SoundManager.StopAllMusic();
            this.OnMainButton();
        }
        yield return null;
    }

    /// <summary>
    /// The win sequence. Buttons are locked while rewards are granted, so the handlers cannot leave
    /// the scene early. The completion coins are added at once. When the level just beaten is the
    /// highest reached, GameSetting.IncreaseLevel decides whether a new level opens. The best score
    /// comes from the first leaderboard entry when logged in, and from the local record otherwise.
    /// </summary>
    IEnumerator GameWinnerAction()
    {
        this.isLockedButton = true;

        Util.Log("Enter to Win state.");

        Singleton<AdManager>.Instance.ShowFullScreenAds();

        Singleton<GameManager>.Instance.IncreaseHeart();

        yield return new WaitForSeconds(1.0f);

        int curLevel = GameSetting.curLevel;
        int best_score = 0;
        int complete_coin = LevelManager.Instance().GetEarnedCoinAfterOver(curLevel, GameSetting.maxLevel, LevelManager.Instance().GetCurrentStar());

        GameSetting.coin += complete_coin;

        UpdateCoinData();

        if (curLevel == GameSetting.maxLevel)
        {
            this.isLevelUp = GameSetting.IncreaseLevel();
            if (this.isLevelUp)
            {
                Util.Log("Increase Level " + GameSetting.maxLevel);
            }
            else
            {
                Singleton<GameManager>.Instance.level_select_status = GameManager.LevelSelectStatus.enter_status;
            }
        }
        else
        {
            this.isLevelUp = false;
            Singleton<GameManager>.Instance.level_select_status = GameManager.LevelSelectStatus.enter_status;
        }

        Singleton<GameManager>.Instance.UpdateWhenGameWin(curLevel) ;

        LevelPlayRecord curLevelRecord = GameSetting.GetRecordedData(curLevel);

        List<LeaderboardEntry> leaderBoardList = GameSetting.ConstructLeaderboardList(curLevel);

        if (Singleton<FacebookManager>.Instance.IsLoggedIn() == true)
        {
            best_score = leaderBoardList[0].Score;
        }
        else
        {
            best_score = curLevelRecord.score;
        }
        
        yield return null;
 
        // The dialog shows the coins from play plus the completion coins; for example 40 from play
        // and 25 for completion shows 65.
        this.gameWinDialog.ShowDialog(LevelManager.Instance().levelData.level, GamePlaySetting.play_score, best_score, GameSetting.bestCombo, GamePlaySetting.play_coin + complete_coin, LevelManager.Instance().GetCurrentStar(), leaderBoardList[0].LinkedFriendInfo, this.isLevelUp);




        while (this.gameWinDialog.RESULT == GameWinDialog.DialogResultType.Wait)
        {
            yield return null;
        }
    
        // The lock is released before the result is handled, because OnContinueGame, OnReplayGame
        // and OnMainButton return at once while it is set.
        isLockedButton = false;

        if (this.gameWinDialog.RESULT == GameWinDialog.DialogResultType.Continue)
        {
            SoundManager.StopAllMusic();
            OnContinueGame();
        }
        else if (this.gameWinDialog.RESULT == GameWinDialog.DialogResultType.Replay)
        {
            SoundManager.StopAllMusic();
            OnReplayGame();
        }
        else if (this.gameWinDialog.RESULT == GameWinDialog.DialogResultType.Exit)
        {
            SoundManager.StopAllMusic();
            this.OnMainButton();
        }
        yield return null;
    }

    /// <summary>
    /// The first collider tagged GameItem that has a PlayItemButton decides the result. If that
    /// button is disabled, null is returned even if an enabled button also lies under the pointer.
    /// </summary>
    PlayItemButton GetTouchedGameItem()
    {
        Ray ray;
        RaycastHit2D[] hits;

        Vector3 mousePos = Input.mousePosition; 
        PlayItemButton returnObject = null;

        ray = Camera.main.ScreenPointToRay(mousePos);
        hits = Physics2D.RaycastAll(ray.origin, Vector2.zero);

        foreach (RaycastHit2D hit in hits)
        {
            if (hit.collider != null && hit.collider.tag == "GameItem")
            {
                returnObject = hit.collider.gameObject.GetComponent<PlayItemButton>();
                if (returnObject != null)
                {
                    if (returnObject.isEnable)
                    {
                        return returnObject;
                    }
                    else
                        return null;
                }
            }
        }

        return null;
    }


    /// <summary>
    /// Creates the draggable item named after the button's item type plus "_move" at the touch
    /// point in world space. It resets the hover cell so the first cell under the item is
    /// highlighted. It returns false on every path, so callers check selectedGameItem instead.
    /// </summary>
    bool SelectGameItemAction()
    {
        PlayItemButton touchedButton = this.GetTouchedGameItem();
        if (touchedButton == null)
            return false;

        if (touchedButton != null)
        {
            Vector3 mousePos = Input.mousePosition;
            Vector3 objectPos = Camera.main.ScreenToWorldPoint(mousePos);

            GameObject createdObject = Instantiate(Resources.Load("Prefabs/ItemPrefab/" + touchedButton.item_type.ToString() + "_move"), objectPos, Quaternion.identity) as GameObject;
            if (createdObject != null)
            {
                GameItemMoving itemMoving = createdObject.GetComponent<GameItemMoving>();
                if (itemMoving != null)
                {
                    this.selectedGameItem = itemMoving;
                    itemMoving.item_type = touchedButton.item_type;
                    itemMoving.StartMoving(objectPos);
                    this.prev_sel_col = -1;
                    this.prev_sel_row = -1;
                    this.isItemMoving = true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// The item is drawn at the pointer, but the cell under it is found at the pointer plus the
    /// hand offset. Leaving the board clears the highlights and the hover cell. The highlight is
    /// rebuilt only when the hovered cell changes: one flower, one row, or the same-flower group,
    /// depending on the item type. Other item types highlight nothing.
    /// </summary>
    private bool MoveGameItemAction()
    {
        Vector3 targetPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        targetPos += selectedGameItem.GetHandOffset();

        GameCell cell = gameBoardView.GetTouchedCellFromWorldPos(targetPos);
        selectedGameItem.Move(Camera.main.ScreenToWorldPoint(Input.mousePosition), cell);

        if (cell == null)
        {
            GamePlaySetting.gameBoard.DeSelectAllFlowersByItem();
            this.prev_sel_col = -1;
            this.prev_sel_row = -1;
            return false;
        }

        if (this.selectedGameItem != null)
        {
            if (this.prev_sel_col != cell.col || this.prev_sel_row != cell.row)
            {
                switch (this.selectedGameItem.item_type)
                {
                    case GameItem.ItemType.remove_one_flower:
                        GamePlaySetting.gameBoard.SelectOneFlower(cell.col, cell.row);
                        break;
                    case GameItem.ItemType.scissor_flower:
                        GamePlaySetting.gameBoard.SelectOneRow(cell.row);
                        break;
                    case GameItem.ItemType.count_plus_item:
                        GamePlaySetting.gameBoard.SelectSameFlowers(cell.col, cell.row);
                        break;
                    case GameItem.ItemType.bomb_item:
                        GamePlaySetting.gameBoard.SelectSameFlowers(cell.col, cell.row);
                        break;
                }
                this.prev_sel_col = cell.col;
                this.prev_sel_row = cell.row;
            }
        }
        return true;
    }

    /// <summary>
    /// Dropping on a cell re-runs the highlight for that cell, clears the board's item highlights,
    /// and keeps the cell and the item for ItemRuleApplyAction, returning true. Dropping off the
    /// board cancels the item, clears the stored item and returns false, so no turn is spent.
    /// </summary>
    private bool FinishMoveGameItemAction()
    {
		Vector3 mousePos = Input.mousePosition;
		Vector3 item_mousePos = Camera.main.ScreenToWorldPoint (mousePos);
		item_mousePos += this.selectedGameItem.GetHandOffset();

		GameCell cell = gameBoardView.GetTouchedCellFromWorldPos(item_mousePos);
		selectedGameItem.Move(Camera.main.ScreenToWorldPoint(Input.mousePosition), cell);


		if (this.selectedGameItem != null && cell != null) {
            {
                switch (this.selectedGameItem.item_type)
                {
                    case GameItem.ItemType.remove_one_flower:
                        GamePlaySetting.gameBoard.SelectOneFlower(cell.col, cell.row);
                        break;
                    case GameItem.ItemType.scissor_flower:
                        GamePlaySetting.gameBoard.SelectOneRow(cell.row);
                        break;
                    case GameItem.ItemType.count_plus_item:
                        GamePlaySetting.gameBoard.SelectSameFlowers(cell.col, cell.row);
                        break;
                    case GameItem.ItemType.bomb_item:
                        GamePlaySetting.gameBoard.SelectSameFlowers(cell.col, cell.row);
                        break;
                }

                GamePlaySetting.gameBoard.DeSelectAllFlowersByItem();

                this.isItemMoving = false;

                this.prev_sel_col = -1;
                this.prev_sel_row = -1;
                lastMovingCell = cell;
				lastSelectedGameItem = this.selectedGameItem;
                this.selectedGameItem = null;

                return true;
            }
        }
        GamePlaySetting.gameBoard.DeSelectAllFlowersByItem();

        this.isItemMoving = false;
        prev_sel_col = -1;
        prev_sel_row = -1;
        lastSelectedGameItem = null;
        this.selectedGameItem.CancelItem();
        this.selectedGameItem = null;
        return false;
    }


    /// <summary>
    /// Returns true only when a collider tagged PlayTable also carries a FlowerObject component.
    /// </summary>
    public bool IsTouchedPlayTable()
    {

        Ray ray;
        RaycastHit2D[] hits;

        Vector3 mousePos = Input.mousePosition;
        FlowerObject touchedObject = null;

        ray = Camera.main.ScreenPointToRay(mousePos);
        hits = Physics2D.RaycastAll(ray.origin, Vector2.zero);

        foreach (RaycastHit2D hit in hits)
        {
            if (hit.collider != null && hit.collider.tag == "PlayTable")
            {
                touchedObject = hit.collider.gameObject.GetComponent<FlowerObject>();

                if (touchedObject != null)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Selects or deselects the flower and shows or hides the reachability markers to match; it
    /// returns true on every path.
    /// </summary>
    public bool SelectFlowerObject(FlowerObject selObject, bool isSelect)
    {
        selObject.SelectFlower(isSelect);
        if(isSelect == true)
        {
            ShowUnreachableCells(true);
        }
        else
        {
            ShowUnreachableCells(false);
        }
        return true;
    }

    /// <summary>
    /// Always removes the old markers first. Showing places one marker on each cell the last
    /// FindNears call marked unreachable. Hiding also resets the board's reachability data, so
    /// FindNears must run again before markers can be shown.
    /// </summary>
    void ShowUnreachableCells(bool isShow)
    {
        for (int i = markerContainer.transform.childCount - 1; i >= 0; i--)
        {
            Destroy(markerContainer.transform.GetChild(i).gameObject);
        }

        if (isShow == true)
        {
            for (int i = 0; i < GamePlaySetting.gameBoard.cols; i++)
            {
                for (int j = 0; j < GamePlaySetting.gameBoard.rows; j++)
                {
                    if (GamePlaySetting.gameBoard.GetCheckNear(i, j) == GameBoard.ReachableType.unreachable)
                    {
                        GameObject marker = Instantiate(Resources.Load("Prefabs/GameEnv/Play/UnReachMarker"), Vector3.zero, Quaternion.identity) as GameObject;
                        if (marker != null)
                        {
                            marker.transform.parent = this.markerContainer.transform;
                            marker.transform.localScale = Vector3.one;
                            marker.transform.rotation = Quaternion.identity;
                            UnReachedMarker unreachedMarker = marker.GetComponent<UnReachedMarker>();
                            if (unreachedMarker != null)
                            {
                                unreachedMarker.col = i;
                                unreachedMarker.row = j;
                                unreachedMarker.UpdateCell();
                            }
                        }
                    }

                }
            }
        }
        else
        {
            GamePlaySetting.gameBoard.ResetCheckNear();
        }
    }

    void DrawMovableCell(FlowerObject selectedFlower, int newcol, int newrow)
    {
        //find path from old and new
        int[] pathArray ;
        // Bombs and pollen sacs ask PathManager for a path with the flag set to true, which
        // MoveFlowerAction pairs with accepting any cell.
        if (selectedFlower.flower.flowerKind == Flower.FlowerKind.pollen_sac || selectedFlower.flower.flowerKind == Flower.FlowerKind.bomb)
        {

            pathArray = PathManager.FindPathArray(selectedFlower.flower.col, selectedFlower.flower.row, newcol, newrow, true);
        }
        else
        {
            pathArray = PathManager.FindPathArray(selectedFlower.flower.col, selectedFlower.flower.row, newcol, newrow, false);
        }
        
        ClearMovePathMarkers();
        // Without a path the old preview is still cleared, so nothing is drawn.
        if (pathArray == null)
            return;

        for (int i = 0; i < pathArray.Length; i++)
        {
            GameObject createdMarker;
            if (selectedFlower.flower.flowerKind == Flower.FlowerKind.pollen_sac || selectedFlower.flower.flowerKind == Flower.FlowerKind.bomb)
            {
                // Special flowers use a marker named from their kind and colour, as in
                // "{kind}_{colour}_marker"; ordinary flowers use one named from their colour
                // alone. A prefab that fails to load is skipped, and the rest of the path is still
                // drawn.
                createdMarker = Instantiate(Resources.Load("Prefabs/GameEnv/Play/" + selectedFlower.flower.flowerKind.ToString() + "_" + selectedFlower.flower.colorType.ToString () + "_marker"), Vector3.zero, Quaternion.identity) as GameObject;
            }
            else
            {
                createdMarker = Instantiate(Resources.Load("Prefabs/GameEnv/Play/" + selectedFlower.flower.colorType.ToString() + "_marker"), Vector3.zero, Quaternion.identity) as GameObject;
            }
            
            if (createdMarker == null)
                continue;
            createdMarker.transform.parent = this.pathMarkerContainer.transform;
            createdMarker.transform.localScale = Vector3.one;
            createdMarker.transform.localRotation = Quaternion.identity;
            PathMarker pMarker = createdMarker.GetComponent<PathMarker>();
            if (pMarker != null)
            {
                int outCol, outRow;
                // Path entries are flat cell indexes, turned back into column and row here.
                PathManager.IndexToCellPos(pathArray[i], out outCol, out outRow);
                pMarker.col = outCol;
                pMarker.row = outRow;
                pMarker.UpdateCell();
            }
        }

    }

    /// <summary>
    /// Destroys every preview marker under the path container, from the last child down.
    /// </summary>
    void ClearMovePathMarkers()
    {
        for (int i = pathMarkerContainer.transform.childCount - 1; i >= 0; i--)
        {
            Destroy(pathMarkerContainer.transform.GetChild(i).gameObject);
        }
    }

    public void AnimationEffect()
    {
        // Effect every 3 sec
        if (Time.time - animatedTime >= 3.0f)
        {
            // Picks two random flowers per burst; the same flower can be picked twice, and one
            // that is already swinging is left alone.
            GameObject[] foundFlowerObjects = GameObject.FindGameObjectsWithTag("FlowerObject");

            for (int i = 0; i < 2 && foundFlowerObjects.Length > 0; i++)
            {
                int index = UnityEngine.Random.Range(0, foundFlowerObjects.Length);
                if (foundFlowerObjects[index] != null )
                {
                    FlowerObject flowerObject = foundFlowerObjects[index].GetComponent<FlowerObject>();
                    if (flowerObject && flowerObject.IsSwing() == false)
                    {
                        flowerObject.FireSwing();
                    }
                }
            }

            animatedTime = Time.time;
        }
    }


    /// <summary>
    /// Decides where level select opens. After a level-up, the next level is entered with level-up
    /// status; for example, beating the highest level 5 moves curLevel to 6. When a new package is
    /// needed, the level stays as it is. Otherwise curLevel is increased and a retry status is set.
    /// Ignored while buttons are locked.
    /// </summary>
    public void OnContinueGame()
    {
        
        if (isLockedButton)
            return;

        //Update current state
        if (isLevelUp)
        {
            this.isLevelUp = false;
            GameSetting.curLevel++;
            Util.Log("increase level = " + GameSetting.maxLevel.ToString() + "," + GameSetting.curLevel.ToString());
            Singleton<GameManager>.Instance.UpdateProfileData();
            Singleton<GameManager>.Instance.level_select_status = GameManager.LevelSelectStatus.levelup_play_status;

        }
        else if(GameSetting.NeedNextPackage() == true)
        {
            Singleton<GameManager>.Instance.level_select_status = GameManager.LevelSelectStatus.ready_open_package_status;

        }
        else
        {
            GameSetting.curLevel++;
            Singleton<GameManager>.Instance.level_select_status = GameManager.LevelSelectStatus.retry_play_status;
        }
        Singleton<GameManager>.Instance.isOpenLevelSelectDialog = true;
        Singleton<GameManager>.Instance.LoadScene("StartScene", "LevelSelectScene");
    }
    /// <summary>
    /// Keeps curLevel unchanged, so the same level opens again through the level-select dialog.
    /// </summary>
    public void OnReplayGame()
    {
        if (isLockedButton)
            return;

        Singleton<GameManager>.Instance.isOpenLevelSelectDialog = true;
        Singleton<GameManager>.Instance.level_select_status = GameManager.LevelSelectStatus.retry_play_status;
        Singleton<GameManager>.Instance.LoadScene("StartScene", "LevelSelectScene");
    }

    /// <summary>
    /// Returns to level select without opening the level dialog.
    /// </summary>
    public void OnMainButton()
    {
        if (isLockedButton)
            return;

        Singleton<GameManager>.Instance.isOpenLevelSelectDialog = false;
        Singleton<GameManager>.Instance.level_select_status = GameManager.LevelSelectStatus.enter_status;
        Singleton<GameManager>.Instance.LoadScene("StartScene", "LevelSelectScene");
    }

    /// <summary>
    /// Clears both the lock and the pause flag, so Update reads input again and the timer runs
    /// again from the next frame.
    /// </summary>
    public void OnResumeGame()
    {
        isLockedButton = false;
        GamePlaySetting.isPaused = false;
        SoundManager.PlaySound((int)SoundIndex.SoundIdx.click_soundeffect);

    }

    /// <summary>
    /// Ignored while locked, which covers already paused and the win sequence, and while level
    /// select is disabled during load and tutorial. The lock also matters because
    /// CheckPressExitGameButton uses Input.GetKey, which stays true every frame while Escape is
    /// held, so the dialog would otherwise be opened on each of those frames.
    /// </summary>
    public void OnPauseGame()
    {
        if (isLockedButton)
            return;
        if (Singleton<GameManager>.Instance.isDisableLevelSelect == true)
            return;
        this.isLockedButton = true;
        GamePlaySetting.isPaused = true;
        SoundManager.PlaySound((int)SoundIndex.SoundIdx.click_soundeffect);
        this.pauseDialog.ShowDialog();
    }
    /// <summary>
    /// Unlocks, syncs inventory, then leaves after a short delay through QuitEnumerator.
    /// </summary>
    public void QuitGameButton()
    {
        isLockedButton = false;
        Singleton<GameManager>.Instance.UpdateInventoryWithFB();
        StartCoroutine(QuitEnumerator());
    }

    IEnumerator QuitEnumerator()
    {
        // The 0.1 s delay comes before the full-screen ad and the scene change.
        yield return new WaitForSeconds(0.1f);
        Singleton<AdManager>.Instance.ShowFullScreenAds();

        SoundManager.PlaySound((int)SoundIndex.SoundIdx.click_soundeffect);
        Singleton<GameManager>.Instance.level_select_status = GameManager.LevelSelectStatus.enter_status;
        Singleton<GameManager>.Instance.LoadScene("StartScene", "LevelSelectScene");
    }

	public void CheckPressExitGameButton()
	{
        if (Input.GetKey(KeyCode.Escape))
            OnPauseGame();
	}

    /// <summary>
    /// Unity calls this with true when the application is paused or sent to the background, so the
    /// game pauses through the same checks as the pause button.
    /// </summary>
    public void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            OnPauseGame();
        }
    }

    /// <summary>
    /// Applies the saved mute settings, stops all music, then starts one of five looping tracks.
    /// Random.Range(0, 1000) modulo 5 gives 0 to 4, added to playback_music1; for example 742 gives
    /// 2, which plays playback_music1 + 2. The chosen index is saved in background_sound_index.
    /// </summary>
    public void LoadMusic()
    {
        UpdateSoundCheck();
        SoundManager.StopAllMusic();
        int rand = UnityEngine.Random.Range(0, 1000);
        rand = rand % 5;
        rand = rand + (int)SoundIndex.MusicIdx.playback_music1;    // Music Index must be greater then 0
        SoundManager.PlayMusic(rand, true);
        GameSetting.background_sound_index = rand;
    }
    // Use this for initialization
    void Start()
    {
        // Registers the first instance for Instance, starts the music, hooks the pause button, and
        // begins the state chain through SetupActions.
        instances++;
        if(instances >1) {
            Util.LogWarning("Warning: There are more than one Play Manager at the level");
        } else {
            myInstance = this;
        }

        LoadMusic();
		gamePauseButton.onButtonHandler = OnPauseGame;
        SetupActions();
    }

    private static GamePlayManager myInstance = null;
    /// <summary>
    /// Returns the instance registered in Start. If Start has not run yet, it searches the scene
    /// once and caches the result.
    /// </summary>
    public static GamePlayManager Instance
    {
        get
        {
            if (myInstance == null)
            {
                myInstance = FindObjectOfType(typeof(GamePlayManager)) as GamePlayManager;

            }
            return myInstance;
        }
    }

    /// <summary>
    /// Reloads the saved settings so that the mute flags are current before music and sound are
    /// muted or unmuted.
    /// </summary>
    public void UpdateSoundCheck()
    {
        GameSetting.LoadEnvSetting();
        SoundManager.MuteMusic(GameSetting.isMuteMusic);
        SoundManager.MuteSound(GameSetting.isMuteSoundEffect);
    }
}
