namespace TelnoZa.Services
{
    public static class GlobalSettings
    {
        /// <summary>
        /// Height of the product photos carousel on ProductPage (HeightRequest of "images"):
        /// a 3:4 portrait photo across a 360 dp wide phone screen.
        /// </summary>
        public static double ImageHeight => 480d;
    }
}
