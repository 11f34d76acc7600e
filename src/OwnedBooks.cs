/*
 * Keeps the list of owned books and converts it to and from OwnedBooksMemento, a serializable
 * form. CreateMemento copies each Book into a MementoBook in list order. SubsumeMemento rebuilds
 * the list from saved entries in the same order. A save then restore brings back every copied
 * field except the download flag.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using com.soomla.unity;

//Class that contains all owned books
public static class OwnedBooks
{
	
	public static List<com.soomla.unity.Book> ownedbooks = new List<com.soomla.unity.Book>();
	public static OwnedBooksMemento CreateMemento() 
	{
		// The capacity only presizes the memento's list; its entries come from the loop below.
		OwnedBooksMemento memento = new OwnedBooksMemento(OwnedBooks.ownedbooks.Capacity);
		foreach (com.soomla.unity.Book itm in ownedbooks) 
		{
			MementoBook mb = new MementoBook () ;
			
			mb.id=itm.id;
			mb.name=itm.name;
			mb.Aname=itm.Aname;
			mb.description=itm.description;
			mb.Adescription=itm.Adescription;
			mb.item_id=itm.item_id;
			mb.price=itm.price;
			mb.SpriteName=itm.SpriteName;
			mb.SceneName=itm.SceneName;
			mb.Age=itm.Age;
				mb.NumberOfPages=itm.NumberOfPages;
			mb.synopsis=itm.synopsis;
			mb.Asynopsis =itm.Asynopsis ;
			// Assigning the ArrayList references means the memento and the Book share the same
			// authors lists, not copies.
			mb.authors=itm.authors;
			mb.Aauthors =itm.Aauthors ;
			
			mb.Demo = itm.Demo;
			mb.Animated = itm.Animated;
			mb.HasSound = itm.HasSound;
			mb.Interactive = itm.Interactive;
			mb.Active = itm.Active;
			mb.progress = itm.progress;
			mb.progressText = itm.progressText;
			mb.isdownloading = itm.isdownloading;
			
			memento.owned.Add (mb);
		}
		
		return memento;
	}
	
	//Subsume memento
	public static void SubsumeMemento(List<MementoBook> memList)
	{
		
		// The clear runs before the loop, so the old books are dropped even when memList is empty.
		OwnedBooks.ownedbooks.Clear ();
		
		
		foreach (MementoBook itm in memList) 
		{
			com.soomla.unity.Book mb = new com.soomla.unity.Book(); 
			mb.id=itm.id;
			mb.name=itm.name;
			mb.Aname=itm.Aname;
			mb.description=itm.description;
			mb.Adescription=itm.Adescription;
			mb.item_id=itm.item_id;
			mb.price=itm.price;
			mb.SceneName=itm.SceneName;
			mb.SpriteName=itm.SpriteName;
			mb.Age=itm.Age;
			mb.NumberOfPages=itm.NumberOfPages;
			mb.synopsis=itm.synopsis;
			mb.Asynopsis =itm.Asynopsis ;
			mb.authors=itm.authors;
			mb.Aauthors =itm.Aauthors ;
			mb.Demo = itm.Demo;
			mb.Animated = itm.Animated;
			mb.HasSound = itm.HasSound;
			mb.Interactive = itm.Interactive;
			mb.Active = itm.Active;
			mb.progress = itm.progress;
			mb.progressText = itm.progressText;
			// A restored book never starts mid-download, whatever the saved flag held.
			mb.isdownloading = false;
			OwnedBooks.ownedbooks.Add (mb);
		}
	}
}

[Serializable]
public class OwnedBooksMemento
{
	public List<MementoBook> owned;
	/// <summary>
	/// owned is non-null after either constructor, so Add can be called at once.
	/// </summary>
	public OwnedBooksMemento()
	{
		owned = new List<MementoBook>();
	}
	public OwnedBooksMemento(int size)
	{
		owned = new List<MementoBook>(size);
	}
}
