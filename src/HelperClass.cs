using UnityEngine;
using System.IO;
using System.Xml.Serialization;

/// <summary>
/// Saves and loads the owned books and discount codes as their mementos, in files under
/// persistentDataPath; the owned-books file's name is kept in PlayerPrefs "OwnedBooksFileName".
/// </summary>
public static class HelperClass
{
	static string DiscountFileName(string deviceId)
	{
		return "OwnedDiscount_" + deviceId + ".xml";
	}

	public static void SerializeOwnedBooks(string deviceId)
	{
		string FileName = PlayerPrefs.GetString("OwnedBooksFileName");
		if (FileName == string.Empty)
		{
			FileName = "OwnedBooks_" + deviceId + ".xml";
			PlayerPrefs.SetString("OwnedBooksFileName", FileName);
		}
		Save(Application.persistentDataPath + "/" + FileName, OwnedBooks.CreateMemento());
	}

	public static void SerializeDiscount(string deviceId)
	{
		Save(Application.persistentDataPath + "/" + DiscountFileName(deviceId), OwnedDiscount.CreateMemento());
	}

	// Replaces the in-memory lists with the saved ones; a missing file leaves its list as it is.
	public static void DeserializeOwnedBooks()
	{
		OwnedBooksMemento books = Load<OwnedBooksMemento>(Application.persistentDataPath + "/" + PlayerPrefs.GetString("OwnedBooksFileName"));
		if (books != null)
			OwnedBooks.SubsumeMemento(books.owned);
		OwnedDiscountMemento discounts = Load<OwnedDiscountMemento>(Application.persistentDataPath + "/" + DiscountFileName(SystemInfo.deviceUniqueIdentifier));
		if (discounts != null)
			OwnedDiscount.SubsumeMemento(discounts.owned);
	}

	static void Save<T>(string path, T memento)
	{
		using (FileStream fs = new FileStream(path, FileMode.Create))
			new XmlSerializer(typeof(T)).Serialize(fs, memento);
	}

	static T Load<T>(string path) where T : class
	{
		if (!File.Exists(path))
			return null;
		using (FileStream fs = new FileStream(path, FileMode.Open))
			return (T)new XmlSerializer(typeof(T)).Deserialize(fs);
	}
}
