/*
 * Loads the filter options and sorting options for a product category from the shop API, and turns
 * the user's current selections into query parameters for that call. GetFiltersAsync builds its
 * URL from the category id plus the fragment made by GetFiltersQueryString. It keeps only the
 * filters that still offer a real choice. Both public methods turn an unsuccessful response into
 * an exception, log it through the log service at debug level, and rethrow it.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using TelnoZa.Contracts;
using TelnoZa.Extentions;
using TelnoZa.Models;

namespace TelnoZa.Services
{
    public class FiltersService : IFiltersService
    {
        private readonly ILogService _logService;
        private readonly IBaseAPI BaseAPI;

        public FiltersService(ILogService logService, IBaseAPI baseAPI)
        {
            _logService = logService;
            BaseAPI = baseAPI;
        }

        public async Task<IEnumerable<BaseFilter>> GetFiltersAsync(string hydraCategoryId, IEnumerable<BaseFilter> filters)
        {
            try
            {
                var query = new NameValueCollection
                {
                    { "category", hydraCategoryId }
                };
                var filtersQuery = GetFiltersQueryString(filters);

                // The query string is the category followed by the encoded selections, so the
                // returned options reflect what is already chosen.
                var response = await BaseAPI.SendAsync<FiltersResponse>($"https://shop.example/_product/filters/product_filters{query.ToQuery()}&{filtersQuery}", RequestMethodType.GET, default, default, BaseAPI.GetHydraHeaders());
                if (!response.Succeed)
                {
                    throw new Exception(response.Errors);
                }
                var resultList = new List<BaseFilter>();

                // A price range whose Min equals Max is dropped: for example, if both are 100
                // there is no range to narrow.
                if (response.ResponseObject.Parameters?.Price is { } price && price.Min != price.Max)
                {
                    resultList.Add(price);
                }

                // Count > 1 means a color list with exactly one value is left out, just like an
                // empty one.
                if (response.ResponseObject.Parameters.Color?.Values?.Any() == true && response.ResponseObject.Parameters.Color.Values.Count > 1)
                {
                    resultList.Add(response.ResponseObject.Parameters.Color);
                }

                if (response.ResponseObject.Parameters.Size?.Values?.Any() == true && response.ResponseObject.Parameters.Size.Values.Count > 1)
                {
                    resultList.Add(response.ResponseObject.Parameters.Size);
                }

                return resultList;
            }
            catch (Exception ex)
            {
                _logService.Debug(this, null, ex);
                throw;
            }
        }

        public async Task<IEnumerable<SortingItem>> GetSortingItemsAsync()
        {
            try
            {
                var response = await BaseAPI.SendAsync<SortingResponse>("https://shop.example/_product/sorting_items", RequestMethodType.GET, default, default, BaseAPI.GetHydraHeaders());
                if (!response.Succeed)
                {
                    throw new Exception(response.Errors);
                }

                // The item with id "novelty" is marked selected if present, otherwise the first
                // item is. An empty list leaves nothing selected.
                var noveltyItem = response.ResponseObject.Items.FirstOrDefault(x => x.Id == "novelty");
                if (noveltyItem is not null)
                {
                    noveltyItem.IsSelected = true;
                }
                else
                {
                    var firstItem = response.ResponseObject.Items.FirstOrDefault();
                    if (firstItem is not null)
                    {
                        firstItem.IsSelected = true;
                    }
                }

                return response.ResponseObject.Items;
            }
            catch (Exception ex)
            {
                _logService.Debug(this, null, ex);
                throw;
            }
        }

        /// <summary>
        /// Selections are written as indexed pairs. For example, price 10–50 plus selected colors
        /// red and blue gives
        /// "filter[price][0]=10&amp;filter[price][1]=50&amp;filter[color][0]=red&amp;filter[color][1]=blue".
        /// Null or empty input yields "".
        /// </summary>
        private string GetFiltersQueryString(IEnumerable<BaseFilter> filters)
        {
            if (filters is null || filters.Any() is false)
            {
                return "";
            }

            string filtersQuery;
            if (filters.FirstOrDefault(x => x is PriceFilter) is PriceFilter priceFilter)
            {
                filtersQuery = $"filter[price][0]={priceFilter.LowerValue}&filter[price][1]={priceFilter.UpperValue}";
            }
            else
            {
                filtersQuery = "";
            }

            foreach (var filter in filters.Where(x => x is not PriceFilter))
            {
                // A filter with no selected values still appends a lone "&". This check stops the
                // next filter from adding a second one.
                var filterPart = filtersQuery.LastOrDefault() == '&' ? "" : "&";
                var selectedValues = filter.Values.Where(x => x.Selected).ToList();
                // The index i counts only selected values, so each parameter's indices run from 0
                // with no gaps.
                for (var i = 0; i < selectedValues.Count; i++)
                {
                    filterPart += $"filter[{filter.ParameterName}][{i}]={HttpUtility.UrlEncode(selectedValues[i]?.Value)}";

                    if (i < selectedValues.Count - 1)
                    {
                        filterPart += "&";
                    }
                }
                filtersQuery += filterPart;
            }
            return filtersQuery;
        }
    }
}
