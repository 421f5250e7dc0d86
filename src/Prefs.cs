/*
 * Stores a value as XML under a PlayerPrefs string key, using an XmlSerializer built for the type
 * argument, so Load should ask for the type that Save wrote. An absent key gives defaultValue, and
 * each Save writes the whole store out at once.
 */
using System.IO;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// Keeps any serializable object as XML in a PlayerPrefs string.
/// </summary>
public static class Prefs
{
	public static T Load<T>(string key, T defaultValue)
	{
		if(!PlayerPrefs.HasKey(key))
			return defaultValue;

		using(StringReader reader = new StringReader(PlayerPrefs.GetString(key)))
			return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
	}

	public static void Save<T>(string key, T value)
	{
		using(StringWriter writer = new StringWriter())
		{
			new XmlSerializer(typeof(T)).Serialize(writer, value);
			PlayerPrefs.SetString(key, writer.ToString());
		}
		PlayerPrefs.Save();
	}

	public static void Delete(string key)
	{
		PlayerPrefs.DeleteKey(key);
	}
}
