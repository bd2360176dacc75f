// Part of the stand-in for the shop's back end (ShopApi): /_order (carts, checkout, delivery, orders, payments).
// Every change of a cart or its checkout raises its version; GET /carts/{id} and /checkouts/{id} show the same version.
using System;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Newtonsoft.Json.Linq;

namespace ShopApi;

public static class OrderEndpoints
{
    public static void Map(WebApplication app, ShopState s)
    {
        app.MapGet("/_order/carts", ShopApiServer.Handle(s, r => throw new ApiError(404, "Not Found")));
        app.MapPost("/_order/carts", ShopApiServer.Handle(s, r =>
        {
            var cart = new CartData { Id = ShopState.NewId(), UserId = r.User?.Id, Email = r.User?.Email };
            s.Carts.Add(cart);
            return Reply.Created(new JObject { ["@id"] = "/_order/carts/" + cart.Id, ["id"] = cart.Id, ["token"] = s.Token("cart", cart.Id) });
        }));
        app.MapGet("/_order/carts/{id}", ShopApiServer.Handle(s, r => Views.Cart(r, Cart(r, true))));
        app.MapPut("/_order/carts/{id}/customer", ShopApiServer.Handle(s, r =>
        {
            var cart = Cart(r, true);
            var user = r.NeedUser(ShopState.IdOf(r.Str("user")));
            cart.UserId = user.Id;
            cart.Email = r.Str("email") ?? user.Email;
            s.MergeUserCarts(cart);
            cart.Version++;
            return Views.Cart(r, cart);
        }));
        app.MapPut("/_order/carts/{id}/validate", ShopApiServer.Handle(s, r =>
        {
            var cart = Cart(r, true);
            CheckCart(r, cart);
            cart.Version++;
            return Views.Cart(r, cart);
        }));
        app.MapPut("/_order/carts/{id}/cashback", ShopApiServer.Handle(s, SpendCashback));
        app.MapPost("/_order/cart_items", ShopApiServer.Handle(s, AddItem));
        app.MapPut("/_order/cart_items/{id}", ShopApiServer.Handle(s, r =>
        {
            var cart = Cart(r, false);
            var item = Item(r, cart);
            var count = (int)(r.Dec("count") ?? r.Dec("quantity") ?? 0);
            if (count < 1) throw r.Fail(400, "Кількість має бути не менше 1.", "The quantity must be at least 1.");
            CheckStock(r, s.Variant(item.VariantId), count);
            item.Quantity = count;
            cart.Version++;
            return Line(r, cart, item);
        }));
        app.MapDelete("/_order/cart_items/{id}", ShopApiServer.Handle(s, r =>
        {
            var cart = Cart(r, false);
            cart.Items.Remove(Item(r, cart));
            cart.Version++;
            return new Reply { Status = 204 };
        }));
        app.MapGet("/_order/checkouts/{id}", ShopApiServer.Handle(s, GetCheckout));
        app.MapPut("/_order/checkouts/{id}", ShopApiServer.Handle(s, UpdateCheckout));
        app.MapPut("/_order/checkouts/{id}/confirm", ShopApiServer.Handle(s, Confirm));
        app.MapPost("/_order/checkouts/{id}/calculate_promo", ShopApiServer.Handle(s, CalculatePromo));
        app.MapGet("/_order/checkouts/{id}/shipping_methods", ShopApiServer.Handle(s, r =>
        {
            var items = s.Compute(Cart(r, true), null).Items;
            return Views.Hydra("/_order/shipping_methods", s.ShippingMethods.Select(m => Views.ShippingMethod(r, m, items)));
        }));
        app.MapPost("/_order/checkouts/{id}/calculate_shipping_cost", ShopApiServer.Handle(s, r =>
        {
            var cart = Cart(r, true);
            var method = Method(r, r.Str("shippingMethod"));
            var city = s.City(r.Str("cityWarehouse") ?? r.Str("city")) ?? throw r.Fail(400, "Оберіть місто.", "Choose a city.");
            var cost = s.ShippingCost(method, city, s.Compute(cart, null).Items) ?? throw NoDelivery(r, method, city);
            return new JObject { ["cost"] = (int)Math.Ceiling(cost), ["freeSum"] = method.FreeSum };
        }));
        app.MapGet("/_order/delivery_services/{id}/cities", ShopApiServer.Handle(s, r =>
        {
            var ds = s.DeliveryService(r.Route("id")) ?? throw new ApiError(404, "Not Found");
            var cities = s.Cities.Where(c => ds.Code == "courier" ? c.Courier : ds.Code == "shop_pickup" ? s.Shops.Any(x => x.City == c.Id) : c.Warehouses.Count > 0);
            return Views.Hydra("/_order/delivery_cities", cities.OrderBy(c => r.L(c.Name)).Select(c => City(r, c, "delivery_cities")));
        }));
        app.MapGet("/_order/delivery_services/{id}/shop_cities", ShopApiServer.Handle(s, r =>
        {
            _ = s.DeliveryService(r.Route("id")) ?? throw new ApiError(404, "Not Found");
            var cities = s.Cities.Where(c => s.Shops.Any(x => x.City == c.Id)).OrderBy(c => r.L(c.Name));
            return Views.Hydra("/_order/shop_cities", cities.Select(c => City(r, c, "shop_cities")));
        }));
        app.MapGet("/_order/shop_cities/{id}/shop_warehouses", ShopApiServer.Handle(s, ShopWarehouses));
        app.MapGet("/_order/shop_cities/{id}/shop_warehouse", ShopApiServer.Handle(s, ShopWarehouses));
        app.MapGet("/_order/delivery_cities/{id}/warehouses", ShopApiServer.Handle(s, r =>
        {
            var city = s.City(r.Route("id")) ?? throw new ApiError(404, "Not Found");
            return Views.Hydra("/_order/warehouses", city.Warehouses.OrderBy(w => w.Number).Select(w =>
                new JObject { ["@id"] = "/_order/warehouses/" + w.Id, ["id"] = w.Id, ["name"] = w.Name(r.Lang), ["number"] = w.Number }));
        }));
        app.MapPost("/_order/orders", ShopApiServer.Handle(s, r =>
        {
            var value = r.Str("cartToken") ?? r.Str("tokenValue");
            var order = s.Orders.FirstOrDefault(o => value != null && o.TokenValue == value) ?? throw new ApiError(404, "Not Found");
            return Reply.Created(new JObject { ["@id"] = "/_order/orders/" + order.Id, ["id"] = order.Id, ["tokenValue"] = order.TokenValue, ["token"] = s.Token("order", order.Id) });
        }));
        app.MapGet("/_order/orders/{id}", ShopApiServer.Handle(s, r => Views.Order(r, Allowed(r, s.Orders.FirstOrDefault(o => o.Id == r.Route("id"))))));
        app.MapGet("/_order/users/{id}/orders", ShopApiServer.Handle(s, r =>
        {
            var user = r.NeedUser(r.Route("id"));
            return Views.Hydra("/_order/orders", s.Orders.Where(o => o.UserId == user.Id).OrderByDescending(o => o.CreatedAt).Select(o => Views.Order(r, o)));
        }));
        app.MapPost("/_order/payments/{id}/capture", ShopApiServer.Handle(s, r =>
        {
            var order = Allowed(r, s.Orders.FirstOrDefault(o => o.PaymentId == r.Route("id")));
            if (s.PaymentMethod(order.PaymentMethodId)?.Gateway is null or "offline") throw r.Fail(400, "Це замовлення оплачується при отриманні.", "This order is paid on delivery.");
            if (order.Paid > 0) throw r.Fail(400, "Замовлення вже оплачено.", "The order is already paid.");
            order.Captured = true;
            return Views.Payment(r, order);
        }));
    }

