/*
 * Drives the pre-level dialog. `OpenDialog` resets the level's play state and fills in the
 * targets, goal score, lucky-box price, earned stars and leaderboard. `HideDialog` reverses the ad
 * and level-select changes. `UseLuckyBox` starts a two-frame coroutine that shows the chosen
 * boost's description and spawns a lucky effect under `particleSlot`.
 */
using UnityEngine;
using System.Collections;
using TMPro;

public class PlayLevelDialog : MonoBehaviour
{
    public TargetPanel target_panel;

    public TextMeshPro levelText;

    public TextMeshPro scoreText;

    public TextMeshPro description;

    public TextMeshPro coinText;

    public TextMeshPro errorText;

    public TextMeshPro luckyItemDescription;

    public GameObject particleSlot;

    public GameObject luckyTipObject;

    public GameObject[] starObjects;

    public LeaderboardPanelController leaderboardPanel;

    float inactive_alpha = 0.2f;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void OpenDialog(LevelData levelData)
    {
        gameObject.SetActive(true);
        Singleton<AdManager>.Instance.ShowBannerAds(AdManager.BannerPosition.TOP);
        luckyTipObject.SetActive(false);

        // Both resets run before `InitTargetPanel`, so the panel is built from cleared progress
        // values.
        levelData.ResetCurValue();
        GamePlaySetting.ResetGamePlayInformation();
        target_panel.InitTargetPanel(levelData, false, TargetPanel.PanelType.level_select_panel);

        levelText.text = "Level " + levelData.level.ToString();
        // The goal score is shown only when the level has no item targets to display.
        if (target_panel.GetTotalTargets() <= 0)
        {
            scoreText.text = levelData.scoreGoal.goalValue.ToString();
            scoreText.gameObject.SetActive(true);
        }
        else
        {
            scoreText.gameObject.SetActive(false);
        }

        coinText.text = GameSetting.lucky_box_price.ToString();

        // Price and affordability are checked against the current coin total each time the dialog
        // opens.
        if (GameSetting.coin < GameSetting.lucky_box_price)
        {
            errorText.text = "You do not have enough coin.";
            errorText.gameObject.SetActive(true);

            luckyItemDescription.text = "You do not have enough coin.";
        }
        else
        {
            errorText.gameObject.SetActive(false);
            luckyItemDescription.text = "You can get item...";
        }

        int star_count = GameSetting.GetLevelPlayStar(levelData.level);

        // Activates the first `star_count` of three star objects; for example, 2 stars shows
        // indices 0 and 1 and hides index 2. `starObjects` needs at least three entries.
        for (int star_index = 0; star_index < 3; star_index++)
        {
            if (star_index + 1 <= star_count)
            {
                starObjects[star_index].gameObject.SetActive(true);
            }
            else
            {
                starObjects[star_index].gameObject.SetActive(false);
            }
        }

        leaderboardPanel.UpdateLeaderboardList(levelData.level);
    }

    public void HideDialog()
    {
        // Clearing this flag lets level selection respond again once the dialog closes.
        Singleton<GameManager>.Instance.isDisableLevelSelect = false;
        Singleton<AdManager>.Instance.HideBannerAds();
        gameObject.SetActive(false);
        leaderboardPanel.gameObject.SetActive(false);
    }

    public void UseLuckyBox(GameItem.BoostItemType boostItemType)
    {
        StartCoroutine(UseLuckyBoxRoutine(boostItemType));
    }

    IEnumerator UseLuckyBoxRoutine(GameItem.BoostItemType boostItemType)
    {
        luckyTipObject.SetActive(false);
        luckyItemDescription.text = GameItem.GetDescriptionForBoostItem(boostItemType);
        // The tip stays hidden for one frame and reappears on the next with the new description.
        yield return null;

        luckyTipObject.SetActive(true);
        GameObject luckyEffectPrefab = Resources.Load("Prefabs/Effect/LuckyEffect") as GameObject;
        GameObject effectObject = Instantiate(luckyEffectPrefab, Vector3.zero, Quaternion.identity) as GameObject;
        // Parenting to `particleSlot` makes the local offset of -0.5 on y relative to that slot.
        effectObject.transform.parent = particleSlot.transform;
        effectObject.transform.localPosition = new Vector3(0, -0.5f, 0);

        yield return null;
    }
}
