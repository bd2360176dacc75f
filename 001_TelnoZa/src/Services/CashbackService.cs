/*
 * Fetches the signed-in user's cashback balance and the cashback page layout from the shop API,
 * and turns the layout into Xamarin.Forms-ready models. GetCashbackAsync reads the user id from
 * the profile service and stores the balance in Available, whose setter raises a change
 * notification through BindableBase. GetCashbackPageItemsAsync converts each page item and each of
 * its paragraphs concurrently. Along the way it parses bracketed margin and colour strings and
 * downloads image paragraphs to local files through the API's HttpClient.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using TelnoZa.Contracts;
using TelnoZa.Models;
using TelnoZa.Models.DTO;
using Xamarin.Forms;

namespace TelnoZa.Services
{
	public class CashbackService : Prism.Mvvm.BindableBase, ICashbackService
	{
		private readonly ILogService _logService;
		private readonly IBaseAPI BaseAPI;
		private readonly IProfileService ProfileService;

		private decimal _available;
		public decimal Available { get => _available; set => SetProperty(ref _available, value); }

		public CashbackService(
			ILogService logService,
			IBaseAPI baseAPI,
			IProfileService profileService)
		{
			_logService = logService;
			BaseAPI = baseAPI;
			ProfileService = profileService;
		}

		public async Task<Cashback> GetCashbackAsync()
		{
			try
			{
				var userId = ProfileService.UserId;
				// With no signed-in user no request is made and the default value is returned,
				// leaving Available unchanged.
				if (string.IsNullOrWhiteSpace(userId))
					return default;

				var requestUrl = $"https://shop.example/_cashback/cashbacks/{userId}";

				var response = await BaseAPI.SendAsync<Cashback>(requestUrl, type: RequestMethodType.GET);

				if (!response.Succeed)
					throw new Exception(response.Errors);

				if (response?.ResponseObject != null) Available = response.ResponseObject.Available;

				return response.ResponseObject;
			}
			catch (Exception e)
			{
				// Failures are logged and rethrown with their original stack trace, including an
				// unsuccessful response turned into an exception above.
				_logService.Debug(this, exception: e);
				throw;
			}
		}

		public async Task<List<CashbackPageItem>> GetCashbackPageItemsAsync()
		{
			var requestUrl = $"https://shop.example/_common/cashbacks";

			var response = await BaseAPI.SendAsync<CashbackPageItemsResponse>(requestUrl, type: RequestMethodType.GET);

			if (!response.Succeed)
				throw new Exception(response.Errors);

			var client = BaseAPI.Client;

			var tasks = new List<Task<CashbackPageItem>>();

			foreach (var item in response.ResponseObject.Items)
			{
				tasks.Add(GetCashbackPageItemFromDtoAsync(item, client));
			}

			// Task.WhenAll returns results in the order the tasks were added, so items keep the
			// server order though built concurrently.
			var taskResult = await Task.WhenAll(tasks);

			return taskResult.ToList();
		}

		/// <summary>
		/// Parses a bracketed list such as "[10, 5]". One value gives a uniform thickness, two give
		/// horizontal 10 and vertical 5, and four give left, top, right, bottom. Any other count,
		/// such as three values, yields the default all-zero Thickness.
		/// </summary>
		private Thickness GetThicknessFromString(string str)
		{
			var margins = RemoveArrayBrackets(str)
				.Split(',')
				.Select(x => x.Trim())
				.Select(GetMarginSideValueFromString)
				.ToList();

			switch (margins.Count)
			{
				case 1:
					return new Thickness(margins[0]);
				case 2:
					return new Thickness(margins[0], margins[1]);
				case 4:
					return new Thickness(margins[0], margins[1], margins[2], margins[3]);
				default:
					return default;
			}
		}

		private double GetMarginSideValueFromString(string str)
		{
			// TryParse writes 0 on failure and negatives are clamped, so both "-3" and "abc" give
			// 0.
			_ = double.TryParse(str, out var value);
			return Math.Max(value, 0);
		}

		private string GetTextColorFromString(string str)
		{
			var colors = RemoveArrayBrackets(str).Split(',').Select(x => x.Trim()).ToList();
			// Joins the trimmed components and prefixes a hash, so "[FF, 80, 00]" becomes
			// "#FF8000"; components are neither validated nor padded.
			return string.Join("", colors).Insert(0, "#");
		}

		private string RemoveArrayBrackets(string str)
		{
			return str.Replace("[", "").Replace("]", "");
		}

		private async Task<CashbackPageItem> GetCashbackPageItemFromDtoAsync(
			CashbackPageItemDto dto,
			HttpClient client)
		{
			var tasks = new List<Task<ICashbackPageItemParagraph>>();

			foreach (var paragraph in dto.Items)
			{
				tasks.Add(GetParagraphFromDtoAsync(paragraph, client));
			}

			var taskResult = await Task.WhenAll(tasks);

			return new CashbackPageItem
			{
				Margin = GetThicknessFromString(dto.Margin),
				Paragraphs = taskResult.ToList()
			};
		}

		private async Task<ICashbackPageItemParagraph> GetParagraphFromDtoAsync(
			CashbackPageItemParagraphDto dto,
			HttpClient client)
		{
			if (dto.Type == CashbackPageItemParagraphType.Image)
			{
				return new CashbackPageItemImage
				{
					ImageSource = await DownloadSvgIconAsync(dto.Url, client),
					Margin = GetThicknessFromString(dto.ImageMargin),
				};
			}

			// A missing or non-numeric TextFont falls back to font size 16.
			var isFontParsed = double.TryParse(dto.TextFont, out var fontSize);

			return new CashbackPageItemLabel
			{
				Text = dto.Text,
				FontSize = isFontParsed ? fontSize : 16,
				Margin = GetThicknessFromString(dto.TextMargin),
				TextColor = GetTextColorFromString(dto.TextColor)
			};
		}

		/// <summary>
		/// The file name is the last URL path segment inside the application data folder, so URLs
		/// ending alike overwrite one file. A non-success status returns null, leaving that image
		/// without a source.
		/// </summary>
		private async Task<FileImageSource> DownloadSvgIconAsync(string url, HttpClient client)
		{
			var fileNameFromUrl = url.Split('/').LastOrDefault();
			var dataFolderPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.Create);

			var fullFilePath = Path.Combine(dataFolderPath, fileNameFromUrl);

			using (var response = await client.GetAsync(url))
			{
				if (!response.IsSuccessStatusCode)
					return null;

				using (var ms = await response.Content.ReadAsStreamAsync())
				using (var fileStream = new FileStream(fullFilePath, FileMode.Create, FileAccess.Write, FileShare.ReadWrite))
				{
					await ms.CopyToAsync(fileStream);
					return new FileImageSource { File = fullFilePath };
				}
			}
		}
	}
}
