/*
 * Checks core helpers. Switching culture changes the localized texts, a token yields its id claim,
 * the Android reflection helper filters properties by the static and public flags, and Hydra ids
 * and query strings are built from paths and name-value pairs.
 */
using System;
using System.Collections.Specialized;
using System.Globalization;
using System.Text;
using TelnoZa.Extentions;
using TelnoZa.Localization;
using Xunit;

namespace TelnoZa.Tests
{
    public class CoreRulesTests
    {
        [Fact]
        public void Texts_follow_the_chosen_language()
        {
            // The culture stays as it was last set, uk-UA here, after the test ends.
            Extending.TrySetCulture("en");
            var english = LocalizationResource.Account;
            Assert.Equal("en", LocalizationResource.Culture.Name);
            Extending.TrySetCulture("uk-UA");
            var ukrainian = LocalizationResource.Account;

            Assert.NotEqual(english, ukrainian);
            Assert.Equal(ukrainian, "Account".Localize());
            Assert.Equal("fallback", "NoSuchKey".GetLocalizationByKey("fallback"));
        }

        [Fact]
        public void The_id_of_a_token_is_its_id_claim()
        {
            // Each part is written as base64url with the padding removed, the form a token's
            // header and payload take.
            string Part(string json) => Convert.ToBase64String(Encoding.UTF8.GetBytes(json)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
            var token = $"{Part("{\"alg\":\"HS256\"}")}.{Part("{\"id\":\"5c1a-7f\",\"sub\":\"x\"}")}.sig";

            Assert.Equal("5c1a-7f", token.GetIdFromToken());
            // An empty string gives an empty id, while text with no token parts throws
            // FormatException.
            Assert.Equal("", "".GetIdFromToken());
            Assert.Throws<FormatException>(() => "not-a-token".GetIdFromToken());
        }

        /// <summary>
        /// Holds one public instance, one private instance and one public static property, so each
        /// flag pair picks exactly one, and no flags picks all three.
        /// </summary>
        private class Probe
        {
            public int Shown { get; set; }
            private int Hidden { get; set; }
            public static int Shared { get; set; }
        }

        [Fact]
        public void Properties_are_looked_up_as_asked_and_all_of_them_when_nothing_is_asked()
        {
            var reflection = new TelnoZa.Droid.Implementations.NativeReflection_Android();

            Assert.Equal(3, reflection.GetProperties(typeof(Probe)).Length);
            Assert.Equal("Hidden", Assert.Single(reflection.GetProperties(typeof(Probe), isStatic: false, isPublic: false)).Name);
            Assert.Equal("Shared", Assert.Single(reflection.GetProperties(typeof(Probe), isStatic: true, isPublic: true)).Name);
        }

        [Fact]
        public void Hydra_ids_and_queries()
        {
            // The id is the last path segment. The query starts with ? and escapes a value's
            // slashes as %2f.
            Assert.Equal("42", "/_product/products/42".GetIdFromHydra());
            Assert.Equal("?category=%2f_product%2fcategories%2f1&page=2", new NameValueCollection { { "category", "/_product/categories/1" }, { "page", "2" } }.ToQuery());
        }
    }
}
