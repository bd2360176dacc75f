/*
 * Cashback queries; it raises PropertyChanged, so bindings to Available can follow changes in the
 * balance.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using TelnoZa.Models;

namespace TelnoZa.Contracts
{
    public interface ICashbackService : INotifyPropertyChanged
    {
        decimal Available { get; }

        Task<Cashback> GetCashbackAsync();
        Task<List<CashbackPageItem>> GetCashbackPageItemsAsync();
    }
}
