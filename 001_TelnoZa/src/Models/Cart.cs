/*
 * Holds a shopping cart as read from JSON: its items, their total, the cashback data and a version
 * number. Each property goes through SetProperty, so bound views update when a part of the cart is
 * replaced.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace TelnoZa.Models
{
    public class Cart : BaseModel
    {
		List<CartItem> _items;
		double _totalPrice;
		Cashback _cashback;
		double _version;

		[JsonProperty(PropertyName = "items")]
		public List<CartItem> Items
		{
			set
			{
				SetProperty(ref _items, value);
			}
			get
			{
				return _items;
			}
		}

		[JsonProperty(PropertyName = "itemsTotal")]
		public double TotalPrice
		{
			set
			{
				SetProperty(ref _totalPrice, value);
			}
			get
			{
				return _totalPrice;
			}
		}

		/// <summary>
		/// No JsonProperty here, so Newtonsoft matches this by the property name itself.
		/// </summary>
		public Cashback Cashback { 
			set 
			{
				SetProperty(ref _cashback, value);
			}
			get 
			{
				return _cashback;
			}
		}

		[JsonProperty(PropertyName = "version")]
		public double Version
		{
			set
			{
				SetProperty(ref _version, value);
			}
			get
			{
				return _version;
			}
		}
	}
}
