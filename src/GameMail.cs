/*
 * A heart mail with sender, recipient, count and text, plus conversions between its type and the
 * strings heartrequest and heartsend.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameMail
{
	public enum MailType
	{
		request_heart,
		send_heart
	}
	
	public GameMail.MailType type;
	public string id;
	public string from;
	public string to;
	public int count;
	public string text;
	
	private static Dictionary<string, int> fv;
	
	public static string MailTypeToString(GameMail.MailType mail_type)
	{
		string result = string.Empty;
		switch (mail_type)
		{
		case GameMail.MailType.request_heart:
			result = "heartrequest";
			break;
		case GameMail.MailType.send_heart:
			result = "heartsend";
			break;
		}
		return result;
	}
	
	public static GameMail.MailType StringToMailType(string type_string)
	{
		// Null, unrecognised or differently cased strings all fall back to request_heart, so the
		// result never signals bad input.
		GameMail.MailType result = GameMail.MailType.request_heart;
		if (type_string != null)
		{
			if (type_string == "heartrequest")
			{
				result = GameMail.MailType.request_heart;
				return result;
			}
			if (type_string == "heartsend")
			{
				result = GameMail.MailType.send_heart;
				return result;
			}
		}
		return result;
	}
}
