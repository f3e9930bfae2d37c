/*
 * Shows the per-level friend leaderboard when FacebookManager reports a login, or a connect panel
 * otherwise. When the player is logged in, the rows are rebuilt in the order that
 * GameSetting.ConstructLeaderboardList returns. The player's own zero-based index is kept in
 * myRanking, which the First and Me buttons use to scroll the list with an iTween move.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LeaderboardPanelController : MonoBehaviour {
	int currentLevel;
	public UIGrid LeaderboardGrid;
	
	public GameObject LeaderboadListPanel;
	public GameObject FBConnectPanel;
	public GameObject ScrollPanelObject;
	public GameObject FBLeaderboardItem;
	
	/// <summary>
	/// -1 means the player's entry was not found; the value is reset on every update.
	/// </summary>
	int myRanking = -1;
	
	// Use this for initialization
	void Start ()
	{
		myRanking = -1;
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
	
	public void UpdateLeaderboardList(int level)
	{
		myRanking = -1;
		currentLevel = level;
		this.gameObject.SetActive(true);
		
		if(Singleton<FacebookManager>.Instance.IsLoggedIn())
		{
			FBConnectPanel.SetActive(false);
			LeaderboadListPanel.SetActive(true);
			
			StartCoroutine(ConstructLeaderboardList(level));
		}
		else
		{
			FBConnectPanel.SetActive(true);
			LeaderboadListPanel.SetActive(false);
		}
	}
	
	IEnumerator ConstructLeaderboardList(int level)
	{
		foreach(Transform leaderboardTrans in this.LeaderboardGrid.transform)
		{
			GameObject.DestroyObject(leaderboardTrans.gameObject);
		}
		
		List<LeaderboardEntry> leaderBoardList = GameSetting.ConstructLeaderboardList(level);
		
		foreach(LeaderboardEntry leaderboardEntry in leaderBoardList)
		{
			GameObject fbLeaderboardItemPrefab = Resources.Load<GameObject>("Prefabs/Dialogs/FBLeaderboardItem");
			GameObject fbLeaderboadItem = (GameObject)Instantiate(fbLeaderboardItemPrefab, Vector3.zero, Quaternion.identity);
			fbLeaderboadItem.transform.parent = this.LeaderboardGrid.transform;
			fbLeaderboadItem.transform.localPosition = Vector3.zero;
			fbLeaderboadItem.transform.localScale = Vector3.one;
			
			FBLeaderboadItemController leaderboardController = fbLeaderboadItem.GetComponent<FBLeaderboadItemController>();
			// IndexOf gives the entry's position, which is passed as the zero-based rank that the
			// row displays.
			leaderboardController.SetLeaderboardEntry(leaderBoardList.IndexOf(leaderboardEntry), leaderboardEntry);
			
			if(leaderboardEntry.isMe)
			{
				myRanking = leaderBoardList.IndexOf(leaderboardEntry);
			}
		}
		
		yield return null;
		
		LeaderboardGrid.Reposition();
		
		yield return null;
	}
	
	public void FirstButtonClicked()
	{
		StartCoroutine(ScrollToPos(0));
	}
	
	public void MeButtonClicked()
	{
		// Ranks 0 and 1, and -1 when the player is absent, stay at the start. Example: myRanking 5
		// gives realRanking 3, so the panel moves to x = -480, at 160 units per rank.
		if(myRanking < 2)
		{
			StartCoroutine(ScrollToPos(0));
		}
		else
		{
			int realRanking = myRanking - 2; // To show two friends at the front.
			StartCoroutine(ScrollToPos(-160 * realRanking));
		}
	}
	
	IEnumerator ScrollToPos(float xPos)
	{
		yield return null;
		// The move is local and lasts 0.5 s. UpdatePosition runs after the same wait, so the
		// scroll view picks up the final offset.
		iTween.MoveTo(this.ScrollPanelObject, iTween.Hash("x", xPos, "time", 0.5f, "isLocal", true));
		yield return new WaitForSeconds(0.5f);
		ScrollPanelObject.GetComponent<UIScrollView>().UpdatePosition();
		
	}
	
	//Facebook connect button
	public void LoginToFacebook()
	{
		if(Singleton<GameManager>.Instance.IsLoadingData) return;
		
		LevelSelectManager.Instance.OnFacebookConnect();		
	}
}
