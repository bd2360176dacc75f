/*
 * Platform hooks for inset and status bar sizes, badge reset, and a cancellable app icon change by
 * name.
 */
using System.Threading;
using System.Threading.Tasks;

namespace TelnoZa.Contracts
{
    public interface INative
    {
        double GetBottomInsetSize();
        double GetStatusBarHeight();
        void ResetNotificationBadge();
        Task SetAppIconAsync(string name, CancellationToken cancellationToken = default);
    }
}
