/*
 * Filter and sorting options; GetFiltersAsync takes a category id together with an existing filter
 * sequence.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TelnoZa.Models;

namespace TelnoZa.Contracts
{
    public interface IFiltersService
    {
        Task<IEnumerable<BaseFilter>> GetFiltersAsync(string hydraCategoryId, IEnumerable<BaseFilter> filters);
        Task<IEnumerable<SortingItem>> GetSortingItemsAsync();
    }
}
