/*
 * Holds one shared static dictionary of Book components keyed by string, for any code to read.
 */
using UnityEngine;
using com.soomla.unity;
using System.Collections.Generic;
using System.Xml.Serialization;

	public static class BooksBuffer
{
		[SerializeField]
		public static Dictionary<string,com.soomla.unity.Book> books = new Dictionary<string, com.soomla.unity.Book>();
}
