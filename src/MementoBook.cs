/*
 * Serializable snapshot of a Book's data, with the fields OwnedBooks copies in both directions.
 * Book's Cover texture, Discount and Commingsoon have no counterpart here, and image is never set
 * by OwnedBooks.
 */
using System;

[Serializable]
public class MementoBook
{
	public int id;
	public string name;
	public string Aname;
	public string description;
	public string Adescription;
	public string item_id;
	public int price;
	public string SpriteName;
	public string SceneName;
	public string image;
	public string synopsis;
	public string Asynopsis ;
	public int NumberOfPages;
	public string Age;
	public System.Collections.ArrayList authors ;
	public System.Collections.ArrayList Aauthors ;
	public bool Demo  = false;
	public bool Animated  = false;
	public bool HasSound  = false;
	public bool Interactive  = false;
	public bool Active  = false;
	public float progress = 0f;
	public string progressText = string.Empty;
	/// <summary>
	/// Saved by CreateMemento, but SubsumeMemento always restores it as false.
	/// </summary>
	public bool isdownloading = false;
}
