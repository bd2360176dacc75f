/*
 * Handles account sign-up, sign-in, sign-out, password changes and the bearer token through the
 * shared API client, keeping credentials in Xamarin.Essentials SecureStorage and Preferences. The
 * constructor starts InitTokenAsync in the background to load the saved token, and GetTokenAsync
 * waits on tokenTCS until that load ends. Every write to Token, whether from sign-in, sign-out or
 * the initial load, raises TokenChanged and saves the value to secure storage again. RegisterNew
 * and RefreshTokenAsync both end in SignIn, the only place here that takes a new token from the
 * server.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using TelnoZa.Contracts;
using TelnoZa.Extentions;
using TelnoZa.Models;
using TelnoZa.Utils;
using Xamarin.Essentials;

namespace TelnoZa.Services
{
    public class AuthService : IAuthService
    {
        readonly ILogService _logService;
        readonly IBaseAPI BaseAPI;

        /// <summary>
        /// Backing field; the setter below turns null into "", so after the first assignment
        /// readers never get null.
        /// </summary>
        string _token;
        string Token
        {
            get { return _token; }
            set
            {
                _token = value ?? "";
                // OnTokenChange is async void, so the event fires and the storage write starts
                // without the setter waiting for either to finish.
                OnTokenChange(value ?? "");
            }
        }

        public event EventHandler<TokenChangedEventArgs> TokenChanged;

        /// <summary>
        /// Completed once the initial token load finishes; InitTokenAsync then sets the field to
        /// null so later GetTokenAsync calls skip the wait.
        /// </summary>
        private TaskCompletionSource<bool> tokenTCS;

        public AuthService(ILogService logService, IBaseAPI baseAPI)
        {
            this._logService = logService;
            this.BaseAPI = baseAPI;
            tokenTCS = new TaskCompletionSource<bool>();
            // Not awaited: the constructor returns at once, and callers that need the stored token
            // should go through GetTokenAsync.
            Task.Run(async () => await InitTokenAsync());
        }


        public async Task<ApiServiceResponse> RegisterNew(User user, string password)
        {
            var request = new
            {
                Name = user.FirstName,
                LastName = user.LastName,
                Email = user.Email,
                Telephone = user.PhoneNumber,
                Password = password
            };
            var response = await BaseAPI.SendAsync("https://shop.example/_user/users", RequestMethodType.POST, request, BaseAPI.GetHydraHeaders());
            if (!response.Succeed)
                return response;

            ApiServiceResponse aResponse = null;

            // Signs in right after registration, retrying up to 10 times with a 100 ms pause after
            // each failure, so ten failures add about one second of delay; the last attempt's
            // response is returned either way.
            for (int i = 0; i < 10; i++)
            {
                aResponse = await SignIn(user.Email, password);
                if (aResponse.Succeed)
                    break;
                await Task.Delay(100);
            }
            return aResponse;

        }

        public async Task<ApiServiceResponse> SignIn(string email, string password)
        {
            var request = new
            {
                Email = email,
                Password = password
            };
            var response = await BaseAPI.SendAsync<Dictionary<string, string>>("https://shop.example/_user/auth/login_check", RequestMethodType.POST, request, null, BaseAPI.GetHydraHeaders());

            if (response.Succeed)
            {
                // The token is stored here and again through the Token setter; the password is
                // kept so RefreshTokenAsync can sign in again later.
                await SecureStorage.SetAsync("token", response.ResponseObject["token"]);
                await SecureStorage.SetAsync("password", password);
                Token = response.ResponseObject["token"];
                Preferences.Set("email", email);
            }
            // Returns a plain response so callers never receive the token dictionary.
            return new ApiServiceResponse()
            {
                Succeed = response.Succeed,
                Errors = response.Errors,
                StatusCode = response.StatusCode,
                ErrorType = response.ErrorType
            };
        }

        public async Task<bool> RefreshTokenAsync(CancellationToken cancellationToken = default)
        {
            // Signs in again with saved credentials; a missing email or password or a failed
            // sign-in signs the user out and returns false. The password is looked up in
            // Preferences first, then in SecureStorage.
            var email = Preferences.Get("email", "");
            var password = Preferences.Get("password", "");

            if (email.IsNullOrEmpty())
            {
                await SignOut();
                return false;
            }
            if (password.IsNullOrEmpty())
            {
                password = await SecureStorage.GetAsync("password");
            }

            // Cancellation is checked only between steps; the storage read and the sign-in call
            // are not given the token.
            cancellationToken.ThrowIfCancellationRequested();

            if (password.IsNullOrEmpty())
            {
                await SignOut();
                return false;
            }

            cancellationToken.ThrowIfCancellationRequested();

            var response = await SignIn(email, password);
            if (!response.Succeed)
            {
                await SignOut();
                return false;
            }

            cancellationToken.ThrowIfCancellationRequested();

            return response.Succeed;
            
        }

        /// <summary>
        /// Nothing is awaited inside, so the method completes synchronously and always reports
        /// success.
        /// </summary>
        public async Task<ApiServiceResponse> SignOut()
        {
            // Raises TokenChanged with an empty string; CartToken is removed below, so cart state
            // goes along with the account data.
            Token = "";
            Preferences.Remove("email");
            Preferences.Remove("password");
            SecureStorage.Remove("password");
            SecureStorage.Remove("token");
            Preferences.Remove("CartToken");
            return new ApiServiceResponse()
            {
                Succeed = true
            };
        }

        public async Task<ApiServiceResponse> UpdatePasswordAsync(string id, string password, string newPassword)
        {
            var url = "https://shop.example/_user/users/" + id + "/password";
            var request = new {
                oldPassword = password,
                newPassword = newPassword
            };
            var headers = BaseAPI.GetHydraHeaders();
            // The request is authorized with the in-memory token, read directly rather than
            // through GetTokenAsync.
            headers.Add("Authorization", $"Bearer {Token}");

            var response = await BaseAPI.SendAsync(url, RequestMethodType.PUT, request, headers);
            if (response.Succeed)
            {
                // Keeps the stored password in step with the server so a later refresh signs in
                // with the new one.
                await SecureStorage.SetAsync("password", newPassword);
            }
            return response;
        }

        public async Task<ApiServiceResponse> RequestPasswordResetAsync(string email)
        {
            var url = "https://shop.example/_user/users/password_request";

            var request = new {
                email = email
            };
           
            return await BaseAPI.SendAsync(url, RequestMethodType.POST, request, BaseAPI.GetHydraHeaders());
        }

        public async Task<string> GetTokenAsync()
        {
            // Takes a local copy because InitTokenAsync sets the field to null when it finishes;
            // awaiting the copy stays valid either way.
            var tcs = tokenTCS;
            if(tcs != null)
            {
                await tcs.Task;
            }
            return Token;
        }

        public async Task InitTokenAsync()
        {
            try
            {
                // Recreates the completion source if an earlier run has already cleared it, so a
                // repeated call still gives waiters something to await.
                tokenTCS ??= new TaskCompletionSource<bool>();
                Token = await SecureStorage.GetAsync("token");
                tokenTCS.TrySetResult(true);
            }
            catch (Exception ex)
            {
                _logService.Debug(this, null, ex);
                // Waiters are released with false on failure, so GetTokenAsync still returns, with
                // whatever Token currently holds.
                tokenTCS?.TrySetResult(false);
                return;
            }
            finally
            {
                // Runs after success and failure alike.
                tokenTCS = null;
            }
        }

        private async void OnTokenChange(string token)
        {
            TokenChanged?.Invoke(this, new TokenChangedEventArgs(token));
            await SecureStorage.SetAsync("token", token);
        }
    }
}
