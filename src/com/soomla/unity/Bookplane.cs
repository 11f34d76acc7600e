/*
 * Unity component holding a private Book and handling mouse clicks with an empty body.
 */
using UnityEngine ;
using com.soomla.unity;

  
 namespace com.soomla.unity
{

	/// <summary>
	/// Book plane.
	/// </summary>
	class Bookplane   : MonoBehaviour{ 
		private Book book;

		void Start(){
		
		}

		void OnMouseDown() {
		if(book != null){

			}
		}
}
}
