/*
 * Loads the shop configuration and keeps it for the life of the service.
 */
using System;
using System.Threading.Tasks;
using TelnoZa.Contracts;
using TelnoZa.Models;

namespace TelnoZa.Services
{
    public class ConfigService : IConfigService
    {
        private const string ConfigurationUrl = "https://shop.example/_common/configuration";

        private readonly ILogService _logService;
        private readonly IBaseAPI BaseAPI;

        private Configuration _configuration;

        public ConfigService(ILogService logService, IBaseAPI baseAPI)
        {
            _logService = logService;
            BaseAPI = baseAPI;
        }

        public async Task<Configuration> GetConfigurationAsync()
        {
            try
            {
                // The first successful answer is cached. A failure is logged and rethrown and
                // leaves _configuration null, so the next call tries again. Two calls made before
                // the first one finishes both send a request.
                if (_configuration != null) return _configuration;

                var response = await BaseAPI.SendAsync<Configuration>(ConfigurationUrl, RequestMethodType.GET, headers: BaseAPI.GetHydraHeaders());
                if (!response.Succeed) throw new Exception(response.Errors);

                return _configuration = response.ResponseObject;
            }
            catch (Exception e)
            {
                _logService.Debug(this, exception: e);
                throw;
            }
        }
    }
}
