/*
 * Loads product categories from the shop API and arranges them into a tree. GetCategoriesAsync
 * takes the level-1 categories sorted by Position and attaches their descendants.
 * GetCategoryByUrlAsync resolves a page URL to a category uuid and then calls
 * GetCategoryByIdAsync. That method loads the category and, with a second request for the whole
 * list, its descendants. GetSubCategories flattens intermediate levels so only leaf categories sit
 * under a parent, except for one category id whose subtree stays nested.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TelnoZa.Contracts;
using TelnoZa.Models;
using TelnoZa.Models.DTO;

namespace TelnoZa.Services
{
	public class CategoriesService : ICategoriesService
	{
		private readonly ILogService _logService;
		private readonly IBaseAPI BaseAPI;

		public CategoriesService(ILogService logService, IBaseAPI baseAPI)
		{
			_logService = logService;
			BaseAPI = baseAPI;
		}

		public async Task<IEnumerable<Category>> GetCategoriesAsync()
		{
			try
			{
				var requestUrl = $"https://shop.example/_product/categories";

				var response = await BaseAPI.SendAsync<List<Category>>(requestUrl,
					deserializeFunc: BaseAPI.DeserializeHydraMember<List<Category>>,
					headers: BaseAPI.GetHydraHeaders());

				if (!response.Succeed)
					throw new Exception(response.Errors);

				return GetCategoriesFromResponse(response.ResponseObject);
			}
			catch (Exception e)
			{
				_logService.Debug(this, exception: e);
				throw e;
			}
		}

		public async Task<Category> GetCategoryByUrlAsync(string url, CancellationToken cancellationToken = default)
		{
			try
			{
				var requestUrl = $"https://shop.example/_product/product_data?url={Uri.EscapeDataString(url)}&type=catalog";

				var response = await BaseAPI.SendAsync<UuidResponseDTO>(requestUrl,
					cancellationToken: cancellationToken);

				if (!response.Succeed)
					throw new Exception(response.Errors);
				var id = response.ResponseObject.Uuid;

				return await GetCategoryByIdAsync(id, cancellationToken);
			}
			catch (Exception e)
			{
				_logService.Debug(this, $"Url: {url}", e);
				throw;
			}
		}

		public async Task<Category> GetCategoryByIdAsync(string categoryId, CancellationToken cancellationToken)
		{
			const string apiPostFix = "_product/categories/";
			// Accepts a bare id or a resource path: "/_product/categories/abc/" is trimmed to
			// "_product/categories/abc" and reduced to "abc" before being put back into the URL.
			var fixedCategoryId = categoryId.Trim('/').Replace(apiPostFix, "");

			var requestUrl = $"https://shop.example/{apiPostFix}{fixedCategoryId}";

			var categoryResponse = await BaseAPI.SendAsync<Category>(requestUrl,
				cancellationToken: cancellationToken);

			if (!categoryResponse.Succeed)
				throw new Exception(categoryResponse.Errors);

			// Children are computed from the full category list, which takes a second request
			// after the category itself has loaded.
			var response = await BaseAPI.SendAsync<List<Category>>("https://shop.example/_product/categories",
					deserializeFunc: BaseAPI.DeserializeHydraMember<List<Category>>,
					headers: BaseAPI.GetHydraHeaders());

			if (!response.Succeed)
				throw new Exception(response.Errors);

			var category = categoryResponse.ResponseObject;
			category.Children = GetSubCategories(response.ResponseObject, category)?.ToList();
			return category;
		}

		private IEnumerable<Category> GetCategoriesFromResponse(IEnumerable<Category> source)
		{
			var data = new List<Category>();

			data.AddRange(source.Where(x => x.Level == 1).OrderBy(x => x.Position));
			data.ForEach(x =>
			{
				x.Children = GetSubCategories(source, x).ToList();
			});

			return data;
		}

		/// <summary>
		/// Candidates are deeper categories whose Parent.Id matches parent. A child with
		/// descendants of its own is replaced by those descendants, recursively: for A(1) &gt; B(2)
		/// &gt; C(3), A's result holds C, not B. Children without descendants are added as they
		/// are.
		/// </summary>
		private IEnumerable<Category> GetSubCategories(IEnumerable<Category> source, Category parent)
		{
			var children = source
				.Where(x => x.Level > parent.Level && x?.Parent?.Id == parent.Id)
				.ToList();

			var result = new List<Category>();

			foreach (var child in children)
			{
				// This one id keeps its own node in the result, with its subtree attached under
				// Children instead of flattened.
				if (child.Id == "5e3dc34a-a296-11e7-aef2-002590a50f44")
				{
					child.Children = GetSubCategories(source, child).ToList();
					result.Add(child);
					continue;
				}

				if (source.Any(x => child.Level < x.Level && x?.Parent?.Id == child.Id))
				{
					result.AddRange(GetSubCategories(source, child));
					continue;
				}

				result.Add(child);
			}

			return result;
		}
	}
}
