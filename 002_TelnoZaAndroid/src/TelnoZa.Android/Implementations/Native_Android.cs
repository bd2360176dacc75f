/*
 * Implements INative for Android and registers it with the Xamarin.Forms dependency service. The
 * two size getters turn pixel heights kept in static MainActivity fields into device-independent
 * units by dividing by the display density, so 144 px at density 3 gives 48. On any exception they
 * return 0.
 */
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.Content.Res;
using TelnoZa.Contracts;

[assembly: Xamarin.Forms.Dependency(typeof(TelnoZa.Droid.Implementations.Native_Android))]

namespace TelnoZa.Droid.Implementations
{
    public class Native_Android : INative
    {
        public double GetBottomInsetSize()
        {
            try
            {
                // Reads the density from the system resources, so no activity or Context is
                // needed.
                float density = global::Android.Content.Res.Resources.System.DisplayMetrics.Density;
                return MainActivity.SoftKeysHeight / density;
            }
            catch
            {
                return 0;
            }
        }

        public double GetStatusBarHeight()
        {
            try
            {
                float density = global::Android.Content.Res.Resources.System.DisplayMetrics.Density;
                return MainActivity.StatusBarHeight / density;
            }
            catch
            {
                return 0;
            }

        }

        public void ResetNotificationBadge()
        {

        }

        public Task SetAppIconAsync(string name, CancellationToken cancellationToken = default)
        {


            return Task.CompletedTask;
        }
    }
}
