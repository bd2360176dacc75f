/*
 * Contract returning the list of shops, with no paging or filter.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TelnoZa.Models;

namespace TelnoZa.Contracts
{
    public interface IShopsService
    {
        Task<IEnumerable<ShopModel>> GetShopsAsync();
    }
}
