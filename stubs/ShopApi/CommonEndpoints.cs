// Part of the stand-in for the shop's back end (ShopApi): /_common (comments, messages, shops, call-back and one-click
// requests, cashback page, configuration, banners, devices, start popup) and /media.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.AspNetCore.Builder;
using Newtonsoft.Json.Linq;

namespace ShopApi;

public static class CommonEndpoints
{
    private static readonly byte[] Png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8/5+hHgAHggJ/PchI7wAAAABJRU5ErkJggg==");

    public static void Map(WebApplication app, ShopState s)
    {
        app.MapPost("/_common/callback_requests", ShopApiServer.Handle(s, r => Request(r, s.CallbackRequests, "callback_requests", new JObject())));
        app.MapPost("/_common/simple_order_requests", ShopApiServer.Handle(s, r =>
        {
            var v = s.Variant(r.Str("variant")) ?? throw r.Fail(404, "Товар не знайдено.", "Product not found.");
            if (v.Available < 1) throw r.Fail(400, "Цього розміру немає в наявності.", "This size is out of stock.");
            return Request(r, s.OneClickOrders, "simple_order_requests", new JObject { ["variant"] = v.Id, ["product"] = v.Product.Id, ["price"] = v.Product.Price });
        }));
        app.MapGet("/_common/messages", ShopApiServer.Handle(s, r =>
        {
            var user = r.NeedUser(ShopState.IdOf(r.Query.Get("user")));
            return Views.Paged(r, "/_common/messages", s.Messages.Where(m => m.User == user.Id).OrderByDescending(m => m.CreatedAt), m => Views.Message(r, m), 30);
        }));
        app.MapGet("/_common/shops", ShopApiServer.Handle(s, Shops));
        app.MapGet("/_common/comments", ShopApiServer.Handle(s, r =>
        {
            var product = ShopState.IdOf(r.Query.Get("product"));
            var list = s.Comments.Where(c => c.Parent == null && (product == null || c.Product == product) && (c.Enable || c.User == r.User?.Id));
            return Views.Paged(r, "/_common/comments", list.OrderByDescending(c => c.CreatedAt), c => Views.Comment(r, c), 30);
        }));
        app.MapPost("/_common/comments", ShopApiServer.Handle(s, AddComment));
        app.MapPost("/_common/comments/{id}/upload", ShopApiServer.Handle(s, Upload));
        app.MapPost("/_common/comment_likes", ShopApiServer.Handle(s, r =>
        {
            var user = r.NeedUser();
            var c = s.Comments.FirstOrDefault(x => x.Id == ShopState.IdOf(r.Str("comment"))) ?? throw new ApiError(404, "Not Found");
            c.LikedBy.Add(user.Id);
            return Reply.Created(Like(c, user));
        }));
        app.MapGet("/_common/comment_likes/remove/{id}", ShopApiServer.Handle(s, r =>
        {
            var user = r.NeedUser();
            var c = s.Comments.FirstOrDefault(x => x.Id == r.Route("id")) ?? throw new ApiError(404, "Not Found");
            c.LikedBy.Remove(user.Id);
            return Like(c, user);
        }));
        app.MapGet("/_common/cashbacks", ShopApiServer.Handle(s, r => Views.Hydra("/_common/cashbacks", s.CashbackPage.Select(item => new JObject
        {
            ["margin"] = item["margin"],
            ["items"] = new JArray(item["items"].Select(p => new JObject
            {
                ["type"] = p["type"], ["text"] = p["text"] is JObject t ? (string)(t[r.Lang] ?? t["uk"]) : null, ["textColor"] = p["textColor"],
                ["textFont"] = p["textFont"], ["textMargin"] = p["textMargin"], ["imageMargin"] = p["imageMargin"], ["url"] = r.Url((string)p["url"])
            }))
        }))));

        // Added for the app's ConfigService and CommonService (see the comment at the top of Program.cs).
        app.MapGet("/_common/configuration", ShopApiServer.Handle(s, r =>
        {
            var config = (JObject)s.Config.DeepClone();
            config["offer_agreeement"] = r.Url((string)config["offer_agreeement"]);
            return config;
        }));
        app.MapGet("/_common/banners", ShopApiServer.Handle(s, r =>
        {
            string fast = r.Query.Get("fast"), enable = r.Query.Get("enable");
            var list = s.Banners.Where(b => (fast == null || b.Fast.ToString() == fast) && (enable == null || b.Enable.ToString() == enable));
            return Views.Hydra("/_common/banners", list.OrderBy(b => b.Position).Select(b => Views.Banner(r, b)));
        }));
        app.MapGet("/_common/banners/splash", ShopApiServer.Handle(s, r =>
            Views.Banner(r, s.Banners.Where(b => b.Fast == 1 && b.Enable == 1).OrderBy(b => b.Position).FirstOrDefault() ?? throw new ApiError(404, "Not Found"))));
        app.MapPost("/_common/devices", ShopApiServer.Handle(s, Device));
        app.MapGet("/_common/main_popup", ShopApiServer.Handle(s, MainPopup));
        app.MapGet("/media/{**path}", ShopApiServer.Handle(s, Media));
    }

