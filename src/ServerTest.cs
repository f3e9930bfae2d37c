/*
 * Exercises ServerManager calls. Each test builds a fixed JSON payload with MiniJSON and runs the
 * request as a coroutine on this component, with a callback that logs or parses the reply. Start
 * runs only the login/register round trip, whose reply goes to ServerManager.ParseUserInfo. The
 * other test methods target the update, message, item, record and user-list requests with
 * hard-coded user ids.
 */
using UnityEngine;
using System.Collections.Generic;

using Facebook.MiniJSON;

public class ServerTest : MonoBehaviour
{
	// Use this for initialization
	void Start () {
		Login_Register_Test();
	}

	void UpdateUserInfoTest()
	{
		string jsonData = CreateLoginRegisterJsonData();
		
		// Sends the same payload as login/register, so both requests carry identical user data.
		StartCoroutine(Singleton<ServerManager>.Instance.UpdateUserInfo(jsonData, UpdateUserInfo_CallBack));
	}
	
	void UpdateUserInfo_CallBack(string str)
	{
		Debug.Log("call UpdateUserInfo_CallBack " + str);
	}
	
	void MessageRemoveTest()
	{
		string id = "3";
		
		StartCoroutine(Singleton<ServerManager>.Instance.MessageRemove("5", id, callback));
	}
	
	void MessageCheckTest()
	{
		StartCoroutine(Singleton<ServerManager>.Instance.MessageCheck("5", callback));
	}

	void HeartRequestTest()
	{
		string type = "heartrequest";
		string from_id = "1";
		string to_id = "5";
		int bonus_pack_level = 1;
		string message = "please send me one heart.";
	}
	void HeartSendTest()
	{
		string type = "heartsend";
		string from_id = "1";
		string to_id = "5";
		int bonus_pack_level = 1;
		string message = "i send you one heart.";
	}

	public void callback(string result)
	{
		Debug.Log(result);
	}
	
	void UpdateAllInfoTest()
	{
		// prepare to update additional parameters to server
		string jsonData = CreateLoginRegisterJsonData();
		
		StartCoroutine(Singleton<ServerManager>.Instance.UpdateAllInfo(jsonData, callback));
	}
		
	// friend list test
	void GetUserInfoTest()
	{
		List<object> jsonList = new List<object>();
		
		// Builds an array of ten objects, {"id": 0} through {"id": 9}; these ids are numbers,
		// unlike the string ids elsewhere.
		for (int i = 0; i < 10; i++)
		{
			Dictionary<string, object> id = new Dictionary<string, object>();
			
			id.Add("id", i);
			
			jsonList.Add(id);
		}
		
		// Serializes the list to a JSON array string, which becomes the body for GetUserInfoList.
		string jsonData = Json.Serialize(jsonList);
		
		StartCoroutine(Singleton<ServerManager>.Instance.GetUserInfoList(jsonData, FriendListCallBack));
	}
	
	void FriendListCallBack(string result)
	{
		// Expects the reply to be a JSON array of objects; each entry is handed to ParseUserInfo
		// in order.
		List<object> users = Json.Deserialize(result) as List<object>;
		
		for (int i = 0; i < users.Count; i++)
		{
			Dictionary<string, object> user = (Dictionary<string, object>)users[i];

			Singleton<ServerManager>.Instance.ParseUserInfo(user);
		}
	}		
		
	void UpdateItemTest()
	{
		Debug.Log("----------- UpdateRecordTest Start");
		
		string jsonData = CreateUpdateItemTestJsonData();

		StartCoroutine(Singleton<ServerManager>.Instance.UpdateItem(jsonData, callback));
		
		Debug.Log("----------- UpdateRecordTest End");
	}

	string CreateUpdateItemTestJsonData()
	{
		// Yields one user, "5", with a single inventory entry: name5 with count "1000".
		Dictionary<string, object> user = new Dictionary<string, object>();
		
		user.Add("id", "5");
		
		List<object> jsonItem = new List<object>();
			
		// add inventory data
		Dictionary<string, object> invenTest = new Dictionary<string, object>();
		invenTest.Add("name", "name5");
		invenTest.Add("count", "1000");
		
		jsonItem.Add(invenTest);

		user.Add("inven", jsonItem);
		
		// convert to JSON string
		return Json.Serialize(user);
	}
		
