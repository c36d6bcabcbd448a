using UnityEngine;

using System;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using System.Xml;

/// <summary>
/// Encapsulates basic serialization functions to an XML format.  Can be used to serialize classes to and from XML.
/// </summary>
public class XMLSerializableHelper
{
	/// <summary>
	/// Overwrites persistentDataPath/&lt;filename&gt;.xml. A failed save closes the file and throws
	/// to the caller.
	/// </summary>
	public static void Write(object myObject, string filename)
	{
		StreamWriter sw = null;
		//Serialize and save to XML
		try
		{
				// ".xml" is appended, so filename is passed without an extension.
				string path = Application.persistentDataPath + "/" + filename + ".xml";
				//create the file
				sw = File.CreateText(path);
				
				//write to it
				sw.WriteLine(SerializeObject(myObject));
				
				//and close it
				sw.Close();
		}
		catch(System.Exception) { if(sw != null) sw.Close(); throw; }
	}
	
	/// <summary>
	/// "defaultCustomizations" is read from the bundled resource
	/// Customizations/defaultCustomizations. Any other name is read from persistentDataPath, and a
	/// missing file throws from File.OpenText.
	/// </summary>
	public static object Read(Type fileType, string filename)
	{
		string text;
		
		
		if(filename == "defaultCustomizations")
		{
			//if this file doesn't exist, the game will default to its own set of data values, which is probably
			//not what we want for a microtransaction game!
			TextAsset file = Resources.Load<TextAsset>("Customizations/defaultCustomizations");
			text = file.text;
		}
		else
		{
			//LoadXML
			string filepath = Application.persistentDataPath + "/" + filename + ".xml";
			
			//set up the reader
			StreamReader sr = File.OpenText(filepath);
			
			// read
			text = sr.ReadToEnd();
			
			//close
			sr.Close();
		}

			// return TheObject
		return DeserializeObject(fileType, text);    
	}
	
	/// <summary>
	/// Deserializes XML that is already held in a string.
	/// </summary>
	public static object Parse(Type fileType, string file)
	{
		return DeserializeObject(fileType, file);    
	}
	
	/// <summary>
	/// File.Delete does not throw when the file is absent.
	/// </summary>
	public static void Delete(string filename)
	{
		string filepath = Application.persistentDataPath + "/" + filename + ".xml";
				
		//delete
		File.Delete(filepath);
	}
	
	public static bool Exists(string filename)
	{
		string filepath = Application.persistentDataPath + "/" + filename + ".xml";
		return File.Exists(filepath);
	}
	
	// Deserialize an object from file
	public static object DeserializeObject(Type fileType, string pXmlizedString)
	{
		//generic serializer
	    XmlSerializer xs = new XmlSerializer(fileType);
		
		//set up the memory stream
	    MemoryStream memoryStream = new MemoryStream(StringToUTF8ByteArray(pXmlizedString));
		
		//set up a text writer
	    XmlTextWriter xmlTextWriter = new XmlTextWriter(memoryStream, Encoding.UTF8);
		
	    return xs.Deserialize(memoryStream);
	}
	
	// Serialize an object into an XML format
	public static string SerializeObject(object pObject)
	{
	    string XmlizedString = null;
		
	    MemoryStream memoryStream = new MemoryStream();
	    // The serializer uses the object's runtime type, so Read must be given that same type. A
	    // null object throws.
	    XmlSerializer xs = new XmlSerializer(pObject.GetType());
	    XmlTextWriter xmlTextWriter = new XmlTextWriter(memoryStream, Encoding.UTF8);
	    xs.Serialize(xmlTextWriter, pObject);
	    // ToArray returns every written byte regardless of the stream position.
	    memoryStream = (MemoryStream)xmlTextWriter.BaseStream;
	    // The UTF-8 writer emits a byte-order mark, which survives as a leading U+FEFF.
	    // Re-encoding it in DeserializeObject restores the same bytes, which the XML reader
	    // accepts.
	    XmlizedString = UTF8ByteArrayToString(memoryStream.ToArray());
	    
		return XmlizedString;
	}
	
	// help functions
	static byte[] StringToUTF8ByteArray(string pXmlString)
	{
		
		UTF8Encoding encoding = new UTF8Encoding();
		byte[] byteArray = encoding.GetBytes(pXmlString);
		return byteArray;
	}
	
	static string UTF8ByteArrayToString(byte[] characters)
	{
		
		UTF8Encoding encoding = new UTF8Encoding();
		string constructedString = encoding.GetString(characters);
		return (constructedString);
	}
}
