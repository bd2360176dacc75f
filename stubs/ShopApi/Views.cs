// Part of the stand-in for the shop's back end (ShopApi): the JSON shapes the app's models read (Hydra, with "@id" IRIs and raw ids).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace ShopApi;

public static class Views
{
    public static JObject Hydra(string iri, IEnumerable<JToken> members, int? total = null)
    {
        var list = new JArray(members);
        return new JObject
        {
            ["@context"] = "/contexts/" + iri.Split('/').Last(), ["@id"] = iri, ["@type"] = "hydra:Collection",
            ["hydra:member"] = list, ["hydra:totalItems"] = total ?? list.Count
        };
    }

    // One page ("page" from 1, "itemsPerPage") of a list; hydra:totalItems counts the whole list.
    public static JObject Paged<T>(Req r, string iri, IEnumerable<T> items, Func<T, JToken> view, int perPageDefault)
    {
        var all = items.ToList();
        var perPage = r.Query.Int("itemsPerPage", perPageDefault, 1, 200);
        var page = r.Query.Int("page", 1, 1, 100000);
        return Hydra(iri, all.Skip((page - 1) * perPage).Take(perPage).Select(view), all.Count);
    }

    public static string Price(decimal value) => value.ToString("0.00", CultureInfo.InvariantCulture);

    public static string ProductUrl(ProductData p) =>
        $"https://store.example/p{p.Code}-" + Regex.Replace(p.Name.Get("en").ToLowerInvariant(), "[^a-z0-9]+", "-").Trim('-');

    public static string ColorName(Req r, ProductData p) => r.State.Colors.TryGetValue(p.Color ?? string.Empty, out var c) ? c.Get(r.Lang) : p.Color;

    public static JObject Category(Req r, CategoryData c, int depth = 0)
    {
        var parent = r.State.Category(c.Parent);
        return new JObject
        {
            ["@id"] = "/_product/categories/" + c.Id, ["id"] = c.Id, ["name"] = r.L(c.Name), ["level"] = c.Level, ["position"] = c.Position,
            ["enabled"] = true, ["parent"] = parent == null || depth > 8 ? null : Category(r, parent, depth + 1),
            ["routeCode"] = c.Slug, ["slug"] = c.Slug, ["archetype"] = "catalog", ["icon"] = r.Url(c.Icon), ["content"] = r.L(c.Content),
            ["url"] = "https://store.example/c-" + c.Slug
        };
    }

    public static JObject Media(Req r, string image, string video = null)
    {
        var sources = new JArray();
        if (video != null) sources.Add(new JObject { ["isVideo"] = true, ["uri"] = r.Url(video), ["video_url"] = r.Url(video) });
        return new JObject
        {
            ["imageSource"] = r.Url(image), ["thumbnailSource"] = r.Url(image) + "?w=300", ["zoomX2"] = r.Url(image) + "?w=2000",
            ["isVideo"] = video != null, ["sources"] = sources
        };
    }

    // availabilityOptions has every size (each has a variant), with the count that can be ordered.
    public static JObject Product(Req r, ProductData p)
    {
        var options = new JObject();
        p.Variants.ForEach(v => options[v.Size] = v.Available);
        var sizes = p.Variants.Where(v => v.Available > 0).Select(v => v.Size).ToList();
        var media = new JArray(p.Images.Select(i => Media(r, i)));
        if (p.Video != null) media.Add(Media(r, p.Images.FirstOrDefault(), p.Video));
        var cashback = Math.Floor(p.Price * r.State.Settings.CashbackPercent / 100);
        return new JObject
        {
            ["@id"] = "/_product/products/" + p.Id, ["id"] = p.Id, ["code"] = p.Code, ["name"] = r.L(p.Name), ["description"] = r.L(p.Description),
            ["price"] = p.Price, ["originalPrice"] = p.OriginalPrice, ["fullPrice"] = p.OriginalPrice, ["priceReduced"] = p.OnSale,
            ["discount"] = p.DiscountPercent, ["available"] = p.Available, ["availabilityOptions"] = options,
            ["availableSizesList"] = new JArray(sizes), ["availableSizesString"] = string.Join(", ", sizes),
            ["colorCode"] = p.Color, ["colorName"] = ColorName(r, p), ["mainPic"] = Media(r, p.Images.FirstOrDefault()), ["media"] = media,
            ["saleLabel"] = p.OnSale ? new JObject { ["name"] = "-" + p.DiscountPercent + "%" } : null,
            ["promoLabel"] = p.Labels.Contains("novelty") ? r.T("Новинка", "New") : null,
            ["labels"] = new JArray(r.State.LabelIds(p).Select(id => "/_product/labels/" + id)),
            ["commentCount"] = r.State.Comments.Count(c => c.Product == p.Id && c.Parent == null && c.Enable),
            ["cashbackAmount"] = cashback, ["cashbackAmountLabel"] = r.T($"+{cashback:0} ₴ кешбеку", $"+{cashback:0} UAH cashback"),
            ["publicUrl"] = ProductUrl(p), ["categoryPath"] = "/_product/categories/" + p.Category, ["createdAt"] = p.CreatedAt
        };
    }