	void UpdateRecordTest()
	{
		Debug.Log("----------- UpdateRecordTest Start");
		
		string jsonData = CreateUpdateRecordTestJsonData();

		StartCoroutine(Singleton<ServerManager>.Instance.UpdateRecord(jsonData, callback));
		
		Debug.Log("----------- UpdateRecordTest End");
	}

	string CreateUpdateRecordTestJsonData()
	{
		Dictionary<string, object> user = new Dictionary<string, object>();
		
		user.Add("id", "5");
		
		List<object> jsonRecord = new List<object>();
			
		// add record data
		Dictionary<string, object> recordTest = new Dictionary<string, object>();
		recordTest.Add("level", "5");
		recordTest.Add("score", "1000");
		// star is added as a number, so it serializes as 3 while the other fields are strings.
		recordTest.Add("star", 3);
		
		jsonRecord.Add(recordTest);
		
		user.Add("records", jsonRecord);
		
		// convert to JSON string
		return Json.Serialize(user);
	}
	
	void Login_Register_Test()
	{
		Debug.Log("----------- Login_Register_Test Start");
		
		string jsonData = CreateLoginRegisterJsonData();
		
		StartCoroutine(Singleton<ServerManager>.Instance.LoginRegister(jsonData, Login_Register_Test_CallBack));
		
		Debug.Log("----------- Login_Register_Test End");
	}
	
	// login result from jsonData
	void Login_Register_Test_CallBack(string result)
	{
		// The server signals failure with the literal text "failed" instead of JSON, and a network
		// error with ServerManager.error and an empty result, so this check must come before parsing.
		if (result == "failed" || !string.IsNullOrEmpty(ServerManager.error))
		{
			Debug.Log("Failed");
			return;
		}
		
		// A successful reply is a JSON object describing the user, and it is passed whole to
		// ParseUserInfo.
		Dictionary<string, object> jsonMsg = Json.Deserialize(result) as Dictionary<string, object>;

		Singleton<ServerManager>.Instance.ParseUserInfo(jsonMsg);
	}

	/// <summary>
	/// Builds user "10" with max_level "100" and three arrays: records for levels 1 to 11, ten
	/// inventory items and ten achievements.
	/// </summary>
	string CreateLoginRegisterJsonData()
	{
		Dictionary<string, object> user = new Dictionary<string, object>();
		
		user.Add("id", "10");
		user.Add("email", "tester@mail.example");
		user.Add("max_level", "100");
		
		// add level data
		List<object> jsonLevel = new List<object>();
		
		for (int i = 1; i < 12; i++)
		{
			Dictionary<string, object> record = new Dictionary<string, object>();
			record.Add("level", i.ToString());
			// For level i, score and star are both i + 300 as strings; for example, level 1 gives
			// "301".
			record.Add("score", (i + 300).ToString());
			record.Add("star", (i + 300).ToString());
			
			jsonLevel.Add(record);
		}

		user.Add("records", jsonLevel);
		
		// add inventory data
		List<object> jsonInven = new List<object>();
		for (int i = 0; i < 10; i++)
		{
			Dictionary<string, object> invenItem = new Dictionary<string, object>();
			invenItem.Add("name", "name" + i.ToString());
			// Items run from name0 to name9, with counts "200" to "209".
			invenItem.Add("count", (200 + i).ToString());
			
			jsonInven.Add(invenItem);
		}
		user.Add("inven", jsonInven);
		
		// add achievements
		List<object> jsonAchieve = new List<object>();
		for (int i = 0; i < 10; i++)
		{
			Dictionary<string, object> achieveItem = new Dictionary<string, object>();
			// Achievement ids run from "10" to "19", each with status "1".
			achieveItem.Add("achievement", (i + 10).ToString());
			achieveItem.Add("status", "1");
			
			jsonAchieve.Add(achieveItem);
		}
		user.Add("achieve", jsonAchieve);

		// convert to JSON string
		string jsonData = Json.Serialize(user);
		
		// Logs the payload so the request body can be checked in the console.
		Debug.Log("jsonData: " + jsonData);
		
		return jsonData;	
	}
}
