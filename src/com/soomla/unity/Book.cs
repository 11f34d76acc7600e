/*
 * Unity component holding a book's store and display data, with plain and A-prefixed text variants
 * and download progress. Each frame it puts the Cover texture onto its renderer when one is set.
 */
using UnityEngine;
using System.Collections;
using ArabicSupport;

namespace com.soomla.unity
{
	public class Book : MonoBehaviour   {
		
		public int id;
		public string name;
		public string Aname;
		public string description;
		public string Adescription;
		public string item_id;
		public int price;
		public int Discount = 0;
		public string  SpriteName;
		public Texture2D Cover;
		public string SceneName;
		public int NumberOfPages = 0;
		public string Age ;
		public string synopsis;
		public string Asynopsis ;
		public System.Collections.ArrayList authors ;
		public System.Collections.ArrayList Aauthors ;
		public bool Demo  = false;
		public bool Animated  = false;
		public bool HasSound  = false;
		public bool Interactive  = false;
		public bool Active  = false;
		public bool Commingsoon = false;
		
		public float progress = 0f;
		public string progressText = string.Empty;
		public bool isdownloading = false;

		public string CoverUrl
		{
			// Joins a fixed address prefix, SpriteName and ".png"; a null SpriteName gives the
			// prefix plus the extension.
			get { return "http://covers.storyapp.example/Store/covers/" + SpriteName + ".png"; }
		}
		
		// Update is called once per frame
		void Update () {
			try{
				// Assigns only when the texture differs, so unchanged frames skip the write; any
				// exception is swallowed.
				if(Cover != null && renderer.material.mainTexture != Cover)
				{
					renderer.material.mainTexture = Cover;
				}
			}catch{}
		}
	}

}
