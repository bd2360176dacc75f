// Part of the stand-in for the shop's back end (ShopApi): /_user and /_cashback (accounts, tokens, profile, wishlist, cashback).
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Builder;
using Newtonsoft.Json.Linq;

namespace ShopApi;

public static class UserEndpoints
{
    private static readonly Regex Email = new Regex(@"^[^@\s]+@[^@\s]+\.[^@\s]+$");

    public static void Map(WebApplication app, ShopState s)
    {
        app.MapPost("/_user/users", ShopApiServer.Handle(s, Register));
        app.MapPost("/_user/auth/login_check", ShopApiServer.Handle(s, Login));
        app.MapPut("/_user/users/{id}/password", ShopApiServer.Handle(s, ChangePassword));
        app.MapPost("/_user/users/password_request", ShopApiServer.Handle(s, PasswordRequest));
        app.MapGet("/_user/users/{id}", ShopApiServer.Handle(s, r => Views.User(r.NeedUser(r.Route("id")))));
        app.MapPut("/_user/users/{id}", ShopApiServer.Handle(s, UpdateProfile));
        app.MapGet("/_user/users/{id}/remove", ShopApiServer.Handle(s, Remove));
        app.MapGet("/_user/users/{id}/wishlist_items", ShopApiServer.Handle(s, r =>
        {
            var user = r.NeedUser(r.Route("id"));
            return Views.Hydra("/_user/users/" + user.Id + "/wishlist_items", s.Wishlist.Where(w => w.User == user.Id).Select(WishlistItem));
        }));
        app.MapPost("/_user/wishlist_items", ShopApiServer.Handle(s, AddToWishlist));
        app.MapDelete("/_user/wishlist_items/{id}", ShopApiServer.Handle(s, r =>
        {
            var user = r.NeedUser();
            s.Wishlist.Remove(s.Wishlist.FirstOrDefault(w => w.Id == r.Route("id") && w.User == user.Id) ?? throw new ApiError(404, "Not Found"));
            return new Reply { Status = 204 };
        }));
        app.MapGet("/_cashback/cashbacks/{id}", ShopApiServer.Handle(s, r => Views.UserCashback(r.NeedUser(r.Route("id")))));
    }

    private static JObject WishlistItem(WishlistItemData w) => new JObject
    {
        ["@id"] = "/_user/wishlist_items/" + w.Id, ["id"] = w.Id, ["product"] = "/_product/products/" + w.Product,
        ["user"] = "/_user/users/" + w.User, ["createdAt"] = w.CreatedAt
    };

    public static string CheckPhone(Req r, string phone)
    {
        var digits = ShopState.Digits(phone);
        if (digits.Length != 12 || !digits.StartsWith("380"))
        {
            throw r.Fail(400, "Вкажіть номер телефону у форматі 380XXXXXXXXX.", "Enter the phone number as 380XXXXXXXXX.");
        }
        return digits;
    }

    private static string CheckEmail(Req r, string email, UserData self)
    {
        email = (email ?? string.Empty).Trim();
        if (!Email.IsMatch(email)) throw r.Fail(400, "Невірний формат електронної пошти.", "The email address is not valid.");
        if (r.State.Users.Any(u => u != self && string.Equals(u.Email, email, StringComparison.OrdinalIgnoreCase)))
        {
            throw r.Fail(400, "Користувач з такою електронною поштою вже існує.", "A user with this email already exists.");
        }
        return email;
    }

    private static void CheckNames(Req r, string first, string last)
    {
        if ((first != null && first.Length < 2) || (last != null && last.Length < 2))
        {
            throw r.Fail(400, "Ім'я та прізвище мають містити щонайменше 2 символи.", "First and last name need at least 2 characters.");
        }
    }

    private static void CheckPassword(Req r, string password)
    {
        if ((password ?? string.Empty).Length < 8) throw r.Fail(400, "Пароль має містити щонайменше 8 символів.", "The password needs at least 8 characters.");
    }

    private static UserData FindByEmail(Req r, string email) =>
        r.State.Users.FirstOrDefault(u => string.Equals(u.Email, (email ?? string.Empty).Trim(), StringComparison.OrdinalIgnoreCase));

