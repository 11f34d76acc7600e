/*
 * Plain data record for a discount: id, code text, book id, amount.
 */
using UnityEngine;

namespace com.soomla.unity {
    public class DiscountCode {
		
		public int id;
		public string Code;
		public int BookID ;
		public int Amount;
		
		public EntityKeyClass EntityKey;
	}
}
