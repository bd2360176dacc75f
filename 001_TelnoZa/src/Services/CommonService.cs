/*
 * Talks to the shop's common endpoints: banners, device registration and the main pop-up. Banners
 * are kept in memory and in a JSON file under the app data directory. UpdateBannersAsync also
 * stores the splash banner's image, so GetSplashImagePath can hand it out before any request is
 * made. GetBannersAsync reads the file when memory is empty and goes to the network only when
 * forced, or when asked to fill a missing list. Banner and device updates log their failures and
 * return, while GetMainPopupAsync lets errors reach the caller.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Plugin.FirebasePushNotification;
using TelnoZa.Contracts;
using TelnoZa.Models;
using Xamarin.Essentials;

namespace TelnoZa.Services
{
    public class CommonService : ICommonService
    {
        private const string BannersUrl = "https://shop.example/_common/banners";
        private const string DevicesUrl = "https://shop.example/_common/devices";
        private const string MainPopupUrl = "https://shop.example/_common/main_popup";
        private const string DeviceIdKey = "DeviceId";
        private const string BannersFileName = "banners.json";
        private const string SplashFileName = "splash_image";

        private readonly ILogService _logService;
        private readonly IBaseAPI BaseAPI;
        private readonly IProfileService ProfileService;

        /// <summary>
        /// Null until loaded from the file or the network; GetBannersAsync treats null as not
        /// loaded and returns an empty list in its place.
        /// </summary>
        private List<Banner> _banners;

        private static string BannersFilePath => Path.Combine(FileSystem.AppDataDirectory, BannersFileName);
        private static string SplashFilePath => Path.Combine(FileSystem.AppDataDirectory, SplashFileName);

        public CommonService(ILogService logService, IBaseAPI baseAPI, IProfileService profileService)
        {
            _logService = logService;
            BaseAPI = baseAPI;
            ProfileService = profileService;
        }

        /// <summary>
        /// Loads the banners, keeps them in a local file and downloads the splash banner's image,
        /// so that the next start can show it at once; no splash banner removes the kept image.
        /// </summary>
        public async Task UpdateBannersAsync()
        {
            try
            {
                var response = await BaseAPI.SendAsync<List<Banner>>(BannersUrl, RequestMethodType.GET,
                                                                     deserializeFunc: BaseAPI.DeserializeHydraMember<List<Banner>>, headers: BaseAPI.GetHydraHeaders());
                // A failed answer becomes an exception for the catch below to log, leaving the
                // cached list and files as they were.
                if (!response.Succeed) throw new Exception(response.Errors);

                _banners = response.ResponseObject;
                // The list is saved before the splash download, so a failed download still keeps
                // the new banners and leaves the old splash image in place.
                File.WriteAllText(BannersFilePath, JsonConvert.SerializeObject(_banners));

                // Only the first enabled splash banner with a non-blank App link counts; App is
                // downloaded as the image.
                var splash = _banners.FirstOrDefault(x => x.IsEnable && x.IsSplash && !string.IsNullOrWhiteSpace(x.App));
                if (splash is null)
                {
                    // File.Delete does not throw when the file is missing, so this runs on every
                    // update without a check.
                    File.Delete(SplashFilePath);
                    return;
                }
                var image = await BaseAPI.Client.GetByteArrayAsync(splash.App);
                File.WriteAllBytes(SplashFilePath, image);
            }
            catch (Exception e)
            {
                _logService.Debug(this, exception: e);
            }
        }

        public async Task<IEnumerable<Banner>> GetBannersAsync(bool forceUpdate, bool loadIfEmpty)
        {
            // The file is read only while memory is empty, so later calls reuse the list. If a
            // forced update fails, the list read from the file is still returned.
            if (_banners is null && File.Exists(BannersFilePath))
            {
                _banners = JsonConvert.DeserializeObject<List<Banner>>(File.ReadAllText(BannersFilePath));
            }
            if (forceUpdate || (loadIfEmpty && _banners is null))
            {
                await UpdateBannersAsync();
            }
            return _banners ?? new List<Banner>();
        }

        public string GetSplashImagePath()
        {
            return File.Exists(SplashFilePath) ? SplashFilePath : string.Empty;
        }

        public async Task UpdateDeviceInfoAsync()
        {
            try
            {
                // The device id is made once and kept in Preferences, so every later registration
                // sends the same id.
                var deviceId = Preferences.Get(DeviceIdKey, string.Empty);
                if (string.IsNullOrEmpty(deviceId))
                {
                    deviceId = Guid.NewGuid().ToString();
                    Preferences.Set(DeviceIdKey, deviceId);
                }
                // A build string that is not a number leaves appVersion at 0.
                int.TryParse(VersionTracking.CurrentBuild, out var appVersion);
                var device = new Device
                {
                    DeviceId = deviceId,
                    NotificationToken = CrossFirebasePushNotification.Current.Token,
                    ClientId = ProfileService.IsAuthorized ? ProfileService.UserId : null,
                    Platform = DeviceInfo.Platform,
                    AppVersion = appVersion
                };
                var response = await BaseAPI.SendAsync(DevicesUrl, RequestMethodType.POST, device, headers: BaseAPI.GetHydraHeaders());
                if (!response.Succeed) throw new Exception(response.Errors);
            }
            catch (Exception e)
            {
                _logService.Debug(this, exception: e);
            }
        }

        public async Task<PopupInfo> GetMainPopupAsync()
        {
            var response = await BaseAPI.SendAsync<PopupInfo>(MainPopupUrl, RequestMethodType.GET, headers: BaseAPI.GetHydraHeaders());
            if (!response.Succeed) throw new Exception(response.Errors);

            return response.ResponseObject;
        }
    }
}
