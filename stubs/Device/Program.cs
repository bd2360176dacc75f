// Part of the device stand-in (stubs/Device): the console phone. It starts TelnoZa's main activity, then reads one
// command a line from standard input and prints the screen once the app is idle (see Phone.Help).
using System;

namespace TelnoZa.Device
{
    public static class Program
    {
        public static int Main()
        {
            Console.OutputEncoding = System.Text.Encoding.UTF8;
            // The app's ApplicationData folder (a guest's wishlist, icons) and its LocalApplicationData folder (its log) lie in the
            // device's data folder, as an Android app's files do.
            if (Environment.GetEnvironmentVariable("XDG_CONFIG_HOME") == null)
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", System.IO.Path.Combine(Xamarin.Essentials.FileSystem.AppDataDirectory, "config"));
            if (Environment.GetEnvironmentVariable("XDG_DATA_HOME") == null)
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", System.IO.Directory.CreateDirectory(System.IO.Path.Combine(Xamarin.Essentials.FileSystem.AppDataDirectory, "share")).FullName);
            using var phone = Phone.Start();
            Console.WriteLine(phone.Show());
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0) continue;
                if (line == "quit") break;
                Console.WriteLine(phone.Do(line));
            }
            return 0;
        }
    }
}
