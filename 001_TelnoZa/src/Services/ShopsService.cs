/*
 * Fetches the shop list from the API and turns its Hydra collection JSON into ShopModel objects.
 * GetShopsAsync sends the request with Hydra headers and passes the body to DeserializeShops,
 * which reads the member array and the total count. A parse error becomes a failed response with a
 * localized message. GetShopsAsync then logs that failure and throws it as an exception.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TelnoZa.Contracts;
using TelnoZa.CoreResources;
using TelnoZa.Localization;
using TelnoZa.Models;

namespace TelnoZa.Services
{
    public class ShopsService : IShopsService
    {
        private readonly ILogService _logService;
        private readonly IBaseAPI BaseAPI;

        public ShopsService(ILogService logService, IBaseAPI baseAPI)
        {
            _logService = logService;
            BaseAPI = baseAPI;
        }

        public async Task<IEnumerable<ShopModel>> GetShopsAsync()
        {
            try
            {
                // DeserializeShops replaces the default body handling, so the parse rules below
                // decide what this returns.
                var response = await BaseAPI.SendAsync<List<ShopModel>>(Constants.SHOPS_URL, RequestMethodType.GET,
                                                                        deserializeFunc: DeserializeShops, headers: BaseAPI.GetHydraHeaders());
                if (!response.Succeed) throw new Exception(response.Errors);

                return response.ResponseObject;
            }
            catch (Exception e)
            {
                _logService.Debug(this, exception: e);
                throw;
            }
        }

        protected ApiServiceResponse<List<ShopModel>> DeserializeShops(string str)
        {
            try
            {
                var o = JToken.Parse(str);
                // Both keys are optional. A missing total leaves HydraItemsCount at its default,
                // and a missing or blank member list yields an empty list instead of null.
                var totalItems = o["hydra:totalItems"]?.ToObject<int>();
                // ToString on the member token gives its JSON text, which is deserialized in a
                // second pass. For example, a member array with one shop and totalItems 1 gives
                // one ShopModel and a HydraItemsCount of 1.
                var members = o["hydra:member"]?.ToString();

                List<ShopModel> responseObject = new List<ShopModel>();
                if (!string.IsNullOrWhiteSpace(members))
                {
                    responseObject = JsonConvert.DeserializeObject<List<ShopModel>>(members);
                }

                var serviceResponse = new ApiServiceResponse<List<ShopModel>>
                {
                    ResponseObject = responseObject
                };

                if (totalItems != null) serviceResponse.HydraItemsCount = totalItems.Value;

                return serviceResponse;
            }
            catch (Exception e)
            {
                // Parse failures are logged as warnings and returned as a non-success response
                // carrying the localized error, which GetShopsAsync then throws.
                _logService.Warn(this, exception: e);
                return new ApiServiceResponse<List<ShopModel>>()
                {
                    Succeed = false,
                    Errors = LocalizationResource.ErrorTryLater,
                };
            }
        }
    }
}
