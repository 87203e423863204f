/*
 * Serializable purchase request: the store item plus the discounts and bonuses sent with it.
 */
using System;

namespace Rewards
{
	[Serializable]
	public class PurchaseItemRequest {
		public StoreItemDefinition item;
		public Discount[] discounts = new Discount[0];
		public Bonus[] bonuses = new Bonus[0];
	}
}