    // The cart of the X-ORDER-TOKEN (404 for an unknown or spent one); a user's cart also needs that user's Bearer token.
    private static CartData Cart(Req r, bool fromPath, bool allowOrdered = false)
    {
        var claims = r.OrderToken;
        var id = (string)claims?["type"] == "cart" ? (string)claims["id"] : null;
        if (fromPath && id != null && id != r.Route("id")) throw r.Fail(403, "Токен кошика не відповідає цьому кошику.", "The cart token does not match this cart.");
        var cart = r.State.Carts.FirstOrDefault(c => c.Id == (id ?? r.Route("id")));
        if (cart == null || (id == null && cart.UserId == null)) throw new ApiError(404, "Not Found");
        if (cart.State == "ordered" && !allowOrdered) throw r.Fail(404, "Цей кошик уже оформлено як замовлення.", "This cart has already become an order.");
        if (cart.State == "abandoned") throw new ApiError(404, "Not Found");
        if (cart.UserId != null) r.NeedUser(cart.UserId);
        return cart;
    }

    private static CartItemData Item(Req r, CartData cart) =>
        cart.Items.FirstOrDefault(i => i.Id == r.Route("id")) ?? throw r.Fail(404, "Товар у кошику не знайдено.", "Cart item not found.");

    private static JToken Line(Req r, CartData cart, CartItemData item) => Views.Lines(r.State.Compute(cart, cart.Promo).Lines.Where(l => l.Id == item.Id)).First;

