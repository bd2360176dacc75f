/*
 * An exception that carries the Promo involved and, optionally, the API response. ActiveResponse
 * returns that response typed as ApiServiceResponse<ActiveResponse>, or null when it is absent or
 * of another type.
 */
using System;
using TelnoZa.Contracts;
using TelnoZa.Models;

namespace TelnoZa.Exceptions
{
    public class PromoException : Exception
    {
        public Promo Promo { get; }

        public IApiServiceResponse Response { get; }

        public ApiServiceResponse<ActiveResponse> ActiveResponse => Response as ApiServiceResponse<ActiveResponse>;

        public PromoException(string message, Promo promo, IApiServiceResponse response = null) : base(message)
        {
            Promo = promo;
            Response = response;
        }
    }
}
