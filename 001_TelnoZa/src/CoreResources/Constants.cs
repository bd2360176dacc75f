/*
 * Holds the shop's endpoint URLs, an email pattern and the string keys used by code that stores
 * and reads values by name. The upper-case constants are aliases of entries in Keys, so both
 * spellings give the same string.
 */
namespace TelnoZa.CoreResources
{
    public static class Constants
    {
        /// <summary>
        /// All endpoints sit on one host, and COMMON_API_URL is the prefix of SHOPS_URL and
        /// MESSAGES_URL. Only USERS_URL ends with a slash, so a user id can be appended to it
        /// directly, while the others need a separator added.
        /// </summary>
        public const string USERS_URL = "https://shop.example/_user/users/";
        public const string WISHLIST_URL = "https://shop.example/_user/wishlist_items";
        public const string SHOPS_URL = "https://shop.example/_common/shops";
        public const string MESSAGES_URL = "https://shop.example/_common/messages";
        public const string COMMON_API_URL = "https://shop.example/_common";

        public const string EMAIL_REGEX = @"^[^@\s]+@[^@\s]+\.[^@\s]+$";

        public const string AUTH_BEFORE_CHECKOUT = Keys.AuthorizationBeforeCheckout;
        public const string CONTINUE_CHECKOUT = Keys.ContinueCheckout;
        public const string CATALOGS = Keys.Categories;
        public const string CATEGORY = Keys.Category;
        /// <summary>
        /// IS_SEARCH resolves through Keys.HasBackButton to the value is_search, so the alias name,
        /// the key name and the value all differ.
        /// </summary>
        public const string IS_SEARCH = Keys.HasBackButton;
        public const string SORT = Keys.Sort;
        public const string SORTING_ITEMS = Keys.SortingItems;
        public const string SIZES = Keys.Sizes;
        public const string TCS = Keys.TCS;
        public const string IMAGE_URL = Keys.ImageURL;

        /// <summary>
        /// Each value here is distinct, so no two names yield the same key; changing a value
        /// changes it for every user of that constant.
        /// </summary>
        public static class Keys
        {
            public const string Buy = "buy";
            public const string CartToken = "cart_token";
            public const string Categories = "catalogs";
            public const string Category = "category";
            public const string Cities = "cities";
            public const string City = "city";
            public const string Color = "color";
            public const string Colors = "colors";
            public const string AuthorizationBeforeCheckout = "authorization_before_checkout";
            public const string ContinueCheckout = "continue_checkout";
            public const string Filters = "filters";
            public const string Filter = "filter";
            public const string HasBackButton = "is_search";
            public const string HttpClient = "http_client";
            public const string ImageURL = "image_url";
            public const string Initialization = "initialization";
            public const string IsChanged = "is_changed";
            public const string IsDescription = "is_description";
            public const string Language = "language";
            public const string Max = "max";
            /// <summary>
            /// NotRoot carries the value is_navigate; as with HasBackButton, the name and the value
            /// differ.
            /// </summary>
            public const string NotRoot = "is_navigate";
            public const string Order = "order";
            public const string OrderId = "order_id";
            public const string OrderQuantity = "order_quantity";
            public const string PaymentMethods = "payment_methods";
            public const string PhoneNumber = "phone_number";
            public const string Product = "product";
            public const string ProductId = "product_id";
            public const string ParentId = "_paretn_id_";
            public const string Request = "request";
            public const string SignIn = "sign_in";
            public const string SignUp = "sign_up";
            public const string Search = "search";
            public const string Size = "size";
            public const string SizeTableNeeded = "size_table_needed";
            public const string Sizes = "sizes";
            public const string Sort = "sort";
            public const string SortingItems = "sorting_items";
            public const string ShowPopup = "show_popup";
            public const string TCS = "tcs";
            public const string TabLanguage = "tab_language";
            public const string User = "user";
            public const string VideoURL = "video_url";
            public const string VariantId = "variant_id";
            public const string Variants = "variants";
            public const string Warehouse = "warehouse";
            /// <summary>
            /// Entries from here down use an underscore-wrapped form, as ParentId does above.
            /// </summary>
            public const string LabelId = "_label_id_key_";
            public const string Title = "_title_key_";
            public const string ReturnKey = "_return_key_";
            public const string GetSelctItemsTask = "_get_select_items_task_";
            public const string QueryPlaceholder = "_query_placeholder_";
            public const string EmptyResultMessage = "_empty_result_message_";
            public const string Url = "_url_";
            public const string PopupInfo = "_popup_info_";
            public const string SelectedCarouselPage = "_selected_carousel_page_";
        }
    }
}
