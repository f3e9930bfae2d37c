/*
 * Runs a timed bonus round on a 7x7 flower board as a small state machine. ChangeState starts the
 * coroutine named for each state in executeActions. Update feeds touch input to the board while
 * the state is GS_PLAY, and it also counts down the timer and fires idle swing animations. A
 * completed move stores lastMovingCell and lastMovingFlower and switches to GS_RULE_APPLY. That
 * coroutine asks RuleManager for results, plays the removal, change and appear effects for each
 * RemoveCellGroup in GamePlaySetting, and then returns to GS_PLAY. Board, combo, score, coin and
 * timer state are shared through static GamePlaySetting fields, so Start must build the board
 * before SetupActions enters GS_APPEAR_FLOWER.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Timers;
using TMPro;
using UnityEngine;

public class BonusPlayManager : MonoBehaviour
{
    /// <summary>
    /// Counts how many managers have run Start. Only the first one to run becomes myInstance; each
    /// later one just logs a warning.
    /// </summary>
    static int instances = 0;
    /// <summary>
    /// GS_None has no entry in executeActions, so entering it starts no coroutine. Every other
    /// value is mapped to a coroutine name in SetupActions.
    /// </summary>
    public enum GAME_STATE { GS_None, GS_PLAY, GS_RULE_APPLY, GS_RULE_ITEM_APPLY, GS_APPEAR_FLOWER, GS_GAMEOVER }

    public GeneralButton gamePauseButton;
    public GameObject gameBackgroundParent;
    public GameBoardView gameBoardView;
    public GameObject markerContainer;
    public GameObject pathMarkerContainer;
    public GameObject tipDialog;
    public TimeBarProgress timeBarProgress;
    public PauseDialogScript pauseDialog;
    public TextMeshPro playGetDiamond;
    public TextMeshPro playGetCoin;
    /// <summary>
    /// The active flag of each award effect object doubles as an "already showing" flag. The
    /// DoAward coroutines skip a banner whose object is still active.
    /// </summary>
    public GameObject getCoinEffect;
    public TextMeshPro earnedCoin;
    public GameObject getComboEffect;
    public TextMeshPro getComboText;
    public GameObject getLinesEffect;
    public TextMeshPro getLineText;
    public GameObject getFlowerEffect;
    public TextMeshPro getFlowerEffectText;
    public BonusGameOverDialog gameOverDialog;
    
    // Select Item
    [HideInInspector]
    private FlowerObject selectedFlower = null;
    private GameItemMoving selectedGameItem = null;
    private GameItemMoving lastSelectedGameItem = null;
    private GameCell lastMovingCell = null;
    private Flower lastMovingFlower = null;
    /// <summary>
    /// True from selecting a movable flower until the move ends or the flower is deselected. While
    /// it is true, held-button frames redraw the path markers.
    /// </summary>
    private bool isCellMoving = false;
    private bool isItemMoving = false;
    /// <summary>
    /// Reset to false at the start of every OnTouchProcess call. FinishPlayAction reads it to
    /// choose between the item rule state and the normal rule state.
    /// </summary>
    private bool isItemUse = false;
    private bool isBombDestroy = false;
    /// <summary>
    /// Set by OnPauseGame and cleared by OnResumeGame and QuitGameButton. While set, further pause
    /// requests and the main button are ignored.
    /// </summary>
    private bool isLockedButton = false;
    private bool isLevelUp = false;

    /// <summary>
    /// Coroutine names are looked up by string through StartCoroutine, so each value must match a
    /// method name of this class exactly. A renamed method fails only at runtime, when its state is
    /// entered.
    /// </summary>
    public Dictionary<GAME_STATE, string> executeActions = new Dictionary<GAME_STATE, string>();
    /// <summary>
    /// The follow-up state recorded by ChangeState. Every call in this class passes GS_None.
    /// </summary>
    private GAME_STATE next_state = GAME_STATE.GS_PLAY;

    // for effect
    private int prev_combo = 0;
    /// <summary>
    /// Time.time of the last AnimationEffect burst, used to space bursts at least 3 seconds apart.
    /// </summary>
    private float animatedTime = 0;

    // for combo
    private int prev_sel_col = -1;
    private int prev_sel_row = -1;

    [HideInInspector]
    public GAME_STATE state = GAME_STATE.GS_APPEAR_FLOWER;

    private bool usedLastItem = false;
    private bool usedBoostItem = false;

    /// <summary>
    /// Start of the current swing interval, measured with wall-clock DateTime rather than Unity's
    /// Time.
    /// </summary>
    private DateTime beforeTime;
    /// <summary>
    /// Length in milliseconds of the current swing interval. Zero means no interval is running, and
    /// UpdateSwingStatus then picks one.
    /// </summary>
    private float updateMilisecond = 0;


    static BonusPlayManager myInstance = null;
    /// <summary>
    /// Lazily searches the scene the first time it is read if Start has not yet stored an instance.
    /// Later reads return the cached reference.
    /// </summary>
    public static BonusPlayManager Instance
    {
        get
        {
            if (myInstance == null)
            {
                myInstance = FindObjectOfType(typeof(BonusPlayManager)) as BonusPlayManager;
            }

            return myInstance;
        }
    }


    /// <summary>
    /// Rebuilds the state-to-coroutine table and then enters the opening GS_APPEAR_FLOWER state.
    /// Start calls it once the board exists.
    /// </summary>
    public void SetupActions()
    {
        state = GAME_STATE.GS_None;
        Util.Log("Process SetupAction");        

        // Dictionary.Add throws on a duplicate key, so the table is cleared first. This lets
        // SetupActions run more than once.
        executeActions.Clear();
        executeActions.Add(GAME_STATE.GS_PLAY, "GamePlayAction");
        executeActions.Add(GAME_STATE.GS_RULE_APPLY, "RuleApplyAction");
        executeActions.Add(GAME_STATE.GS_RULE_ITEM_APPLY, "ItemRuleApplyAction");
        executeActions.Add(GAME_STATE.GS_APPEAR_FLOWER, "AppearFlowerAction");
        executeActions.Add(GAME_STATE.GS_GAMEOVER, "GameOverAction");

        ChangeState(GAME_STATE.GS_APPEAR_FLOWER, GAME_STATE.GS_None);
    }


    /// <summary>
    /// Stores the new state and starts its coroutine by name. Once the game is over, every request
    /// except GS_APPEAR_FLOWER is dropped without a log. For example, a late ChangeState(GS_PLAY)
    /// from a finishing rule coroutine leaves GS_GAMEOVER in place. A state change does not stop a
    /// coroutine that is already running.
    /// </summary>
    public void ChangeState(GAME_STATE newState, GAME_STATE next_state)
    {
        if (state == GAME_STATE.GS_GAMEOVER && newState != GAME_STATE.GS_APPEAR_FLOWER)
            return;
        GAME_STATE prev = state;
        state = newState;
        // The parameter has the same name as the field, so "this." is needed to reach the field.
        this.next_state = next_state;

        Util.Log("[Change Status] :  from " +prev + " to " + state.ToString());
        // Indexing executeActions with GS_None would throw KeyNotFoundException, so that state
        // starts nothing.
        if (state != GAME_STATE.GS_None)
            StartCoroutine(executeActions[state]);
    }
    

    /// <summary>
    /// Only logs. The play state's real work runs each frame in Update through
    /// OnUpdateGamePlayState while state is GS_PLAY.
    /// </summary>
    IEnumerator GamePlayAction()
    {
        Util.Log("Enter Game Play State");
        yield return null;
    }


    /// <summary>
    /// Resolves the move just made, then repeats destroy-and-reapply until the rules stop reporting
    /// a match, then returns to play. A bomb or pollen sac that was moved is applied as an item at
    /// lastMovingCell, and the pollen sac carries its own colour. Any other move runs the plain
    /// rules once. Combo is raised on IsMatched and reset on IsNotMatched before the cascade loop.
    /// </summary>
    IEnumerator RuleApplyAction()
    {
        Util.Log("Enter Rule Apply Action");
        bool isSpecialFlowerApplied = false;
        if (lastMovingFlower != null)
        {
            // Only bomb and pollen sac take the item path. Any other flower kind sets nothing here
            // and falls through to the plain rule run below.
            if (lastMovingFlower.flowerKind == Flower.FlowerKind.bomb || lastMovingFlower.flowerKind == Flower.FlowerKind.pollen_sac)
            {
                if (lastMovingFlower.flowerKind == Flower.FlowerKind.bomb)
                {
                    RuleManager.Instance.ApplyGameRule_UseItem(lastMovingCell, GameItem.ItemType.bomb, Flower.ColorType.none);
                }
                else if (lastMovingFlower.flowerKind == Flower.FlowerKind.pollen_sac)
                {
                    RuleManager.Instance.ApplyGameRule_UseItem(lastMovingCell, GameItem.ItemType.pollen_sac, lastMovingFlower.colorType);
                }
                else
                {
                    RuleManager.Instance.ApplyGameRule_UseItem(lastMovingCell, GameItem.ItemType.none, Flower.ColorType.none);
                }
                // show rules result
                if (GamePlaySetting.match_result == GamePlaySetting.MatchResult_Type.IsMatched)
                {
                    GamePlaySetting.UpdateCombo();
                }
                else if (GamePlaySetting.match_result == GamePlaySetting.MatchResult_Type.IsNotMatched)
                {
                    GamePlaySetting.ResetCombo();
                }

                // Each group is awaited in turn, so one group's effects and board changes finish
                // before the next group starts.
                foreach (RemoveCellGroup cellGroup in GamePlaySetting.removeCellGroupList)
                {
                    yield return StartCoroutine(DestroyMatchedCellGroup(cellGroup));
                }

                // Run again after the item's removals so that matches formed by those removals
                // feed the cascade loop below.
                RuleManager.Instance.ApplyGameRule(false);
                isSpecialFlowerApplied = true;
            }
        }

        if (!isSpecialFlowerApplied)
        {
            RuleManager.Instance.ApplyGameRule(false);
            // Groups are played and the rules re-run even on IsNotMatched. If that second run
            // reports IsMatched, the cascade loop below handles it without raising the combo.
            if (GamePlaySetting.match_result == GamePlaySetting.MatchResult_Type.IsNotMatched)
            {
                GamePlaySetting.ResetCombo();

                foreach (RemoveCellGroup cellGroup in GamePlaySetting.removeCellGroupList)
                {
                    yield return StartCoroutine(DestroyMatchedCellGroup(cellGroup));
                }

                RuleManager.Instance.ApplyGameRule(false);
            }
            else if (GamePlaySetting.match_result == GamePlaySetting.MatchResult_Type.IsMatched)
            {
                GamePlaySetting.UpdateCombo();
            }
        }
        // One pass per cascade: play the current groups, re-apply the rules, then yield a frame.
        // For example, a move that forms a line whose removal forms a second line takes two passes
        // and ends when ApplyGameRule reports anything other than IsMatched.
        while (GamePlaySetting.match_result == GamePlaySetting.MatchResult_Type.IsMatched)
        {
            foreach (RemoveCellGroup cellGroup in GamePlaySetting.removeCellGroupList)
            {
                yield return StartCoroutine(DestroyMatchedCellGroup(cellGroup));
            }

            RuleManager.Instance.ApplyGameRule(false);

            yield return null;
        }

        // The combo is not reset on the way back to play, so it carries into the next move until a
        // move reports IsNotMatched.
        ChangeState(GAME_STATE.GS_PLAY, GAME_STATE.GS_None);
        yield return null;
    }


    /// <summary>
    /// Plays one group in a fixed order: pre-removal effects (awaited), cell removal, then changed
    /// flowers and new flowers. Score popups and award banners are started without waiting, so they
    /// run alongside the board updates.
    /// </summary>
    IEnumerator DestroyMatchedCellGroup(RemoveCellGroup cellGroup)
    {
        // Taken before RemoveCells runs so the effects below still have each removed flower's
        // column, row and colour.
        List<Flower> deletedFlowerObjects = GamePlaySetting.GetFlowerList(cellGroup.removeGameCellList);
        List<Obstacle> deletedObstacleObjects = GamePlaySetting.GetObstacleList(cellGroup.removeGameCellList);

        // Awaited before RemoveCells because several effects below inspect the flower or obstacle
        // still present in each cell.
        yield return StartCoroutine(PickupFlowersEffectBeforeDestroy(cellGroup, deletedFlowerObjects, deletedObstacleObjects));

        yield return StartCoroutine(RemoveCells(cellGroup.removeGameCellList));

        // These three are not awaited, so the change and appear routines below start while popups
        // and banners are still playing.
        StartCoroutine(PickupFlowersEffect(cellGroup, deletedFlowerObjects));
        StartCoroutine(PickupFlowersScoreEffect(cellGroup, deletedFlowerObjects));
        StartCoroutine(DoAwardAllEffect());

        yield return StartCoroutine(ChangeFlowerStateRoutine(cellGroup.changeFlowerList));

        yield return StartCoroutine(AppearFlowerObjectsRoutine(cellGroup.newFlowerList));
    }

    /// <summary>
    /// Destroys only cells that still hold a flower or an obstacle; empty cells are skipped. It
    /// then yields one frame.
    /// </summary>
    IEnumerator RemoveCells(List<GameCell> deletingCells)
    {
        foreach (GameCell cell in deletingCells)
        {
            if (cell.flowerObject != null || cell.obstacleObject != null)
            {
                cell.DestoryCell();
            }
        }
        yield return null;
    }

    /// <summary>
    /// Spawns the visual effects for a group before its cells are removed. A source effect is
    /// placed at the group's own cell for stem-flower, bomb or pollen-sac groups, and each of those
    /// branches then waits 0.5 s. Changed buds, seeds and vines, removed lucky flowers, and removed
    /// grass and thistle each add an effect and a 0.3 s wait. For example, a bomb group removing
    /// two lucky flowers waits 0.5 + 0.3 + 0.3 = 1.1 s before removal.
    /// </summary>
    IEnumerator PickupFlowersEffectBeforeDestroy(RemoveCellGroup cellGroup, List<Flower> deletedFlowerObjects, List<Obstacle> deletedObstacleObjects)
    {
        // World positions throughout are the flower container's position plus the GetCellPosition
        // offset for a column and row. z stays 0, and most effects are lifted 0.5 units on y.
        Vector3 curPos = Vector3.zero;

        // Create CrossEffect + Chnage Effect
        if (cellGroup.sourceType == RemoveCellGroup.RemoveCellGroup_SourceType.stem_flower)
        {
            // source flower
            curPos.x = gameBoardView.flowerContainer.transform.position.x + FlowerObject.GetCellPosition(cellGroup.col, cellGroup.row).x;
            curPos.y = gameBoardView.flowerContainer.transform.position.y + FlowerObject.GetCellPosition(cellGroup.col, cellGroup.row).y;
            GameObject StemFlowerEffectPrefab = Resources.Load("Prefabs/Effect/CrossFlower") as GameObject;
            GameObject effectObject = Instantiate(StemFlowerEffectPrefab, Vector3.zero, Quaternion.identity) as GameObject;
            curPos.y = curPos.y + 0.5f;
            effectObject.transform.position = curPos;

            // other flowers
            foreach (Flower flowerObject in deletedFlowerObjects)
            {
                Vector3 flowerPos = Vector3.zero;
                flowerPos.x = gameBoardView.flowerContainer.transform.position.x + FlowerObject.GetCellPosition(flowerObject.col, flowerObject.row).x;
                flowerPos.y = gameBoardView.flowerContainer.transform.position.y + FlowerObject.GetCellPosition(flowerObject.col, flowerObject.row).y;
                GameObject StemOtherFlowerEffectPrefab = null;
                // Only red, pink, white and yellow have a disappear effect. A flower of any other
                // colour gets none.
                if (flowerObject.colorType == Flower.ColorType.red)
                {
                    StemOtherFlowerEffectPrefab = Resources.Load("Prefabs/Effect/SpecialFlowerDisappearRed") as GameObject;
                }
                else if (flowerObject.colorType == Flower.ColorType.pink)
                {
                    StemOtherFlowerEffectPrefab = Resources.Load("Prefabs/Effect/SpecialFlowerDisappearPink") as GameObject;
                }
                else if (flowerObject.colorType == Flower.ColorType.white)
                {
                    StemOtherFlowerEffectPrefab = Resources.Load("Prefabs/Effect/SpecialFlowerDisappearWhite") as GameObject;
                }
                else if (flowerObject.colorType == Flower.ColorType.yellow)
                {
                    StemOtherFlowerEffectPrefab = Resources.Load("Prefabs/Effect/SpecialFlowerDisappearYellow") as GameObject;
                }
                if (StemOtherFlowerEffectPrefab != null)
                {
                    GameObject StemOthereffectObject = Instantiate(StemOtherFlowerEffectPrefab, Vector3.zero, Quaternion.identity) as GameObject;
                    flowerPos.y = flowerPos.y + 0.5f;
                    StemOthereffectObject.transform.position = flowerPos;
                }
            }
            // All effects in this branch are spawned in the same frame, so this single 0.5 s wait
            // covers all of them.
            yield return new WaitForSeconds(0.5f);
        }
        else if (cellGroup.sourceType == RemoveCellGroup.RemoveCellGroup_SourceType.item_bomb)
        {
            curPos.x = gameBoardView.flowerContainer.transform.position.x + FlowerObject.GetCellPosition(cellGroup.col, cellGroup.row).x;
            curPos.y = gameBoardView.flowerContainer.transform.position.y + FlowerObject.GetCellPosition(cellGroup.col, cellGroup.row).y;
            GameObject BombFlowerEffectPrefab = Resources.Load("Prefabs/Effect/BombFlower") as GameObject;
            GameObject effectObject = Instantiate(BombFlowerEffectPrefab, Vector3.zero, Quaternion.identity) as GameObject;
            curPos.y = curPos.y + 0.5f;
            effectObject.transform.position = curPos;

            // other flowers
            foreach (Flower flowerObject in deletedFlowerObjects)
            {
                Debug.Log("Create Bomb Other Object - (" + flowerObject.col + "," + flowerObject.row + ")");
                Vector3 flowerPos = Vector3.zero;
                flowerPos.x = gameBoardView.flowerContainer.transform.position.x + FlowerObject.GetCellPosition(flowerObject.col, flowerObject.row).x;
                flowerPos.y = gameBoardView.flowerContainer.transform.position.y + FlowerObject.GetCellPosition(flowerObject.col, flowerObject.row).y;
                GameObject BombOtherFlowerEffectPrefab = Resources.Load("Prefabs/Effect/BombOther") as GameObject;
                GameObject bombOthereffectObject = Instantiate(BombOtherFlowerEffectPrefab, Vector3.zero, Quaternion.identity) as GameObject;
                flowerPos.y = flowerPos.y + 0.5f;
                bombOthereffectObject.transform.position = flowerPos;
            }
            yield return new WaitForSeconds(0.5f);
        }
        else if (cellGroup.sourceType == RemoveCellGroup.RemoveCellGroup_SourceType.item_pollen_sac)
        {
            {
                Vector3 flowerPos = Vector3.zero;
                flowerPos.x = gameBoardView.flowerContainer.transform.position.x + FlowerObject.GetCellPosition(cellGroup.col, cellGroup.row).x;
                flowerPos.y = gameBoardView.flowerContainer.transform.position.y + FlowerObject.GetCellPosition(cellGroup.col, cellGroup.row).y;
                GameObject PollensacFlowerEffectPrefab = Resources.Load("Prefabs/Effect/PollenSac") as GameObject;
                GameObject PollensaceffectObject = Instantiate(PollensacFlowerEffectPrefab, Vector3.zero, Quaternion.identity) as GameObject;
                flowerPos.y = flowerPos.y + 0.5f;
                PollensaceffectObject.transform.position = flowerPos;
            }
            // The pollen sac marks every flower it recolours with a ChangeColor effect at the cell
            // position, without the 0.5 lift.
            foreach (Flower flowerObject in cellGroup.changeFlowerList)
            {
                Util.Log("Create Polansac Effect Object - (" + flowerObject.col + "," + flowerObject.row + ")");
                Vector3 flowerPos = Vector3.zero;
                flowerPos.x = gameBoardView.flowerContainer.transform.position.x + FlowerObject.GetCellPosition(flowerObject.col, flowerObject.row).x;
                flowerPos.y = gameBoardView.flowerContainer.transform.position.y + FlowerObject.GetCellPosition(flowerObject.col, flowerObject.row).y;
                GameObject BombOtherFlowerEffectPrefab = Resources.Load("Prefabs/Effect/ChangeColor") as GameObject;
                GameObject bombOthereffectObject = Instantiate(BombOtherFlowerEffectPrefab, Vector3.zero, Quaternion.identity) as GameObject;
                bombOthereffectObject.transform.position = flowerPos;
            }
            yield return new WaitForSeconds(0.5f);
        }

        // The effect is chosen by the kind currently on the board, not the target kind, because
        // ChangeFlowerStateRoutine has not swapped the objects yet.
        foreach (Flower flowerObject in cellGroup.changeFlowerList)
        {
            GameCell cell = GamePlaySetting.gameBoard.GetCell(flowerObject.col, flowerObject.row);
            if (cell != null && cell.flowerObject != null)
            {
                if (cell.flowerObject.flower.flowerKind == Flower.FlowerKind.flower_bud)
                {
                    // A bud only shows its effect when the target kind differs from bud. A bud
                    // that stays a bud plays nothing and adds no wait.
                    if (cell.flowerObject.flower.flowerKind != flowerObject.flowerKind)
                    {
                        Debug.Log("Create Bud Effect Object - (" + flowerObject.col + "," + flowerObject.row + ")");
                        Vector3 flowerPos = Vector3.zero;
                        flowerPos.x = gameBoardView.flowerContainer.transform.position.x + FlowerObject.GetCellPosition(flowerObject.col, flowerObject.row).x;
                        flowerPos.y = gameBoardView.flowerContainer.transform.position.y + FlowerObject.GetCellPosition(flowerObject.col, flowerObject.row).y;
                        GameObject BudFlowerEffectPrefab = Resources.Load("Prefabs/Effect/BudFlower") as GameObject;
                        GameObject BudeffectObject = Instantiate(BudFlowerEffectPrefab, Vector3.zero, Quaternion.identity) as GameObject;
                        flowerPos.y = flowerPos.y + 0.5f;
                        BudeffectObject.transform.position = flowerPos;
                        yield return new WaitForSeconds(0.3f);
                    }
                }
                else if (cell.flowerObject.flower.flowerKind == Flower.FlowerKind.flower_seed)
                {
                    Debug.Log("Create Seed Effect Object - (" + flowerObject.col + "," + flowerObject.row + ")");
                    Vector3 flowerPos = Vector3.zero;
                    flowerPos.x = gameBoardView.flowerContainer.transform.position.x + FlowerObject.GetCellPosition(flowerObject.col, flowerObject.row).x;
                    flowerPos.y = gameBoardView.flowerContainer.transform.position.y + FlowerObject.GetCellPosition(flowerObject.col, flowerObject.row).y;
                    GameObject SeedFlowerEffectPrefab = Resources.Load("Prefabs/Effect/SeedFlower") as GameObject;
                    GameObject SeedeffectObject = Instantiate(SeedFlowerEffectPrefab, Vector3.zero, Quaternion.identity) as GameObject;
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
                    GameObject VineeffectObject = Instantiate(VineFlowerEffectPrefab, Vector3.zero, Quaternion.identity) as GameObject;
                    flowerPos.y = flowerPos.y + 0.5f;
                    VineeffectObject.transform.position = flowerPos;
                    yield return new WaitForSeconds(0.3f);
                }
            }
        }

        // Lucky flowers are checked by reading the board cell, which still holds the flower
        // because RemoveCells has not run yet.
        foreach (Flower flowerObject in deletedFlowerObjects)
        {
            GameCell cell = GamePlaySetting.gameBoard.GetCell(flowerObject.col, flowerObject.row);
            if (cell != null && cell.flowerObject != null)
            {
                if (cell.flowerObject.flower.flowerKind == Flower.FlowerKind.lucky)
                {
                    Debug.Log("Create Lucky Effect Object - (" + flowerObject.col + "," + flowerObject.row + ")");
                    Vector3 flowerPos = Vector3.zero;
                    flowerPos.x = gameBoardView.flowerContainer.transform.position.x + FlowerObject.GetCellPosition(flowerObject.col, flowerObject.row).x;
                    flowerPos.y = gameBoardView.flowerContainer.transform.position.y + FlowerObject.GetCellPosition(flowerObject.col, flowerObject.row).y;
                    GameObject LuckyFlowerEffectPrefab = Resources.Load("Prefabs/Effect/LuckyFlower") as GameObject;
                    GameObject LuckyeffectObject = Instantiate(LuckyFlowerEffectPrefab, Vector3.zero, Quaternion.identity) as GameObject;
                    flowerPos.y = flowerPos.y + 0.5f;
                    LuckyeffectObject.transform.position = flowerPos;
                    yield return new WaitForSeconds(0.3f);
                }
            }
        }


        // Grass and thistle destruction effects are placed at the obstacle's cell without the 0.5
        // lift. Other obstacle types get none.
        foreach (Obstacle obstacleObject in deletedObstacleObjects)
        {
            GameCell cell = GamePlaySetting.gameBoard.GetCell(obstacleObject.col, obstacleObject.row);
            if (cell != null && cell.obstacleObject != null)
            {
                if (cell.obstacleObject.obstacle.obstacleType == Obstacle.ObStacleType.grass)
                {
                    Debug.Log("Create Grass Destroy Effect Object - (" + obstacleObject.col + "," + obstacleObject.row + ")");
                    Vector3 flowerPos = Vector3.zero;
                    flowerPos.x = gameBoardView.flowerContainer.transform.position.x + FlowerObject.GetCellPosition(obstacleObject.col, obstacleObject.row).x;
                    flowerPos.y = gameBoardView.flowerContainer.transform.position.y + FlowerObject.GetCellPosition(obstacleObject.col, obstacleObject.row).y;
                    GameObject grassDestroyEffectPrefab = Resources.Load("Prefabs/Effect/GrassDestory") as GameObject;
                    GameObject grassDestroyeffectObject = Instantiate(grassDestroyEffectPrefab, Vector3.zero, Quaternion.identity) as GameObject;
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
                    GameObject thistleDestroyeffectObject = Instantiate(thistleDestroyEffectPrefab, Vector3.zero, Quaternion.identity) as GameObject;
                    thistleDestroyeffectObject.transform.position = flowerPos;
                    yield return new WaitForSeconds(0.3f);
                }
            }
        }
        yield return null;
    }

    IEnumerator PickupFlowersEffect(RemoveCellGroup cellGroup, List<Flower> deletedFlowerObjects)
    {
        Vector3 curPos = Vector3.zero;
        for (int i = 0; i < deletedFlowerObjects.Count; ++i)
        {
            Flower flower = deletedFlowerObjects[i];
            curPos.x = gameBoardView.flowerContainer.transform.position.x + FlowerObject.GetCellPosition(flower.col, flower.row).x;
            curPos.y = gameBoardView.flowerContainer.transform.position.y + FlowerObject.GetCellPosition(flower.col, flower.row).y;

            Vector3 toPos = curPos;
            toPos.y -= 0.45f;
        }
        yield return null;
    }

    /// <summary>
    /// Splits the group's score evenly across its removed flowers, one popup per flower, each
    /// awaited in turn. With 10 points over 3 flowers, the integer step is 3, so the popups read 3,
    /// 3, 3. With a single flower, the popup shows the full score. With no flowers, the loop does
    /// not run.
    /// </summary>
    IEnumerator PickupFlowersScoreEffect(RemoveCellGroup cellGroup, List<Flower> deletedFlowerObjects)
    {
        Vector3 curPos = Vector3.zero;
        int step_score = 0, step_value = 0;
        int total_scores = GamePlaySetting.get_scores;
        int cell_counts = deletedFlowerObjects.Count;
        if (deletedFlowerObjects.Count > 0)
            step_score = GamePlaySetting.get_scores / deletedFlowerObjects.Count;
        
        for (int i = 0; i < deletedFlowerObjects.Count; ++i)
        {
            Flower flower = deletedFlowerObjects[i];
            curPos.x = gameBoardView.flowerContainer.transform.position.x + FlowerObject.GetCellPosition(flower.col, flower.row).x;
            curPos.y = gameBoardView.flowerContainer.transform.position.y + FlowerObject.GetCellPosition(flower.col, flower.row).y;

            if (cell_counts == 1) step_value = total_scores;
            else
            {
                step_value = step_score;
                total_scores -= step_value;
            }

            // CreateScoreEffect shows nothing for a value of 0 or less. For example, 2 points over
            // 3 flowers gives a step of 0, so no popup appears.
            yield return StartCoroutine(CreateScoreEffect(step_value, curPos, flower));
        }
        yield return null;
    }


    /// <summary>
    /// Creates each new flower's object through the board view, registers it in the board at its
    /// column and row, then plays its appear effect. A flower the view fails to create is skipped.
    /// </summary>
    IEnumerator AppearFlowerObjectsRoutine(List<Flower> newFlowerList)
    {
        //add new Flower Objects at Data & display
        Util.Log("ApplyGameRule result : GamePlaySetting.newFlowerList " + newFlowerList.Count);
        foreach (Flower f in newFlowerList)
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
    /// ChangeItemType may return a replacement object. The cell is pointed at it only when it is
    /// non-null; otherwise the cell keeps its current object.
    /// </summary>
    IEnumerator ChangeFlowerStateRoutine(List<Flower> changeFlowerList)
    {
        Util.Log("Change flower list count is " + changeFlowerList.Count);
        foreach (Flower f in changeFlowerList)
        {
            Util.Log("change Flower : " + f.col + " " + f.row + " " + f.flowerKind + " " + f.colorType + " " + f.bonusType);
            GameCell cell = GamePlaySetting.gameBoard.GetCell(f.col, f.row);
            if (cell != null && cell.flowerObject != null)
            {
                FlowerObject newFlowerObject = cell.flowerObject.ChangeItemType(gameBoardView, f);
                if (newFlowerObject != null) cell.flowerObject = newFlowerObject;
            }
        }

        yield return null;
    }



    /// <summary>
    /// Opening state. The rules are applied once with the results played, the tip dialog shows for
    /// 3 s, and then play begins. The timer stays stopped throughout because UpdatePlayTime treats
    /// GS_APPEAR_FLOWER as paused.
    /// </summary>
    IEnumerator AppearFlowerAction()
    {
        Util.Log("Enter Appear Flower State");

        // Gravity for new Flowers
        RuleManager.Instance.ApplyGameRule(false);
        foreach (RemoveCellGroup cellGroup in GamePlaySetting.removeCellGroupList)
        {
            yield return StartCoroutine(DestroyMatchedCellGroup(cellGroup));
        }
        yield return null;

        // Display Tip Dialog at All Start
        tipDialog.SetActive(true);
        // Input is also ignored during this wait, because OnUpdateGamePlayState only runs in
        // GS_PLAY.
        yield return new WaitForSeconds(3f);
        tipDialog.SetActive(false);
        ChangeState(GAME_STATE.GS_PLAY, GAME_STATE.GS_None);
        yield return null;
        // Runs one frame after play starts, so the countdown is measured from this moment.
        GamePlaySetting.startTime = DateTime.Now;
    }


    /// <summary>
    /// Shows the final dialog with the round's coin and diamond totals. ChangeState then refuses
    /// any state other than GS_APPEAR_FLOWER.
    /// </summary>
    IEnumerator GameOverAction()
    {
        gameOverDialog.ShowDialog(GamePlaySetting.play_coin, GamePlaySetting.play_diamond);
        yield return null;
    }

    /// <summary>
    /// The effect prefab path is built from the colour's enum name, for example "effect_red" for
    /// red. It moves to the target and shrinks to 0.8 over delayTime, then is destroyed. With
    /// delayTime 0, it is destroyed in the same frame.
    /// </summary>
    IEnumerator DoEffectPickFlower(Flower.ColorType colorType, Vector3 from, Vector3 to, float delayTime)
    {
        GameObject effectObj = (GameObject)Instantiate(Resources.Load("Prefabs/FlowerPrefab/effect_" + colorType.ToString()), Vector3.zero, Quaternion.identity);

        effectObj.transform.position = from;
        SoundManager.PlaySound((int)SoundIndex.SoundIdx.flowerget_soundeffect);
        iTween.MoveTo(effectObj, iTween.Hash("time", delayTime, "easetype", "easeOutQuart", "position", to, "isLocal", false));
        iTween.ScaleTo(effectObj, iTween.Hash("time", delayTime, "easetype", "easeOutQuart", "scale", new Vector3(0.8f, 0.8f, 0.8f), "isLocal", false));
        if (delayTime > 0)
            yield return new WaitForSeconds(delayTime);
        DestroyObject(effectObj);
    }

    /// <summary>
    /// Same prefab lookup as DoEffectPickFlower, but the effect stays in place and shrinks to 0.1
    /// before it is destroyed.
    /// </summary>
    IEnumerator DoEffectShrinkFlower(Flower.ColorType colorType, Vector3 from, Vector3 to, float delayTime)
    {
        GameObject effectObj = (GameObject)Instantiate(Resources.Load("Prefabs/FlowerPrefab/effect_" + colorType.ToString()), Vector3.zero, Quaternion.identity);

        effectObj.transform.position = from;
        SoundManager.PlaySound((int)SoundIndex.SoundIdx.flowerget_soundeffect);
        iTween.ScaleTo(effectObj, iTween.Hash("time", delayTime, "easetype", "easeOutQuart", "scale", new Vector3(0.1f, 0.1f, 0.1f), "isLocal", false));
        if (delayTime > 0)
            yield return new WaitForSeconds(delayTime);
        Destroy(effectObj);
    }

    /// <summary>
    /// Spawns a ScoreEffectPanel at pos for positive values only. The coroutine always ends after
    /// one frame, whether or not a panel was made.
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
    /// Starts all four banners at once and waits for none of them. Each banner decides for itself
    /// whether to show.
    /// </summary>
    IEnumerator DoAwardAllEffect()
    {
        StartCoroutine(DoAwardComboEffect());
        StartCoroutine(DoAwardCoinEffect());
        StartCoroutine(DoAwardDirectionEffect());
        StartCoroutine(DoAwardFlowersLinesEffect());
        yield return null;
    }

    IEnumerator DoAwardCoinEffect()
    {
        // Skipped while the coin banner is still active, so awards arriving within its 1 s display
        // do not restart it. The HUD totals refresh one frame after it appears.
        if (GamePlaySetting.get_coin > 0 && !getCoinEffect.activeSelf)
        {
            earnedCoin.text = "Coin +" + GamePlaySetting.get_coin.ToString();
            getCoinEffect.SetActive(true);
            yield return null;
            UpdateCoinData();
            yield return new WaitForSeconds(1f);
            getCoinEffect.SetActive(false);
        }
    }

    IEnumerator DoAwardDirectionEffect()
    {
        // Shown only when matches ran in more than one direction, for example "2 Lines".
        if (GamePlaySetting.get_max_direction > 1 && !getLinesEffect.activeSelf)
        {
            getLineText.text = GamePlaySetting.get_max_direction.ToString() + " Lines";
            getLinesEffect.SetActive(true);
            yield return new WaitForSeconds(1f);
            getLinesEffect.SetActive(false);
        }
    }

    IEnumerator DoAwardFlowersLinesEffect()
    {
        // Shown only when the longest line is longer than RuleManager.LINE_LENGTH, for example "6
        // Flowers" if that constant is 5.
        if (GamePlaySetting.get_max_line > RuleManager.LINE_LENGTH && !getFlowerEffect.activeSelf)
        {
            getFlowerEffectText.text = GamePlaySetting.get_max_line.ToString() + " Flowers";
            getFlowerEffect.SetActive(true);
            yield return new WaitForSeconds(1f);
            getFlowerEffect.SetActive(false);
        }
        yield return null;
    }
    IEnumerator DoAwardComboEffect()
    {
        // prev_combo limits the banner to changes in the combo value. It is updated even when the
        // banner is skipped, so a combo of 1 is recorded without being shown.
        if (prev_combo != GamePlaySetting.play_combo)
        {
            if (GamePlaySetting.play_combo > 1 && !getComboEffect.activeSelf)
            {
                getComboText.text = GamePlaySetting.play_combo.ToString() + " Combo";
                getComboEffect.SetActive(true);
                yield return new WaitForSeconds(1f);
                getComboEffect.SetActive(false);
            }
            prev_combo = GamePlaySetting.play_combo;
            yield return null;
        }
    }

    /// <summary>
    /// A zero-direction 2D raycast returns every collider under the pointer. The result is true
    /// only if one of them is tagged "PlayTable" and carries a FlowerObject.
    /// </summary>
    public bool IsTouchedPlayTable()
    {
        Ray ray;
        RaycastHit2D[] hits;
        Vector3 mousePos = Input.mousePosition;
        FlowerObject flowerObject = null;

        ray = Camera.main.ScreenPointToRay(mousePos);
        hits = Physics2D.RaycastAll(ray.origin, Vector2.zero);
        foreach (RaycastHit2D hit in hits)
        {
            if (hit.collider != null && hit.collider.tag == "PlayTable")
            {
                flowerObject = hit.collider.gameObject.GetComponent<FlowerObject>();
                if (flowerObject != null)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Called every frame during play. A press frame handles a tap, a release frame finishes a
    /// drag, and any other frame redraws the path while a flower is being dragged. Because
    /// isItemUse is cleared here and not set true elsewhere in this class, moves made through this
    /// method enter GS_RULE_APPLY.
    /// </summary>
    public void OnTouchProcess()
    {
        isItemUse = false;
        isBombDestroy = false;

        if (Input.GetMouseButtonDown(0))
        {
            if (selectedGameItem == null)
            {
                if (SelectCellFlowerAction())
                {
                    FinishPlayAction();
                    return;
                }
            }
        }
        else if (Input.GetMouseButtonUp(0))
        {
            if (selectedGameItem != null)
            {
            }
            else if (selectedFlower != null)
            {
                if (FinishCellMovingAction())
                {
                    FinishPlayAction();
                    return;
                }
            }
        }
        else
        {
            if (selectedGameItem != null && isItemMoving)
            {
            }
            else if (selectedFlower != null && isCellMoving)
            {
                MoveFlowerAction();
            }
        }
    }

    /// <summary>
    /// Handles a tap and returns true only when a move is committed. Tapping the selected flower
    /// again deselects it. With a bomb or pollen sac selected, tapping any other cell uses it
    /// there. Tapping another movable flower switches the selection. Tapping an empty reachable
    /// cell moves the selected flower. An empty unreachable cell clears the selection, and with
    /// nothing selected a movable flower becomes selected.
    /// </summary>
    private bool SelectCellFlowerAction()
    {
        Vector3 mousePos = Input.mousePosition;
        GameCell cell = gameBoardView.GetTouchedCell(mousePos);
        if (cell == null)
        {
            return false;
        }

        if (selectedFlower != null && cell.flowerObject == selectedFlower)
        {
            selectedFlower.SelectFlower(false);
            selectedFlower = null;
            ShowUnreachableCells(false);
            isCellMoving = false;
        }
        else if (selectedFlower != null && cell.flowerObject != selectedFlower)
        {
            // A special flower is not checked against reachability. Any other cell becomes its
            // target, and its object is destroyed before RuleApplyAction applies it at
            // lastMovingCell.
            if (selectedFlower.flower.flowerKind == Flower.FlowerKind.pollen_sac || selectedFlower.flower.flowerKind == Flower.FlowerKind.bomb)
            {
                selectedFlower.SelectFlower(false);
                ShowUnreachableCells(false);
                ClearMovePathMarkers();
                lastMovingCell = cell;
                lastMovingFlower = selectedFlower.flower;
                selectedFlower.DestroyFlower();
                selectedFlower = null;
                return true;
            }
            else if (cell.flowerObject != null && cell.flowerObject.CanMoveable())
            {
                // other flower was selected, deselect this flower and select that flower
                selectedFlower.SelectFlower(false);
                ShowUnreachableCells(false);
                ClearMovePathMarkers();

                selectedFlower = cell.flowerObject;
                cell.flowerObject.SelectFlower(true);
                SoundManager.PlaySound((int)SoundIndex.SoundIdx.pickflower_soundeffect);
                GamePlaySetting.gameBoard.FindNears(cell.col, cell.row);
                ShowUnreachableCells(true);
                isCellMoving = true;
            }
            else if (cell.flowerObject == null)
            {
                // IsCanGo reads the reach data that FindNears computed when this flower was
                // selected.
                if (GamePlaySetting.gameBoard.IsCanGo(cell.col, cell.row))
                {
                    // If the board refuses the move, the selection and markers stay as they are
                    // and no state change happens.
                    if (!GamePlaySetting.gameBoard.MoveFlowerObject(selectedFlower.flower.col, selectedFlower.flower.row, cell.col, cell.row))
                    {
                        return false;
                    }
                    selectedFlower.SelectFlower(false);
                    lastMovingFlower = selectedFlower.flower;
                    lastMovingCell = cell;
                    // select none
                    selectedFlower = null;
                    ClearMovePathMarkers();
                    ShowUnreachableCells(false);
                    return true;
                }
                else
                {
                    selectedFlower.SelectFlower(false);
                    selectedFlower = null;
                    ShowUnreachableCells(false);
                    return false;
                }

            }
        }
        else if (selectedFlower == null && cell.flowerObject != null && cell.flowerObject.CanMoveable())
        {
            selectedFlower = cell.flowerObject;
            selectedFlower.SelectFlower(true);
            SoundManager.PlaySound((int)SoundIndex.SoundIdx.pickflower_soundeffect);
            GamePlaySetting.gameBoard.FindNears(cell.col, cell.row);
            ShowUnreachableCells(true);
            if (cell.flowerObject.flower.flowerKind == Flower.FlowerKind.pollen_sac || cell.flowerObject.flower.flowerKind == Flower.FlowerKind.bomb)
            {
                // Special flowers can target any cell, so the unreachable markers just drawn are
                // removed again at once. That call also runs ResetCheckNear.
                ShowUnreachableCells(false);
            }
            isCellMoving = true;
        }
        else
        {
            if (selectedFlower != null)
            {
                selectedFlower.SelectFlower(false);
            }

            selectedFlower = null;
            ShowUnreachableCells(false);
        }
        return false;
    }

    /// <summary>
    /// The only place a completed move leaves GS_PLAY.
    /// </summary>
    public void FinishPlayAction()
    {
        if (isItemUse)
        {
            ChangeState(GAME_STATE.GS_RULE_ITEM_APPLY, GAME_STATE.GS_None);
        }
        else
        {
            ChangeState(GAME_STATE.GS_RULE_APPLY, GAME_STATE.GS_None);
        }
    }

    /// <summary>
    /// Runs on held-button frames while dragging. Over a reachable cell, or any cell for a special
    /// flower, it redraws the path to that cell. Over an unreachable cell or the flower's own cell,
    /// it clears the path. Off the board, it leaves the last path in place.
    /// </summary>
    void MoveFlowerAction()
    {
        Vector3 mousePos = Input.mousePosition;
        GameCell cell = gameBoardView.GetTouchedCell(mousePos);
        if (cell == null)
        {
            return;
        }
        else
        {
            if (selectedFlower != null && selectedFlower != cell.flowerObject)
            {
                if (GamePlaySetting.gameBoard.IsCanGo(cell.col, cell.row) || selectedFlower.flower.flowerKind == Flower.FlowerKind.bomb || selectedFlower.flower.flowerKind == Flower.FlowerKind.pollen_sac)
                {
                    DrawMovableCell(selectedFlower, cell.col, cell.row);
                    Debug.Log("cell.col = " + cell.col.ToString() + ", row.col = " + cell.row.ToString());
                }
                else
                {
                    ClearMovePathMarkers();
                }
            }
            else if(selectedFlower != null && selectedFlower == cell.flowerObject)
            {
                ClearMovePathMarkers();
            }
        }
    }

    /// <summary>
    /// Handles release after a drag and returns true only when a move is committed. Releasing over
    /// the flower's own cell keeps it selected and ends the drag, so a later tap can pick the
    /// target. Releasing off the board deselects the flower. Releasing over another occupied cell,
    /// for a normal flower, changes nothing.
    /// </summary>
    private bool FinishCellMovingAction()
    {
        Vector3 mousePos = Input.mousePosition;
        GameCell cell = gameBoardView.GetTouchedCell(mousePos);
        // The condition also holds when the target cell is occupied by another flower. For a
        // normal flower, neither inner branch applies, and the method falls through with the
        // selection and isCellMoving unchanged.
        if (selectedFlower != null && cell != null && cell.flowerObject != selectedFlower)
        {
            if (selectedFlower.flower.flowerKind == Flower.FlowerKind.bomb || selectedFlower.flower.flowerKind == Flower.FlowerKind.pollen_sac)
            {
                Util.Log("move from " + selectedFlower.flower.col + ", " + selectedFlower.flower.row + "  to " + cell.col + ", " + cell.row);
                SoundManager.PlaySound((int)SoundIndex.SoundIdx.pickflower_soundeffect);
                lastMovingCell = cell;
                lastMovingFlower = selectedFlower.flower;
                selectedFlower.DestroyFlower();
                selectedFlower = null;
                ShowUnreachableCells(false);
                ClearMovePathMarkers();
                isCellMoving = false;
                return true;
            }
            else if(cell.flowerObject == null && GamePlaySetting.gameBoard.IsCanGo(cell.col, cell.row))
            {
                Util.Log("move from " + selectedFlower.flower.col + ", " + selectedFlower.flower.row + "  to " + cell.col + ", " + cell.row);
                if (!GamePlaySetting.gameBoard.MoveFlowerObject(selectedFlower.flower.col, selectedFlower.flower.row, cell.col, cell.row))
                    return false;
                SoundManager.PlaySound((int)SoundIndex.SoundIdx.pickflower_soundeffect);
                lastMovingCell = cell;
                lastMovingFlower = selectedFlower.flower;
                selectedFlower.SelectFlower(false);
                selectedFlower = null;
                ShowUnreachableCells(false);
                ClearMovePathMarkers();
                isCellMoving = false;
                return true;
            }
        }
        else
        {
            if (selectedFlower != null && cell != null && cell.flowerObject == selectedFlower)
            {
                isCellMoving = false;
                ClearMovePathMarkers();
                return false;
            }
            else if (selectedFlower != null)
            {
                selectedFlower.SelectFlower(false);
                selectedFlower = null;
                ShowUnreachableCells(false);
                ClearMovePathMarkers();
                isCellMoving = false;
            }
        }
        return false;
    }

    /// <summary>
    /// Toggles a flower's selection and the matching unreachable markers. It returns true in every
    /// case.
    /// </summary>
    public bool SelectFlowerObject(FlowerObject selObject, bool isSelect)
    {
        selObject.SelectFlower(isSelect);

        if (isSelect)
            ShowUnreachableCells(true);
        else
            ShowUnreachableCells(false);

        return true;
    }

    /// <summary>
    /// Removes all unreachable markers and, when showing, adds one for each board cell whose reach
    /// check is unreachable. This depends on FindNears having run for the selected cell. Hiding
    /// also calls ResetCheckNear on the board.
    /// </summary>
    void ShowUnreachableCells(bool isShow)
    {
        // Destroy takes effect at the end of the frame, so childCount does not drop during the
        // loop. The loop walks indices downward over the count read at its start.
        for (int i = markerContainer.transform.childCount - 1; i >= 0; --i)
            Destroy(markerContainer.transform.GetChild(i).gameObject);

        if (isShow)
        {
            for (int i = 0; i < GamePlaySetting.gameBoard.cols; ++i)
            {
                for (int j = 0; j < GamePlaySetting.gameBoard.rows; ++j)
                {
                    if (GamePlaySetting.gameBoard.GetCheckNear(i, j) == GameBoard.ReachableType.unreachable)
                    {
                        GameObject markerObject = (GameObject)Instantiate(Resources.Load("Prefabs/GameEnv/Play/UnReachMarker"), Vector3.zero, Quaternion.identity);
                        if (markerObject != null)
                        {
                            markerObject.transform.parent = markerContainer.transform;
                            markerObject.transform.localScale = Vector3.one;
                            markerObject.transform.rotation = Quaternion.identity;
                            UnReachedMarker marker = markerObject.GetComponent<UnReachedMarker>();
                            if (marker != null)
                            {
                                marker.col = i;
                                marker.row = j;
                                marker.UpdateCell();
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

    /// <summary>
    /// Asks PathManager for a cell-index path from the flower to the target and places one marker
    /// per step, clearing the old markers first. Special flowers pass true to FindPathArray. A null
    /// path leaves no markers.
    /// </summary>
    void DrawMovableCell(FlowerObject selectedFlower, int newcol, int newrow)
    {
        int[] path = null;
        if (selectedFlower.flower.flowerKind == Flower.FlowerKind.pollen_sac || selectedFlower.flower.flowerKind == Flower.FlowerKind.bomb)
        {
            // for special flowers
            path = PathManager.FindPathArray(selectedFlower.flower.col, selectedFlower.flower.row, newcol, newrow, true);
        }
        else
            path = PathManager.FindPathArray(selectedFlower.flower.col, selectedFlower.flower.row, newcol, newrow, false);

        // clear previous pathes
        ClearMovePathMarkers();
        
        if (path == null)
        {
            return;
        }

        for (int i = 0; i < path.Length; ++i)
        {
            GameObject markerObject;

            // The prefab name comes from enum names. A bomb with colour none loads
            // "bomb_none_marker", and a normal red flower loads "red_marker".
            if (selectedFlower.flower.flowerKind == Flower.FlowerKind.pollen_sac || selectedFlower.flower.flowerKind == Flower.FlowerKind.bomb)
                markerObject = (GameObject)Instantiate(Resources.Load("Prefabs/GameEnv/Play/" + selectedFlower.flower.flowerKind.ToString() + "_"  + selectedFlower.flower.colorType.ToString() + "_marker"), Vector3.zero, Quaternion.identity);
            else
                markerObject = (GameObject)Instantiate(Resources.Load("Prefabs/GameEnv/Play/" + selectedFlower.flower.colorType.ToString() + "_marker"), Vector3.zero, Quaternion.identity);

            if (markerObject != null)
            {
                markerObject.transform.parent = pathMarkerContainer.transform;
                markerObject.transform.localScale = Vector3.one;
                markerObject.transform.localRotation = Quaternion.identity;
                PathMarker marker = markerObject.GetComponent<PathMarker>();
                if (marker != null)
                {
                    int col, row;
                    // Each path entry is a single cell index that IndexToCellPos turns back into a
                    // column and row.
                    PathManager.IndexToCellPos(path[i], out col, out row);
                    marker.col = col;
                    marker.row = row;
                    marker.UpdateCell();
                }
            }
        }
    }

    void ClearMovePathMarkers()
    {
        for (int i = pathMarkerContainer.transform.childCount - 1; i >= 0; --i)
            Destroy(pathMarkerContainer.transform.GetChild(i).gameObject);
    }

    /// <summary>
    /// At most once every 3 s, picks random objects tagged "FlowerObject" until two non-null picks
    /// are made. A pick starts a swing only if the object has a FlowerObject that is not already
    /// swinging. The same object may be picked twice, and picks that are already swinging still
    /// count.
    /// </summary>
    public void AnimationEffect()
    {
        if (Time.time - animatedTime >= 3.0f)
        {
            GameObject[] objects = GameObject.FindGameObjectsWithTag("FlowerObject");
            int i = 0;
            while (i < 2)
            {
                int index = UnityEngine.Random.Range(0, objects.Length);
                if (objects[index] != null)
                {
                    FlowerObject flowerObject = objects[index].GetComponent<FlowerObject>();
                    if (flowerObject && !flowerObject.IsSwing())
                        flowerObject.FireSwing();
                    ++i;
                }
            }
            animatedTime = Time.time;
        }
    }

    /// <summary>
    /// Called every frame. It subtracts the wall-clock time since the previous frame from the
    /// remaining play time, then resets startTime. Each frame is charged only its own gap, and
    /// frames where the timer is stopped are never charged. For example, a 16.7 ms frame reduces
    /// play_time_remind by 16.
    /// </summary>
    public void UpdatePlayTime()
    {
        if (state == GAME_STATE.GS_GAMEOVER || state == GAME_STATE.GS_APPEAR_FLOWER || GamePlaySetting.isPaused)
        {
            GamePlaySetting.isStopTimer = true;
        }
        else
        {
            GamePlaySetting.isStopTimer = false;
        }

        if (GamePlaySetting.isStopTimer == false)
        {
            TimeSpan t = DateTime.Now.Subtract(GamePlaySetting.startTime);
            // The cast truncates, so fractions of a millisecond are dropped every frame.
            GamePlaySetting.play_time_remind -= (int)t.TotalMilliseconds;

            if (GamePlaySetting.play_time_remind <= 0)
            {
                GamePlaySetting.play_time_remind = 0;
            }
            timeBarProgress.UpdateProgressBar(false);

            // play_time_remind is in milliseconds, so the warning music plays during the last 20
            // seconds and stops if time rises above that.
            if (GamePlaySetting.play_time_remind <= 20000)
            {
                SoundManager.PlayMusic((int)SoundIndex.MusicIdx.playback_time_warning, true);
            }
            else
            {
                SoundManager.StopMusic((int)SoundIndex.MusicIdx.playback_time_warning);
            }
        }
        else
        {
            SoundManager.StopMusic((int)SoundIndex.MusicIdx.playback_time_warning);
        }
        GamePlaySetting.startTime = DateTime.Now;
    }

    /// <summary>
    /// Copies the current round's diamond and coin totals into the HUD text.
    /// </summary>
    public void UpdateCoinData()
    {
        playGetDiamond.text = GamePlaySetting.play_diamond.ToString();
        playGetCoin.text = GamePlaySetting.play_coin.ToString();
    }

    // Real swing flower object.
    public void UpdateSwingStatus()
    {
        if (state != GAME_STATE.GS_None && state != GAME_STATE.GS_GAMEOVER)
        {
            // An interval of 0 means a new one is needed: a random swing fires now and the next
            // fires after 5000 to 7999 ms; each swing after that picks the next interval.
            if (updateMilisecond == 0)
            {
                updateMilisecond = UnityEngine.Random.Range(5000, 8000);
                beforeTime = DateTime.Now;
                GamePlaySetting.gameBoard.RandomSwing();
            }
            else
            {
                TimeSpan t = DateTime.Now.Subtract(beforeTime);
                if (t.TotalMilliseconds >= updateMilisecond)
                {
                    GamePlaySetting.gameBoard.RandomSwing();
                    updateMilisecond = UnityEngine.Random.Range(5000, 8000);
                    beforeTime = DateTime.Now;
                }
            }
        }
        else
        {
            // Leaving the active states clears the interval, so the next active frame fires a
            // swing at once and starts a new interval.
            updateMilisecond = 0;
            beforeTime = DateTime.Now;
        }
    }

    // after play of sound.
    public void LoadMusic()
    {
        SoundManager.StopMusic((int)SoundIndex.MusicIdx.background_music);

        int n_rand = UnityEngine.Random.Range(0, 1000);
        n_rand %= 5;
        n_rand += (int)SoundIndex.MusicIdx.playback_bonus_music1;
        SoundManager.PlayMusic(n_rand, true);
        GameSetting.background_sound_index = n_rand;
    }

    // Use this for initialization
    void Start()
    {
        instances++;

        // A second manager only logs a warning. It still runs the rest of Start, including
        // creating a new board and starting the state machine.
        if (instances > 1)
        {
            Util.LogWarning("Warning: There are more than one Bonus Play Manager at the level");
        }
        else
        {
            myInstance = this;
        }

        LoadMusic();

        gamePauseButton.onButtonHandler = OnPauseGame;
        GamePlaySetting.gameBoard = GameBoard.CreateGameBoard(7, 7);
        gameBoardView.ClearAllElements(false);

        ClearMovePathMarkers();
        ShowUnreachableCells(false);
        UpdateCoinData();

        timeBarProgress.UpdateProgressBar(true);

        // for screen size support.
        ScreenManager.Instance.Update2DCameras(0, 0, Screen.width, Screen.height);

        SetupActions();

        AdManager.Instance.ShowBannerAds(AdManager.BannerPosition.BOTTOM);
        // Clearing this flag lets OnPauseGame open the pause dialog.
        GameManager.Instance.isDisableLevelSelect = false;
    }

    /// <summary>
    /// Input is handled only while playing and not paused. The escape check, timer and swing
    /// scheduling run on every frame regardless of state.
    /// </summary>
    void Update()
    {
        if (state == GAME_STATE.GS_PLAY && !GamePlaySetting.isPaused)
        {
            OnUpdateGamePlayState();
        }
        CheckPressExitGameButton();

        UpdatePlayTime();
        UpdateSwingStatus();
    }

    /// <summary>
    /// Returns true only on the frame it ends the level and enters GS_GAMEOVER. Touch input is
    /// skipped entirely while an item is being applied.
    /// </summary>
    public bool OnUpdateGamePlayState()
    {
        if (GamePlaySetting.isItemApplying)
            return false;

        if (LevelManager.Instance().IsEndBonusLevel())
        {
            ChangeState(GAME_STATE.GS_GAMEOVER, GAME_STATE.GS_None);
            return true;
        }

        OnTouchProcess();
        return false;
    }

    /// <summary>
    /// Ignored while the pause lock is set. Otherwise it returns to the level select scene in its
    /// enter status.
    /// </summary>
    public void OnMainButton()
    {
        if (isLockedButton) return;
        GameManager.Instance.isOpenLevelSelectDialog = false;
        GameManager.Instance.level_select_status = GameManager.LevelSelectStatus.enter_status;
        GameManager.Instance.LoadScene("StartScene", "LevelSelectScene");
    }

    /// <summary>
    /// Clears the pause lock and the pause flag. Hiding pauseDialog is not done here.
    /// </summary>
    public void OnResumeGame()
    {
        isLockedButton = false;
        GamePlaySetting.isPaused = false;
        SoundManager.PlaySound((int)SoundIndex.SoundIdx.click_soundeffect);
    }

    /// <summary>
    /// The lock makes repeated calls harmless after the first. This matters because the escape key
    /// check calls it on every frame the key is held.
    /// </summary>
    public void OnPauseGame()
	{
        if (isLockedButton) return;
        if (GameManager.Instance.isDisableLevelSelect) return;
        isLockedButton = true;
        GamePlaySetting.isPaused = true;
        SoundManager.PlaySound((int)SoundIndex.SoundIdx.click_soundeffect);
        pauseDialog.ShowDialog();
    }

    /// <summary>
    /// Returns to level select with end_bonus_play_status, unlike OnMainButton, which uses
    /// enter_status.
    /// </summary>
    public void QuitGameButton()
    {
        isLockedButton = false;
        SoundManager.PlaySound((int)SoundIndex.SoundIdx.click_soundeffect);
        GameManager.Instance.level_select_status = GameManager.LevelSelectStatus.end_bonus_play_status;
        GameManager.Instance.LoadScene("StartScene", "LevelSelectScene");
    }

    public void CheckPressExitGameButton()
    {
        // Input.GetKey is true on every frame the key is held. Only the first call pauses, because
        // OnPauseGame sets the lock.
        if (Input.GetKey(KeyCode.Escape))
            OnPauseGame();
    }

    /// <summary>
    /// Unity calls this with true when the application loses focus to the background, which pauses
    /// the round the same way as the pause button.
    /// </summary>
    public void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus) OnPauseGame();
    }


}