    // The app sends {"Name", "LastName", "Email", "Telephone", "Password"}.
    private static object Register(Req r)
    {
        var first = (r.Str("Name") ?? r.Str("firstName") ?? string.Empty).Trim();
        var last = (r.Str("LastName") ?? string.Empty).Trim();
        CheckNames(r, first, last);
        var email = CheckEmail(r, r.Str("Email"), null);
        var phone = CheckPhone(r, r.Str("Telephone") ?? r.Str("phoneNumber"));
        CheckPassword(r, r.Str("Password"));
        var user = new UserData { Id = ShopState.NewId(), Email = email, FirstName = first, LastName = last, Phone = phone, AccountNumber = r.State.NextAccountNumber() };
        r.State.SetPassword(user, r.Str("Password"));
        r.State.Users.Add(user);
        r.State.AddMessage(user.Id, 0, new Text("Ласкаво просимо до TelnoZa!", "Welcome to TelnoZa!"),
            new Text($"Ваша клієнтська картка №{user.AccountNumber}. За кожне замовлення ви отримуєте кешбек.", $"Your client card is No. {user.AccountNumber}. Every order earns you cashback."));
        return Reply.Created(Views.User(user));
    }

    // A flat object of strings: the app reads it as Dictionary<string, string>.
    private static object Login(Req r)
    {
        var user = FindByEmail(r, r.Str("Email") ?? r.Str("username"));
        if (user == null || !ShopState.CheckPassword(user, r.Str("Password"))) throw r.Fail(401, "Невірна електронна пошта або пароль.", "Invalid credentials.");
        return new JObject { ["token"] = r.State.Token("user", user.Id, user.Email), ["id"] = user.Id };
    }

    private static object ChangePassword(Req r)
    {
        var user = r.NeedUser(r.Route("id"));
        if (!ShopState.CheckPassword(user, r.Str("oldPassword"))) throw r.Fail(400, "Поточний пароль невірний.", "The current password is wrong.");
        CheckPassword(r, r.Str("newPassword"));
        r.State.SetPassword(user, r.Str("newPassword"));
        return Views.User(user);
    }

    // Kept in ShopState.PasswordResetRequests (a mail would carry the token).
    private static object PasswordRequest(Req r)
    {
        var user = FindByEmail(r, r.Str("email")) ?? throw r.Fail(404, "Користувача з такою електронною поштою не знайдено.", "No user has this email.");
        var request = new JObject { ["id"] = ShopState.NewId(), ["user"] = user.Id, ["email"] = user.Email, ["token"] = ShopState.NewId(), ["createdAt"] = DateTime.UtcNow };
        r.State.PasswordResetRequests.Add(request);
        return new Reply { Status = 202, Json = new JObject { ["id"] = request["id"], ["email"] = user.Email } };
    }

    // The app sends the whole User; accountNumber null keeps the card number.
    private static object UpdateProfile(Req r)
    {
        var user = r.NeedUser(r.Route("id"));
        var first = r.Str("firstName")?.Trim();
        var last = r.Str("lastName")?.Trim();
        CheckNames(r, first, last);
        var email = r.Str("email") == null ? user.Email : CheckEmail(r, r.Str("email"), user);
        user.Phone = string.IsNullOrWhiteSpace(r.Str("phoneNumber")) ? user.Phone : CheckPhone(r, r.Str("phoneNumber"));
        user.FirstName = first ?? user.FirstName;
        user.LastName = last ?? user.LastName;
        user.Email = email;
        user.ImagePath = r.Str("ImagePath") ?? user.ImagePath;
        return Views.User(user);
    }

    // Account deletion (a GET, as the app calls it): the user's tokens stop working; orders stay.
    private static object Remove(Req r)
    {
        var user = r.NeedUser(r.Route("id"));
        r.State.Users.Remove(user);
        r.State.Wishlist.RemoveAll(w => w.User == user.Id);
        r.State.Carts.Where(c => c.UserId == user.Id && c.State == "cart").ToList().ForEach(c => c.State = "abandoned");
        r.State.Devices.Where(d => d.ClientId == user.Id).ToList().ForEach(d => d.ClientId = null);
        return new JObject { ["id"] = user.Id, ["removed"] = true };
    }

    // {"product": raw id}; a product already in the wishlist answers 200 with the existing item.
    private static object AddToWishlist(Req r)
    {
        var user = r.NeedUser();
        var product = r.State.Product(r.Str("product")) ?? throw r.Fail(404, "Товар не знайдено.", "Product not found.");
        var item = r.State.Wishlist.FirstOrDefault(w => w.User == user.Id && w.Product == product.Id);
        if (item != null) return WishlistItem(item);
        r.State.Wishlist.Add(item = new WishlistItemData { Id = ShopState.NewId(), User = user.Id, Product = product.Id });
        return Reply.Created(WishlistItem(item));
    }
}
