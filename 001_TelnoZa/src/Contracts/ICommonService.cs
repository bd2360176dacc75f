/*
 * Shared app content: banners, a main popup, the splash image path and a device info update.
 * GetSplashImagePath is the only synchronous member.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TelnoZa.Models;

namespace TelnoZa.Contracts
{
    public interface ICommonService
    {
        Task UpdateBannersAsync();
        Task UpdateDeviceInfoAsync();
        string GetSplashImagePath();
        Task<IEnumerable<Banner>> GetBannersAsync(bool forceUpdate, bool onlyEnabled);
        Task<PopupInfo> GetMainPopupAsync();
    }
}
