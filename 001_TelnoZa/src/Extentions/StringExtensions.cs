/*
 * String helpers: null-safe emptiness checks callable as extensions, extraction of an id from a
 * hydra IRI or a JWT, and lookup of LocalizationResource texts with a fallback.
 */
using System;
using System.Text;
using Newtonsoft.Json.Linq;
using TelnoZa.Localization;

namespace TelnoZa.Extentions
{
    public static class StringExtensions
    {
        public static bool IsNullOrWhiteSpace(this string value) => string.IsNullOrWhiteSpace(value);

        public static bool IsNullOrEmpty(this string value) => string.IsNullOrEmpty(value);

        public static bool NotNullOrEmpty(this string value) => !string.IsNullOrEmpty(value);

        public static bool NotNullOrWhiteSpace(this string value) => !string.IsNullOrWhiteSpace(value);

        /// <summary>
        /// "/_product/products/{id}" → "{id}": the last segment of a hydra IRI.
        /// </summary>
        public static string GetIdFromHydra(this string hydraId)
        {
            if (string.IsNullOrWhiteSpace(hydraId)) return hydraId;
            // The query is cut off and trailing slashes are removed first, so
            // "/_product/products/42/?x=1" still gives "42".
            var path = hydraId.Split('?')[0].TrimEnd('/');
            // Text with no slash comes back whole, since LastIndexOf gives -1 and the substring
            // starts at 0.
            return path.Substring(path.LastIndexOf('/') + 1);
        }

        /// <summary>
        /// The "id" claim of a JWT (user token or cart token); empty for an empty token.
        /// </summary>
        public static string GetIdFromToken(this string token)
        {
            if (string.IsNullOrWhiteSpace(token)) return string.Empty;
            var parts = token.Split('.');
            // Anything other than three dot-separated parts throws FormatException instead of
            // returning empty text.
            if (parts.Length != 3) throw new FormatException("The token is not a JWT");
            // The payload is base64url: '-' and '_' map back to '+' and '/', and '=' padding is
            // restored up to a multiple of four. For example, a 10-character payload gets two '=',
            // and an 8-character one gets none.
            var payload = parts[1].Replace('-', '+').Replace('_', '/');
            payload = payload.PadRight(payload.Length + (4 - payload.Length % 4) % 4, '=');
            var claims = JObject.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(payload)));
            // Returns null when the payload has no "id" claim. Invalid base64 or invalid JSON
            // throws.
            return claims.Value<string>("id");
        }

        /// <summary>
        /// Uses the key itself as the fallback, so an unknown key is shown as is.
        /// </summary>
        public static string Localize(this string key) =>
            key.GetLocalizationByKey(key);

        public static string GetLocalizationByKey(this string key, string defaultValue)
        {
            if (string.IsNullOrWhiteSpace(key)) return defaultValue;
            // Looks the key up in the culture set on LocalizationResource, and a missing resource
            // gives the default value.
            return LocalizationResource.ResourceManager.GetString(key, LocalizationResource.Culture) ?? defaultValue;
        }
    }
}
