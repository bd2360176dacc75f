// Part of the stand-in for the shop's back end (ShopApi): the state in memory, seeded from seed.json, and the shop's rules.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;

namespace ShopApi;

public sealed class ShopState
{
    public const string SaleLabelId = "8fad392b-4f69-4484-b4dd-efa0ae72e855";

    public readonly Jwt Jwt = new Jwt(RandomNumberGenerator.GetBytes(32));
    public Settings Settings;
    public JObject Config, Popup;
    public JArray CashbackPage;
    public Dictionary<string, Text> Colors;
    public Dictionary<string, VariantData> Variants = new Dictionary<string, VariantData>();
    public List<NamedData> Labels;
    public List<CategoryData> Categories;
    public List<ProductData> Products;
    public List<SizeTableData> SizeTables;
    public List<ShopData> Shops;
    public List<CityData> Cities;
    public List<NamedData> DeliveryServices;
    public List<ShippingMethodData> ShippingMethods;
    public List<PaymentMethodData> PaymentMethods;
    public List<PromoData> Promos;
    public List<NamedData> SortingItems;
    public List<BannerData> Banners;
    public List<UserData> Users;
    public List<MessageData> Messages;
    public List<CommentData> Comments = new List<CommentData>();
    public List<CartData> Carts = new List<CartData>();
    public List<OrderData> Orders = new List<OrderData>();
    public List<WishlistItemData> Wishlist = new List<WishlistItemData>();
    public List<DeviceData> Devices = new List<DeviceData>();
    public List<JObject> CallbackRequests = new List<JObject>(), OneClickOrders = new List<JObject>(), PasswordResetRequests = new List<JObject>();
    public Dictionary<string, byte[]> Uploads = new Dictionary<string, byte[]>();
    private int _nextOrderNumber = 100001;
    private long _nextAccount = 1;

    public static ShopState Load(string seedPath)
    {
        var seed = JObject.Parse(File.ReadAllText(seedPath, Encoding.UTF8));
        List<T> Read<T>(string name) => seed[name]?.ToObject<List<T>>() ?? new List<T>();
        var s = new ShopState
        {
            Settings = seed["settings"]?.ToObject<Settings>() ?? new Settings(), Config = (JObject)seed["config"] ?? new JObject(),
            Popup = seed["popup"] as JObject, CashbackPage = seed["cashbackPage"] as JArray ?? new JArray(),
            Colors = seed["colors"]?.ToObject<Dictionary<string, Text>>() ?? new Dictionary<string, Text>(),
            Labels = Read<NamedData>("labels"), Categories = Read<CategoryData>("categories"), Products = Read<ProductData>("products"),
            SizeTables = Read<SizeTableData>("sizeTables"), Shops = Read<ShopData>("shops"), Cities = Read<CityData>("cities"),
            DeliveryServices = Read<NamedData>("deliveryServices"), ShippingMethods = Read<ShippingMethodData>("shippingMethods"),
            PaymentMethods = Read<PaymentMethodData>("paymentMethods"), Promos = Read<PromoData>("promos"), SortingItems = Read<NamedData>("sortingItems"),
            Banners = Read<BannerData>("banners"), Users = Read<UserData>("users"), Messages = Read<MessageData>("messages")
        };
        foreach (var c in s.Categories)
        {
            c.Parent = s.Categories.FirstOrDefault(x => x.Slug == c.Parent || x.Id == c.Parent)?.Id;
            c.Icon ??= "/media/categories/" + c.Slug + ".svg";
        }
        foreach (var c in s.Categories)
        {
            for (var p = s.Category(c.Parent); p != null && c.Level < 10; p = s.Category(p.Parent)) c.Level++;
        }
        // A product without its own text shows its category's care text; its size table is that of its top category.
        foreach (var p in s.Products)
        {
            var category = s.Categories.FirstOrDefault(c => c.Slug == p.Category || c.Id == p.Category);
            var top = category;
            while (top?.Parent != null) top = s.Category(top.Parent);
            p.Category = category?.Id;
            p.Description ??= category?.Care;
            p.SizeTable ??= s.SizeTables.FirstOrDefault(t => t.Category == top?.Slug)?.Id;
            p.Images = p.Images.Select(i => i.StartsWith("/") ? i : "/media/products/" + i).ToList();
            p.Video = p.Video == null || p.Video.StartsWith("/") ? p.Video : "/media/products/" + p.Video;
            foreach (var size in p.Stock)
            {
                var v = new VariantData { Id = StableId(p.Id + "/" + size.Key), Code = p.Code + "-" + size.Key.Replace(" ", string.Empty), Size = size.Key, Product = p, Stock = size.Value };
                p.Variants.Add(v);
                s.Variants[v.Id] = v;
            }
        }
        foreach (var u in s.Users)
        {
            s.SetPassword(u, u.Password);
            u.Password = null;
            s._nextAccount++;
        }
        foreach (var c in Read<CommentData>("comments"))
        {
            s.Comments.Add(c);
            c.Replies?.ForEach(x => { x.Parent = c.Id; x.Product = c.Product; s.Comments.Add(x); });
            c.Replies = null;
        }
        foreach (var o in seed["orders"] ?? new JArray()) s.SeedOrder((JObject)o);
        return s;
    }

