/*
 * Holds the result of creating an order on top of BaseHydraModel. It has two string tokens,
 * tokenValue and token, each read from its own JSON field and raising a change notification when
 * set.
 */
namespace TelnoZa.Models
{
    public class CreateOrderResult : BaseHydraModel
    {
        private string _tokenValue;
        private string _token;

        [Newtonsoft.Json.JsonProperty( PropertyName = "tokenValue" )]
        public string TokenValue 
        {
            set
            {
                SetProperty(ref _tokenValue, value);
            }
            get
            {
                return _tokenValue;
            }
        }

        [Newtonsoft.Json.JsonProperty(PropertyName = "token")]
        public string Token 
        {
            set
            {
                SetProperty(ref _token, value);
            }
            get
            {
                return _token;
            }
        }
    }
}
