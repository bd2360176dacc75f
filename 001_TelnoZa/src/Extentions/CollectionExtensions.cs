/*
 * Helpers that turn sequences into observable collections, name-value pairs into a URL query
 * string, and any object into JSON text using Json.NET's default settings.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Web;
using MvvmHelpers;
using Newtonsoft.Json;

namespace TelnoZa.Extentions
{
    public static class CollectionExtensions
    {
        /// <summary>
        /// A null source gives an empty collection instead of an exception.
        /// </summary>
        public static ObservableCollection<T> ToObservableCollection<T>(this IEnumerable<T> source) =>
            new ObservableCollection<T>(source ?? Enumerable.Empty<T>());

        public static ObservableRangeCollection<T> ToObservableRangeCollection<T>(this IEnumerable<T> source) =>
            new ObservableRangeCollection<T>(source ?? Enumerable.Empty<T>());

        /// <summary>
        /// "?key=value&amp;..." with the values URL-encoded; an empty collection gives "?".
        /// </summary>
        public static string ToQuery(this NameValueCollection collection)
        {
            // A key with several values repeats, so tag=a and tag=b give "?tag=a&tag=b". A key
            // whose value is null still appears as "key=". Only the values are URL-encoded, not
            // the keys.
            var pairs = collection.AllKeys
                .SelectMany(key => (collection.GetValues(key) ?? new string[] { null })
                    .Select(value => $"{key}={HttpUtility.UrlEncode(value ?? string.Empty)}"));
            return "?" + string.Join("&", pairs);
        }

        public static string ToJson(this object value) => JsonConvert.SerializeObject(value);
    }
}
