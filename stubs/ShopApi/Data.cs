// Part of the stand-in for the shop's back end (ShopApi): the records kept in memory, read from seed.json or made at run time.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ShopApi;

// A text in both languages, {"uk": "...", "en": "..."}; Ukrainian is the fallback.
public sealed class Text : Dictionary<string, string>
{
    public Text()
    {
    }

    public Text(string uk, string en)
    {
        this["uk"] = uk;
        this["en"] = en;
    }

    public string Get(string lang) => TryGetValue(lang, out var s) && s != null ? s : TryGetValue("uk", out s) ? s : string.Empty;
}

public sealed class Settings
{
    public decimal CashbackPercent = 5, CashbackMaxShare = 0.5m;
    public string LiqpayPublicKey, LiqpayPrivateKey;
}

// Labels, delivery services and sorting items.
public sealed class NamedData
{
    public string Id, Code;
    public Text Name;
}

public sealed class CategoryData
{
    public string Id, Slug, Parent, Icon;
    public int Position;
    public Text Name, Content, Care;
    [JsonIgnore] public int Level = 1;
}

// Stock is {size: {place: count}}, a place being "web" (the online warehouse) or a shop's code.
public sealed class ProductData
{
    public string Id, Code, Category, Group, Color, SizeTable, Video;
    public Text Name, Description;
    public decimal Price, OldPrice;
    public DateTime CreatedAt;
    public List<string> Labels = new List<string>(), Images = new List<string>();
    public Dictionary<string, Dictionary<string, int>> Stock = new Dictionary<string, Dictionary<string, int>>();
    [JsonIgnore] public List<VariantData> Variants = new List<VariantData>();
    [JsonIgnore] public int Sold;

    public bool OnSale => OldPrice > Price;
    public bool Available => Variants.Any(v => v.Available > 0);
    public decimal OriginalPrice => OnSale ? OldPrice : Price;
    public int DiscountPercent => OnSale ? (int)Math.Round((1 - Price / OldPrice) * 100) : 0;
}

// On hold: reserved by orders not yet received.
public sealed class VariantData
{
    public string Id, Code, Size;
    public ProductData Product;
    public Dictionary<string, int> Stock;
    public int OnHold;

    public int OnHand => Stock.Values.Sum();
    public int Available => Math.Max(OnHand - OnHold, 0);
}

public sealed class ScheduleLine
{
    public Text Days;
    public string Hours;
}

public sealed class ShopData
{
    public string Id, Code, City;
    public Text Name, Address;
    public List<string> Phones = new List<string>();
    public List<ScheduleLine> Schedule = new List<ScheduleLine>();
    public double Lat, Lng;
}

public sealed class WarehouseData
{
    public string Id;
    public int Number;
    public Text Address;

    public string Name(string lang) => (lang == "en" ? "Branch No. " : "Відділення №") + Number + ": " + Address.Get(lang);
}

public sealed class CityData
{
    public string Id, Code;
    public Text Name;
    public int Zone = 1;
    public bool Courier;
    public List<WarehouseData> Warehouses = new List<WarehouseData>();
}

// Type: 1 delivery to a warehouse, 2 pickup in a shop, 3 courier.
public sealed class ShippingMethodData
{
    public string Id, Code, DeliveryService;
    public int Type;
    public Text Name, Description;
    public decimal Cost, FreeSum;
    public List<string> PaymentMethods = new List<string>();
}

public sealed class PaymentMethodData
{
    public string Id, Code, Gateway;
    public Text Name, NameAddition;
}

public sealed class PromoData
{
    public string Id, Code;
    public Text Name;
    public decimal Percent, Amount, MinTotal;
    public bool ExcludeSale;
    public DateTime ValidUntil;
}

public sealed class BannerData
{
    public string Id, Link, Image, Theme;
    public Text Name, Content;
    public int Type, Fast, Enable, Position;
}

public sealed class SizeTableData
{
    public string Id, Category;
    public Text Image;
}

// Cashback: Available can be spent, Pending waits for its orders to be received.
public sealed class UserData
{
    public string Id, Email, Password, FirstName, LastName, Phone, AccountNumber, ImagePath;
    public decimal CashbackAvailable, CashbackPending, CashbackAccrued, CashbackSpent;
    [JsonIgnore] public byte[] Salt, Hash;
}

// Type: 0 default, 1 reply, 2 order.
public sealed class MessageData
{
    public string Id, User, OrderId, OrderToken;
    public int Type;
    public Text Title, Content;
    public DateTime CreatedAt = DateTime.UtcNow;
}

public sealed class CommentData
{
    public string Id, Product, User, Name, Content, Parent;
    public int Likes, Bought;
    public bool Enable = true;
    public DateTime CreatedAt = DateTime.UtcNow, UpdatedAt;
    public List<string> Images = new List<string>();
    public List<CommentData> Replies;
    [JsonIgnore] public HashSet<string> LikedBy = new HashSet<string>();
}

public sealed class CartItemData
{
    public string Id, VariantId;
    public int Quantity;
}

public sealed class AddressData
{
    public string CityId, WarehouseId, Street, House, Apartment;
    public int Type;
}

// A cart and its checkout; it keeps its id when it becomes an order. Version rises on every change.
public sealed class CartData
{
    public string Id, UserId, Email, State = "cart", CheckoutState = "cart", ShippingMethodId, PaymentMethodId, Note;
    public int Version = 1;
    public List<CartItemData> Items = new List<CartItemData>();
    public decimal CashbackUsed;
    public PromoData Promo;
    public JObject Customer;
    public AddressData Address;
}

public sealed class OrderLine
{
    public string Id, VariantId;
    public int Quantity;
    public decimal UnitPrice, Total, CashbackUsed;
}

public sealed class OrderData
{
    public string Id, Number, TokenValue, UserId, State = "pending", PromoCode, ShippingMethodId, PaymentMethodId, Note;
    public string PaymentId, PaymentState = "new", TrackingNumber, ShipmentStatus = "unknown";
    public DateTime CreatedAt = DateTime.UtcNow;
    public List<OrderLine> Items = new List<OrderLine>();
    public decimal ItemsTotal, PromoDiscount, CashbackUsed, ShippingCost, Total, Accrual, Paid;
    public AddressData Address;
    public JObject Customer;
    public bool Captured, AccrualReleased;
}

public sealed class WishlistItemData
{
    public string Id, User, Product;
    public DateTime CreatedAt = DateTime.UtcNow;
}

public sealed class DeviceData
{
    public string Id, DeviceId, NotificationToken, ClientId;
    public int Type, AppVersion;
}

public sealed class Totals
{
    public decimal Items, Promo, Cashback, CashbackLimit, Shipping, Accrual;
    public bool PromoApplies;
    public List<OrderLine> Lines = new List<OrderLine>();

    public decimal ItemsAfterDiscounts => Items - Promo - Cashback;
    public decimal Total => ItemsAfterDiscounts + Shipping;
}