    // "product" is the embedded Product for the cart and order pages and a product's variants (the product page reads
    // Variant.Product for the description and the added-to-cart hint), else the product's IRI.
    public static JObject Variant(Req r, VariantData v, bool embedProduct)
    {
        var p = v.Product;
        JObject Option(string code, string name, string value) =>
            new JObject { ["attribute"] = new JObject { ["code"] = code, ["name"] = name }, ["value"] = value };
        return new JObject
        {
            ["@id"] = "/_product/variants/" + v.Id, ["id"] = v.Id, ["code"] = v.Code,
            ["options"] = new JArray(Option("size", r.T("Розмір", "Size"), v.Size), Option("color", r.T("Колір", "Colour"), ColorName(r, p))),
            ["price"] = p.Price, ["originalPrice"] = p.OriginalPrice, ["priceReduced"] = p.OnSale, ["available"] = v.Available > 0,
            ["onHand"] = v.OnHand, ["onHold"] = v.OnHold, ["availabilityInShops"] = new JArray(r.State.ShopIds(v)),
            ["product"] = embedProduct ? Product(r, p) : "/_product/products/" + p.Id
        };
    }

    public static JObject User(UserData u) => new JObject
    {
        ["@id"] = "/_user/users/" + u.Id, ["id"] = u.Id, ["id_user"] = u.Id, ["firstName"] = u.FirstName, ["lastName"] = u.LastName,
        ["phoneNumber"] = u.Phone, ["email"] = u.Email, ["accountNumber"] = u.AccountNumber, ["ImagePath"] = u.ImagePath
    };

    // "limit" comes before "used": the app's setter of Used is capped at Limit.
    public static JObject Cashback(string id, decimal limit, decimal used, decimal accrual, UserData u) => new JObject
    {
        ["id"] = id, ["limit"] = limit, ["used"] = used, ["accrualFunds"] = accrual,
        ["total"] = u == null ? 0 : u.CashbackAvailable + u.CashbackPending, ["available"] = u?.CashbackAvailable ?? 0, ["unavailable"] = u?.CashbackPending ?? 0
    };

    public static JObject UserCashback(UserData u) => Cashback(u.Id, u.CashbackAvailable, u.CashbackSpent, u.CashbackAccrued, u);

    // Cart and order items: "variant" is the raw variant id.
    public static JArray Lines(IEnumerable<OrderLine> lines) => new JArray(lines.Select(l => new JObject
    {
        ["@id"] = "/_order/cart_items/" + l.Id, ["id"] = l.Id, ["variant"] = l.VariantId, ["quantity"] = l.Quantity,
        ["unitPrice"] = l.UnitPrice, ["total"] = l.Total, ["cashbackUsed"] = l.CashbackUsed
    }));

    public static JObject Cart(Req r, CartData c)
    {
        var t = r.State.Compute(c, c.Promo);
        var user = r.State.FindUser(c.UserId);
        return new JObject
        {
            ["@id"] = "/_order/carts/" + c.Id, ["id"] = c.Id, ["items"] = Lines(t.Lines), ["itemsTotal"] = t.Items,
            ["cashback"] = Cashback(c.Id, t.CashbackLimit, t.Cashback, t.Accrual, user), ["version"] = c.Version,
            ["customer"] = user == null ? null : "/_user/users/" + user.Id
        };
    }

