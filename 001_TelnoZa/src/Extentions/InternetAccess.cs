/*
 * Reports, as an already completed task, whether Xamarin.Essentials sees full internet access.
 * Local-only or constrained networks count as no access.
 */
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace TelnoZa.Extentions
{
    public static class InternetAccess
    {
        public static Task<bool> CheckInternetConnectionAsync() =>
            Task.FromResult(Connectivity.NetworkAccess == NetworkAccess.Internet);
    }
}