    private static ShippingMethodData Method(Req r, string iri) =>
        r.State.ShippingMethod(iri) ?? throw r.Fail(400, "Оберіть спосіб доставки.", "Choose a delivery method.");

    private static ApiError NoDelivery(Req r, ShippingMethodData m, CityData c) =>
        r.Fail(400, $"Доставка «{m.Name.Get("uk")}» у місто {c.Name.Get("uk")} недоступна.", $"\"{m.Name.Get("en")}\" does not deliver to {c.Name.Get("en")}.");

    private static void CheckStock(Req r, VariantData v, int quantity)
    {
        if (quantity <= v.Available) return;
        throw r.Fail(400, $"Недостатньо товару «{v.Product.Name.Get("uk")}» ({v.Size}): доступно {v.Available} шт.",
            $"Not enough of \"{v.Product.Name.Get("en")}\" ({v.Size}): {v.Available} available.");
    }

    private static void CheckCart(Req r, CartData cart)
    {
        if (cart.Items.Count == 0) throw r.Fail(400, "Кошик порожній.", "The cart is empty.");
        var problems = r.State.StockProblems(cart, r.Lang);
        if (problems.Count > 0) throw new ApiError(400, r.T("Недостатньо товару: ", "Not enough stock: ") + string.Join("; ", problems));
    }

    // {"count", "variant": raw id}; the quantity of the same variant adds up, within the stock.
    private static object AddItem(Req r)
    {
        var cart = Cart(r, false);
        var v = r.State.Variant(r.Str("variant")) ?? throw r.Fail(404, "Товар не знайдено.", "Product not found.");
        var count = (int)(r.Dec("count") ?? r.Dec("quantity") ?? 1);
        if (count < 1) throw r.Fail(400, "Кількість має бути не менше 1.", "The quantity must be at least 1.");
        var item = cart.Items.FirstOrDefault(i => i.VariantId == v.Id);
        CheckStock(r, v, (item?.Quantity ?? 0) + count);
        if (item == null) cart.Items.Add(item = new CartItemData { Id = ShopState.NewId(), VariantId = v.Id });
        item.Quantity += count;
        cart.Version++;
        return Reply.Created(Line(r, cart, item));
    }

