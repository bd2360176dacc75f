/*
 * Payment gateways, read from JSON through PaymentMethodTolerantConvert; unknown is 0, the
 * default.
 */
using Newtonsoft.Json;
using TelnoZa.Converters.JsonConverters;

namespace TelnoZa.Models
{
    [JsonConverter(typeof(PaymentMethodTolerantConvert))]
    public enum Gateway
    {
        unknown,
        offline,
        liqpay,
        privat24,
        WayForPay
    }
}