    public static string NewId() => Guid.NewGuid().ToString();

    public static string StableId(string text) => new Guid(MD5.HashData(Encoding.UTF8.GetBytes(text))).ToString();

    // "/_product/categories/<id>" or "<id>" as "<id>".
    public static string IdOf(string iriOrId)
    {
        if (string.IsNullOrWhiteSpace(iriOrId)) return null;
        var s = iriOrId.Split('?')[0].Trim().TrimEnd('/');
        return s.Substring(s.LastIndexOf('/') + 1);
    }

    public static decimal? ParseDecimal(string text) =>
        decimal.TryParse((text ?? string.Empty).Trim().Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out var d) ? d : (decimal?)null;

    public static decimal Money(decimal value) => Math.Round(value, 2, MidpointRounding.AwayFromZero);

    public static string Digits(string text) => new string((text ?? string.Empty).Where(char.IsDigit).ToArray());

    public UserData FindUser(string id) => Users.FirstOrDefault(u => u.Id == id);

    public CategoryData Category(string iri) => Categories.FirstOrDefault(c => c.Id == IdOf(iri));

    public ProductData Product(string iri) => Products.FirstOrDefault(p => p.Id == IdOf(iri));

    public VariantData Variant(string iri) => IdOf(iri) is string id && Variants.TryGetValue(id, out var v) ? v : null;

    public CityData City(string iri) => Cities.FirstOrDefault(c => c.Id == IdOf(iri));

    public ShippingMethodData ShippingMethod(string iri) => ShippingMethods.FirstOrDefault(m => m.Id == IdOf(iri) || m.Code == IdOf(iri));

    public PaymentMethodData PaymentMethod(string iri) => PaymentMethods.FirstOrDefault(m => m.Id == IdOf(iri) || m.Code == IdOf(iri));

    public NamedData DeliveryService(string iri) => DeliveryServices.FirstOrDefault(d => d.Id == IdOf(iri));

    // A promo code by id or code (any case), while it is valid.
    public PromoData Promo(string idOrCode)
    {
        var key = (idOrCode ?? string.Empty).Trim();
        return Promos.FirstOrDefault(p => key.Length > 0 && (p.Id == key || string.Equals(p.Code, key, StringComparison.OrdinalIgnoreCase)) && p.ValidUntil > DateTime.UtcNow);
    }

    // The ids of a category and all categories under it.
    public HashSet<string> Subtree(CategoryData root)
    {
        var ids = new HashSet<string> { root.Id };
        int count;
        do
        {
            count = ids.Count;
            ids.UnionWith(Categories.Where(c => c.Parent != null && ids.Contains(c.Parent)).Select(c => c.Id).ToList());
        }
        while (ids.Count > count);
        return ids;
    }

