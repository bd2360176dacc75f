/*
 * Data of the main pop-up from the back end: title, text, icon, and a button with its own colors.
 * Type, one of the InfoPopupButtonType values, is read together with Target to tell what the
 * button points at.
 */
namespace TelnoZa.Models
{
    public enum InfoPopupButtonType
    {
        New,
        Product,
        Category,
        Notifications,
        Comments,
        Stores
    }

    public class PopupInfo
    {
        public string Title { get; set; }

        public string Text { get; set; }

        public string IconUrl { get; set; }

        public string Button { get; set; }

        public string ButtonColor { get; set; }

        public string ButtonTextColor { get; set; }

        public InfoPopupButtonType Type { get; set; }

        public string Target { get; set; }
    }
}
