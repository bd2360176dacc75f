// Part of the stand-in for the shop's back end (ShopApi): /_product (catalogue, search, filters, sorting, variants, promo codes).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Builder;
using Newtonsoft.Json.Linq;

namespace ShopApi;

public static class ProductEndpoints
{
    private static readonly string[] SizeOrder = { "XXS", "XS", "S", "M", "L", "XL", "XXL", "XXXL" };

    public static void Map(WebApplication app, ShopState s)
    {
        app.MapGet("/_product/categories", ShopApiServer.Handle(s, r =>
            Views.Hydra("/_product/categories", s.Categories.OrderBy(c => c.Level).ThenBy(c => c.Position).Select(c => Views.Category(r, c)))));
        app.MapGet("/_product/categories/{id}", ShopApiServer.Handle(s, r =>
            Views.Category(r, s.Category(r.Route("id")) ?? throw new ApiError(404, "Not Found"))));
        app.MapGet("/_product/product_data", ShopApiServer.Handle(s, ProductData));
        app.MapGet("/_product/products", ShopApiServer.Handle(s, List));
        app.MapGet("/_product/products/{id}", ShopApiServer.Handle(s, r => Views.Product(r, Find(r))));
        app.MapGet("/_product/products/{id}/group", ShopApiServer.Handle(s, r =>
        {
            var p = Find(r);
            var group = p.Group == null ? new List<ProductData> { p } : s.Products.Where(x => x.Group == p.Group).OrderBy(x => x.Code).ToList();
            var iris = new JArray(group.Select(x => "/_product/products/" + x.Id));
            return new JObject { ["@id"] = "/_product/products/" + p.Id + "/group", ["products"] = iris, ["hydra:member"] = iris.DeepClone(), ["hydra:totalItems"] = iris.Count };
        }));
        app.MapGet("/_product/products/{id}/variants", ShopApiServer.Handle(s, r =>
            Views.Hydra("/_product/products/" + r.Route("id") + "/variants", Find(r).Variants.Select(v => Views.Variant(r, v, true)))));
        app.MapGet("/_product/products/{id}/chart_sizes", ShopApiServer.Handle(s, r =>
        {
            var table = s.SizeTables.FirstOrDefault(t => t.Id == Find(r).SizeTable);
            return new JObject { ["imageUrl"] = table == null ? string.Empty : r.Url(r.L(table.Image)), ["language"] = r.Lang };
        }));
        app.MapGet("/_product/products/{id}/recommendeds", ShopApiServer.Handle(s, Recommended));
        app.MapGet("/_product/variants", ShopApiServer.Handle(s, r =>
        {
            var ids = r.Query.List("ids");
            var found = ids.Select(s.Variant).Where(v => v != null).Distinct();
            return Views.Paged(r, "/_product/variants", found, v => Views.Variant(r, v, true), 30);
        }));
        app.MapGet("/_product/variants/{id}", ShopApiServer.Handle(s, r =>
            Views.Variant(r, s.Variant(r.Route("id")) ?? throw new ApiError(404, "Not Found"), true)));
        app.MapGet("/_product/sorting_items", ShopApiServer.Handle(s, r =>
        {
            var hydra = Views.Hydra("/_product/sorting_items", s.SortingItems.Select(x => new JObject { ["id"] = x.Id, ["name"] = r.L(x.Name) }));
            hydra["items"] = hydra["hydra:member"].DeepClone();
            return hydra;
        }));
        app.MapGet("/_product/filters/product_filters", ShopApiServer.Handle(s, Filters));
        app.MapGet("/_product/promos/promocode/{code}", ShopApiServer.Handle(s, r =>
        {
            var code = r.Route("code");
            var promo = s.Promo(code);
            if (promo == null) return new JObject { ["promoId"] = null, ["promoCode"] = code, ["message"] = r.T("Промокод не знайдено або термін його дії минув.", "The promo code is unknown or has expired.") };
            return new JObject
            {
                ["@id"] = "/_product/promos/" + promo.Id, ["id"] = promo.Id, ["promoId"] = promo.Id, ["promoCode"] = promo.Code, ["code"] = promo.Code,
                ["name"] = r.L(promo.Name), ["percent"] = promo.Percent, ["amount"] = promo.Amount, ["minTotal"] = promo.MinTotal, ["excludeSale"] = promo.ExcludeSale
            };
        }));
    }