    // A call-back or one-click request: {"phone": "380XXXXXXXXX", ...}, kept in the state's list.
    private static object Request(Req r, List<JObject> list, string kind, JObject extra)
    {
        var id = ShopState.NewId();
        var request = new JObject { ["@id"] = $"/_common/{kind}/{id}", ["id"] = id, ["phone"] = UserEndpoints.CheckPhone(r, r.Str("phone")) };
        request.Merge(extra);
        request["user"] = r.User?.Id;
        request["createdAt"] = DateTime.UtcNow;
        list.Add(request);
        return Reply.Created(request);
    }

    private static JObject Like(CommentData c, UserData user)
    {
        var id = ShopState.StableId(c.Id + "/" + user.Id);
        return new JObject { ["@id"] = "/_common/comment_likes/" + id, ["id"] = id, ["user"] = user.Id, ["comment"] = c.Id, ["likes"] = c.Likes + c.LikedBy.Count };
    }

    // Shops by city; isCityVisible marks the first shop of each city.
    private static object Shops(Req r)
    {
        var s = r.State;
        var shops = s.Shops.OrderBy(x => r.L(s.City(x.City)?.Name)).ThenBy(x => r.L(x.Name)).ToList();
        return Views.Hydra("/_common/shops", shops.Select((x, i) =>
        {
            var city = r.L(s.City(x.City)?.Name);
            return new JObject
            {
                ["@id"] = "/_common/shops/" + x.Id, ["id"] = x.Id, ["code"] = x.Code, ["name"] = r.L(x.Name), ["title"] = city + ", " + r.L(x.Address),
                ["address"] = r.L(x.Address), ["city"] = city, ["isCityVisible"] = i == 0 || shops[i - 1].City != x.City,
                ["phoneNumbers"] = new JArray(x.Phones), ["namedSchedule"] = new JArray(x.Schedule.Select(l => r.L(l.Days) + ": " + l.Hours)),
                ["latitude"] = x.Lat, ["longitude"] = x.Lng
            };
        }));
    }

    // A new comment or reply waits for moderation: only its author sees it until ShopState.ApproveComment.
    // A reply goes to the top comment of its thread and is about the same product.
    private static object AddComment(Req r)
    {
        var s = r.State;
        var user = r.NeedUser();
        var content = (r.Str("content") ?? string.Empty).Trim();
        if (content.Length == 0) throw r.Fail(400, "Напишіть текст відгуку.", "Write the text of the comment.");
        var product = string.IsNullOrWhiteSpace(r.Str("product")) ? null : s.Product(r.Str("product")) ?? throw r.Fail(404, "Товар не знайдено.", "Product not found.");
        var parent = string.IsNullOrWhiteSpace(r.Str("parent")) ? null
            : s.Comments.FirstOrDefault(c => c.Id == ShopState.IdOf(r.Str("parent"))) ?? throw r.Fail(404, "Відгук не знайдено.", "Comment not found.");
        while (parent?.Parent != null) parent = s.Comments.FirstOrDefault(c => c.Id == parent.Parent);
        var productId = parent?.Product ?? product?.Id;
        var comment = new CommentData
        {
            Id = ShopState.NewId(), Product = productId, User = user.Id, Parent = parent?.Id, Enable = false, Content = content,
            Name = string.IsNullOrWhiteSpace(r.Str("name")) ? user.FirstName : r.Str("name").Trim(),
            Bought = productId != null && s.Orders.Any(o => o.UserId == user.Id && o.Items.Any(l => s.Variant(l.VariantId)?.Product.Id == productId)) ? 1 : 0
        };
        s.Comments.Add(comment);
        return Reply.Created(Views.Comment(r, comment));
    }