    // The sale label belongs to every discounted product; the others come from the seed.
    public IEnumerable<string> LabelIds(ProductData p)
    {
        var ids = p.Labels.Select(code => Labels.FirstOrDefault(l => l.Code == code || l.Id == code)?.Id).Where(id => id != null && id != SaleLabelId);
        return p.OnSale ? ids.Prepend(SaleLabelId) : ids;
    }

    public List<string> ShopIds(VariantData v) => Shops.Where(sh => v.Stock.TryGetValue(sh.Code, out var n) && n > 0).Select(sh => sh.Id).ToList();

    public void SetPassword(UserData user, string password)
    {
        user.Salt = RandomNumberGenerator.GetBytes(16);
        user.Hash = HashPassword(password, user.Salt);
    }

    public static bool CheckPassword(UserData user, string password) =>
        password != null && user.Hash != null && CryptographicOperations.FixedTimeEquals(user.Hash, HashPassword(password, user.Salt));

    private static byte[] HashPassword(string password, byte[] salt) => Rfc2898DeriveBytes.Pbkdf2(password ?? string.Empty, salt, 10000, HashAlgorithmName.SHA256, 32);

    // A 13-digit client card number with an EAN-13 check digit.
    public string NextAccountNumber()
    {
        var body = "29" + (_nextAccount++).ToString("D10");
        var sum = body.Select((ch, i) => (ch - '0') * (i % 2 == 0 ? 1 : 3)).Sum();
        return body + (10 - sum % 10) % 10;
    }

