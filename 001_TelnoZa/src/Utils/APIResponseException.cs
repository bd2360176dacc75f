/*
 * Exception that carries a failed API response and uses its Errors text as the message.
 */
using System;

using TelnoZa.Contracts;

namespace TelnoZa.Utils
{
    public class APIResponseException : Exception
    {
        public IApiServiceResponse Response { get; set; }

        public APIResponseException(IApiServiceResponse response) : base(response.Errors)
        {
            Response = response;
        }
    }
}
