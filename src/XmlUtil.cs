/*
 * Reads and writes XML-serialized objects. The two loaders take XML from a file path or from a
 * Resources asset, re-encode it as UTF-8 bytes and deserialize it with XmlSerializer.
 * SaveDataToXml serializes the other way and writes the text to a file. The load and save methods
 * log any exception and return default(T) or false instead of throwing.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Text;
using UnityEngine;


public class XmlUtil<T> {
	
	
	public XmlUtil()
	{
	}
	
	// operatible character array codec 
	protected static string UTF8ByteArrayToString(Byte[] characters) 
	{ 
		UTF8Encoding encoding = new UTF8Encoding(); 
		return encoding.GetString(characters); 
	} 

	// convert string to UTF8 Array
	protected static Byte[] StringToUTF8ByteArray(String pXmlString) 
	{ 
		UTF8Encoding encoding = new UTF8Encoding(); 
		return encoding.GetBytes(pXmlString); 
	}

	// load data object T from xml file by asset path
	public static T LoadDataFromXml<T>(string assetPath)
	{
		// when run on windows
		try
		{
			StreamReader sr = File.OpenText(assetPath);
			string result = sr.ReadToEnd();
			sr.Close();
			
			// typeof(T) here is the method's own type parameter, which hides the class's T, so the
			// type read is the one named at the call.
			XmlSerializer serializer = new XmlSerializer(typeof(T));
			MemoryStream memoryStream = new MemoryStream(StringToUTF8ByteArray(result));
			XmlTextWriter xmlWriter = new XmlTextWriter(memoryStream, System.Text.Encoding.UTF8);
			return (T) serializer.Deserialize(memoryStream);
		}
		catch (Exception e)
		{
			Debug.Log(e.ToString());
		}
		
		return default(T);
	}
	
	// when run on device
	public static T LoadDataFromXmlAsset<T>(string assetPath)
	{
		try
		{
			// Resources.Load takes a path under a Resources folder with no extension; a missing
			// asset leaves textAsset null, and the exception that follows is caught, so default(T)
			// is returned.
			TextAsset textAsset = (TextAsset)Resources.Load(assetPath);
			string result = textAsset.text;
			
			XmlSerializer serializer = new XmlSerializer(typeof(T));
			MemoryStream memoryStream = new MemoryStream(StringToUTF8ByteArray(result));
			XmlTextWriter xmlWriter = new XmlTextWriter(memoryStream, System.Text.Encoding.UTF8);
			return (T) serializer.Deserialize(memoryStream);
		}
		catch (Exception e)
		{
			Debug.Log(e.ToString());
		}
		
		return default(T);
	}
	
	public bool SaveDataToXml(string assetPath, T data)
	{
		string resultXmlString = null;

		try
		{
			// serialize data to xml string.
			MemoryStream memoryStream = new MemoryStream();
			XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));
			XmlTextWriter xmlWriter = new XmlTextWriter(memoryStream, System.Text.Encoding.UTF8);
			
			xmlSerializer.Serialize(xmlWriter, data); 
			// Takes the bytes the writer produced and decodes them as UTF-8 text for the file.
			memoryStream = (MemoryStream) xmlWriter.BaseStream;
			resultXmlString = UTF8ByteArrayToString(memoryStream.ToArray());

			// write xml string to file
			StreamWriter streamWriter;
			FileInfo fileInfo = new FileInfo(assetPath);
			
			// CreateText creates the file or truncates an existing one, so both branches
			// overwrite.
			if (fileInfo.Exists == false)
			{
				streamWriter = fileInfo.CreateText();
			}
			else
			{
				streamWriter = fileInfo.CreateText();
			}

			streamWriter.Write(resultXmlString);
			streamWriter.Close();

			return true;
		}
		catch (Exception e)
		{
			Debug.Log(e.Message + "," + e.ToString());
		}
		
		return false;
	}

}