    // Tokens of type "user", "cart" or "order"; the app reads the id from "id".
    public string Token(string type, string id, string email = null)
    {
        var claims = new JObject { ["type"] = type, ["id"] = id, ["uuid"] = id, [type + "_id"] = id, ["sub"] = id, ["iat"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds() };
        if (email != null)
        {
            claims["username"] = email;
            claims["roles"] = new JArray("ROLE_USER");
        }
        return Jwt.Create(claims);
    }

    public void AddMessage(string userId, int type, Text title, Text content, OrderData order = null)
    {
        if (userId != null) Messages.Add(new MessageData { Id = NewId(), User = userId, Type = type, Title = title, Content = content, OrderId = order?.Id, OrderToken = order?.TokenValue });
    }

    // The sums of a cart: promo discount (on eligible items, from its minimum total), cashback spent (at most the user's
    // balance and a share of the items), cashback to accrue, and delivery to the chosen city.
    public Totals Compute(CartData cart, PromoData promo)
    {
        var t = new Totals();
        foreach (var item in cart.Items)
        {
            var unit = Variant(item.VariantId)?.Product.Price ?? 0;
            t.Lines.Add(new OrderLine { Id = item.Id, VariantId = item.VariantId, Quantity = item.Quantity, UnitPrice = unit, Total = unit * item.Quantity });
        }
        t.Items = t.Lines.Sum(l => l.Total);
        if (promo != null)
        {
            var eligible = t.Lines.Where(l => !(promo.ExcludeSale && Variant(l.VariantId)?.Product.OnSale == true)).Sum(l => l.Total);
            t.PromoApplies = eligible > 0 && t.Items >= promo.MinTotal;
            if (t.PromoApplies) t.Promo = Money(promo.Percent > 0 ? eligible * promo.Percent / 100 : Math.Min(promo.Amount, eligible));
        }
        var user = FindUser(cart.UserId);
        if (user != null)
        {
            t.CashbackLimit = Math.Floor(Math.Min(user.CashbackAvailable, (t.Items - t.Promo) * Settings.CashbackMaxShare));
            t.Cashback = Math.Min(cart.CashbackUsed, t.CashbackLimit);
            t.Accrual = Money(t.ItemsAfterDiscounts * Settings.CashbackPercent / 100);
        }
        var left = t.Cashback;
        foreach (var line in t.Lines)
        {
            line.CashbackUsed = line == t.Lines.Last() ? left : t.Items == 0 ? 0 : Money(t.Cashback * line.Total / t.Items);
            left -= line.CashbackUsed;
        }
        var method = ShippingMethod(cart.ShippingMethodId);
        var city = City(cart.Address?.CityId);
        if (method != null && city != null) t.Shipping = ShippingCost(method, city, t.Items) ?? 0;
        return t;
    }

    // The cost of a delivery method to a city, or null where it does not deliver; free from the method's free sum.
    public decimal? ShippingCost(ShippingMethodData method, CityData city, decimal itemsTotal)
    {
        var reachable = method.Type == 1 ? city.Warehouses.Count > 0 : method.Type == 2 ? Shops.Any(s => s.City == city.Id) : city.Courier;
        if (!reachable) return null;
        if (method.Cost == 0 || (method.FreeSum > 0 && itemsTotal >= method.FreeSum)) return 0;
        return method.Cost + (city.Zone - 1) * 15;
    }

    // Items whose quantity the stock does not cover, as "name (size): n".
    public List<string> StockProblems(CartData cart, string lang) => cart.Items
        .Select(i => new { i, v = Variant(i.VariantId) })
        .Where(x => x.v == null || x.v.Available < x.i.Quantity)
        .Select(x => x.v == null ? x.i.VariantId : $"{x.v.Product.Name.Get(lang)} ({x.v.Size}): {x.v.Available}")
        .ToList();

    // Moves the items of the user's other open carts into this one, so the user's cart comes back after sign-in.
    public void MergeUserCarts(CartData cart)
    {
        foreach (var other in Carts.Where(c => c != cart && c.UserId == cart.UserId && c.State == "cart").ToList())
        {
            foreach (var item in other.Items)
            {
                var same = cart.Items.FirstOrDefault(i => i.VariantId == item.VariantId);
                if (same != null) same.Quantity += item.Quantity;
                else cart.Items.Add(new CartItemData { Id = NewId(), VariantId = item.VariantId, Quantity = item.Quantity });
            }
            other.State = "abandoned";
            other.Version++;
        }
    }

    // A confirmed checkout becomes an order with the cart's id: stock is reserved, cashback spent and accrued (pending).
    public OrderData PlaceOrder(CartData cart)
    {
        var t = Compute(cart, cart.Promo);
        var order = new OrderData
        {
            Id = cart.Id, Number = (_nextOrderNumber++).ToString(CultureInfo.InvariantCulture), TokenValue = Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant(),
            UserId = cart.UserId, PromoCode = t.Promo > 0 ? cart.Promo?.Code : null, ShippingMethodId = cart.ShippingMethodId, PaymentMethodId = cart.PaymentMethodId,
            Note = cart.Note, PaymentId = NewId(), Items = t.Lines, ItemsTotal = t.Items, PromoDiscount = t.Promo, CashbackUsed = t.Cashback,
            ShippingCost = t.Shipping, Total = t.Total, Accrual = t.Accrual, Address = cart.Address, Customer = cart.Customer
        };
        Orders.Add(order);
        foreach (var line in order.Items)
        {
            var v = Variant(line.VariantId);
            v.OnHold += line.Quantity;
            v.Product.Sold += line.Quantity;
        }
        var user = FindUser(order.UserId);
        if (user != null)
        {
            user.CashbackAvailable -= order.CashbackUsed;
            user.CashbackSpent += order.CashbackUsed;
            user.CashbackPending += order.Accrual;
            user.CashbackAccrued += order.Accrual;
        }
        cart.State = "ordered";
        cart.CheckoutState = "completed";
        cart.Version++;
        var total = Views.Price(order.Total);
        AddMessage(order.UserId, 2, new Text($"Замовлення №{order.Number} прийнято", $"Order No. {order.Number} received"),
            new Text($"Дякуємо! Сума замовлення {total} ₴. Ми повідомимо, коли його буде відправлено.", $"Thank you! The order total is {total} UAH. We will let you know when it ships."), order);
        return order;
    }

    // For tests: the payment (by payment id, order id or number) is marked paid, as LiqPay's callback would do.
    public bool MarkPaymentPaid(string paymentOrOrderId)
    {
        lock (this)
        {
            var order = Orders.FirstOrDefault(o => o.PaymentId == paymentOrOrderId || o.Id == paymentOrOrderId || o.Number == paymentOrOrderId);
            if (order == null || order.Paid > 0) return false;
            order.Paid = order.Total;
            order.PaymentState = "completed";
            if (order.State == "pending") order.State = "confirmed";
            AddMessage(order.UserId, 2, new Text($"Оплату замовлення №{order.Number} отримано", $"Payment for order No. {order.Number} received"),
                new Text("Замовлення оплачено і передано на комплектування.", "The order is paid and is being packed."), order);
            return true;
        }
    }

    // For tests: the order is received; its stock leaves the shop and its cashback becomes available.
    public bool CompleteOrder(string orderId)
    {
        lock (this)
        {
            var order = Orders.FirstOrDefault(o => o.Id == orderId || o.Number == orderId);
            if (order == null || order.State == "completed") return false;
            order.State = "completed";
            order.ShipmentStatus = "received";
            order.PaymentState = "completed";
            order.Paid = order.Total;
            foreach (var line in order.Items)
            {
                var v = Variant(line.VariantId);
                v.OnHold = Math.Max(0, v.OnHold - line.Quantity);
                var left = line.Quantity;
                foreach (var place in v.Stock.Keys.OrderBy(k => k == "web" ? 0 : 1).ToList())
                {
                    var take = Math.Min(left, v.Stock[place]);
                    v.Stock[place] -= take;
                    left -= take;
                }
            }
            var user = FindUser(order.UserId);
            if (user != null && !order.AccrualReleased)
            {
                order.AccrualReleased = true;
                user.CashbackPending -= order.Accrual;
                user.CashbackAvailable += order.Accrual;
            }
            return true;
        }
    }

    // For tests: a comment waiting for moderation is published.
    public bool ApproveComment(string commentId)
    {
        lock (this)
        {
            var c = Comments.FirstOrDefault(x => x.Id == commentId);
            if (c != null) c.Enable = true;
            return c != null;
        }
    }

    private void SeedOrder(JObject o)
    {
        var user = FindUser((string)o["user"]);
        var cart = new CartData
        {
            Id = (string)o["id"] ?? NewId(), UserId = user?.Id, ShippingMethodId = (string)o["shippingMethod"], PaymentMethodId = (string)o["paymentMethod"],
            Customer = new JObject { ["firstName"] = user?.FirstName, ["lastName"] = user?.LastName, ["phoneNumber"] = user?.Phone, ["email"] = user?.Email },
            Address = new AddressData { CityId = (string)o["city"], WarehouseId = (string)o["warehouse"], Type = ShippingMethod((string)o["shippingMethod"])?.Type ?? 1 }
        };
        foreach (var item in o["items"] ?? new JArray())
        {
            var p = Products.First(x => x.Code == (string)item["product"]);
            cart.Items.Add(new CartItemData { Id = NewId(), VariantId = p.Variants.First(v => v.Size == (string)item["size"]).Id, Quantity = (int)item["quantity"] });
        }
        Carts.Add(cart);
        var order = PlaceOrder(cart);
        order.CreatedAt = (DateTime?)o["createdAt"] ?? order.CreatedAt;
        order.TrackingNumber = (string)o["trackingNumber"];
        Messages.Last().CreatedAt = order.CreatedAt;
        if ((string)o["state"] == "completed") CompleteOrder(order.Id);
    }
}
