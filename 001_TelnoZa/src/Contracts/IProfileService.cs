/*
 * Profile contract for the signed-in user: fetching and updating the account, callback requests,
 * paged messages and account deletion. It extends INotifyPropertyChanged, so IsAuthorized and
 * UserId can be bound.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using TelnoZa.Models;

namespace TelnoZa.Contracts
{
    public interface IProfileService : INotifyPropertyChanged
    {
        bool IsAuthorized { get; }
        string UserId { get; }

        Task InitAsync();
        Task<User> GetCurrentUserAsync();
        Task UpdateUserAsync(User user);
        Task SendCallbackRequestAsync(string phoneNumber);
        /// <summary>
        /// itemsPerPage defaults to 30.
        /// </summary>
        Task<List<Message>> GetMessagesAsync(int page, int itemsPerPage = 30, CancellationToken cancellationToken = default);
        Task DeleteAccountAsync(CancellationToken cancellationToken = default);
    }
}