    // {"amount"}: at most the limit (the user's balance, and half of the items); not together with a promo code.
    // Refusals name "amount", which the app looks for.
    private static object SpendCashback(Req r)
    {
        var cart = Cart(r, true);
        cart.UserId = r.NeedUser(cart.UserId).Id;
        var amount = ShopState.Money(r.Dec("amount") ?? 0);
        if (amount < 0) throw r.Fail(400, "amount: Сума кешбеку не може бути від'ємною.", "amount: The cashback amount cannot be negative.");
        if (amount > 0 && cart.Promo != null) throw r.Fail(400, "amount: Кешбек не можна поєднувати з промокодом.", "amount: Cashback cannot be combined with a promo code.");
        var limit = r.State.Compute(cart, cart.Promo).CashbackLimit;
        if (amount > limit) throw r.Fail(400, $"amount: Сума перевищує доступний ліміт кешбеку ({limit:0} ₴).", $"amount: The amount exceeds the cashback limit ({limit:0} UAH).");
        cart.CashbackUsed = amount;
        cart.Version++;
        return Views.Checkout(r, cart, cart.Promo);
    }

    // ?promo=<code> shows the checkout with that code applied, without keeping it (calculate_promo keeps it).
    private static object GetCheckout(Req r)
    {
        var cart = Cart(r, true, true);
        var code = r.Query.Get("promo");
        if (string.IsNullOrWhiteSpace(code)) return Views.Checkout(r, cart, cart.Promo);
        var promo = r.State.Promo(code) ?? throw r.Fail(400, "Промокод не знайдено або термін його дії минув.", "The promo code is unknown or has expired.");
        var checkout = Views.Checkout(r, cart, promo);
        if (checkout["promo"].Type == JTokenType.Null) checkout["promoMessage"] = PromoRefusal(r, promo);
        return checkout;
    }

    private static string PromoRefusal(Req r, PromoData promo) => promo.MinTotal > 0
        ? r.T($"Промокод діє для замовлень від {promo.MinTotal:0} ₴.", $"The code applies to orders from {promo.MinTotal:0} UAH.")
        : r.T("Промокод не діє для товарів у кошику.", "The code does not apply to the items in the cart.");

    // {"customer", "shippingAddress" {"city", "warehouse", "street", "house", "apartment"}, "customerNote", "paymentMethod", "shippingMethod"} (IRIs).
    private static object UpdateCheckout(Req r)
    {
        var s = r.State;
        var cart = Cart(r, true);
        var method = Method(r, r.Str("shippingMethod"));
        var payment = s.PaymentMethod(r.Str("paymentMethod"));
        if (payment == null || !method.PaymentMethods.Contains(payment.Id))
        {
            throw r.Fail(400, "Оберіть спосіб оплати, доступний для цієї доставки.", "Choose a payment method this delivery allows.");
        }
        var address = r.Obj("shippingAddress");
        var city = s.City(Req.Str(address, "city")) ?? throw r.Fail(400, "Оберіть місто.", "Choose a city.");
        if (s.ShippingCost(method, city, 0) == null) throw NoDelivery(r, method, city);
        var a = new AddressData
        {
            CityId = city.Id, Type = method.Type, WarehouseId = ShopState.IdOf(Req.Str(address, "warehouse")),
            Street = Req.Str(address, "street"), House = Req.Str(address, "house"), Apartment = Req.Str(address, "apartment")
        };
        if (method.Type == 1 && city.Warehouses.All(w => w.Id != a.WarehouseId)) throw r.Fail(400, "Оберіть відділення.", "Choose a branch.");
        if (method.Type == 2 && !s.Shops.Any(x => x.Id == a.WarehouseId && x.City == city.Id)) throw r.Fail(400, "Оберіть магазин.", "Choose a shop.");
        if (method.Type == 3 && (string.IsNullOrWhiteSpace(a.Street) || string.IsNullOrWhiteSpace(a.House)))
        {
            throw r.Fail(400, "Вкажіть вулицю та будинок.", "Enter the street and house.");
        }
        var customer = r.Obj("customer");
        var first = Req.Str(customer, "firstName")?.Trim() ?? string.Empty;
        var last = Req.Str(customer, "lastName")?.Trim() ?? string.Empty;
        if (first.Length < 2 || last.Length < 2) throw r.Fail(400, "Вкажіть ім'я та прізвище.", "Enter the first and last name.");
        var phone = UserEndpoints.CheckPhone(r, Req.Str(customer, "phoneNumber"));
        if (cart.UserId == null && r.User != null) cart.UserId = r.User.Id;
        cart.Customer = new JObject { ["firstName"] = first, ["lastName"] = last, ["phoneNumber"] = phone, ["email"] = Req.Str(customer, "email") ?? cart.Email };
        cart.Address = a;
        cart.ShippingMethodId = method.Id;
        cart.PaymentMethodId = payment.Id;
        cart.Note = r.Str("customerNote");
        cart.CheckoutState = "payment_selected";
        cart.Version++;
        return Views.Checkout(r, cart, cart.Promo);
    }