    // Multipart, one part "files[]" per photo (at most 5 per comment), by the comment's author.
    private static object Upload(Req r)
    {
        var user = r.NeedUser();
        var comment = r.State.Comments.FirstOrDefault(c => c.Id == r.Route("id")) ?? throw new ApiError(404, "Not Found");
        if (comment.User != user.Id) throw r.Fail(403, "Фото можна додати лише до власного відгуку.", "Photos can only be added to your own comment.");
        var files = r.Form?.Files.Where(f => f.Name == "files[]" || f.Name == "files").ToList();
        if (files == null || files.Count == 0) throw r.Fail(400, "Додайте хоча б одне фото.", "Add at least one photo.");
        if (comment.Images.Count + files.Count > 5) throw r.Fail(400, "До відгуку можна додати не більше 5 фото.", "A comment can have at most 5 photos.");
        foreach (var file in files)
        {
            var name = comment.Id + "-" + (comment.Images.Count + 1) + (Path.GetExtension(file.FileName ?? string.Empty).ToLowerInvariant() == ".png" ? ".png" : ".jpg");
            using (var ms = new MemoryStream())
            {
                file.CopyTo(ms);
                r.State.Uploads[name] = ms.ToArray();
            }
            comment.Images.Add("/media/uploads/" + name);
        }
        comment.UpdatedAt = DateTime.UtcNow;
        return Reply.Created(Views.Comment(r, comment));
    }

    // Registers or updates a device by deviceId; it belongs to the Bearer token's user, else to clientId if that names a user.
    private static object Device(Req r)
    {
        var s = r.State;
        var deviceId = r.Str("deviceId");
        if (string.IsNullOrWhiteSpace(deviceId)) throw new ApiError(400, "deviceId is required.");
        var d = s.Devices.FirstOrDefault(x => x.DeviceId == deviceId);
        var created = d == null;
        if (created) s.Devices.Add(d = new DeviceData { Id = ShopState.NewId(), DeviceId = deviceId });
        d.NotificationToken = r.Str("notificationToken");
        d.ClientId = r.User?.Id ?? s.FindUser(r.Str("clientId"))?.Id;
        d.Type = (int)(r.Dec("type") ?? 0);
        d.AppVersion = (int)(r.Dec("appVersion") ?? 0);
        var json = new JObject
        {
            ["@id"] = "/_common/devices/" + d.Id, ["id"] = d.Id, ["deviceId"] = d.DeviceId, ["notificationToken"] = d.NotificationToken,
            ["clientId"] = d.ClientId, ["type"] = d.Type, ["appVersion"] = d.AppVersion
        };
        return created ? Reply.Created(json) : json;
    }

    // The start popup while it is valid, in the request's language; out of its dates, empty texts (no popup).
    private static object MainPopup(Req r)
    {
        var p = r.State.Popup;
        var now = DateTime.UtcNow;
        if (p == null || (DateTime?)p["validFrom"] > now || (DateTime?)p["validUntil"] < now)
        {
            return new JObject { ["title"] = string.Empty, ["text"] = string.Empty, ["button"] = string.Empty, ["iconUrl"] = string.Empty };
        }
        string L(string key) => p[key] is JObject t ? (string)(t[r.Lang] ?? t["uk"]) : (string)p[key];
        return new JObject
        {
            ["id"] = p["id"], ["title"] = L("title"), ["text"] = L("text"), ["button"] = L("button"), ["iconUrl"] = r.Url(L("iconUrl")),
            ["buttonColor"] = p["buttonColor"], ["buttonTextColor"] = p["buttonTextColor"], ["type"] = p["type"], ["target"] = p["target"]
        };
    }

    // Uploaded photos as sent; any other media address gets a small stand-in file of its kind.
    private static object Media(Req r)
    {
        var path = r.Route("path") ?? string.Empty;
        if (path.StartsWith("uploads/") && r.State.Uploads.TryGetValue(path.Substring(8), out var bytes))
        {
            return new Reply { Bytes = bytes, ContentType = path.EndsWith(".png") ? "image/png" : "image/jpeg" };
        }
        switch (Path.GetExtension(path).ToLowerInvariant())
        {
            case ".svg":
                return new Reply { Text = "<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"48\" height=\"48\"><circle cx=\"24\" cy=\"24\" r=\"20\" fill=\"#E30613\"/></svg>", ContentType = "image/svg+xml" };
            case ".pdf":
                return new Reply { Text = "%PDF-1.4\n1 0 obj<</Type/Catalog/Pages 2 0 R>>endobj 2 0 obj<</Type/Pages/Kids[3 0 R]/Count 1>>endobj 3 0 obj<</Type/Page/Parent 2 0 R/MediaBox[0 0 595 842]>>endobj\ntrailer<</Root 1 0 R>>\n%%EOF\n", ContentType = "application/pdf" };
            case ".mp4":
                return new Reply { Bytes = Array.Empty<byte>(), ContentType = "video/mp4" };
            default:
                return new Reply { Bytes = Png, ContentType = "image/png" };
        }
    }
}
