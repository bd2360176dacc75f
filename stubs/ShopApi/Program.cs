// Part of the stand-in for the shop's back end (ShopApi): a small working replacement of the shop's Hydra (API Platform)
// back end, state in memory, seeded from seed.json, following the project's specification of the app's calls (api-endpoints.md).
//
// Start: dotnet run --project stubs/ShopApi --urls http://127.0.0.1:5080   (optionally --seed <file>)
//
// Demo user: demo@shop.example / demo12345 (Олена Коваленко, phone 380671112233, client card 2900000000017): 350 UAH of
// cashback plus that of its received order No. 100001, messages, a comment. Other users come from sign-up (POST /_user/users).
//
// In-process, for tests:
//     var app = ShopApiServer.Create("http://127.0.0.1:0");      // a free port; Create(url, seedPath) for another seed
//     await app.StartAsync();
//     string baseUrl = ShopApiServer.Address(app);                // the bound address, e.g. http://127.0.0.1:40123
//     ShopState state = ShopApiServer.State(app);
//     state.MarkPaymentPaid(paymentIdOrOrderId);                  // what LiqPay's callback would do; no HTTP call can
//     state.CompleteOrder(orderId);                               // received: stock leaves, accrued cashback becomes available
//     state.ApproveComment(commentId);                            // moderation: a new comment becomes public
//     await app.StopAsync();
// LiqPay's stand-in page (capturedDetails.url?data=..&signature=..) shows every payment unpaid until a test marks it paid;
// its link goes to capturedDetails.returnUrl.
//
// Tokens are HS256 JWTs without expiry, signed with a key made at start; the payload has "type" (user, cart or order) and
// the id under "id", "uuid", "sub" and "user_id", "cart_id" or "order_id". A user resource without a valid Bearer answers 401.
// Paths the app's constants name: wishlist /_user/wishlist_items, shops /_common/shops, messages /_common/messages.
// Media addresses point at this server (/media/...), which answers with small stand-in files.
//
// Endpoints added for ConfigService and CommonService
//   GET  /_common/configuration
//        -> Configuration, snake_case keys: contacts_phones [string], contacts_working_hours_ua, contacts_working_hours_en,
//           offer_agreeement (PDF URL), payment_methods [raw ids], shipping_methods [raw ids], payement_method_labels
//           {payment method id: localisation key}, shipping_method_np, shipping_method_shop, shipping_method_courier (raw ids),
//           minore_version, major_version (numbers), app_icon, config_version, sale_sharing_url, novelty_sharing_url,
//           delivery_discount_threshold (int).
//   GET  /_common/banners[?fast=0|1][&enable=0|1]
//        -> {"hydra:member": [Banner], "hydra:totalItems"} by position. Banner: id, @id, link, name, conten, mobile, tablet,
//           app (the image shown), desktop, theme, position, type (1 product, 2 category, 3 label), fast (1 = splash), enable (0/1).
//   GET  /_common/banners/splash
//        -> the enabled Banner with fast = 1 (download its "app" image as the splash image), or 404.
//   POST /_common/devices
//        body {"deviceId", "notificationToken" (FCM token), "clientId" (user id or null), "type" (1 Android, 2 iOS), "appVersion" (int)}
//        -> 201 when new, 200 when updated (same deviceId): those fields plus id and @id. The device belongs to the Bearer
//           token's user, else to clientId if it names a user, else to nobody.
//   GET  /_common/main_popup
//        -> {"id", "title", "text", "button", "iconUrl" (svg), "buttonColor", "buttonTextColor" ("#RRGGBB"), "type"
//           (New, Product, Category, Notifications, Comments or Stores), "target" (a shop URL for Product and Category, resolved by
//           GET /_product/product_data)}, in the Accept-Language; empty title, text, button and iconUrl: no popup.
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ShopApi;

