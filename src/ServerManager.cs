/*
 * Posts game data to one server endpoint as coroutines and hands the response text to a callback.
 * Every request is a form with a type field naming the operation and a data field holding JSON.
 * The Message operations build that JSON here with MiniJSON; the others take it ready-made from
 * the caller. On success the static error is cleared and the callback gets the body; on failure
 * error holds the WWW error and the callback gets an empty string, so callers check error to tell
 * a failure from an empty reply.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Facebook.MiniJSON;

public class ServerManager : Singleton<ServerManager>
{
    /// <summary>
    /// Every request in this class posts to this address.
    /// </summary>
    public string server_url = "http://games.example/PickFlowerGame/pickflower.php";

    /// <summary>
    /// Receives the response body, or an empty string when the request failed.
    /// </summary>
    public delegate void ServerManagerDelegate(string result);

    /// <summary>
    /// All requests share this field, so it reflects whichever request finished last, and
    /// concurrent requests overwrite each other's value.
    /// </summary>
    public static string error = string.Empty;

	// Use this for initialization
	void Start () {
        
	}
	
	// Update is called once per frame
	void Update () {
	}

    /// <summary>
    /// Sends jsonData with operation LoginRegister and waits for the reply before calling back. The
    /// callback must not be null, since it is invoked on both paths.
    /// </summary>
    public IEnumerator LoginRegister(string jsonData, ServerManagerDelegate callback)
    {	
		Util.Log("LoginRegister  ");
		
		WWWForm form = new WWWForm();
        form.AddField("type", "LoginRegister");
        form.AddField("data", jsonData);
		
		WWW www = new WWW(server_url, form);
        // Yielding the WWW suspends the coroutine until the request completes, whether it succeeds
        // or fails.
        yield return www;
		
		if (string.IsNullOrEmpty(www.error))
		{
             string result = www.text;
			 error = string.Empty;
			 Util.Log(result.ToString());
             callback(result);
		} else {
			error = www.error;
            callback(string.Empty);
			Util.Log(error.ToString());  
		}		        
	}

    /// <summary>
    /// Uses the same request and callback pattern as LoginRegister, with operation UpdateUserInfo.
    /// </summary>
    public IEnumerator UpdateUserInfo(string jsonData, ServerManagerDelegate callback)
    {
		Debug.Log("UpdateUserInfo  ");
		
		WWWForm form = new WWWForm();
		form.AddField("type", "UpdateUserInfo");
        form.AddField("data", jsonData);
		
		WWW www = new WWW(server_url, form);
		yield return www;
		
		 if (string.IsNullOrEmpty(www.error))
    	 {	
			 string result = www.text;
			 error = string.Empty;
			 Util.Log(result.ToString());
             callback(result);
		} else {
			error = www.error;
            callback(string.Empty);
			Util.Log(error.ToString());  
		}	 
    }
    
    /// <summary>
    /// Only logs the parsed fields. It expects the keys id, max_level, records, inven and achieve,
    /// the last three as List&lt;object&gt; of dictionaries as MiniJSON produces them. A missing
    /// key throws KeyNotFoundException, and a wrong type throws InvalidCastException.
    /// </summary>
    public void ParseUserInfo(Dictionary<string, object> userInfo)
    {
        Util.Log("id:" + userInfo["id"].ToString());

        string max_level = userInfo["max_level"].ToString();
        Util.Log("max_level:" + max_level);

        //records
        List<object> records = (List<object>)userInfo["records"];

        Util.Log("---------- Records: ------------");
        for (int i = 0; i < records.Count; ++i)
        {
            Dictionary<string, object> record = (Dictionary<string, object>)records[i];
            Util.Log("level:" + record["level"].ToString());
            Util.Log("score:" + record["score"].ToString());
            Util.Log("star:" + record["star"].ToString());
        }

        //invens
        List<object> inven = (List<object>)userInfo["inven"];

        Util.Log("---------- Inven: ------------");
        for (int i = 0; i < inven.Count; ++i)
        {
            Dictionary<string, object> item = (Dictionary<string, object>)inven[i];
            Util.Log("name:" + item["name"].ToString());
            Util.Log("count:" + item["count"].ToString());
        }

        //achievements
        List<object> achieve = (List<object>)userInfo["achieve"];

        Util.Log("---------- achieve: ------------");
        for (int i = 0; i < achieve.Count; ++i)
        {
            Dictionary<string, object> ach = (Dictionary<string, object>)achieve[i];
            // Achievement entries use the key achievement, which is logged here as name.
            Util.Log("name:" + ach["achievement"].ToString());
            Util.Log("status:" + ach["status"].ToString());
        }
    }


    /// <summary>
    /// The caller supplies the record JSON; only the operation name UpdateRecord differs from the
    /// other plain requests.
    /// </summary>
    public IEnumerator UpdateRecord(string jsonData, ServerManagerDelegate callback)
    {
        WWWForm form = new WWWForm();
        form.AddField("type", "UpdateRecord");
        form.AddField("data", jsonData);

        WWW www = new WWW(server_url, form);
        yield return www;

        if (string.IsNullOrEmpty(www.error))
        {
            string result = www.text;
            error = string.Empty;
            Util.Log(result.ToString());
            callback(result);
        }
        else
        {
            error = www.error;
            callback(string.Empty);
            Util.Log(error.ToString());
        }
    }


    /// <summary>
    /// The operation name sent for items is UpdateInven.
    /// </summary>
    public IEnumerator UpdateItem(string jsonData, ServerManagerDelegate callback)
    {
        WWWForm form = new WWWForm();
        form.AddField("type", "UpdateInven");
        form.AddField("data", jsonData);

        WWW www = new WWW(server_url, form);
        yield return www;

        if (string.IsNullOrEmpty(www.error))
        {
            string result = www.text;
            error = string.Empty;
            Util.Log(result.ToString());
            callback(result);
        }
        else
        {
            error = www.error;
            callback(string.Empty);
            Util.Log(error.ToString());
        }
    }

    /// <summary>
    /// Uses operation GetUserInfoList. The reply text is passed on unparsed, so decoding is left to
    /// the callback.
    /// </summary>
    public IEnumerator GetUserInfoList(string jsonData, ServerManagerDelegate callback)
    {
        WWWForm form = new WWWForm();
        form.AddField("type", "GetUserInfoList");
        form.AddField("data", jsonData);

        WWW www = new WWW(server_url, form);
        yield return www;

        if (string.IsNullOrEmpty(www.error))
        {
            string result = www.text;
            error = string.Empty;
            Util.Log(result.ToString());
            callback(result);
        }
        else
        {
            error = www.error;
            callback(string.Empty);
            Util.Log(error.ToString());
        }
    }

    /// <summary>
    /// Uses operation UpdateAllInfo, with the same success and failure handling as the other
    /// requests.
    /// </summary>
    public IEnumerator UpdateAllInfo(string jsonData, ServerManagerDelegate callback)
    {
		WWWForm form = new WWWForm();
        form.AddField("type", "UpdateAllInfo");
        form.AddField("data", jsonData);

        WWW www = new WWW(server_url, form);
        yield return www;

        if (string.IsNullOrEmpty(www.error))
        {
            string result = www.text;
            error = string.Empty;
            Util.Log(result.ToString());
            callback(result);
        }
        else
        {
            error = www.error;
            callback(string.Empty);
            Util.Log(error.ToString());
        }
    }

    /// <summary>
    /// Builds {type, from_id, to_id, count, text} and posts it under operation Message. Example:
    /// to_ids ["a", "b"] becomes to_id [{"id":"a"},{"id":"b"}], and an empty array gives an empty
    /// to_id list.
    /// </summary>
    public IEnumerator SendMessage(string type, string from_id, string[] to_ids, int count, string text, ServerManagerDelegate callback)
    {
        Dictionary<string, object> node = new Dictionary<string, object>();
        node.Add("type", type);
        node.Add("from_id", from_id);

        List<object> to_ids_objects = new List<object>();

        // A null to_ids throws here, before any request is made.
        foreach (string to_id in to_ids)
        {
            Dictionary<string, object> to_id_obj = new Dictionary<string, object>();
            to_id_obj.Add("id", to_id);
            to_ids_objects.Add(to_id_obj);
        }

        node.Add("to_id", to_ids_objects);
        node.Add("count", count);
        node.Add("text", text);

        // Json.Serialize turns the nested dictionaries and lists into the JSON string placed in
        // the data field.
        string jsonData = Json.Serialize(node);

        WWWForm form = new WWWForm();
        form.AddField("type", "Message");
        form.AddField("data", jsonData);

        WWW www = new WWW(server_url, form);
        yield return www;

        if (string.IsNullOrEmpty(www.error))
        {
            string result = www.text;
            error = string.Empty;
            Util.Log(result.ToString());
            callback(result);
        }
        else
        {
            error = www.error;
            callback(string.Empty);
            Util.Log(error.ToString());
        }

    }

    /// <summary>
    /// Asks the server about messages for my_id using subtype msg_check. Unlike the other calls,
    /// the success body is passed on without being logged.
    /// </summary>
    public IEnumerator MessageCheck(string my_id, ServerManagerDelegate callback)
    {
        Dictionary<string, object> node = new Dictionary<string, object>();
        node.Add("type", "msg_check");
        node.Add("id", my_id);

        string jsonData = Json.Serialize(node);

        WWWForm form = new WWWForm();
        form.AddField("type", "Message");
        form.AddField("data", jsonData);

        Util.Log(jsonData.ToString());

        WWW www = new WWW(server_url, form);
        yield return www;

        if (string.IsNullOrEmpty(www.error))
        {
            error = string.Empty;
            callback(www.text);
        }
        else
        {
            error = www.error;
            callback(string.Empty);
            Util.Log(error.ToString());
        }
    }


    /// <summary>
    /// Posts subtype msg_remove with my_id and message_id, and logs the request JSON before
    /// sending.
    /// </summary>
    public IEnumerator MessageRemove(string my_id, string message_id, ServerManagerDelegate callback)
    {
        Dictionary<string, object> node = new Dictionary<string, object>();
        node.Add("type", "msg_remove");
        node.Add("id", my_id);
        node.Add("msg_id", message_id);

        string jsonData = Json.Serialize(node);

        WWWForm form = new WWWForm();
        form.AddField("type", "Message");
        form.AddField("data", jsonData);

        Util.Log(jsonData.ToString());

        WWW www = new WWW(server_url, form);
        yield return www;

        if (string.IsNullOrEmpty(www.error))
        {
            string result = www.text;
            error = string.Empty;
            Util.Log(result.ToString());
            callback(result);
        }
        else
        {
            error = www.error;
            callback(string.Empty);
            Util.Log(error.ToString());
        }
    }
}