    public static JObject PaymentMethod(Req r, PaymentMethodData m) => new JObject
    {
        ["@id"] = "/_order/payment_methods/" + m.Id, ["id"] = m.Id, ["code"] = m.Code, ["gateway"] = m.Gateway,
        ["name"] = r.L(m.Name), ["nameAddition"] = r.L(m.NameAddition)
    };

    public static JObject ShippingMethod(Req r, ShippingMethodData m, decimal itemsTotal)
    {
        var ds = r.State.DeliveryService(m.DeliveryService);
        return new JObject
        {
            ["@id"] = "/_order/shipping_methods/" + m.Id, ["id"] = m.Id, ["code"] = m.Code, ["type"] = m.Type,
            ["name"] = r.L(m.Name), ["description"] = r.L(m.Description),
            ["deliveryService"] = ds == null ? null : new JObject { ["@id"] = "/_order/delivery_services/" + ds.Id, ["id"] = ds.Id, ["code"] = ds.Code, ["name"] = r.L(ds.Name) },
            ["paymentMethods"] = new JArray(m.PaymentMethods.Select(r.State.PaymentMethod).Where(x => x != null).Select(x => PaymentMethod(r, x))),
            ["cost"] = m.Cost, ["freeSum"] = m.FreeSum, ["showFreeSumInfo"] = m.FreeSum > 0 && itemsTotal < m.FreeSum
        };
    }

    public static JObject Address(Req r, AddressData a)
    {
        if (a == null) return null;
        var city = r.State.City(a.CityId);
        var warehouse = city?.Warehouses.FirstOrDefault(w => w.Id == a.WarehouseId);
        var shop = r.State.Shops.FirstOrDefault(s => s.Id == a.WarehouseId);
        var name = warehouse != null ? warehouse.Name(r.Lang) : shop != null ? r.L(shop.Name) + ", " + r.L(shop.Address)
            : string.Join(", ", new[] { a.Street, a.House, a.Apartment }.Where(x => !string.IsNullOrWhiteSpace(x)));
        return new JObject
        {
            ["city"] = city == null ? null : "/_order/delivery_cities/" + city.Id, ["cityName"] = city == null ? null : r.L(city.Name),
            ["warehouse"] = a.WarehouseId, ["warehouseName"] = name, ["type"] = a.Type, ["street"] = a.Street, ["house"] = a.House, ["apartment"] = a.Apartment
        };
    }

    // itemsTotalPromo is what the items cost after the promo discount and the cashback spent; delivery comes on top.
    public static JObject Checkout(Req r, CartData c, PromoData promo)
    {
        var s = r.State;
        var t = s.Compute(c, promo);
        var user = s.FindUser(c.UserId);
        var shipping = s.ShippingMethod(c.ShippingMethodId);
        var payment = s.PaymentMethod(c.PaymentMethodId);
        return new JObject
        {
            ["@id"] = "/_order/checkouts/" + c.Id, ["id"] = c.Id, ["state"] = c.CheckoutState, ["items"] = Lines(t.Lines),
            ["itemsTotal"] = t.Items, ["itemsTotalPromo"] = t.ItemsAfterDiscounts, ["promoDiscount"] = t.Promo, ["promo"] = t.PromoApplies ? promo.Code : null,
            ["shippingTotal"] = t.Shipping, ["adjastmentsTotal"] = t.Shipping - t.Promo - t.Cashback, ["total"] = t.Total,
            ["additionalInformation"] = c.Note, ["user"] = user != null ? User(user) : c.Customer, ["shippingAddress"] = Address(r, c.Address),
            ["shippingMethod"] = shipping == null ? null : ShippingMethod(r, shipping, t.Items),
            ["paymentMethod"] = payment == null ? null : PaymentMethod(r, payment),
            ["cashback"] = Cashback(c.Id, t.CashbackLimit, t.Cashback, t.Accrual, user), ["version"] = c.Version
        };
    }

    // "paid" is the amount paid: 0 until the payment is marked paid.
    public static JObject Payment(Req r, OrderData o)
    {
        var m = r.State.PaymentMethod(o.PaymentMethodId);
        return new JObject
        {
            ["@id"] = "/_order/payments/" + o.PaymentId, ["id"] = o.PaymentId, ["gateway"] = m?.Gateway ?? "offline",
            ["methodName"] = m == null ? null : r.L(m.Name), ["state"] = o.PaymentState, ["amount"] = o.Total, ["currencyCode"] = "UAH",
            ["paid"] = o.Paid, ["capturedDetails"] = o.Captured ? LiqPay.Details(r, o) : null
        };
    }

