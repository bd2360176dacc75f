/*
 * StartPhone clears the device data folder before each start, so every phone from it starts on
 * fresh data. The test checks the first screen for the main carousel, the back end's home content
 * and the MainPopup.
 */
using TelnoZa.Device;
using Xunit;

namespace TelnoZa.Tests
{
    /// <summary>The app as a phone starts it: MainActivity on the device, against ShopApi.</summary>
    public class StartTests
    {
        public static Phone StartPhone()
        {
            BackEnd.FreshDevice();
            return Phone.Start();
        }

        [Fact]
        public void The_app_starts_on_the_main_tabs_with_the_home_page_from_the_back_end()
        {
            using var phone = StartPhone();

            var screen = phone.Show();

            Assert.Contains("[MainCarouselPage]", screen);
            Assert.Contains("Жінкам", screen);
            Assert.Contains("<image summer.jpg>", screen);
            Assert.Contains("-- popup MainPopup --", screen);
        }
    }
}
