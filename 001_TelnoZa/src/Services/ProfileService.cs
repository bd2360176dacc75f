/*
 * Tracks whether a user is signed in and which user id the current token carries. It also wraps
 * the user, message, callback and account-removal endpoints. State is set once by InitAsync and
 * then kept current by the auth service's TokenChanged event. Most calls build their URL from
 * UserId, so one of those two must have run first. Most methods log errors and rethrow them, while
 * GetMessagesAsync and DeleteAccountAsync throw ResponseException without logging.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics.CodeAnalysis;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Prism.Mvvm;
using TelnoZa.Contracts;
using TelnoZa.CoreResources;
using TelnoZa.Exceptions;
using TelnoZa.Extentions;
using TelnoZa.Models;
using TelnoZa.Utils;

namespace TelnoZa.Services
{
    public class ProfileService : BindableBase, IProfileService
    {
        private readonly ILogService _logService;
        private readonly IBaseAPI BaseAPI;
        private readonly IAuthService AuthService;

        private bool _isAuthorized;

        /// <summary>
        /// Raises change notification so bound views can react. It is true only when the current
        /// token is non-blank.
        /// </summary>
        public bool IsAuthorized
        {
            get => _isAuthorized;
            set => SetProperty(ref _isAuthorized, value);
        }

        /// <summary>
        /// Id taken from the current token through GetIdFromToken. It is used as the path segment
        /// in user URLs and as the user filter for messages.
        /// </summary>
        public string UserId { get; private set; }

        public ProfileService(ILogService logService, 
                              IBaseAPI baseAPI,
                              IAuthService authService)
        {
            _logService = logService;
            BaseAPI = baseAPI;
            AuthService = authService;
            // This subscription keeps IsAuthorized and UserId current after sign-in or sign-out
            // without calling InitAsync again.
            AuthService.TokenChanged += AuthService_TokenChanged;
        }

        public async Task InitAsync()
        {
            try
            {
                var token = await AuthService.GetTokenAsync();

                // UserId is set before IsAuthorized here, so a listener reacting to IsAuthorized
                // already sees the new id.
                UserId = token.GetIdFromToken();
                IsAuthorized = token.NotNullOrWhiteSpace();
            }
            catch (Exception e)
            {
                _logService.Debug(this, exception: e);

                // Any failure while reading the token resets this service to signed-out state and
                // signs out through the auth service, so both end up signed out.
                UserId = "";
                IsAuthorized = false;

                await AuthService.SignOut();
            }
        }

        public async Task<User> GetCurrentUserAsync()
        {
            try
            {
                // Returns null instead of throwing when no one is signed in. A non-success
                // response throws APIResponseException.
                if (!IsAuthorized) return null;

                var response = await BaseAPI.SendAsync<User>($"{Constants.USERS_URL}{UserId}", RequestMethodType.GET, headers: BaseAPI.GetHydraHeaders());
                if (response.Succeed) return response.ResponseObject;
                else throw new APIResponseException(response);
            }
            catch (Exception e)
            {
                _logService.Debug(this, exception: e);
                throw;
            }
        }

        private void AuthService_TokenChanged(object sender, TokenChangedEventArgs e)
        {
            // Uses the same derivation as InitAsync, but in the opposite order: IsAuthorized
            // changes before UserId, so a listener reacting to IsAuthorized here still sees the
            // old UserId.
            IsAuthorized = e.Token.NotNullOrWhiteSpace();
            UserId = e.Token.GetIdFromToken();
        }

        public async Task UpdateUserAsync(User user)
        {
            try
            {
                // The URL uses the passed user's own Id, not UserId, so whichever user object is
                // given is the one updated.
                var url = $"{Constants.USERS_URL}{user.Id}";
                var response = await BaseAPI.SendAsync(url, RequestMethodType.PUT, user, BaseAPI.GetHydraHeaders());
                if (!response.Succeed) throw new APIResponseException(response);

            }
            catch (Exception e)
            {
                _logService.Debug(this, exception: e);
                throw;
            }
        }


        public async Task SendCallbackRequestAsync(string phoneNumber)
        {
            try
            {
                var request = new
                {
                    phone = phoneNumber
                };

                var url = $"{Constants.COMMON_API_URL}/callback_requests";
                // Sent without Hydra headers, unlike the user calls. A failure throws a plain
                // Exception carrying the server's error text.
                var response = await BaseAPI.SendAsync(url, RequestMethodType.POST, request);
                if (!response.Succeed) throw new Exception(response.Errors);
            }
            catch (Exception e)
            {
                _logService.Debug(this, exception: e);
                throw;
            }
        }

        public async Task<List<Message>> GetMessagesAsync(int page, int itemsPerPage = 30, CancellationToken cancellationToken = default)
        {
            // For example, page 2 with the default size gives user set to UserId, page=2 and
            // itemsPerPage=30, which ToQuery turns into the query string of MESSAGES_URL.
            var query = new NameValueCollection();
            query["user"] = UserId;
            query["page"] = page.ToString();
            query["itemsPerPage"] = itemsPerPage.ToString();

            var uriBuilder = new UriBuilder(Constants.MESSAGES_URL);
            uriBuilder.Query = query.ToQuery();
            var url = uriBuilder.ToString();

            // The body goes through DeserializeHydraMember instead of plain deserialization, and
            // no Hydra headers are sent.
            var response = await BaseAPI.SendAsync<List<Message>>(url, RequestMethodType.GET, deserializeFunc: BaseAPI.DeserializeHydraMember<List<Message>>, cancellationToken: cancellationToken);
            if (!response.Succeed) throw new ResponseException(response);

            return response.ResponseObject;
        }

        public async Task DeleteAccountAsync(CancellationToken cancellationToken = default)
        {
            // Removal is requested with a GET on the user's remove path, and the cancellation
            // token is passed through.
            var response = await BaseAPI.SendAsync($"{Constants.USERS_URL}{UserId}/remove", RequestMethodType.GET, cancellationToken: cancellationToken);
            if (!response.Succeed) throw new ResponseException(response);
        }
    }
}
