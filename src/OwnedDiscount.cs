/*
 * Saves and restores the owned discount codes as serializable mementos. Only BookID and Amount are
 * kept, so id, Code and EntityKey are lost on a round trip. SubsumeMemento replaces the whole list
 * in saved order.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;


[Serializable]
public class DiscountCodeMemento
{
	public int BookID;
	public int Amount;
}

//Class that contains all owned discounts
public static class OwnedDiscount
{
	
	public static List<com.soomla.unity.DiscountCode> owneddiscounts = new List<com.soomla.unity.DiscountCode>();
	public static OwnedDiscountMemento CreateMemento() 
	{
		OwnedDiscountMemento memento = new OwnedDiscountMemento(OwnedDiscount.owneddiscounts.Capacity);
		foreach (com.soomla.unity.DiscountCode itm in owneddiscounts) 
		{
			DiscountCodeMemento mb = new DiscountCodeMemento () ;
			
			mb.BookID=itm.BookID  ;
			mb.Amount=itm.Amount ;
			memento.owned.Add (mb);
		}
		
		return memento;
	}
	
	//Subsume memento
	public static void SubsumeMemento(List<DiscountCodeMemento> memList)
	{
		
		// Clearing first drops the old discounts even when memList is empty.
		OwnedDiscount.owneddiscounts.Clear ();
		
		
		foreach (DiscountCodeMemento itm in memList) 
		{
			com.soomla.unity.DiscountCode mb = new com.soomla.unity.DiscountCode () ;
			
			
			mb.BookID=itm.BookID;
			mb.Amount=itm.Amount;
			
			OwnedDiscount.owneddiscounts.Add (mb);
		}
	}
}

[Serializable]
public class OwnedDiscountMemento
{
	public List<DiscountCodeMemento> owned;
	/// <summary>
	/// owned is non-null after either constructor.
	/// </summary>
	public OwnedDiscountMemento()
	{
		owned = new List<DiscountCodeMemento>();
	}
	public OwnedDiscountMemento(int size)
	{
		owned = new List<DiscountCodeMemento>(size);
	}
}
