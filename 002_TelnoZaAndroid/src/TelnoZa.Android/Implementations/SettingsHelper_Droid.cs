/*
 * Implements ISettingsHelper, registered with the Xamarin.Forms dependency service, by starting
 * system settings screens through intents from the application context. Both methods choose intent
 * extras by API level. Android 8 and later get the package name under the provider extra key.
 * Lollipop up to 7.1 get the package name and app uid under the older keys. Earlier versions get a
 * package URI as data.
 */
using System;
using Android.App;
using Android.Content;
using Android.Net;
using Android.OS;
using Android.Provider;
using TelnoZa.Contracts;

[assembly: Xamarin.Forms.Dependency(typeof(TelnoZa.Droid.Implementations.SettingsHelper_Droid))]

namespace TelnoZa.Droid.Implementations
{
    public class SettingsHelper_Droid : ISettingsHelper
    {
        /// <summary>
        /// Application context captured when the instance is created; it supplies the package name
        /// and uid and is used to start the activities.
        /// </summary>
        readonly Context context = Application.Context;

        public void OpenNotificationSettings()
        {
            //https://forums.xamarin.com/discussion/44463/xamarin-uri-intent-open-app-permission-settings
            var intent = new Intent("android.settings.CHANNEL_NOTIFICATION_SETTINGS");

            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
            {
                // Every branch calls SetAction, so the action given to the Intent constructor is
                // always replaced.
                intent.SetAction("android.settings.APP_NOTIFICATION_SETTINGS");
                intent.PutExtra("android.provider.extra.APP_PACKAGE", context.PackageName);
            }
            else if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
            {
                intent.SetAction("android.settings.APP_NOTIFICATION_SETTINGS");
                intent.PutExtra("app_package", context.PackageName);
                intent.PutExtra("app_uid", context.ApplicationInfo.Uid);
            }
            else
            {

                // Below Lollipop the app's details settings screen is opened instead, addressed by
                // a URI built from the "package" scheme and the package name.
                intent.SetAction("android.settings.APPLICATION_DETAILS_SETTINGS");
                intent.AddCategory("android.intent.category.DEFAULT");
                var uri = Android.Net.Uri.FromParts("package", context.PackageName, null);
                intent.SetData(uri);
            }

            // Activities started from a non-activity context need the new-task flag; without it
            // StartActivity throws.
            intent.AddFlags(ActivityFlags.NewTask);
            context.StartActivity(intent);
        }

        public void OpenGPSSettings()
        {
            var intent = new Intent("android.settings.LOCATION_SOURCE_SETTINGS");

            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
            {
                intent.SetAction("android.settings.LOCATION_SOURCE_SETTINGS");
                intent.PutExtra("android.provider.extra.APP_PACKAGE", context.PackageName);
            }
            else if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
            {
                intent.SetAction("android.settings.LOCATION_SOURCE_SETTINGS");
                intent.PutExtra("app_package", context.PackageName);
                intent.PutExtra("app_uid", context.ApplicationInfo.Uid);
            }
            else
            {

                // All three branches use the location settings action; they differ only in the
                // extras, category and data they attach.
                intent.SetAction("android.settings.LOCATION_SOURCE_SETTINGS");
                intent.AddCategory("android.intent.category.DEFAULT");
                var uri = Android.Net.Uri.FromParts("package", context.PackageName, null);
                intent.SetData(uri);
            }

            intent.AddFlags(ActivityFlags.NewTask);
            context.StartActivity(intent);
        }
    }
}
