/*
 * Checks the JSON converters on the app's models. A bool is read from 1, 0, true or a quoted "1"
 * and written back as 1. Filter items are read from an object map or an array, and filter
 * parameters from an object or an empty array. An unrecognised or null gateway is read as unknown.
 */
using Newtonsoft.Json;
using TelnoZa.Models;
using Xunit;

namespace TelnoZa.Tests
{
    public class JsonConvertersTests
    {
        [Theory]
        [InlineData("1", true)]
        [InlineData("0", false)]
        [InlineData("true", true)]
        [InlineData("\"1\"", true)]
        public void Int_or_bool_reads_into_a_bool(string json, bool expected)
        {
            var comment = JsonConvert.DeserializeObject<Comment>($"{{\"enable\":{json}}}");

            Assert.Equal(expected, comment.Enable);
        }

        [Fact]
        public void A_bool_is_written_back_as_an_int()
        {
            var json = JsonConvert.SerializeObject(new Comment { Enable = true });

            Assert.Contains("\"enable\":1", json);
        }

        [Fact]
        public void Filter_items_read_from_an_object_map_or_an_array()
        {
            // From the map only the values are kept, in the map's order, and a missing quantity is
            // allowed.
            var fromMap = JsonConvert.DeserializeObject<BaseFilter>("{\"items\":{\"red\":{\"value\":\"red\",\"quantity\":3},\"blue\":{\"value\":\"blue\"}}}");
            var fromArray = JsonConvert.DeserializeObject<BaseFilter>("{\"items\":[{\"value\":\"red\"}]}");

            Assert.Equal(new[] { "red", "blue" }, fromMap.Values.ConvertAll(x => x.Value));
            Assert.Equal(3, fromMap.Values[0].Quantity);
            Assert.Equal("red", Assert.Single(fromArray.Values).Value);
        }

        [Fact]
        public void Filter_parameters_read_an_object_and_tolerate_an_empty_array()
        {
            var filled = JsonConvert.DeserializeObject<FiltersResponse>(
                "{\"parameters\":{\"size\":{\"parameterName\":\"size\",\"items\":[{\"value\":\"M\"}]},\"price\":{\"min\":100,\"max\":900}}}");
            // An empty array gives a Parameters object instead of null, so reading Price from it
            // gives null.
            var empty = JsonConvert.DeserializeObject<FiltersResponse>("{\"parameters\":[]}");

            Assert.Equal("size", filled.Parameters.Size.ParameterName);
            // The price's min and max land in LowerValue and UpperValue.
            Assert.Equal((100d, 900d), (filled.Parameters.Price.LowerValue, filled.Parameters.Price.UpperValue));
            Assert.NotNull(empty.Parameters);
            Assert.Null(empty.Parameters.Price);
        }

        [Theory]
        [InlineData("\"liqpay\"", Gateway.liqpay)]
        [InlineData("\"bitcoin\"", Gateway.unknown)]
        [InlineData("null", Gateway.unknown)]
        public void A_gateway_the_app_does_not_know_reads_as_unknown(string json, Gateway expected)
        {
            var payment = JsonConvert.DeserializeObject<Payment>($"{{\"gateway\":{json}}}");

            Assert.Equal(expected, payment.Gateway);
        }
    }
}
