/*
 * Category lookups: the full list, or a single category found by URL or by id, with only the
 * single lookups being cancellable.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using TelnoZa.Models;

namespace TelnoZa.Contracts
{
    public interface ICategoriesService
    {
        Task<IEnumerable<Category>> GetCategoriesAsync();
        Task<Category> GetCategoryByUrlAsync(string url, CancellationToken cancellationToken = default);
        Task<Category> GetCategoryByIdAsync(string categoryId, CancellationToken cancellationToken = default);
    }
}
