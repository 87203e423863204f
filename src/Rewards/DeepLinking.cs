/*
 * Serializable shapes for a deep-link response: flags, offer settings and arrays of bonuses,
 * discounts and user properties, all defaulting to empty rather than null.
 */
using System;

namespace Rewards
{
	[Serializable]
	public class Bonus
	{
		public string sku = string.Empty;
		public int amount = 0;
		/// <summary>
		/// Write-only setter that parses the text into amount; TryParse leaves a at 0 on failure,
		/// so non-integer text stores 0.
		/// </summary>
		public string bonus { set {
				int a = 0;
				int.TryParse(value, out a);
				amount = a;
			}
		}
	}
	
	[Serializable]
	public class Discount
	{
		public string sku = string.Empty;
		public float percentage = 0f;
		/// <summary>
		/// Same pattern as Bonus.bonus: text that doesn't parse as a float stores a percentage of
		/// 0.
		/// </summary>
		public string discount { set {
				float a = 0f;
				float.TryParse(value, out a);
				percentage = a;
			}
		}
	}
	
	[Serializable]
	public class UserProperty
	{
		public string property = string.Empty;
		public string value = string.Empty;
	}
	
	[Serializable]
	public class DeepLinkingResponse
	{
		public bool itemgranted = false;
		public bool rategame = false;
		public bool fbsignin = false;
		public int specialOfferDuration = 0;

		public Bonus[] bonus = new Bonus[0];
		public Discount[] discount = new Discount[0];
		public string fbbonus = string.Empty;
		public string openstore = string.Empty;
		public string url = string.Empty;
		
		public UserProperty[] userprop = new UserProperty[0];
		public string eventTrigger = string.Empty;
		public string specialOfferSku = string.Empty;
	}
}
