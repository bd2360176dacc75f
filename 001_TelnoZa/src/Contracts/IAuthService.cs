/*
 * Account and token operations. Most of them return an ApiServiceResponse envelope, while token
 * refresh reports success only as a bool and GetTokenAsync yields the token string.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using TelnoZa.Models;

namespace TelnoZa.Contracts
{
    public interface IAuthService
    {
        event EventHandler<TokenChangedEventArgs> TokenChanged;

        Task<ApiServiceResponse> RegisterNew(User user, string password);
        Task<ApiServiceResponse> SignIn(string email, string password);
        /// <summary>
        /// The only call in this contract that accepts a cancellation token.
        /// </summary>
        Task<bool> RefreshTokenAsync(CancellationToken cancellationToken = default);
        Task<ApiServiceResponse> SignOut();
        Task<ApiServiceResponse> UpdatePasswordAsync(string id, string password, string newPassword);
        Task<ApiServiceResponse> RequestPasswordResetAsync(string email);
        Task<string> GetTokenAsync();
    }
}