    private static ProductData Find(Req r) => r.State.Product(r.Route("id")) ?? throw new ApiError(404, "Not Found");

    // A shop address ("https://store.example/p1001-belted-midi-dress", ".../c-sukni", or one with a raw id) as the id it names.
    private static object ProductData(Req r)
    {
        var s = r.State;
        var url = r.Query.Get("url") ?? string.Empty;
        var guid = Regex.Match(url, "[0-9a-fA-F]{8}-([0-9a-fA-F]{4}-){3}[0-9a-fA-F]{12}");
        var last = url.Split('?', '#')[0].TrimEnd('/').Split('/').Last();
        string id;
        if (r.Query.Get("type") == "catalog")
        {
            id = (guid.Success ? s.Category(guid.Value) : null)?.Id
                ?? s.Categories.FirstOrDefault(c => last.StartsWith("c") && (last == "c-" + c.Slug || last == "c" + c.Slug))?.Id;
        }
        else
        {
            var code = Regex.Match(last, @"^p(\d+)");
            id = (guid.Success ? s.Product(guid.Value) : null)?.Id
                ?? s.Products.FirstOrDefault(p => code.Success && p.Code == code.Groups[1].Value)?.Id;
        }
        if (id == null) throw r.Fail(404, "За цим посиланням нічого не знайдено.", "Nothing was found at this link.");
        return new JObject { ["uuid"] = id, ["success"] = true };
    }

    private static IEnumerable<ProductData> Apply(ShopState s, IEnumerable<ProductData> items, Dictionary<string, List<string>> filters, string skip)
    {
        foreach (var f in filters.Where(f => f.Key != skip && f.Value.Count > 0))
        {
            var values = new HashSet<string>(f.Value, StringComparer.OrdinalIgnoreCase);
            switch (f.Key.ToLowerInvariant())
            {
                case "price":
                    var lo = ShopState.ParseDecimal(f.Value[0]) ?? 0;
                    var hi = f.Value.Count > 1 ? ShopState.ParseDecimal(f.Value[1]) ?? decimal.MaxValue : decimal.MaxValue;
                    // Whole hryvnias, as the app shows the range its slider gives.
                    items = items.Where(p => p.Price >= Math.Round(lo) && p.Price <= Math.Round(hi));
                    break;
                case "color":
                    items = items.Where(p => values.Contains(p.Color ?? string.Empty));
                    break;
                case "size":
                    items = items.Where(p => p.Variants.Any(v => v.Available > 0 && values.Contains(v.Size)));
                    break;
            }
        }
        return items;
    }

    // Products of a category (with its subcategories), a label and a search text.
    private static IEnumerable<ProductData> Scope(Req r)
    {
        var s = r.State;
        IEnumerable<ProductData> items = s.Products;
        var categoryIri = r.Query.Get("category");
        if (!string.IsNullOrWhiteSpace(categoryIri))
        {
            var category = s.Category(categoryIri);
            var ids = category == null ? new HashSet<string>() : s.Subtree(category);
            items = items.Where(p => ids.Contains(p.Category));
        }
        var label = ShopState.IdOf(r.Query.Get("label"));
        if (label != null) items = items.Where(p => s.LabelIds(p).Contains(label));
        var search = (r.Query.Get("search") ?? string.Empty).Trim().ToLowerInvariant();
        if (search.Length > 0)
        {
            var words = search.Split(new[] { ' ', ',', '.' }, StringSplitOptions.RemoveEmptyEntries);
            items = items.Where(p =>
            {
                var color = s.Colors.TryGetValue(p.Color ?? string.Empty, out var c) ? string.Join(" ", c.Values) : string.Empty;
                var text = string.Join(" ", p.Code, string.Join(" ", p.Name.Values), string.Join(" ", p.Description?.Values ?? Enumerable.Empty<string>()),
                    string.Join(" ", s.Category(p.Category)?.Name.Values ?? Enumerable.Empty<string>()), color).ToLowerInvariant();
                return words.All(text.Contains);
            });
        }
        return items;
    }