    public static JObject Order(Req r, OrderData o)
    {
        var user = r.State.FindUser(o.UserId);
        var shipping = r.State.ShippingMethod(o.ShippingMethodId);
        return new JObject
        {
            ["@id"] = "/_order/orders/" + o.Id, ["id"] = o.Id, ["number"] = o.Number, ["state"] = o.State, ["createdAt"] = o.CreatedAt,
            ["tokenValue"] = o.TokenValue, ["items"] = Lines(o.Items), ["itemsTotal"] = o.ItemsTotal, ["promo"] = o.PromoCode,
            ["promoDiscount"] = o.PromoDiscount, ["shippingTotal"] = o.ShippingCost, ["total"] = o.Total, ["customerNote"] = o.Note,
            ["customer"] = user != null ? User(user) : o.Customer, ["payment"] = Payment(r, o),
            ["shippingMethod"] = shipping == null ? null : ShippingMethod(r, shipping, o.ItemsTotal),
            ["shipment"] = new JObject { ["trackingNumber"] = o.TrackingNumber, ["details"] = new JObject { ["status"] = o.ShipmentStatus } },
            ["shippingAddress"] = Address(r, o.Address), ["cashback"] = Cashback(o.Id, o.CashbackUsed, o.CashbackUsed, o.Accrual, user)
        };
    }

    // Replies are nested in "items"; a comment waiting for moderation is shown to its author only.
    public static JObject Comment(Req r, CommentData c, bool withReplies = true)
    {
        var p = r.State.Product(c.Product);
        var user = r.User;
        var replies = withReplies ? r.State.Comments.Where(x => x.Parent == c.Id && (x.Enable || x.User == user?.Id)).OrderBy(x => x.CreatedAt) : null;
        return new JObject
        {
            ["@id"] = "/_common/comments/" + c.Id, ["id"] = c.Id, ["name"] = c.Name, ["content"] = c.Content, ["product"] = p?.Id ?? string.Empty,
            ["enable"] = c.Enable ? 1 : 0, ["parent"] = c.Parent ?? string.Empty, ["likes"] = c.Likes + c.LikedBy.Count,
            ["disabledLike"] = user != null && c.LikedBy.Contains(user.Id) ? 1 : 0, ["bought"] = c.Bought,
            ["images"] = new JArray(c.Images.Select(r.Url)), ["items"] = new JArray(replies?.Select(x => Comment(r, x, false)) ?? Enumerable.Empty<JObject>()),
            ["user"] = c.User, ["createdAt"] = c.CreatedAt, ["updatedAt"] = c.UpdatedAt == default ? c.CreatedAt : c.UpdatedAt,
            ["productNameUk"] = p?.Name.Get("uk"), ["productNameEn"] = p?.Name.Get("en"), ["productImage"] = p == null ? null : r.Url(p.Images.FirstOrDefault()),
            ["productPrice"] = p?.Price ?? 0, ["productOldPrice"] = p != null && p.OnSale ? p.OldPrice : 0, ["type"] = p != null ? 2 : 1
        };
    }

    public static JObject Banner(Req r, BannerData b) => new JObject
    {
        ["@id"] = "/_common/banners/" + b.Id, ["id"] = b.Id, ["link"] = b.Link, ["name"] = r.L(b.Name), ["conten"] = r.L(b.Content),
        ["mobile"] = r.Url(b.Image), ["tablet"] = r.Url(b.Image), ["app"] = r.Url(b.Image), ["desktop"] = r.Url(b.Image),
        ["theme"] = b.Theme, ["position"] = b.Position, ["type"] = b.Type, ["fast"] = b.Fast, ["enable"] = b.Enable
    };

    public static JObject Message(Req r, MessageData m) => new JObject
    {
        ["@id"] = "/_common/messages/" + m.Id, ["id"] = m.Id, ["type"] = m.Type, ["title"] = r.L(m.Title), ["content"] = r.L(m.Content),
        ["createdAt"] = m.CreatedAt, ["orderId"] = m.OrderId, ["orderToken"] = m.OrderToken
    };
}
