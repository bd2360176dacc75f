/*
 * Result envelopes returned by the API layer. Succeed, Errors and a nullable StatusCode form the
 * shared IApiServiceResponse view. The non-generic form keeps the body as a raw string, and the
 * generic form carries a typed body plus a HydraItemsCount.
 */
using System;
using System.Net;

namespace TelnoZa.Contracts
{
    public interface IApiServiceResponse
    {
        bool Succeed { get; }
        string Errors { get; }
        HttpStatusCode? StatusCode { get; }
    }

    public class ApiServiceResponse : IApiServiceResponse
    {
        public bool Succeed { get; set; }
        public string Errors { get; set; }
        public HttpStatusCode? StatusCode { get; set; }
        public string ResponseObject { get; set; }
        public string ErrorType { get; set; }
    }

    public class ApiServiceResponse<T> : IApiServiceResponse
    {
        public bool Succeed { get; set; }
        public string Errors { get; set; }
        public HttpStatusCode? StatusCode { get; set; }
        public T ResponseObject { get; set; }
        public int HydraItemsCount { get; set; }
        public string ErrorType { get; set; }
    }

    /// <summary>
    /// Passes the new token to TokenChanged subscribers; the value is fixed when the instance is
    /// constructed.
    /// </summary>
    public class TokenChangedEventArgs : EventArgs
    {
        public TokenChangedEventArgs(string token)
        {
            Token = token;
        }

        public string Token { get; }
    }
}