    // Available products first, then by the sorting item; "page" and "itemsPerPage" (20) cut the page.
    private static object List(Req r)
    {
        var s = r.State;
        var items = Apply(s, Scope(r), r.Query.Filters(), null).OrderByDescending(p => p.Available);
        var ordered = (r.Query.Get("sorting") ?? "novelty") switch
        {
            "price_asc" => items.ThenBy(p => p.Price),
            "price_desc" => items.ThenByDescending(p => p.Price),
            "popular" => items.ThenByDescending(p => p.Sold + s.Comments.Count(c => c.Product == p.Id)),
            "discount" => items.ThenByDescending(p => p.DiscountPercent),
            _ => items.ThenByDescending(p => p.CreatedAt)
        };
        var page = Views.Paged(r, "/_product/products", ordered.ThenBy(p => p.Code), p => Views.Product(r, p), 20);
        page["products"] = page["hydra:member"].DeepClone();
        return page;
    }

    private static object Recommended(Req r)
    {
        var s = r.State;
        var p = Find(r);
        var top = s.Category(p.Category);
        while (top?.Parent != null) top = s.Category(top.Parent);
        var near = top == null ? new HashSet<string>() : s.Subtree(top);
        var list = s.Products
            .Where(x => x.Id != p.Id && (p.Group == null || x.Group != p.Group) && x.Available && near.Contains(x.Category))
            .OrderByDescending(x => x.Category == p.Category)
            .ThenByDescending(x => x.Sold)
            .ThenByDescending(x => x.CreatedAt)
            .Take(8)
            .Select(x => Views.Product(r, x));
        var page = Views.Hydra("/_product/products/" + p.Id + "/recommendeds", list);
        page["products"] = page["hydra:member"].DeepClone();
        return page;
    }

    private static int SizeRank(string size)
    {
        var i = Array.IndexOf(SizeOrder, size.Split('/')[0].ToUpperInvariant());
        return i >= 0 ? i : int.TryParse(size, out var n) ? 100 + n : 10000;
    }

    // Filter values with counts: each facet counts the products that the other selected filters leave.
    private static object Filters(Req r)
    {
        var s = r.State;
        var scope = Scope(r).ToList();
        var selected = r.Query.Filters();
        var min = scope.Count == 0 ? 0 : Math.Floor(scope.Min(p => p.Price));
        var max = scope.Count == 0 ? 0 : Math.Ceiling(scope.Max(p => p.Price));
        var priceSelected = selected.TryGetValue("price", out var range) && range.Count > 1
            && ((ShopState.ParseDecimal(range[0]) ?? min) > min || (ShopState.ParseDecimal(range[1]) ?? max) < max);

        JObject Facet(string code, string name, IEnumerable<string> values, Func<ProductData, string, bool> has, Func<string, Text> text)
        {
            var left = Apply(s, scope, selected, code).ToList();
            var items = new JArray(values.Select(value =>
            {
                var count = left.Count(p => has(p, value));
                var t = text(value);
                return new JObject
                {
                    ["name"] = t?.Get(r.Lang) ?? value, ["value"] = value, ["quantity"] = count, ["available"] = count > 0,
                    ["selected"] = selected.TryGetValue(code, out var chosen) && chosen.Contains(value, StringComparer.OrdinalIgnoreCase),
                    ["metadata"] = t != null && t.TryGetValue("hex", out var hex) ? new JObject { ["hex"] = hex } : new JObject()
                };
            }));
            return new JObject
            {
                ["parameterName"] = code, ["name"] = name, ["providerName"] = code == "price" ? "price" : "option", ["attribute"] = code,
                ["selected"] = items.Any(v => (bool)v["selected"]), ["items"] = items
            };
        }

        var colors = scope.Select(p => p.Color).Where(c => c != null).Distinct().OrderBy(c => c);
        var sizes = scope.SelectMany(p => p.Variants.Select(v => v.Size)).Distinct().OrderBy(SizeRank).ThenBy(x => x);
        var parameters = new JObject
        {
            ["price"] = Facet("price", r.T("Ціна", "Price"), Enumerable.Empty<string>(), null, null),
            ["color"] = Facet("color", r.T("Колір", "Colour"), colors, (p, c) => p.Color == c, c => s.Colors.GetValueOrDefault(c)),
            ["size"] = Facet("size", r.T("Розмір", "Size"), sizes, (p, size) => p.Variants.Any(v => v.Size == size && v.Available > 0), size => null)
        };
        parameters["price"]["selected"] = priceSelected;
        parameters["price"]["min"] = min;
        parameters["price"]["max"] = max;
        return new JObject
        {
            ["parameters"] = parameters, ["selected"] = parameters.Properties().Any(x => (bool)x.Value["selected"]),
            ["totalItems"] = Apply(s, scope, selected, null).Count()
        };
    }
}
