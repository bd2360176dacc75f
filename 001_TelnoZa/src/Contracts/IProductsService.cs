/*
 * Async contract for the catalogue: single products, paged product lists, product groups and
 * variants, shop availability, size tables, recommendations and promo lookup by code. The list
 * calls share one paging shape: pageSize, page, a SortingItem and filters.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using TelnoZa.Models;

namespace TelnoZa.Contracts
{
    public interface IProductsService
    {
        Task<Product> GetProductAsync(string id);

        /// <summary>
        /// Category lists are keyed by a hydraId string, whereas the sale, novelty and label lists
        /// below take a Category object to narrow their results.
        /// </summary>
        Task<IEnumerable<Product>> GetProductsByCategoryAsync(string hydraId, int pageSize, int page, SortingItem sorting, IEnumerable<BaseFilter> filters);

        Task<IEnumerable<Product>> GetSaleProductsAsync(int pageSize, int page, SortingItem sorting, Category category, IEnumerable<BaseFilter> filters);
        
        Task<IEnumerable<Product>> GetNoveltyProductsAsync(int pageSize, int page, SortingItem sorting, Category category, IEnumerable<BaseFilter> filters);

        Task<IEnumerable<Product>> GetProductsByLabelsAsync(string labelId, int pageSize, int page, SortingItem sorting, Category category, IEnumerable<BaseFilter> filters);

        /// <summary>
        /// loadVariants defaults to false, so a caller must ask for variants explicitly.
        /// </summary>
        Task<IEnumerable<Product>> GetProductsGroupAsync(string productId, bool loadVariants = false);

        /// <summary>
        /// filters is optional here and defaults to null, unlike the other list calls, where it
        /// must be passed.
        /// </summary>
        Task<IEnumerable<Product>> GetProductsBySearchAsync(string search,
                                                            int pageSize, 
                                                            int page, 
                                                            SortingItem sorting,
                                                            IEnumerable<BaseFilter> filters = null);

        Task<IEnumerable<ProductAvailability>> GetProductShopsAvailabilityAsync(Product product);

        /// <summary>
        /// Variants can be fetched per product, optionally for a list of sizes, or by id through
        /// GetVariantAsync and GetVariantsByIdsAsync.
        /// </summary>
        Task<IEnumerable<Variant>> GetProductVariantsAsync(string productId, List<string> sizes = null);
        Task<Product> GetProductWithVariantsAsync(string productId);
        Task<Product> GetProductByUrlAsync(string url, CancellationToken cancellationToken = default);
        Task<string> GetSizeTableAsync(string productId);
        Task<Variant> GetVariantAsync(string variantId);
        Task<List<Variant>> GetVariantsByIdsAsync(List<string> ids);
        Task<IEnumerable<Product>> GetRecommendedProductsAsync(string productId, CancellationToken ct = default);
        Task<Promo> GetPromoByCode(string promoCode);
    }
}
