// Part of the stand-in for the shop's back end (ShopApi): the LiqPay payment page. It shows every payment as unpaid
// unless a test has called ShopState.MarkPaymentPaid; no HTTP call can mark a payment paid.
using System;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using Microsoft.AspNetCore.Builder;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ShopApi;

public static class LiqPay
{
    public static string Signature(ShopState s, string data)
    {
        var key = s.Settings.LiqpayPrivateKey ?? string.Empty;
        return Convert.ToBase64String(SHA1.HashData(Encoding.UTF8.GetBytes(key + data + key)));
    }

    // capturedDetails of a payment: the page address, the address it returns to, and the signed data.
    public static JObject Details(Req r, OrderData o)
    {
        var returnUrl = r.Base + "/_liqpay/return/" + o.Id;
        var data = Convert.ToBase64String(Encoding.UTF8.GetBytes(new JObject
        {
            ["version"] = 3,
            ["public_key"] = r.State.Settings.LiqpayPublicKey,
            ["action"] = "pay",
            ["amount"] = o.Total,
            ["currency"] = "UAH",
            ["description"] = r.T("Оплата замовлення №", "Payment for order No. ") + o.Number,
            ["order_id"] = o.Number,
            ["result_url"] = returnUrl
        }.ToString(Formatting.None)));
        return new JObject
        {
            ["url"] = r.Base + "/_liqpay/checkout",
            ["returnUrl"] = returnUrl,
            ["fields"] = new JObject { ["data"] = data, ["signature"] = Signature(r.State, data) }
        };
    }

    public static void Map(WebApplication app, ShopState s)
    {
        app.MapGet("/_liqpay/checkout", ShopApiServer.Handle(s, Page));
    }

    private static object Page(Req r)
    {
        var data = (r.Query.Get("data") ?? string.Empty).Replace(' ', '+');
        var signature = (r.Query.Get("signature") ?? string.Empty).Replace(' ', '+');
        if (data.Length == 0 || signature != Signature(r.State, data))
        {
            return Reply.Html(Html("LiqPay", r.T("Невірні дані або підпис платежу.", "Invalid payment data or signature.")), 400);
        }
        var fields = JObject.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(data)));
        var order = r.State.Orders.FirstOrDefault(o => o.Number == (string)fields["order_id"]);
        if (order == null) return Reply.Html(Html("LiqPay", r.T("Замовлення не знайдено.", "Order not found.")), 404);
        var status = order.Paid > 0 ? r.T("Сплачено", "Paid") : r.T("Не сплачено", "Unpaid");
        var body = $"<p>{WebUtility.HtmlEncode((string)fields["description"])}</p><p>{Views.Price(order.Total)} UAH</p>"
            + $"<p id=\"status\" data-status=\"{(order.Paid > 0 ? "success" : "unpaid")}\">{status}</p>"
            + $"<p><a id=\"return\" href=\"{WebUtility.HtmlEncode((string)fields["result_url"])}\">{r.T("Повернутися до магазину", "Back to the shop")}</a></p>";
        return Reply.Html(Html("LiqPay", body, true));
    }

    private static string Html(string title, string body, bool raw = false)
    {
        return "<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>" + WebUtility.HtmlEncode(title) + "</title></head><body><h1>"
            + WebUtility.HtmlEncode(title) + "</h1>" + (raw ? body : "<p>" + WebUtility.HtmlEncode(body) + "</p>") + "</body></html>";
    }
}
