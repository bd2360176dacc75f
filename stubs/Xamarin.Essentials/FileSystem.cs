// Stand-in for Xamarin.Essentials: the app's folders on the device (TELNOZA_DATA_DIR, else ~/.local/share/TelnoZa).
using System;
using System.IO;

namespace Xamarin.Essentials
{
    public static class FileSystem
    {
        /// <summary>
        /// Unlike Essentials, which gives the platform's app folder, the path comes from an
        /// environment variable or the home folder and is created on each read.
        /// </summary>
        public static string AppDataDirectory => Ensure(Environment.GetEnvironmentVariable("TELNOZA_DATA_DIR")
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "TelnoZa"));

        public static string CacheDirectory => Ensure(Path.Combine(AppDataDirectory, "cache"));

        static string Ensure(string path)
        {
            Directory.CreateDirectory(path);
            return path;
        }
    }
}
