namespace TelnoZa.Resources
{
    /// <summary>
    /// Keys of the resources App computes at start-up from the device (insets, screen width).
    /// </summary>
    public static class DynamicResources
    {
        /// <summary>Thickness: top inset above a popup page, bottom bar below it.</summary>
        public const string PopupPagePadding = nameof(PopupPagePadding);

        /// <summary>Thickness: the bottom bar below a popup sheet.</summary>
        public const string PopupBottomPadding = nameof(PopupBottomPadding);

        /// <summary>double: half of the QR code width.</summary>
        public const string QrCodeHeight = nameof(QrCodeHeight);

        /// <summary>double: 80% of the screen width.</summary>
        public const string QrCodeWidth = nameof(QrCodeWidth);
    }
}
