/*
 * Checks BaseAPI against a FakeHandler that plays back queued status codes and bodies and records
 * each request it receives. The tests cover which field of an error body becomes the message, and
 * that a success body that cannot be read still fails. They also cover how a hydra collection
 * yields its members and total, and which headers and JSON body a request carries.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using TelnoZa.Contracts;
using TelnoZa.Localization;
using TelnoZa.Models;
using TelnoZa.Services;
using Xunit;

namespace TelnoZa.Tests
{
    public class BaseApiTests
    {
        /// <summary>
        /// Sets the culture to English before building the client, so ErrorTryLater and the
        /// Accept-Language header the tests compare against are the English ones; the handler is
        /// returned so a test can read its Requests.
        /// </summary>
        static (BaseAPI api, FakeHandler handler) Create(HttpStatusCode code, string body)
        {
            LocalizationResource.Culture = new CultureInfo("en");
            var handler = new FakeHandler().Answer(code, body);
            return (new BaseAPI(new HttpClient(handler), new LogService()), handler);
        }

        /// <summary>
        /// A null expected value means none of the known keys was found, as with an unrelated key
        /// or an HTML body, and the localized try-later text is expected instead.
        /// </summary>
        [Theory]
        [InlineData("{\"Message\":\"from message\",\"detail\":\"from detail\"}", "from message")]
        [InlineData("{\"detail\":\"from detail\",\"hydra:description\":\"from hydra\"}", "from detail")]
        [InlineData("{\"hydra:description\":\"from hydra\"}", "from hydra")]
        [InlineData("{\"other\":1}", null)]
        [InlineData("<html>Bad gateway</html>", null)]
        public async Task An_error_body_gives_message_then_detail_then_hydra_description_else_try_later(string body, string expected)
        {
            var (api, _) = Create(HttpStatusCode.BadRequest, body);

            var response = await api.SendAsync<User>("https://shop.example/_user/users/1");

            Assert.False(response.Succeed);
            Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
            Assert.Equal(expected ?? LocalizationResource.ErrorTryLater, response.Errors);
        }

        [Fact]
        public async Task A_success_whose_body_cannot_be_read_is_a_failure()
        {
            // A JSON array cannot be read as a User, so this 200 answer must still come back as a
            // failure.
            var (api, handler) = Create(HttpStatusCode.OK, "[1,2]");
            // The same answer is given a second time, one for each of the two calls below.
            handler.Answer(HttpStatusCode.OK, "[1,2]");

            var response = await api.SendAsync<User>("https://shop.example/_user/users/1");
            var upload = await api.SendMultipartAsync<User>("https://shop.example/_user/users/1", body: new { Email = "a@b.c" });

            Assert.False(response.Succeed);
            Assert.Equal(LocalizationResource.ErrorTryLater, response.Errors);
            Assert.False(upload.Succeed);
        }

        [Fact]
        public async Task A_hydra_collection_gives_its_members_and_total()
        {
            var (api, handler) = Create(HttpStatusCode.OK,
                "{\"hydra:member\":[{\"id\":\"a\",\"@id\":\"/_order/cities/a\",\"name\":\"Kyiv\"}],\"hydra:totalItems\":7}");

            // HydraItemsCount comes from hydra:totalItems, so it is 7 although the page holds a
            // single member.
            var response = await api.SendAsync<List<City>>("https://shop.example/_order/cities", deserializeFunc: api.DeserializeHydraMember<List<City>>);

            Assert.True(response.Succeed);
            Assert.Equal(7, response.HydraItemsCount);
            Assert.Equal("/_order/cities/a", Assert.Single(response.ResponseObject).HydraId);
            Assert.Equal("application/ld+json", Assert.Single(handler.Requests[0].Headers.Accept).MediaType);
            Assert.Equal("en", Assert.Single(handler.Requests[0].Headers.AcceptLanguage).Value);
        }

        [Fact]
        public async Task A_body_is_sent_as_json_with_the_declared_names()
        {
            var (api, handler) = Create(HttpStatusCode.OK, "{}");

            await api.SendAsync("https://shop.example/_user/auth/login_check", RequestMethodType.POST, new { Email = "a@b.c" });

            Assert.Equal(HttpMethod.Post, handler.Requests[0].Method);
            // The property keeps its declared name Email rather than a camel-cased one.
            Assert.Equal("{\"Email\":\"a@b.c\"}", await handler.Requests[0].Content.ReadAsStringAsync());
        }
    }
}
