using UnityEngine;

public class GameCenterManager : Singleton<GameCenterManager> {
	
	public bool _debug;

	public delegate void UserLoginDelegate (bool isSuccess);

	public UserLoginDelegate OnUserLogin;

	// Use this for initialization
	void Start () {	
	}
	
	// Update is called once per frame
	void Update () {
	}

	/// <summary>
	/// Always returns false in this class.
	/// </summary>
	public bool isLogin()
	{
		return false;
	}

	public void Login()
	{
	}

	/// <summary>
	/// Only logs the result, and only when _debug is set.
	/// </summary>
	public void HandleAuthenticated(bool success)
	{
		if(_debug){
			Debug.Log("HandleAuthenticate : success = " + success);
		}
	}
}
