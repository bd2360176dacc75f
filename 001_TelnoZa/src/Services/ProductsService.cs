/*
 * Fetches product, variant, size-chart, recommendation and promo data from the remote product API
 * through the injected IBaseAPI, and builds the query strings for paged listing requests. The
 * search, category and label listings each put page, itemsPerPage and sorting into a
 * NameValueCollection, let FillNVCWithFilters append the selected filter values, send with hydra
 * headers and return the Products of the response. Sale, novelty and label lookups all go through
 * one private label method and differ only in the label hydra id they pass. The detail methods
 * request a product and its variants at the same time, then keep only the variants whose size is a
 * key of AvailabilityOptions. Apart from GetPromoByCode, the methods that send requests log a
 * failure with their input through the log service and rethrow it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using TelnoZa.Contracts;
using TelnoZa.Extentions;
using TelnoZa.Models;
using TelnoZa.Models.DTO;

namespace TelnoZa.Services
{
    public class ProductsService : IProductsService
    {
        private const string ProductApiUrl = "https://shop.example/_product";
        /// <summary>
        /// Hydra ids sent as the label parameter by the sale and novelty listings;
        /// GetProductsByLabelsAsync builds the same prefixed form from a bare label id.
        /// </summary>
        private const string SaleLabelHydraId = "/_product/labels/8fad392b-4f69-4484-b4dd-efa0ae72e855";
        private const string NoveltyLabelHydraId = "/_product/labels/7a40a099-78fd-480c-a632-0bfa01f9572f";

        private readonly ILogService _logService;
        private readonly IShopsService ShopsService;
        private readonly IBaseAPI BaseAPI;

        public ProductsService(
            ILogService logService,
            IShopsService shopsService,
            IBaseAPI baseAPI)
        {
            _logService = logService;
            ShopsService = shopsService;
            BaseAPI = baseAPI;
        }

        #region -- Public helpers --

        /// <summary>
        /// Fetches one product by id without hydra headers. An unsuccessful response becomes an
        /// Exception carrying the Errors text, which the catch logs together with the id and then
        /// rethrows. Group loading and the variant-merging methods build on this call.
        /// </summary>
        public async Task<Product> GetProductAsync(string id)
        {
            try
            {
                var url = $"{ProductApiUrl}/products/{id}";
                var response = await BaseAPI.SendAsync<Product>(url);
                if (!response.Succeed)
                {
                    throw new Exception(response.Errors);
                }
                else
                {
                    return response.ResponseObject;
                }
            }
            catch (Exception e)
            {
                _logService.Debug(
                    this,
                    $"ProductId: {id}",
                    e,
                    nameof(GetProductAsync));
                throw;
            }
        }

        /// <summary>
        /// Builds one ProductAvailability for every shop from ShopsService, including shops where
        /// nothing is available. Sizes come from the AvailabilityOptions keys and are matched
        /// against product.Variants, so Variants must be non-null; GetProductWithVariantsAsync
        /// fills it.
        /// </summary>
        public async Task<IEnumerable<ProductAvailability>> GetProductShopsAvailabilityAsync(Product product)
        {
            try
            {
                var shops = await ShopsService.GetShopsAsync();
                var sizes = product.AvailabilityOptions.Keys;
                var list = new ObservableCollection<ProductAvailability>();
                shops.ToList().ForEach(shop =>
                {
                    // A size counts for a shop when some variant has that size and lists the shop
                    // id. Example: keys S, M, L and variants (S, shops [A]) and (L, shops [A, B])
                    // give shop A "S, L" and shop B "L".
                    var pSizes = sizes.Where(size =>
                           product.Variants.Any(variant => variant.Shops.Contains(shop.Id) && variant.Size == size));

                    list.Add(new ProductAvailability
                    {
                        Shop = shop,
                        Sizes = pSizes.Any() ? pSizes.Aggregate((x, y) => $"{x}, {y}") : string.Empty
                    });
                });

                return list;
            }
            catch (Exception e)
            {
                _logService.Debug(
                    this,
                    $"ProductId: {product?.Id}",
                    e,
                    nameof(GetProductShopsAvailabilityAsync));
                throw;
            }
        }

        /// <summary>
        /// Lists one page of products that match free search text. Sorting must be non-null,
        /// because sorting.Id is read when the query is built, while the log line reads it with a
        /// null check.
        /// </summary>
        public async Task<IEnumerable<Product>> GetProductsBySearchAsync(string search, int pageSize, int page, SortingItem sorting, IEnumerable<BaseFilter> filters = null)
        {
            try
            {
                var nvc = new NameValueCollection
                {
                    { "search", search},
                    { "page", $"{page}" },
                    { "itemsPerPage", $"{pageSize}" },
                    { "sorting", sorting.Id },
                };
                // Filter parameters are added only when filters is non-null and has at least one
                // entry.
                if (filters?.Any() ?? false)
                {
                    FillNVCWithFilters(nvc, filters);
                }

                var url = $"{ProductApiUrl}/products{nvc.ToQuery()}";
                var response = await BaseAPI.SendAsync<ProductsResponse>(url, RequestMethodType.GET, null, null, BaseAPI.GetHydraHeaders());
                if (!response.Succeed)
                {
                    throw new Exception(response.Errors);
                }
                else
                {
                    return response.ResponseObject.Products;
                }
            }
            catch (Exception e)
            {
                _logService.Debug(
                    this,
                    $"labelHydraId: {search}; sorting {sorting?.Id}",
                    e,
                    nameof(GetProductsBySearchAsync));
                throw;
            }
        }

        /// <summary>
        /// Same flow as the search listing, but the products are selected by a category hydra id
        /// instead of search text.
        /// </summary>
        public async Task<IEnumerable<Product>> GetProductsByCategoryAsync(string hydraId, int pageSize, int page, SortingItem sorting, IEnumerable<BaseFilter> filters = null)
        {
            try
            {
                var nvc = new NameValueCollection
                {
                    { "category", hydraId },
                    { "page", $"{page}" },
                    { "itemsPerPage", $"{pageSize}" },
                    { "sorting", sorting.Id },
                };
                if (filters?.Any() ?? false)
                {
                    FillNVCWithFilters(nvc, filters);
                }

                var url = $"{ProductApiUrl}/products/{nvc.ToQuery()}";
                var response = await BaseAPI.SendAsync<ProductsResponse>(url, RequestMethodType.GET, null, null, BaseAPI.GetHydraHeaders());
                if (!response.Succeed)
                {
                    throw new Exception(response.Errors);
                }
                else
                {
                    return response.ResponseObject.Products;
                }
            }
            catch (Exception e)
            {
                _logService.Debug(
                    this,
                    $"category: {hydraId}; sorting: {sorting?.Id}",
                    e,
                    nameof(GetProductsByCategoryAsync));
                throw;
            }
        }

        public Task<IEnumerable<Product>> GetSaleProductsAsync(int pageSize, int page, SortingItem sorting, Category category, IEnumerable<BaseFilter> filters)
        {
            return GetProductsByLabelAsync(SaleLabelHydraId, pageSize, page, sorting, category, filters);
        }

        public Task<IEnumerable<Product>> GetNoveltyProductsAsync(int pageSize, int page, SortingItem sorting, Category category, IEnumerable<BaseFilter> filters)
        {
            return GetProductsByLabelAsync(NoveltyLabelHydraId, pageSize, page, sorting, category, filters);
        }

        /// <summary>
        /// Takes a bare label id and prefixes it so it matches the hydra form of the sale and
        /// novelty constants.
        /// </summary>
        public Task<IEnumerable<Product>> GetProductsByLabelsAsync(string labelId ,int pageSize, int page, SortingItem sorting, Category category, IEnumerable<BaseFilter> filters)
        {
            return GetProductsByLabelAsync( $"/_product/labels/{labelId}", pageSize, page, sorting, category, filters);
        }

        /// <summary>
        /// Loads every product in the group of the given product. When loadVariants is true, each
        /// product also gets its size-matched variants and colour from GetProductWithVariantsAsync.
        /// </summary>
        public async Task<IEnumerable<Product>> GetProductsGroupAsync(string productId, bool loadVariants)
        {
            try
            {
                var url = $"{ProductApiUrl}/products/{productId}/group";
                var response = await BaseAPI.SendAsync<ProductsGroup>(url, RequestMethodType.GET);
                if (!response.Succeed)
                {
                    // A "Not Found" error is treated as the product having no group and yields an
                    // empty list; any other error text is thrown.
                    if (response.Errors == "Not Found")
                    {
                        return new List<Product>();
                    }
                    else
                    {
                        throw new Exception(response.Errors);
                    }
                }
                else
                {
                    var tasks = new List<Task<Product>>();
                    foreach (var hydraId in response.ResponseObject.Products)
                    {
                        // The group response lists hydra ids, so each one is turned back into a
                        // plain id before the per-product request is made.
                        var id = hydraId.GetIdFromHydra();
                        if (loadVariants)
                        {
                            tasks.Add(GetProductWithVariantsAsync(id));
                        }
                        else
                        {
                            tasks.Add(GetProductAsync(id));
                        }
                    }

                    // The per-product requests run concurrently. WhenAll throws if any of them
                    // fails, so one failing member fails the whole group.
                    await Task.WhenAll(tasks);

                    // Every task has finished at this point, so Result does not block. The list
                    // keeps the order in which the group response listed the ids.
                    return tasks.Select(x => x.Result).ToList();
                }
            }
            catch (Exception e)
            {
                _logService.Debug(
                    this,
                    $"ProductId: {productId}",
                    e,
                    nameof(GetProductsGroupAsync));
                throw;
            }
        }
        #endregion

        #region -- Private helpers --

        /// <summary>
        /// Shared by the sale, novelty and label listings: a label listing, optionally narrowed to
        /// one category and to the selected filters.
        /// </summary>
        private async Task<IEnumerable<Product>> GetProductsByLabelAsync(string labelHydraId, int pageSize, int page, SortingItem sorting, Category category, IEnumerable<BaseFilter> filters)
        {
            try
            {
                var nvc = new NameValueCollection()
                {
                    { "label", labelHydraId },
                    { "page", $"{page}" },
                    { "itemsPerPage", $"{pageSize}" },
                    { "sorting", sorting.Id },
                };
                // The category parameter is added only when the category and its HydraId are
                // present and not blank; a null category gives a label-only listing.
                if (!string.IsNullOrWhiteSpace(category?.HydraId))
                {
                    nvc.Add("category", category.HydraId);
                }
                if (filters?.Any() ?? false)
                {
                    FillNVCWithFilters(nvc, filters);
                }

                var url = $"{ProductApiUrl}/products{nvc.ToQuery()}";
                var response = await BaseAPI.SendAsync<ProductsResponse>(url, RequestMethodType.GET, null, null, BaseAPI.GetHydraHeaders());
                if (!response.Succeed)
                {
                    throw new Exception(response.Errors);
                }
                else
                {
                    return response.ResponseObject.Products;
                }
            }
            catch (Exception e)
            {
                _logService.Debug(
                    this,
                    $"labelHydraId: {labelHydraId}; sorting: {sorting?.Id}; category: {category?.HydraId}",
                    e,
                    nameof(GetProductsByLabelAsync));
                throw;
            }
        }
        #endregion

        /// <summary>
        /// Requests the product and its variants at the same time, then replaces product.Variants
        /// with the variants that match its availability sizes.
        /// </summary>
        public async Task<Product> GetProductWithVariantsAsync(string productId)
        {
            try
            {
                var productTask = GetProductAsync(productId);
                var variantsTask = GetProductVariantsAsync(productId);
                await Task.WhenAll(productTask, variantsTask);

                var product = productTask.Result;
                var sizes = product.AvailabilityOptions.Keys;
                // For each AvailabilityOptions key this takes the first variant with that size and
                // drops sizes that have none. Example: keys S, M, L and variants L, S give
                // Variants S, L, ordered by the keys.
                product.Variants = sizes.Select(x => variantsTask.Result.FirstOrDefault(y => y.Size == x)).Where(x => x != null).ToList();

                // The colour is taken from the first kept variant and stays null when no variant
                // matched.
                product.Color = product.Variants.FirstOrDefault()?.Color;
                return product;
            }
            catch (Exception e)
            {
                _logService.Debug(
                    this,
                    $"ProductId: {productId}",
                    e,
                    nameof(GetProductWithVariantsAsync));
                throw;
            }
        }

        /// <summary>
        /// Resolves a product page URL to a product uuid through product_data, with the URL escaped
        /// as a query value. It then merges variants the same way GetProductWithVariantsAsync does.
        /// The cancellation token reaches only the uuid lookup; the product and variant requests
        /// after it are sent without it.
        /// </summary>
        public async Task<Product> GetProductByUrlAsync(string url, CancellationToken cancellationToken = default)
        {
            try
            {
                var source = $"{ProductApiUrl}/product_data?url={Uri.EscapeDataString(url)}&type=product";
                var idRes = await BaseAPI.SendAsync<UuidResponseDTO>(source, cancellationToken: cancellationToken);
                if (!idRes.Succeed)
                {
                    throw new Exception(idRes.Errors);
                }
                else
                {
                    var productId = idRes.ResponseObject.Uuid;
                    var productTask = GetProductAsync(productId);
                    var variantsTask = GetProductVariantsAsync(productId);
                    await Task.WhenAll(productTask, variantsTask);

                    var product = productTask.Result;
                    var sizes = product.AvailabilityOptions.Keys;
                    product.Variants = sizes.Select(x => variantsTask.Result.FirstOrDefault(y => y.Size == x)).Where(x => x != null).ToList();

                    product.Color = product.Variants.FirstOrDefault()?.Color;
                    return product;
                }
            }
            catch (Exception e)
            {
                _logService.Debug(
                    this,
                    $"Url: {url}",
                    e,
                    nameof(GetProductByUrlAsync));
                throw;
            }
        }

        /// <summary>
        /// Returns the variants of a product, optionally narrowed to the requested sizes.
        /// </summary>
        public async Task<IEnumerable<Variant>> GetProductVariantsAsync(string productId, List<string> sizes = null)
        {
            try
            {
                var response = await BaseAPI.SendAsync<VariantsResponse>($"{ProductApiUrl}/products/{productId}/variants", RequestMethodType.GET, null, null, BaseAPI.GetHydraHeaders());
                if (!response.Succeed)
                {
                    throw new Exception(response.Errors);
                }
                else
                {
                    // With a null or empty size list, every variant is returned in the order of
                    // the response.
                    if (sizes == null || !sizes.Any())
                    {
                        return response.ResponseObject.Variants;
                    }
                    else
                    {
                        // Otherwise each requested size yields its first matching variant, and
                        // sizes with no variant are dropped. Example: sizes M and XL with only M
                        // in stock return just M, in the order of the size list.
                        return sizes.Select(x => response.ResponseObject.Variants.FirstOrDefault(y => y.Size == x)).Where(x => x != null).ToList();
                    }
                }
            }
            catch (Exception e)
            {
                _logService.Debug(
                    this,
                    $"ProductId: {productId}",
                    e,
                    nameof(GetProductVariantsAsync));
                throw;
            }
        }
        /// <summary>
        /// Fetches a single variant by id without hydra headers.
        /// </summary>
        public async Task<Variant> GetVariantAsync(string variantId)
        {
            try
            {
                var response = await BaseAPI.SendAsync<Variant>($"{ProductApiUrl}/variants/{variantId}", RequestMethodType.GET, null, null, null);
                if (!response.Succeed)
                {
                    throw new Exception(response.Errors);
                }
                else
                {
                    return response.ResponseObject;
                }
            }
            catch (Exception ex)
            {
                _logService.Debug(
                    this,
                    $"VariantId: {variantId}",
                    ex,
                    nameof(GetVariantAsync));
                throw;
            }
        }

        /// <summary>
        /// Fetches variants for a list of ids, reading every page of the result and merging the
        /// pages into one list. A null ids list throws before any request is sent.
        /// </summary>
        public async Task<List<Variant>> GetVariantsByIdsAsync(List<string> ids)
        {
            try
            {
                var query = new NameValueCollection();
                // Blank ids are removed before indexing, so the indices stay contiguous: ids a,
                // empty and b are sent as ids[0]=a and ids[1]=b.
                var cleanIds = ids.Where(x => x.NotNullOrWhiteSpace()).ToList();
                for (int i = 0; i < cleanIds.Count; i++)
                {
                    query.Add($"ids[{i}]", cleanIds[i]);
                }
                var page = 1;
                var pageItems = 30;
                query.Add("page", $"{page}");
                query.Add("itemsPerPage", $"{pageItems}");
                var q = query.ToQuery();
                var uri = $"{ProductApiUrl}/variants{q}";
                var response = await BaseAPI.SendAsync<List<Variant>>(uri, RequestMethodType.GET, null, BaseAPI.DeserializeHydraMember<List<Variant>>, BaseAPI.GetHydraHeaders());
                if (!response.Succeed)
                {
                    throw new Exception(response.Errors);
                }
                else
                {
                    // HydraItemsCount is the total across all pages. Example: a total of 70 with
                    // 30 items per page requests page 2 (60 < 70) and page 3 (90 is not < 70), so
                    // three requests are made in all.
                    if (response.HydraItemsCount > page * pageItems)
                    {
                        while (page * pageItems < response.HydraItemsCount)
                        {
                            // The indexer replaces the existing page value instead of adding a
                            // second page entry, so each request carries exactly one page number.
                            query["page"] = $"{++page}";
                            q = query.ToQuery();
                            uri = $"{ProductApiUrl}/variants{q}";
                            var variantsRes = await BaseAPI.SendAsync<List<Variant>>(uri, RequestMethodType.GET, null, BaseAPI.DeserializeHydraMember<List<Variant>>, BaseAPI.GetHydraHeaders());
                            if (!variantsRes.Succeed)
                            {
                                throw new Exception(variantsRes.Errors);
                            }
                            else
                            {
                                // Later pages are appended to the list of the first response,
                                // which is the list this method returns.
                                response.ResponseObject.AddRange(variantsRes.ResponseObject);
                            }
                        }
                    }

                    return response.ResponseObject;
                }
            }
            catch (Exception ex)
            {
                _logService.Debug(
                    this,
                    null,
                    ex,
                    nameof(GetVariantsByIdsAsync));
                throw ex;
            }
        }

        /// <summary>
        /// Returns only the image URL of the size chart of a product.
        /// </summary>
        public async Task<string> GetSizeTableAsync(string productId)
        {
            try
            {
                var response = await BaseAPI.SendAsync<SizeTableResponse>($"{ProductApiUrl}/products/{productId}/chart_sizes", RequestMethodType.GET, null, null, null);
                if (!response.Succeed)
                {
                    throw new Exception(response.Errors);
                }
                else
                {
                    return response.ResponseObject.ImageUrl;
                }
            }
            catch (Exception e)
            {
                _logService.Debug(
                    this,
                    null,
                    e,
                    nameof(GetSizeTableAsync));
                throw;
            }
        }

        /// <summary>
        /// Returns the recommended products of a product; the cancellation token is passed on to
        /// the request.
        /// </summary>
        public async Task<IEnumerable<Product>> GetRecommendedProductsAsync(string productId, CancellationToken ct = default)
        {
            try
            {
                var response = await BaseAPI.SendAsync<ProductsResponse>($"{ProductApiUrl}/products/{productId}/recommendeds", RequestMethodType.GET, null, null, BaseAPI.GetHydraHeaders(), cancellationToken: ct);
                if (!response.Succeed)
                {
                    throw new Exception(response.Errors);
                }
                else
                {
                    return response.ResponseObject.Products;
                }
            }
            catch (Exception e)
            {
                _logService.Debug(
                    this,
                    $"ProductId: {productId}",
                    e,
                    nameof(GetRecommendedProductsAsync));
                throw;
            }
        }

        /// <summary>
        /// Adds indexed filter parameters to the query. A PriceFilter adds its lower and upper
        /// bounds as price indices 0 and 1. Any other filter adds one entry per selected value,
        /// numbered from 0 within that filter.
        /// </summary>
        private void FillNVCWithFilters(NameValueCollection nvc, IEnumerable<BaseFilter> filters)
        {
            foreach (var filter in filters)
            {
                if (filter is PriceFilter pF)
                {
                    nvc.Add("filter[price][0]", $"{pF.LowerValue}");
                    nvc.Add("filter[price][1]", $"{pF.UpperValue}");
                }
                else
                {
                    // Example: a filter with ParameterName color and the values red and blue
                    // selected adds filter[color][0]=red and filter[color][1]=blue. A filter with
                    // nothing selected adds no parameter.
                    var selected = filter.Values.Where(x => x.Selected).ToList();
                    for (int i = 0; i < selected.Count; i++)
                    {
                        nvc.Add($"filter[{filter.ParameterName}][{i}]", selected[i].Value);
                    }
                }
            }
        }

        /// <summary>
        /// Looks up a promo by the code the user typed, escaping the code for use in the path.
        /// Unlike the other methods there is no try/catch here: a failed response is thrown as a
        /// PromoException that carries both the promo object and the whole response.
        /// </summary>
        public async Task<Promo> GetPromoByCode(string promoCode)
        {
            var response = await BaseAPI.SendAsync<Promo>($"{ProductApiUrl}/promos/promocode/{Uri.EscapeDataString(promoCode)}");
            // When the response holds a promo id, the typed code is copied onto the promo. This
            // happens before the success check, so the object handed to PromoException can carry
            // the code as well.
            if(!string.IsNullOrWhiteSpace(response.ResponseObject?.PromoId))
            {
                response.ResponseObject.PromoCode = promoCode;
            }

            if (!response.Succeed)
            {
                throw new Exceptions.PromoException("Bad response", response?.ResponseObject, response);
            }

            return response.ResponseObject;
        }
    }
}