public static class ShopApiServer
{
    public static WebApplication Create(string url, string seedPath = null)
    {
        var state = ShopState.Load(seedPath ?? Path.Combine(AppContext.BaseDirectory, "seed.json"));
        var builder = WebApplication.CreateBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
        builder.Logging.ClearProviders();
        builder.Logging.AddConsole().SetMinimumLevel(LogLevel.Warning);
        builder.Services.AddSingleton(state);
        builder.WebHost.UseUrls(url);
        var app = builder.Build();
        UserEndpoints.Map(app, state);
        ProductEndpoints.Map(app, state);
        OrderEndpoints.Map(app, state);
        CommonEndpoints.Map(app, state);
        LiqPay.Map(app, state);
        app.MapFallback(Handle(state, r => throw new ApiError(404, "Not Found")));
        return app;
    }

    public static ShopState State(WebApplication app) => app.Services.GetRequiredService<ShopState>();

    // The address the started server listens on (with the real port when the URL asked for port 0).
    public static string Address(WebApplication app) =>
        app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>()?.Addresses.FirstOrDefault() ?? app.Urls.FirstOrDefault();

    public static void Main(string[] args)
    {
        string Arg(string name, string fallback) => args.SkipWhile(a => a != name).Skip(1).FirstOrDefault() ?? fallback;
        var app = Create(Arg("--urls", "http://127.0.0.1:5080"), Arg("--seed", null));
        app.Start();
        Console.WriteLine("ShopApi listening on " + Address(app));
        app.WaitForShutdown();
    }

    // Runs a handler under the state's lock: a JToken answers 200, a Reply says more, an ApiError becomes an error body.
    public static RequestDelegate Handle(ShopState state, Func<Req, object> handler)
    {
        return async ctx =>
        {
            var req = new Req(ctx, state);
            object result;
            try
            {
                var type = ctx.Request.ContentType ?? string.Empty;
                if (type.StartsWith("multipart/", StringComparison.OrdinalIgnoreCase))
                {
                    req.Form = await ctx.Request.ReadFormAsync();
                }
                else if (HttpMethods.IsPost(ctx.Request.Method) || HttpMethods.IsPut(ctx.Request.Method) || HttpMethods.IsPatch(ctx.Request.Method))
                {
                    var text = await new StreamReader(ctx.Request.Body, Encoding.UTF8).ReadToEndAsync();
                    if (!string.IsNullOrWhiteSpace(text)) req.Body = ParseBody(text);
                }
                lock (state)
                {
                    result = handler(req);
                }
            }
            catch (ApiError e)
            {
                result = new Reply { Status = e.Status, Json = Reply.ErrorBody(e.Status, e.Message) };
            }
            catch (Exception e)
            {
                result = new Reply { Status = 500, Json = Reply.ErrorBody(500, e.Message) };
            }
            await Write(ctx, result as Reply ?? new Reply { Json = (JToken)result });
        };
    }

    private static JObject ParseBody(string text)
    {
        try
        {
            return JToken.Parse(text) as JObject ?? throw new ApiError(400, "The body must be a JSON object.");
        }
        catch (JsonException)
        {
            throw new ApiError(400, "Syntax error: the body is not valid JSON.");
        }
    }

    private static async Task Write(HttpContext ctx, Reply reply)
    {
        ctx.Response.StatusCode = reply.Status;
        if (reply.Status == 204) return;
        byte[] bytes;
        if (reply.Bytes != null || reply.Text != null)
        {
            ctx.Response.ContentType = reply.ContentType;
            bytes = reply.Bytes ?? Encoding.UTF8.GetBytes(reply.Text);
        }
        else
        {
            ctx.Response.ContentType = "application/ld+json; charset=utf-8";
            bytes = Encoding.UTF8.GetBytes((reply.Json ?? new JObject()).ToString(Formatting.None));
        }
        ctx.Response.ContentLength = bytes.Length;
        await ctx.Response.Body.WriteAsync(bytes, 0, bytes.Length);
    }
}
