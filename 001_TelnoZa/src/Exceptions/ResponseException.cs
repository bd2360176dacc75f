/*
 * Adds nothing to APIResponseException and passes the API response straight to its constructor.
 */
using TelnoZa.Contracts;
using TelnoZa.Utils;

namespace TelnoZa.Exceptions
{
    public class ResponseException : APIResponseException
    {
        public ResponseException(IApiServiceResponse response) : base(response)
        {
        }
    }
}