    // The checkout becomes an order with the cart's id (GET /_order/orders/{cartId}); the cart answers 404 from then on.
    private static object Confirm(Req r)
    {
        var s = r.State;
        var cart = Cart(r, true);
        CheckCart(r, cart);
        if (cart.CheckoutState != "payment_selected") throw r.Fail(400, "Вкажіть дані доставки та оплати.", "Enter the delivery and payment details.");
        var t = s.Compute(cart, cart.Promo);
        if (cart.Promo != null && !t.PromoApplies) throw new ApiError(400, PromoRefusal(r, cart.Promo));
        if (t.Cashback < cart.CashbackUsed) throw r.Fail(400, "amount: Сума перевищує доступний ліміт кешбеку.", "amount: The amount exceeds the cashback limit.");
        s.PlaceOrder(cart);
        return Views.Checkout(r, cart, cart.Promo);
    }

    // The Promo the app got from /_product/promos/promocode/{code} ({"PromoId", "PromoCode"}): "active" 1 keeps it on the checkout.
    private static object CalculatePromo(Req r)
    {
        var cart = Cart(r, true);
        var promo = r.State.Promo(r.Str("promoId")) ?? r.State.Promo(r.Str("promoCode")) ?? r.State.Promo(r.Str("code"));
        if (promo == null) return new JObject { ["active"] = 0, ["message"] = r.T("Промокод не знайдено або термін його дії минув.", "The promo code is unknown or has expired.") };
        var t = r.State.Compute(cart, promo);
        if (!t.PromoApplies) return new JObject { ["active"] = 0, ["promoId"] = promo.Id, ["message"] = PromoRefusal(r, promo) };
        cart.Promo = promo;
        cart.CashbackUsed = 0;
        cart.Version++;
        return new JObject { ["active"] = 1, ["promoId"] = promo.Id, ["promoCode"] = promo.Code, ["discount"] = t.Promo };
    }

    private static JObject City(Req r, CityData c, string kind) => new JObject { ["@id"] = "/_order/" + kind + "/" + c.Id, ["id"] = c.Id, ["name"] = r.L(c.Name) };

    private static object ShopWarehouses(Req r)
    {
        var city = r.State.City(r.Route("id")) ?? throw new ApiError(404, "Not Found");
        return Views.Hydra("/_order/shop_warehouses", r.State.Shops.Where(x => x.City == city.Id).Select((x, i) => new JObject
        {
            ["@id"] = "/_order/shop_warehouses/" + x.Id, ["id"] = x.Id, ["name"] = r.L(x.Name) + ", " + r.L(x.Address), ["number"] = i + 1
        }));
    }

    // An order is read by its owner's Bearer token or with any cart or order token this server signed.
    private static OrderData Allowed(Req r, OrderData order)
    {
        if (order == null) throw new ApiError(404, "Not Found");
        var type = (string)r.OrderToken?["type"];
        if ((order.UserId != null && r.User?.Id == order.UserId) || type == "cart" || type == "order") return order;
        throw r.Fail(r.User == null ? 401 : 403, "Доступ до замовлення заборонено.", "Access to the order is denied.");
    }
}
