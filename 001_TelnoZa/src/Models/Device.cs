/*
 * Describes a device registration: ids, notification token, app version and an integer Type.
 * Platform translates Type to and from the Xamarin.Essentials DevicePlatform. Only Type travels in
 * JSON; Platform is ignored.
 */
using System;
using Newtonsoft.Json;
using Xamarin.Essentials;

namespace TelnoZa.Models
{
    public class Device : BaseHydraModel
    {
        [JsonProperty("deviceId")]
        public string DeviceId { get; set; }

        [JsonProperty("notificationToken")]
        public string NotificationToken { get; set; }

        [JsonProperty("clientId")]
        public string ClientId { get; set; }

        [JsonProperty("type")]
        public int Type { get; set; }

        [JsonIgnore]
        public DevicePlatform Platform
        {
            get
            {
                // 1 maps to Android and 2 to iOS; anything else, including 0, maps to Unknown.
                switch (Type)
                {
                    case 1:
                        return DevicePlatform.Android;
                    case 2:
                        return DevicePlatform.iOS;
                    default:
                        return DevicePlatform.Unknown;
                }
            }

            // Any platform other than Android or iOS writes 0, so a Type of 5 read from JSON
            // becomes 0 after a round trip through Platform.
            set
            {
                if (value == DevicePlatform.Android)
                    Type = 1;
                else if (value == DevicePlatform.iOS)
                    Type = 2;
                else
                    Type = 0;
            }
        }

        [JsonProperty("appVersion")]
        public int AppVersion { get; set; }
    }
}
