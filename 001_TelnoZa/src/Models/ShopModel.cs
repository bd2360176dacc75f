/*
 * Shop data for the store list and map. MapModel wraps a shop in a Xamarin.Forms.Maps pin: the
 * label comes from Name, the address from Title and the position from the coordinates. The pin
 * keeps the shop so that code handling it can reach the shop.
 */
using System.Collections.Generic;
using Xamarin.Forms.Maps;

namespace TelnoZa.Models
{
    public class ShopModel
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Title { get; set; }

        public string City { get; set; }

        public bool IsCityVisible { get; set; }

        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public IEnumerable<string> PhoneNumbers { get; set; }

        public IEnumerable<string> NamedSchedule { get; set; }
    }

    public class ProductAvailability
    {
        public ShopModel Shop { get; set; }

        public string Sizes { get; set; }
    }

    public class MapModel : Pin
    {
        /// <summary>
        /// shop must not be null, since its properties are read at once.
        /// </summary>
        public MapModel(ShopModel shop)
        {
            Shop = shop;
            Label = shop.Name;
            Address = shop.Title;
            Position = new Position(shop.Latitude, shop.Longitude);
        }

        public ShopModel Shop { get; }
    }
}
