/*
 * HTTP gateway shared by the services. Plain, typed and multipart sends all return
 * ApiServiceResponse envelopes, with GET and POST as the default methods, and an optional
 * deserializeFunc turns the response text into the typed result.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Prism.Navigation;

namespace TelnoZa.Contracts
{
    public interface IBaseAPI
    {
        HttpClient Client { get; }

        void SetNavigationService(INavigationService navigationService);

        Dictionary<string, string> GetHydraHeaders();

        /// <summary>
        /// Every send overload defaults refreshIfUnauthorize to true and accepts extra headers and
        /// a cancellation token.
        /// </summary>
        Task<ApiServiceResponse> SendAsync(string url, RequestMethodType type = RequestMethodType.GET, object body = null,
            Dictionary<string, string> headers = null, bool refreshIfUnauthorize = true, CancellationToken cancellationToken = default);

        Task<ApiServiceResponse<T>> SendAsync<T>(string url, RequestMethodType type = RequestMethodType.GET,
            object body = null, Func<string, ApiServiceResponse<T>> deserializeFunc = default,
            Dictionary<string, string> headers = null, bool refreshIfUnauthorize = true, CancellationToken cancellationToken = default)
            where T : new();

        Task<ApiServiceResponse<T>> SendMultipartAsync<T>(string url, List<string> files = null, object body = null, RequestMethodType type = RequestMethodType.POST,
            Func<string, ApiServiceResponse<T>> deserializeFunc = default, Dictionary<string, string> headers = null,
            bool refreshIfUnauthorize = true, CancellationToken cancellationToken = default)
            where T : new();

        /// <summary>
        /// Its signature matches deserializeFunc (string in, ApiServiceResponse&lt;T&gt; out), so
        /// it can be passed as that argument.
        /// </summary>
        ApiServiceResponse<T> DeserializeHydraMember<T>(string str) where T : new();
    }
}
