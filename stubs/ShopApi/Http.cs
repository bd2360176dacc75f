// Part of the stand-in for the shop's back end (ShopApi): request reading, lenient query parsing, replies and errors.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json.Linq;

namespace ShopApi;

// Thrown by a handler: becomes an error body carrying the text in message, detail and hydra:description.
public sealed class ApiError : Exception
{
    public ApiError(int status, string message) : base(message)
    {
        Status = status;
    }

    public int Status { get; }
}

public sealed class Reply
{
    public int Status = 200;
    public JToken Json;
    public byte[] Bytes;
    public string Text, ContentType;

    public static Reply Created(JToken json) => new Reply { Status = 201, Json = json };

    public static Reply Html(string html, int status = 200) => new Reply { Status = status, Text = html, ContentType = "text/html; charset=utf-8" };

    public static JObject ErrorBody(int status, string message) => new JObject
    {
        ["@context"] = "/contexts/Error", ["@type"] = "hydra:Error", ["code"] = status, ["hydra:title"] = "An error occurred",
        ["hydra:description"] = message, ["detail"] = message, ["message"] = message
    };
}

// The query string as the app sends it: a leading "??", raw or encoded "filter[color][0]" keys, "+" for spaces,
// and url= (up to "&type=") and promo= (up to the end) values that are not encoded.
public sealed class Query
{
    private static readonly Regex FilterKey = new Regex(@"^filter\[([^\]]+)\](\[(\d*)\])?$");
    private readonly List<KeyValuePair<string, string>> _items = new List<KeyValuePair<string, string>>();

    public Query(string raw)
    {
        raw = TakeRaw(TakeRaw((raw ?? string.Empty).TrimStart('?'), "url", "&type="), "promo", null);
        foreach (var part in raw.Split('&').Where(p => p.Length > 0))
        {
            var eq = part.IndexOf('=');
            var key = Decode(eq < 0 ? part : part.Substring(0, eq)).TrimStart('?');
            _items.Add(new KeyValuePair<string, string>(key, eq < 0 ? string.Empty : Decode(part.Substring(eq + 1))));
        }
    }

    private string TakeRaw(string raw, string key, string until)
    {
        var start = raw.StartsWith(key + "=", StringComparison.OrdinalIgnoreCase) ? 0 : raw.IndexOf("&" + key + "=", StringComparison.OrdinalIgnoreCase) + 1;
        if (start == 0 && !raw.StartsWith(key + "=", StringComparison.OrdinalIgnoreCase)) return raw;
        var from = start + key.Length + 1;
        var end = until == null ? -1 : raw.LastIndexOf(until, StringComparison.OrdinalIgnoreCase);
        if (end < from) end = raw.Length;
        _items.Add(new KeyValuePair<string, string>(key, Uri.UnescapeDataString(raw.Substring(from, end - from))));
        var cut = Math.Max(0, start - 1);
        return raw.Remove(cut, end - cut);
    }

    private static string Decode(string s) => Uri.UnescapeDataString(s.Replace('+', ' '));

    public string Get(string key) => _items.FirstOrDefault(x => string.Equals(x.Key, key, StringComparison.OrdinalIgnoreCase)).Value;

    public int Int(string key, int fallback, int min, int max) => int.TryParse(Get(key), out var n) ? Math.Clamp(n, min, max) : fallback;

    // Values of "name[0]", "name[1]", "name[]" or "name", in index order.
    public List<string> List(string name)
    {
        var pattern = new Regex("^" + Regex.Escape(name) + @"(\[(\d*)\])?$", RegexOptions.IgnoreCase);
        return _items.Select(x => new { x.Value, M = pattern.Match(x.Key) }).Where(x => x.M.Success)
            .OrderBy(x => int.TryParse(x.M.Groups[2].Value, out var i) ? i : int.MaxValue).Select(x => x.Value).ToList();
    }

    // "filter[color][0]=black&filter[price][1]=900" as {"color": ["black"], "price": [.., "900"]}.
    public Dictionary<string, List<string>> Filters()
    {
        var result = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
        var items = _items.Select(x => new { x.Value, M = FilterKey.Match(x.Key) }).Where(x => x.M.Success)
            .OrderBy(x => int.TryParse(x.M.Groups[3].Value, out var i) ? i : int.MaxValue);
        foreach (var item in items)
        {
            var name = item.M.Groups[1].Value;
            if (!result.ContainsKey(name)) result[name] = new List<string>();
            result[name].Add(item.Value);
        }
        return result;
    }
}

public sealed class Req
{
    public readonly HttpContext Http;
    public readonly ShopState State;
    public readonly Query Query;
    public readonly string Lang;
    public JObject Body;
    public IFormCollection Form;
    private UserData _user;
    private bool _userRead;

    public Req(HttpContext http, ShopState state)
    {
        Http = http;
        State = state;
        Query = new Query(http.Request.QueryString.Value);
        Lang = http.Request.Headers["Accept-Language"].ToString().Trim().StartsWith("en", StringComparison.OrdinalIgnoreCase) ? "en" : "uk";
    }

    public string Base => Http.Request.Scheme + "://" + Http.Request.Host.Value;

    // A path of this server ("/media/...") as an absolute address.
    public string Url(string path) => string.IsNullOrEmpty(path) || !path.StartsWith("/") ? path : Base + path;

    public string Route(string name) => Http.Request.RouteValues.TryGetValue(name, out var v) ? v?.ToString() : null;

    public string T(string uk, string en) => Lang == "en" ? en : uk;

    public string L(Text text) => text?.Get(Lang);

    public ApiError Fail(int status, string uk, string en) => new ApiError(status, T(uk, en));

    // Body fields are matched case-insensitively: the app sends PascalCase from anonymous objects.
    public JObject Obj(string name) => Body?.GetValue(name, StringComparison.OrdinalIgnoreCase) as JObject;

    public string Str(string name) => Str(Body, name);

    public static string Str(JObject o, string name) =>
        o?.GetValue(name, StringComparison.OrdinalIgnoreCase) is JValue v && v.Type != JTokenType.Null ? v.ToString(CultureInfo.InvariantCulture) : null;

    public decimal? Dec(string name) => ShopState.ParseDecimal(Str(name));

    public string Header(string name) => Http.Request.Headers[name].ToString();

    // The user of a valid "Authorization: Bearer" token, or null.
    public UserData User
    {
        get
        {
            if (_userRead) return _user;
            _userRead = true;
            var auth = Header("Authorization");
            var claims = auth.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? State.Jwt.Read(auth.Substring(7)) : null;
            if ((string)claims?["type"] == "user") _user = State.FindUser((string)claims["id"]);
            return _user;
        }
    }

    // The Bearer token's user (401 without one); with an id, it must be that user (403).
    public UserData NeedUser(string id = null)
    {
        if (User == null) throw new ApiError(401, Header("Authorization").Length == 0 ? "JWT Token not found" : "Invalid JWT Token");
        if (id != null && id != User.Id) throw Fail(403, "Доступ заборонено.", "Access denied.");
        return User;
    }

    // The claims of a valid X-ORDER-TOKEN (a cart or order token), or null.
    public JObject OrderToken => State.Jwt.Read(Header("X-ORDER-TOKEN"));
}
