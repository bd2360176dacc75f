#pragma warning disable 1591

namespace TelnoZa.Localization {
    /// <summary>
    /// Marks the class as produced by the strongly typed resource builder from a resource file;
    /// regenerating it replaces this code, so a new text entry belongs in the resource table, after
    /// which the class is rebuilt, rather than being typed in here by hand.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Build.Tasks.StronglyTypedResourceBuilder", "15.1.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class LocalizationResource {
        
        /// <summary>
        /// Cached manager, null until the first read of ResourceManager, whether direct or through
        /// any string property, and then kept for the life of the process; nothing in this class
        /// ever clears or replaces it once set.
        /// </summary>
        private static global::System.Resources.ResourceManager resourceMan;
        
        /// <summary>
        /// Culture handed to every GetString call. It starts null, which GetString treats as the
        /// calling thread's CurrentUICulture, and because the field is static, a value set from any
        /// thread applies to lookups made on all threads afterwards.
        /// </summary>
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        /// <summary>
        /// Suppresses the code-analysis rule about uncalled private code, since nothing in the
        /// class calls this constructor; it exists so that the type cannot be constructed freely
        /// from outside the assembly.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal LocalizationResource() {
        }
        
        /// <summary>
        /// Hidden from default IntelliSense listings; the string properties below are the intended
        /// entry point, and this property is the shared lookup that every one of them goes through.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                // Lazy creation on first access. There is no lock, so two threads arriving
                // together may each build a manager and the later assignment wins; both are built
                // from the same base name and assembly, so either one yields the same lookups.
                if (object.ReferenceEquals(resourceMan, null)) {
                    // The base name must equal the embedded resource's manifest name without its
                    // ".resources" suffix, and culture-specific text is looked for in satellite
                    // assemblies belonging to this type's assembly. Constructing the manager loads
                    // nothing yet, so a base name that matches no embedded table only surfaces on
                    // the first GetString call, as a MissingManifestResourceException.
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("TelnoZa.Localization.LocalizationResource", typeof(LocalizationResource).Assembly);
                    // Going through a local means the field is only ever written with a fully
                    // constructed manager, and every later read of the property skips construction
                    // entirely.
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        /// Hidden from default IntelliSense like ResourceManager; only code that needs to pin the
        /// text to one language reads or sets it, and all string properties pick up the change.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            // The setter takes any value, including null, without a check. For example, after
            // setting Culture to new CultureInfo("fr-CA"), the next read of Cart tries the fr-CA
            // table, then fr, then the neutral table; setting null again returns lookups to each
            // thread's CurrentUICulture.
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        /// Each property passes its own name as a string literal and returns whatever GetString
        /// finds: the entry for the current Culture, else the nearest parent culture's, else the
        /// neutral table's, and null when no table holds the key.
        /// </summary>
        public static string Account {
            get {
                return ResourceManager.GetString("Account", resourceCulture);
            }
        }
        
        /// <summary>
        /// The literal, not the property name, is what reaches the ResourceManager; renaming the
        /// property alone would leave the lookup reading the same entry under the old key.
        /// </summary>
        public static string Account_Authorize {
            get {
                return ResourceManager.GetString("Account_Authorize", resourceCulture);
            }
        }
        
        /// <summary>
        /// The lookup runs on every read, so a caller that stores the returned string keeps the old
        /// language after Culture changes and has to read the property again to see the new text.
        /// </summary>
        public static string Account_Blog {
            get {
                return ResourceManager.GetString("Account_Blog", resourceCulture);
            }
        }
        
        /// <summary>
        /// A separate entry from the Bonuses key further down, so the two may hold different text,
        /// and editing one in the resource table leaves the other unchanged.
        /// </summary>
        public static string Account_Bonuses {
            get {
                return ResourceManager.GetString("Account_Bonuses", resourceCulture);
            }
        }
        
        /// <summary>
        /// When neither the culture's satellite nor the neutral table has this key, the property
        /// returns null rather than throwing, so a caller showing it directly gets no text.
        /// </summary>
        public static string Account_Brand {
            get {
                return ResourceManager.GetString("Account_Brand", resourceCulture);
            }
        }
        
        /// <summary>
        /// After the first lookup for a culture, the manager answers from the resource set it has
        /// already loaded for that culture, so repeated reads of this property do not reopen the
        /// assembly.
        /// </summary>
        public static string Account_ClientCard {
            get {
                return ResourceManager.GetString("Account_ClientCard", resourceCulture);
            }
        }
        
        /// <summary>
        /// Like every entry here, the value comes from whichever table wins the fallback; if only
        /// the neutral table defines this key, readers under any culture see the neutral text.
        /// </summary>
        public static string Account_Contract {
            get {
                return ResourceManager.GetString("Account_Contract", resourceCulture);
            }
        }
        
        public static string Account_Cooperation {
            get {
                return ResourceManager.GetString("Account_Cooperation", resourceCulture);
            }
        }
        
        /// <summary>
        /// If the resource table held something other than a string under this key, GetString would
        /// throw InvalidOperationException instead of returning a value.
        /// </summary>
        public static string Account_Favorites {
            get {
                return ResourceManager.GetString("Account_Favorites", resourceCulture);
            }
        }
        
        public static string Account_MyInfo {
            get {
                return ResourceManager.GetString("Account_MyInfo", resourceCulture);
            }
        }
        
        /// <summary>
        /// Kept apart from the unprefixed MyOrders key further down; each property reads only its
        /// own key, so the two texts are maintained independently in the tables.
        /// </summary>
        public static string Account_MyOrders {
            get {
                return ResourceManager.GetString("Account_MyOrders", resourceCulture);
            }
        }
        
        public static string Account_Notifications {
            get {
                return ResourceManager.GetString("Account_Notifications", resourceCulture);
            }
        }
        
        /// <summary>
        /// The Account_ entries are read one at a time, so a screen built from several of them sees
        /// a single language only if Culture stays unchanged between the reads.
        /// </summary>
        public static string Account_Settings {
            get {
                return ResourceManager.GetString("Account_Settings", resourceCulture);
            }
        }
        
        public static string Account_Shops {
            get {
                return ResourceManager.GetString("Account_Shops", resourceCulture);
            }
        }
        
        public static string Account_Support {
            get {
                return ResourceManager.GetString("Account_Support", resourceCulture);
            }
        }
        
        /// <summary>
        /// A different key from Support_No, so the same visible answer can be worded differently in
        /// alert and support contexts, and changing one leaves the other alone.
        /// </summary>
        public static string Alert_No {
            get {
                return ResourceManager.GetString("Alert_No", resourceCulture);
            }
        }
        
        /// <summary>
        /// Paired with Alert_No and independent of Support_Yes; every one of these keys is resolved
        /// through the same Culture value at the moment of reading.
        /// </summary>
        public static string Alert_Yes {
            get {
                return ResourceManager.GetString("Alert_Yes", resourceCulture);
            }
        }
        
        /// <summary>
        /// The value is ordinary text from the resource table, resolved per culture like every
        /// other entry, not read from assembly metadata, so it changes only when a table providing
        /// this key changes.
        /// </summary>
        public static string AppVersion {
            get {
                return ResourceManager.GetString("AppVersion", resourceCulture);
            }
        }
        
        /// <summary>
        /// Returned as plain text; this class raises nothing itself when an operation fails, so
        /// showing this message is left entirely to the caller that reads it.
        /// </summary>
        public static string BaseFavCart_ErrorUpdThing {
            get {
                return ResourceManager.GetString("BaseFavCart_ErrorUpdThing", resourceCulture);
            }
        }
        
        /// <summary>
        /// Shares the BaseFavCart_ prefix with the entry above; the prefix is only part of the key
        /// literal and has no meaning to the ResourceManager beyond matching it exactly.
        /// </summary>
        public static string BaseFavCart_NoSizeTable {
            get {
                return ResourceManager.GetString("BaseFavCart_NoSizeTable", resourceCulture);
            }
        }
        
        /// <summary>
        /// Unprefixed key, distinct from Account_Bonuses; a missing translation for one of them
        /// does not affect how the other one resolves.
        /// </summary>
        public static string Bonuses {
            get {
                return ResourceManager.GetString("Bonuses", resourceCulture);
            }
        }
        
        /// <summary>
        /// Distinct from the BonusHistory key below: the two literals differ in spelling, so each
        /// lookup returns only its own entry and never the other one's.
        /// </summary>
        public static string Bonuses_History {
            get {
                return ResourceManager.GetString("Bonuses_History", resourceCulture);
            }
        }
        
        public static string Bonuses_HowToUse {
            get {
                return ResourceManager.GetString("Bonuses_HowToUse", resourceCulture);
            }
        }
        
        /// <summary>
        /// Resolved on demand like the rest; the property does no refreshing or network work of its
        /// own, it only returns text.
        /// </summary>
        public static string Bonuses_Refresh {
            get {
                return ResourceManager.GetString("Bonuses_Refresh", resourceCulture);
            }
        }
        
        public static string Bonuses_Rules {
            get {
                return ResourceManager.GetString("Bonuses_Rules", resourceCulture);
            }
        }
        
        /// <summary>
        /// Not the same key as Bonuses_History above, even though the names look alike; each has
        /// its own row in the resource tables and its own translations.
        /// </summary>
        public static string BonusHistory {
            get {
                return ResourceManager.GetString("BonusHistory", resourceCulture);
            }
        }
        
        public static string BonusHistory_Accumulated {
            get {
                return ResourceManager.GetString("BonusHistory_Accumulated", resourceCulture);
            }
        }
        
        /// <summary>
        /// Keys are compared case-sensitively here, because this class never sets IgnoreCase on the
        /// manager, so this entry's lower-case "m" must match the table exactly.
        /// </summary>
        public static string Bookmark_Delete {
            get {
                return ResourceManager.GetString("Bookmark_Delete", resourceCulture);
            }
        }
        
        /// <summary>
        /// Spelled with a capital M, unlike Bookmark_Delete above; the lookup succeeds only with
        /// this exact casing, so the table row must keep it as written.
        /// </summary>
        public static string BookMark_Name {
            get {
                return ResourceManager.GetString("BookMark_Name", resourceCulture);
            }
        }
        
        /// <summary>
        /// A general delete label kept apart from Bookmark_Delete and Remove, so each context can
        /// be translated on its own without touching the others.
        /// </summary>
        public static string Button_Delete {
            get {
                return ResourceManager.GetString("Button_Delete", resourceCulture);
            }
        }
        
        public static string Button_LeaveAComment {
            get {
                return ResourceManager.GetString("Button_LeaveAComment", resourceCulture);
            }
        }
        
        /// <summary>
        /// Separate from CallBack_Send below, although both read as send actions; each property
        /// fetches only its own key.
        /// </summary>
        public static string Button_Send {
            get {
                return ResourceManager.GetString("Button_Send", resourceCulture);
            }
        }
        
        /// <summary>
        /// The key's second part begins with a lower-case "e"; since lookups are case-sensitive,
        /// the table row has to match that casing exactly to be found.
        /// </summary>
        public static string CallBack_enterPhone {
            get {
                return ResourceManager.GetString("CallBack_enterPhone", resourceCulture);
            }
        }
        
        public static string CallBack_Send {
            get {
                return ResourceManager.GetString("CallBack_Send", resourceCulture);
            }
        }
        
        /// <summary>
        /// Unprefixed keys such as this one are not tied to a screen by their name; any caller may
        /// read them, and they resolve like every other entry.
        /// </summary>
        public static string Cancel {
            get {
                return ResourceManager.GetString("Cancel", resourceCulture);
            }
        }
        
        /// <summary>
        /// Distinct from Order_Cart and from the Cart_ keys that follow; the shared word only
        /// affects where the property sits in the case-insensitive alphabetical order of keys.
        /// </summary>
        public static string Cart {
            get {
                return ResourceManager.GetString("Cart", resourceCulture);
            }
        }
        
        /// <summary>
        /// Message text only; whether an item already exists is decided elsewhere, and this
        /// property just returns the matching text for the current Culture.
        /// </summary>
        public static string Cart_AlreadyExist {
            get {
                return ResourceManager.GetString("Cart_AlreadyExist", resourceCulture);
            }
        }
        
        /// <summary>
        /// Resolved at read time, so if Culture changes between the failure and the moment the text
        /// is read, the message appears in the newer language.
        /// </summary>
        public static string Cart_AssignFail {
            get {
                return ResourceManager.GetString("Cart_AssignFail", resourceCulture);
            }
        }
        
        public static string Cart_CheckOut {
            get {
                return ResourceManager.GetString("Cart_CheckOut", resourceCulture);
            }
        }
        
        public static string Cart_Colors {
            get {
                return ResourceManager.GetString("Cart_Colors", resourceCulture);
            }
        }
        
        public static string Cart_Done {
            get {
                return ResourceManager.GetString("Cart_Done", resourceCulture);
            }
        }
        
        public static string Cart_Edit {
            get {
                return ResourceManager.GetString("Cart_Edit", resourceCulture);
            }
        }
        
        /// <summary>
        /// Returns null, not an empty string, when no table defines this key, so a caller testing
        /// for "no text" should check for null.
        /// </summary>
        public static string Cart_Empty {
            get {
                return ResourceManager.GetString("Cart_Empty", resourceCulture);
            }
        }
        
        /// <summary>
        /// Text only; the cart-merging logic lives outside this class, which just supplies the
        /// wording for the current Culture.
        /// </summary>
        public static string Cart_MergeCarts {
            get {
                return ResourceManager.GetString("Cart_MergeCarts", resourceCulture);
            }
        }
        
        /// <summary>
        /// Separate from Cart_MergeCarts, so the prompt and the conflict message can be reworded
        /// independently in each language table.
        /// </summary>
        public static string Cart_MergeConflict {
            get {
                return ResourceManager.GetString("Cart_MergeConflict", resourceCulture);
            }
        }
        
        public static string Cart_Quantity {
            get {
                return ResourceManager.GetString("Cart_Quantity", resourceCulture);
            }
        }
        
        public static string Cart_Size {
            get {
                return ResourceManager.GetString("Cart_Size", resourceCulture);
            }
        }
        
        /// <summary>
        /// Label text only; amounts shown next to it are not formatted here, and the culture only
        /// chooses which table answers.
        /// </summary>
        public static string Cart_SubTotal {
            get {
                return ResourceManager.GetString("Cart_SubTotal", resourceCulture);
            }
        }
        
        public static string Cart_Total {
            get {
                return ResourceManager.GetString("Cart_Total", resourceCulture);
            }
        }
        
        /// <summary>
        /// The Cashback key family below uses the same lookup; the unprefixed key is one entry and
        /// each Cashback_ variant is another.
        /// </summary>
        public static string Cashback {
            get {
                return ResourceManager.GetString("Cashback", resourceCulture);
            }
        }
        
        /// <summary>
        /// The middle part "auth" is lower case while Cashback_AuthMessage uses "Auth"; both
        /// literals must match their table rows exactly because lookups are case-sensitive.
        /// </summary>
        public static string Cashback_auth_Login {
            get {
                return ResourceManager.GetString("Cashback_auth_Login", resourceCulture);
            }
        }
        
        public static string Cashback_auth_Register {
            get {
                return ResourceManager.GetString("Cashback_auth_Register", resourceCulture);
            }
        }
        
        /// <summary>
        /// Kept separate from the two auth button keys above, so the message and the buttons may
        /// fall back to different tables if only some of them are translated.
        /// </summary>
        public static string Cashback_AuthMessage {
            get {
                return ResourceManager.GetString("Cashback_AuthMessage", resourceCulture);
            }
        }
        
        public static string Category {
            get {
                return ResourceManager.GetString("Category", resourceCulture);
            }
        }
        
        /// <summary>
        /// If a culture's satellite defines some Category_ keys but not this one, this key alone
        /// falls back to the neutral text, which can mix languages on one screen.
        /// </summary>
        public static string Category_SelectTitle {
            get {
                return ResourceManager.GetString("Category_SelectTitle", resourceCulture);
            }
        }
        
        /// <summary>
        /// Returns the raw text; any placeholders in it are not filled here, and a caller passing a
        /// null result to string.Format would get an ArgumentNullException.
        /// </summary>
        public static string Category_ShareFormat {
            get {
                return ResourceManager.GetString("Category_ShareFormat", resourceCulture);
            }
        }
        
        /// <summary>
        /// The key starts with "CheckOur_", so it sorts before the CheckOut_ entries and a search
        /// for the "CheckOut_" prefix does not find it; the lookup works only with this exact
        /// spelling.
        /// </summary>
        public static string CheckOur_PromoCodeSuccess {
            get {
                return ResourceManager.GetString("CheckOur_PromoCodeSuccess", resourceCulture);
            }
        }
        
        /// <summary>
        /// A different key from Order_AccrualCashback, so the checkout and order screens may word
        /// this differently, and each resolves on its own.
        /// </summary>
        public static string CheckOut_AccrualCashback {
            get {
                return ResourceManager.GetString("CheckOut_AccrualCashback", resourceCulture);
            }
        }
        
        /// <summary>
        /// Read separately from CheckOut_Agreement_Start; a caller joining the two gets them in one
        /// language only if Culture is not changed between the two reads.
        /// </summary>
        public static string CheckOut_Agreement_Clickable {
            get {
                return ResourceManager.GetString("CheckOut_Agreement_Clickable", resourceCulture);
            }
        }
        
        /// <summary>
        /// The opening part of the same agreement text, stored as its own entry so that a caller
        /// can treat the other part differently; this class does not join them.
        /// </summary>
        public static string CheckOut_Agreement_Start {
            get {
                return ResourceManager.GetString("CheckOut_Agreement_Start", resourceCulture);
            }
        }
        
        public static string CheckOut_Apartment {
            get {
                return ResourceManager.GetString("CheckOut_Apartment", resourceCulture);
            }
        }
        
        public static string CheckOut_Apply {
            get {
                return ResourceManager.GetString("CheckOut_Apply", resourceCulture);
            }
        }
        
        public static string CheckOut_BankCardTransfer {
            get {
                return ResourceManager.GetString("CheckOut_BankCardTransfer", resourceCulture);
            }
        }
        
        /// <summary>
        /// Label text only; no cashback amount is computed or inserted by this property.
        /// </summary>
        public static string CheckOut_CashbackAvailable {
            get {
                return ResourceManager.GetString("CheckOut_CashbackAvailable", resourceCulture);
            }
        }
        
        /// <summary>
        /// Returned without any limit value filled in; if the text carries placeholders, supplying
        /// their values is left to the caller.
        /// </summary>
        public static string CheckOut_CashbackLimitMessage {
            get {
                return ResourceManager.GetString("CheckOut_CashbackLimitMessage", resourceCulture);
            }
        }
        
        public static string CheckOut_ChooseCity {
            get {
                return ResourceManager.GetString("CheckOut_ChooseCity", resourceCulture);
            }
        }
        
        public static string CheckOut_ChoosePaymentMethod {
            get {
                return ResourceManager.GetString("CheckOut_ChoosePaymentMethod", resourceCulture);
            }
        }
        
        public static string CheckOut_City {
            get {
                return ResourceManager.GetString("CheckOut_City", resourceCulture);
            }
        }
        
        public static string CheckOut_Close {
            get {
                return ResourceManager.GetString("CheckOut_Close", resourceCulture);
            }
        }
        
        /// <summary>
        /// The key spells "Comission" as written; renaming it in the table without regenerating
        /// this class would make this property return null.
        /// </summary>
        public static string CheckOut_Comission {
            get {
                return ResourceManager.GetString("CheckOut_Comission", resourceCulture);
            }
        }
        
        /// <summary>
        /// Separate entry from CheckOut_Comission and MyOrders_Comission; each of the three keys
        /// resolves independently.
        /// </summary>
        public static string CheckOut_ComissionForAll {
            get {
                return ResourceManager.GetString("CheckOut_ComissionForAll", resourceCulture);
            }
        }
        
        public static string CheckOut_Comment {
            get {
                return ResourceManager.GetString("CheckOut_Comment", resourceCulture);
            }
        }
        
        public static string CheckOut_Delivery {
            get {
                return ResourceManager.GetString("CheckOut_Delivery", resourceCulture);
            }
        }
        
        /// <summary>
        /// Distinct from CheckOut_DeliveryInfo below and from the unprefixed DeliveryInfo key;
        /// three rows, three lookups.
        /// </summary>
        public static string CheckOut_DeliveryFreeInfo {
            get {
                return ResourceManager.GetString("CheckOut_DeliveryFreeInfo", resourceCulture);
            }
        }
        
        public static string CheckOut_DeliveryInfo {
            get {
                return ResourceManager.GetString("CheckOut_DeliveryInfo", resourceCulture);
            }
        }
        
        public static string CheckOut_Discount {
            get {
                return ResourceManager.GetString("CheckOut_Discount", resourceCulture);
            }
        }
        
        public static string CheckOut_FirstName {
            get {
                return ResourceManager.GetString("CheckOut_FirstName", resourceCulture);
            }
        }
        
        public static string CheckOut_House {
            get {
                return ResourceManager.GetString("CheckOut_House", resourceCulture);
            }
        }
        
        /// <summary>
        /// The NP part is kept as written in the key; this entry is independent of the NP_ keys
        /// further down.
        /// </summary>
        public static string CheckOut_NPWarehouse {
            get {
                return ResourceManager.GetString("CheckOut_NPWarehouse", resourceCulture);
            }
        }
        
        public static string CheckOut_Order {
            get {
                return ResourceManager.GetString("CheckOut_Order", resourceCulture);
            }
        }
        
        public static string CheckOut_Pay {
            get {
                return ResourceManager.GetString("CheckOut_Pay", resourceCulture);
            }
        }
        
        public static string CheckOut_PaymentMethod {
            get {
                return ResourceManager.GetString("CheckOut_PaymentMethod", resourceCulture);
            }
        }
        
        public static string CheckOut_PhoneNumber {
            get {
                return ResourceManager.GetString("CheckOut_PhoneNumber", resourceCulture);
            }
        }
        
        public static string CheckOut_PromoCode {
            get {
                return ResourceManager.GetString("CheckOut_PromoCode", resourceCulture);
            }
        }
        
        /// <summary>
        /// One of three promo-code result texts, each a separate key; choosing which one to show
        /// happens outside this class.
        /// </summary>
        public static string CheckOut_PromoCodeError {
            get {
                return ResourceManager.GetString("CheckOut_PromoCodeError", resourceCulture);
            }
        }
        
        /// <summary>
        /// Independent of CheckOut_PromoCodeError and CheckOut_PromoCodeUnsuccess; the property
        /// just returns the text stored under this key.
        /// </summary>
        public static string CheckOut_PromoCodeNoGoods {
            get {
                return ResourceManager.GetString("CheckOut_PromoCodeNoGoods", resourceCulture);
            }
        }
        
        public static string CheckOut_PromoCodeUnsuccess {
            get {
                return ResourceManager.GetString("CheckOut_PromoCodeUnsuccess", resourceCulture);
            }
        }
        
        public static string CheckOut_RegisterMe {
            get {
                return ResourceManager.GetString("CheckOut_RegisterMe", resourceCulture);
            }
        }
        
        /// <summary>
        /// The key spelling "Repeate" must stay as it is in the table for the lookup to succeed.
        /// </summary>
        public static string CheckOut_Repeate {
            get {
                return ResourceManager.GetString("CheckOut_Repeate", resourceCulture);
            }
        }
        
        public static string CheckOut_ShippingMethod {
            get {
                return ResourceManager.GetString("CheckOut_ShippingMethod", resourceCulture);
            }
        }
        
        /// <summary>
        /// Separate from Shop_DeliveryPoint and NP_Warehouse, so each screen's wording can be
        /// translated independently.
        /// </summary>
        public static string CheckOut_ShopWarehouse {
            get {
                return ResourceManager.GetString("CheckOut_ShopWarehouse", resourceCulture);
            }
        }
        
        public static string CheckOut_Street {
            get {
                return ResourceManager.GetString("CheckOut_Street", resourceCulture);
            }
        }
        
        public static string CheckOut_TotalCashback {
            get {
                return ResourceManager.GetString("CheckOut_TotalCashback", resourceCulture);
            }
        }
        
        public static string CheckOut_TotalPrice {
            get {
                return ResourceManager.GetString("CheckOut_TotalPrice", resourceCulture);
            }
        }
        
        /// <summary>
        /// Returned as stored in the table; no culture-based number or currency formatting is
        /// applied here, since the culture only chooses which table answers.
        /// </summary>
        public static string CheckOut_UAH {
            get {
                return ResourceManager.GetString("CheckOut_UAH", resourceCulture);
            }
        }
        
        public static string CheckOut_UseCashback {
            get {
                return ResourceManager.GetString("CheckOut_UseCashback", resourceCulture);
            }
        }
        
        /// <summary>
        /// The key begins "Ckeckout_", so it sorts after the CheckOut_ entries and is not found
        /// under that prefix; lookups need this exact literal.
        /// </summary>
        public static string Ckeckout_ErrorText {
            get {
                return ResourceManager.GetString("Ckeckout_ErrorText", resourceCulture);
            }
        }
        
        public static string Comment_EnterTheComment {
            get {
                return ResourceManager.GetString("Comment_EnterTheComment", resourceCulture);
            }
        }
        
        /// <summary>
        /// Informational text only; this class has no knowledge of moderation and just resolves the
        /// key for the current Culture.
        /// </summary>
        public static string Comment_YourCommentWillModerate {
            get {
                return ResourceManager.GetString("Comment_YourCommentWillModerate", resourceCulture);
            }
        }
        
        public static string Comments_Hide {
            get {
                return ResourceManager.GetString("Comments_Hide", resourceCulture);
            }
        }
        
        public static string Comments_Purchased {
            get {
                return ResourceManager.GetString("Comments_Purchased", resourceCulture);
            }
        }
        
        /// <summary>
        /// Distinct from Comments_ReplyToComment; the keys differ, so each returns its own text and
        /// neither falls back to the other.
        /// </summary>
        public static string Comments_Replay {
            get {
                return ResourceManager.GetString("Comments_Replay", resourceCulture);
            }
        }
        
        public static string Comments_ReplyToComment {
            get {
                return ResourceManager.GetString("Comments_ReplyToComment", resourceCulture);
            }
        }
        
        public static string Comments_Show {
            get {
                return ResourceManager.GetString("Comments_Show", resourceCulture);
            }
        }
        
        public static string Comments_Title {
            get {
                return ResourceManager.GetString("Comments_Title", resourceCulture);
            }
        }
        
        /// <summary>
        /// The three Connectivity_ keys are read one by one; if only some are translated, the rest
        /// come from the neutral table.
        /// </summary>
        public static string Connectivity_Button {
            get {
                return ResourceManager.GetString("Connectivity_Button", resourceCulture);
            }
        }
        
        public static string Connectivity_Header {
            get {
                return ResourceManager.GetString("Connectivity_Header", resourceCulture);
            }
        }
        
        public static string Connectivity_Label {
            get {
                return ResourceManager.GetString("Connectivity_Label", resourceCulture);
            }
        }
        
        /// <summary>
        /// Resolved like any other entry; if read before Culture is set, it follows the thread's UI
        /// culture instead.
        /// </summary>
        public static string CustomSplash_Skip {
            get {
                return ResourceManager.GetString("CustomSplash_Skip", resourceCulture);
            }
        }
        
        /// <summary>
        /// The day names are seven separate table entries rather than being taken from
        /// CultureInfo.DateTimeFormat, so they change only when the resource tables change.
        /// </summary>
        public static string Day_Friday {
            get {
                return ResourceManager.GetString("Day_Friday", resourceCulture);
            }
        }
        
        public static string Day_Monday {
            get {
                return ResourceManager.GetString("Day_Monday", resourceCulture);
            }
        }
        
        public static string Day_Saturday {
            get {
                return ResourceManager.GetString("Day_Saturday", resourceCulture);
            }
        }
        
        public static string Day_Sunday {
            get {
                return ResourceManager.GetString("Day_Sunday", resourceCulture);
            }
        }
        
        public static string Day_Thursday {
            get {
                return ResourceManager.GetString("Day_Thursday", resourceCulture);
            }
        }
        
        public static string Day_Tuesday {
            get {
                return ResourceManager.GetString("Day_Tuesday", resourceCulture);
            }
        }
        
        /// <summary>
        /// The key is spelled "Day_Wednsday"; the table row must keep exactly that spelling or this
        /// property returns null.
        /// </summary>
        public static string Day_Wednsday {
            get {
                return ResourceManager.GetString("Day_Wednsday", resourceCulture);
            }
        }
        
        /// <summary>
        /// Unprefixed key, separate from CheckOut_DeliveryInfo and from each DeliveryInfo_ heading
        /// and body pair below.
        /// </summary>
        public static string DeliveryInfo {
            get {
                return ResourceManager.GetString("DeliveryInfo", resourceCulture);
            }
        }
        
        /// <summary>
        /// The key is spelled "Atention"; it and DeliveryInfo_AtentionInfo must keep that spelling
        /// to match their table rows.
        /// </summary>
        public static string DeliveryInfo_Atention {
            get {
                return ResourceManager.GetString("DeliveryInfo_Atention", resourceCulture);
            }
        }
        
        public static string DeliveryInfo_AtentionInfo {
            get {
                return ResourceManager.GetString("DeliveryInfo_AtentionInfo", resourceCulture);
            }
        }
        
        /// <summary>
        /// Each DeliveryInfo_ heading has a matching _Info key for its body text; the two resolve
        /// separately, so one can be translated while the other falls back.
        /// </summary>
        public static string DeliveryInfo_Characteristic {
            get {
                return ResourceManager.GetString("DeliveryInfo_Characteristic", resourceCulture);
            }
        }
        
        public static string DeliveryInfo_Delivery {
            get {
                return ResourceManager.GetString("DeliveryInfo_Delivery", resourceCulture);
            }
        }
        
        public static string DeliveryInfo_DeliveryDescription {
            get {
                return ResourceManager.GetString("DeliveryInfo_DeliveryDescription", resourceCulture);
            }
        }
        
        public static string DeliveryInfo_Important {
            get {
                return ResourceManager.GetString("DeliveryInfo_Important", resourceCulture);
            }
        }
        
        public static string DeliveryInfo_ImportantInfo {
            get {
                return ResourceManager.GetString("DeliveryInfo_ImportantInfo", resourceCulture);
            }
        }
        
        public static string DeliveryInfo_Payment {
            get {
                return ResourceManager.GetString("DeliveryInfo_Payment", resourceCulture);
            }
        }
        
        /// <summary>
        /// Body text for the payment heading above; it is returned whole, and any line breaks
        /// inside it come from the table.
        /// </summary>
        public static string DeliveryInfo_PaymentInfo {
            get {
                return ResourceManager.GetString("DeliveryInfo_PaymentInfo", resourceCulture);
            }
        }
        
        public static string DeliveryInfo_Quality {
            get {
                return ResourceManager.GetString("DeliveryInfo_Quality", resourceCulture);
            }
        }
        
        public static string DeliveryInfo_QualityInfo {
            get {
                return ResourceManager.GetString("DeliveryInfo_QualityInfo", resourceCulture);
            }
        }
        
        public static string DeliveryInfo_Return {
            get {
                return ResourceManager.GetString("DeliveryInfo_Return", resourceCulture);
            }
        }
        
        /// <summary>
        /// Last of the DeliveryInfo_ pairs; like the others it is text only, with no link to
        /// delivery or return logic in this class.
        /// </summary>
        public static string DeliveryInfo_ReturnInfo {
            get {
                return ResourceManager.GetString("DeliveryInfo_ReturnInfo", resourceCulture);
            }
        }
        
        /// <summary>
        /// A general label; the class throws nothing for missing text, so a null here means the key
        /// is absent from every table consulted.
        /// </summary>
        public static string Error {
            get {
                return ResourceManager.GetString("Error", resourceCulture);
            }
        }
        
        public static string Error_Stores {
            get {
                return ResourceManager.GetString("Error_Stores", resourceCulture);
            }
        }
        
        /// <summary>
        /// Separate from Error and Error_Stores, so the generic and specific messages can differ in
        /// each language.
        /// </summary>
        public static string ErrorTryLater {
            get {
                return ResourceManager.GetString("ErrorTryLater", resourceCulture);
            }
        }
        
        /// <summary>
        /// Distinct from Filter_Female and from the UserInfo_ sex options; each key is looked up on
        /// its own.
        /// </summary>
        public static string Female {
            get {
                return ResourceManager.GetString("Female", resourceCulture);
            }
        }
        
        public static string Filter {
            get {
                return ResourceManager.GetString("Filter", resourceCulture);
            }
        }
        
        /// <summary>
        /// Differs from Filter_AnySex by key, so the generic and gender-specific "any" options can
        /// use different wording.
        /// </summary>
        public static string Filter_Any {
            get {
                return ResourceManager.GetString("Filter_Any", resourceCulture);
            }
        }
        
        public static string Filter_AnySex {
            get {
                return ResourceManager.GetString("Filter_AnySex", resourceCulture);
            }
        }
        
        public static string Filter_Brand {
            get {
                return ResourceManager.GetString("Filter_Brand", resourceCulture);
            }
        }
        
        public static string Filter_ClearAll {
            get {
                return ResourceManager.GetString("Filter_ClearAll", resourceCulture);
            }
        }
        
        public static string Filter_Color {
            get {
                return ResourceManager.GetString("Filter_Color", resourceCulture);
            }
        }
        
        public static string Filter_Confirm {
            get {
                return ResourceManager.GetString("Filter_Confirm", resourceCulture);
            }
        }
        
        public static string Filter_Female {
            get {
                return ResourceManager.GetString("Filter_Female", resourceCulture);
            }
        }
        
        /// <summary>
        /// The Filter_ labels carry no filtering logic; they are text resolved through the shared
        /// Culture.
        /// </summary>
        public static string Filter_FootwearSize {
            get {
                return ResourceManager.GetString("Filter_FootwearSize", resourceCulture);
            }
        }
        
        public static string Filter_From {
            get {
                return ResourceManager.GetString("Filter_From", resourceCulture);
            }
        }
        
        public static string Filter_Gender {
            get {
                return ResourceManager.GetString("Filter_Gender", resourceCulture);
            }
        }
        
        public static string Filter_Male {
            get {
                return ResourceManager.GetString("Filter_Male", resourceCulture);
            }
        }
        
        public static string Filter_Price {
            get {
                return ResourceManager.GetString("Filter_Price", resourceCulture);
            }
        }
        
        public static string Filter_To {
            get {
                return ResourceManager.GetString("Filter_To", resourceCulture);
            }
        }
        
        /// <summary>
        /// Returned as raw text; if it is meant to include a count, inserting it is the caller's
        /// job.
        /// </summary>
        public static string Filter_ViewItems {
            get {
                return ResourceManager.GetString("Filter_ViewItems", resourceCulture);
            }
        }
        
        /// <summary>
        /// Text only; the length rule it describes is enforced elsewhere, not by this property.
        /// </summary>
        public static string FirstName_TooShort {
            get {
                return ResourceManager.GetString("FirstName_TooShort", resourceCulture);
            }
        }
        
        /// <summary>
        /// Separate from UserInfo_EmptyLastname, so the too-short and empty cases can each have
        /// their own message.
        /// </summary>
        public static string LastName_TooShort {
            get {
                return ResourceManager.GetString("LastName_TooShort", resourceCulture);
            }
        }
        
        /// <summary>
        /// The MainPage_ keys are independent of the Novelty_ and Sale_ sharing titles further
        /// down.
        /// </summary>
        public static string MainPage_Novelty {
            get {
                return ResourceManager.GetString("MainPage_Novelty", resourceCulture);
            }
        }
        
        public static string MainPage_Recommendations {
            get {
                return ResourceManager.GetString("MainPage_Recommendations", resourceCulture);
            }
        }
        
        public static string MainPage_Sale {
            get {
                return ResourceManager.GetString("MainPage_Sale", resourceCulture);
            }
        }
        
        /// <summary>
        /// Distinct from Filter_Male; changing one translation leaves the other unchanged.
        /// </summary>
        public static string Male {
            get {
                return ResourceManager.GetString("Male", resourceCulture);
            }
        }
        
        public static string Map_Route {
            get {
                return ResourceManager.GetString("Map_Route", resourceCulture);
            }
        }
        
        /// <summary>
        /// Separate from Order_TTNCopied, so the two copy confirmations can be worded differently.
        /// </summary>
        public static string Message_Copied {
            get {
                return ResourceManager.GetString("Message_Copied", resourceCulture);
            }
        }
        
        /// <summary>
        /// Unprefixed key, distinct from Account_MyOrders and from the MyOrders_ keys that follow.
        /// </summary>
        public static string MyOrders {
            get {
                return ResourceManager.GetString("MyOrders", resourceCulture);
            }
        }
        
        public static string MyOrders_Comission {
            get {
                return ResourceManager.GetString("MyOrders_Comission", resourceCulture);
            }
        }
        
        public static string MyOrders_Delivery {
            get {
                return ResourceManager.GetString("MyOrders_Delivery", resourceCulture);
            }
        }
        
        public static string MyOrders_FinalPrice {
            get {
                return ResourceManager.GetString("MyOrders_FinalPrice", resourceCulture);
            }
        }
        
        /// <summary>
        /// Separate from MyOrders_Comission and the two CheckOut_ commission keys; all four resolve
        /// independently.
        /// </summary>
        public static string MyOrders_IncludingComission {
            get {
                return ResourceManager.GetString("MyOrders_IncludingComission", resourceCulture);
            }
        }
        
        public static string MyOrders_Order {
            get {
                return ResourceManager.GetString("MyOrders_Order", resourceCulture);
            }
        }
        
        public static string MyOrders_OrderDate {
            get {
                return ResourceManager.GetString("MyOrders_OrderDate", resourceCulture);
            }
        }
        
        public static string MyOrders_OrderList {
            get {
                return ResourceManager.GetString("MyOrders_OrderList", resourceCulture);
            }
        }
        
        public static string MyOrders_OrderPrice {
            get {
                return ResourceManager.GetString("MyOrders_OrderPrice", resourceCulture);
            }
        }
        
        /// <summary>
        /// Returned unformatted; if it holds a placeholder for the order number, the caller fills
        /// it in, and a null result would make string.Format throw.
        /// </summary>
        public static string MyOrders_OrderWithNumber {
            get {
                return ResourceManager.GetString("MyOrders_OrderWithNumber", resourceCulture);
            }
        }
        
        public static string MyOrders_PaymentMethod {
            get {
                return ResourceManager.GetString("MyOrders_PaymentMethod", resourceCulture);
            }
        }
        
        public static string MyOrders_Quantity {
            get {
                return ResourceManager.GetString("MyOrders_Quantity", resourceCulture);
            }
        }
        
        public static string MyOrders_Status {
            get {
                return ResourceManager.GetString("MyOrders_Status", resourceCulture);
            }
        }
        
        /// <summary>
        /// The status suffixes are lower case, and because lookups are case-sensitive each literal
        /// must match its table row exactly, including spellings such as "delievered".
        /// </summary>
        public static string MyOrders_Status_cancelled {
            get {
                return ResourceManager.GetString("MyOrders_Status_cancelled", resourceCulture);
            }
        }
        
        public static string MyOrders_Status_complectation {
            get {
                return ResourceManager.GetString("MyOrders_Status_complectation", resourceCulture);
            }
        }
        
        /// <summary>
        /// The key is spelled "delievered" and the next one "delievering"; both must stay as
        /// written in the table.
        /// </summary>
        public static string MyOrders_Status_delievered {
            get {
                return ResourceManager.GetString("MyOrders_Status_delievered", resourceCulture);
            }
        }
        
        public static string MyOrders_Status_delievering {
            get {
                return ResourceManager.GetString("MyOrders_Status_delievering", resourceCulture);
            }
        }
        
        public static string MyOrders_Status_inAnticipation {
            get {
                return ResourceManager.GetString("MyOrders_Status_inAnticipation", resourceCulture);
            }
        }
        
        public static string MyOrders_Status_processing {
            get {
                return ResourceManager.GetString("MyOrders_Status_processing", resourceCulture);
            }
        }
        
        public static string MyOrders_Status_received {
            get {
                return ResourceManager.GetString("MyOrders_Status_received", resourceCulture);
            }
        }
        
        public static string MyOrders_Status_returned {
            get {
                return ResourceManager.GetString("MyOrders_Status_returned", resourceCulture);
            }
        }
        
        /// <summary>
        /// Label text only; no voting action is performed by this property.
        /// </summary>
        public static string MyOrders_Vote {
            get {
                return ResourceManager.GetString("MyOrders_Vote", resourceCulture);
            }
        }
        
        /// <summary>
        /// The key is spelled "WeyBill"; the table row must use the same spelling and casing.
        /// </summary>
        public static string MyOrders_WeyBill {
            get {
                return ResourceManager.GetString("MyOrders_WeyBill", resourceCulture);
            }
        }
        
        /// <summary>
        /// Resolved like the rest; returns null only if no table consulted defines this key.
        /// </summary>
        public static string NoResult {
            get {
                return ResourceManager.GetString("NoResult", resourceCulture);
            }
        }
        
        public static string Notifications {
            get {
                return ResourceManager.GetString("Notifications", resourceCulture);
            }
        }
        
        /// <summary>
        /// The key name ends in "Colon", but what the text contains is set by the tables, not by
        /// this class.
        /// </summary>
        public static string Notifications_TelnoZaColon {
            get {
                return ResourceManager.GetString("Notifications_TelnoZaColon", resourceCulture);
            }
        }
        
        public static string Novelty_Sharing_Title {
            get {
                return ResourceManager.GetString("Novelty_Sharing_Title", resourceCulture);
            }
        }
        
        /// <summary>
        /// The NP_ keys form their own group, separate from the Shop_ city and point keys, so each
        /// screen can be worded independently.
        /// </summary>
        public static string NP_NoCity {
            get {
                return ResourceManager.GetString("NP_NoCity", resourceCulture);
            }
        }
        
        public static string NP_NoWarehouse {
            get {
                return ResourceManager.GetString("NP_NoWarehouse", resourceCulture);
            }
        }
        
        public static string NP_SelectCity {
            get {
                return ResourceManager.GetString("NP_SelectCity", resourceCulture);
            }
        }
        
        public static string NP_SelectWarehouse {
            get {
                return ResourceManager.GetString("NP_SelectWarehouse", resourceCulture);
            }
        }
        
        public static string NP_Warehouse {
            get {
                return ResourceManager.GetString("NP_Warehouse", resourceCulture);
            }
        }
        
        /// <summary>
        /// A short general label; it is separate from the Alert_ and Support_ answer keys.
        /// </summary>
        public static string Ok {
            get {
                return ResourceManager.GetString("Ok", resourceCulture);
            }
        }
        
        /// <summary>
        /// The Order_ status texts are a separate set of keys from the MyOrders_Status_ entries, so
        /// the same state may be worded differently in the two places.
        /// </summary>
        public static string Order_Abandoned {
            get {
                return ResourceManager.GetString("Order_Abandoned", resourceCulture);
            }
        }
        
        public static string Order_AccrualCashback {
            get {
                return ResourceManager.GetString("Order_AccrualCashback", resourceCulture);
            }
        }
        
        public static string Order_Cancelled {
            get {
                return ResourceManager.GetString("Order_Cancelled", resourceCulture);
            }
        }
        
        public static string Order_Cart {
            get {
                return ResourceManager.GetString("Order_Cart", resourceCulture);
            }
        }
        
        public static string Order_Completed {
            get {
                return ResourceManager.GetString("Order_Completed", resourceCulture);
            }
        }
        
        public static string Order_Confirmed {
            get {
                return ResourceManager.GetString("Order_Confirmed", resourceCulture);
            }
        }
        
        public static string Order_Message {
            get {
                return ResourceManager.GetString("Order_Message", resourceCulture);
            }
        }
        
        public static string Order_Paid {
            get {
                return ResourceManager.GetString("Order_Paid", resourceCulture);
            }
        }
        
        public static string Order_Pending {
            get {
                return ResourceManager.GetString("Order_Pending", resourceCulture);
            }
        }
        
        public static string Order_Released {
            get {
                return ResourceManager.GetString("Order_Released", resourceCulture);
            }
        }
        
        public static string Order_Returned {
            get {
                return ResourceManager.GetString("Order_Returned", resourceCulture);
            }
        }
        
        public static string Order_Shipped {
            get {
                return ResourceManager.GetString("Order_Shipped", resourceCulture);
            }
        }
        
        /// <summary>
        /// Distinct from Message_Copied; each copy confirmation is looked up by its own key.
        /// </summary>
        public static string Order_TTNCopied {
            get {
                return ResourceManager.GetString("Order_TTNCopied", resourceCulture);
            }
        }
        
        /// <summary>
        /// The OrderPopup_ keys mirror the Connectivity_ trio in shape but are separate entries,
        /// each falling back on its own.
        /// </summary>
        public static string OrderPopup_Button {
            get {
                return ResourceManager.GetString("OrderPopup_Button", resourceCulture);
            }
        }
        
        public static string OrderPopup_Header {
            get {
                return ResourceManager.GetString("OrderPopup_Header", resourceCulture);
            }
        }
        
        public static string OrderPopup_Label {
            get {
                return ResourceManager.GetString("OrderPopup_Label", resourceCulture);
            }
        }
        
        /// <summary>
        /// Separate from UserInfo_PasswordMinLengthError, so sign-in and profile screens can each
        /// carry their own wording.
        /// </summary>
        public static string Password_TooShort {
            get {
                return ResourceManager.GetString("Password_TooShort", resourceCulture);
            }
        }
        
        /// <summary>
        /// The ProccessedOrder_ keys use that spelling, while ProcessedOrder_From below uses
        /// another; each literal must match its own table row.
        /// </summary>
        public static string ProccessedOrder_Complit {
            get {
                return ResourceManager.GetString("ProccessedOrder_Complit", resourceCulture);
            }
        }
        
        public static string ProccessedOrder_Contact {
            get {
                return ResourceManager.GetString("ProccessedOrder_Contact", resourceCulture);
            }
        }
        
        public static string ProccessedOrder_OrderAmount {
            get {
                return ResourceManager.GetString("ProccessedOrder_OrderAmount", resourceCulture);
            }
        }
        
        public static string ProccessedOrder_OrderInfo {
            get {
                return ResourceManager.GetString("ProccessedOrder_OrderInfo", resourceCulture);
            }
        }
        
        public static string ProccessedOrder_OrderNumber {
            get {
                return ResourceManager.GetString("ProccessedOrder_OrderNumber", resourceCulture);
            }
        }
        
        public static string ProccessedOrder_Pay {
            get {
                return ResourceManager.GetString("ProccessedOrder_Pay", resourceCulture);
            }
        }
        
        public static string ProccessedOrder_Phone {
            get {
                return ResourceManager.GetString("ProccessedOrder_Phone", resourceCulture);
            }
        }
        
        public static string ProccessedOrder_Support {
            get {
                return ResourceManager.GetString("ProccessedOrder_Support", resourceCulture);
            }
        }
        
        public static string ProccessedOrder_Thanks {
            get {
                return ResourceManager.GetString("ProccessedOrder_Thanks", resourceCulture);
            }
        }
        
        public static string ProccessedOrder_Track {
            get {
                return ResourceManager.GetString("ProccessedOrder_Track", resourceCulture);
            }
        }
        
        /// <summary>
        /// The key begins "ProcessedOrder_", unlike the ProccessedOrder_ group above, so it sorts
        /// apart from them and is found only with this spelling.
        /// </summary>
        public static string ProcessedOrder_From {
            get {
                return ResourceManager.GetString("ProcessedOrder_From", resourceCulture);
            }
        }
        
        public static string Product_Filter {
            get {
                return ResourceManager.GetString("Product_Filter", resourceCulture);
            }
        }
        
        public static string Product_Promocode {
            get {
                return ResourceManager.GetString("Product_Promocode", resourceCulture);
            }
        }
        
        public static string Product_Share {
            get {
                return ResourceManager.GetString("Product_Share", resourceCulture);
            }
        }
        
        /// <summary>
        /// Raw text returned; filling any placeholders is up to the caller, and a null result must
        /// be handled before formatting.
        /// </summary>
        public static string Product_ShareFormat {
            get {
                return ResourceManager.GetString("Product_ShareFormat", resourceCulture);
            }
        }
        
        public static string Product_Sort {
            get {
                return ResourceManager.GetString("Product_Sort", resourceCulture);
            }
        }
        
        public static string Profile_Enter {
            get {
                return ResourceManager.GetString("Profile_Enter", resourceCulture);
            }
        }
        
        /// <summary>
        /// The middle part "loginAsGuest" starts lower case, and the case-sensitive lookup needs
        /// the table row to match it exactly.
        /// </summary>
        public static string Profile_loginAsGuest {
            get {
                return ResourceManager.GetString("Profile_loginAsGuest", resourceCulture);
            }
        }
        
        public static string Profile_Register {
            get {
                return ResourceManager.GetString("Profile_Register", resourceCulture);
            }
        }
        
        public static string RegNewUser_Title {
            get {
                return ResourceManager.GetString("RegNewUser_Title", resourceCulture);
            }
        }
        
        public static string Remove {
            get {
                return ResourceManager.GetString("Remove", resourceCulture);
            }
        }
        
        /// <summary>
        /// Independent of Novelty_Sharing_Title and MainPage_Sale; each sharing title resolves by
        /// its own key.
        /// </summary>
        public static string Sale_Sharing_Title {
            get {
                return ResourceManager.GetString("Sale_Sharing_Title", resourceCulture);
            }
        }
        
        public static string Search {
            get {
                return ResourceManager.GetString("Search", resourceCulture);
            }
        }
        
        /// <summary>
        /// Like AppVersion, the value is ordinary text from the resource tables, resolved per
        /// culture, and not read from any configuration here.
        /// </summary>
        public static string Settings_ConfigVersion {
            get {
                return ResourceManager.GetString("Settings_ConfigVersion", resourceCulture);
            }
        }
        
        public static string Settings_GPS {
            get {
                return ResourceManager.GetString("Settings_GPS", resourceCulture);
            }
        }
        
        public static string Settings_PN {
            get {
                return ResourceManager.GetString("Settings_PN", resourceCulture);
            }
        }
        
        /// <summary>
        /// Distinct from Filter_AnySex and Filter_Any; all three are independent entries.
        /// </summary>
        public static string SexNone {
            get {
                return ResourceManager.GetString("SexNone", resourceCulture);
            }
        }
        
        /// <summary>
        /// The Shop_ keys are singular, while Shops_CitySearch below uses "Shops_"; the two
        /// prefixes are different strings as far as the lookup is concerned.
        /// </summary>
        public static string Shop_DeliveryPoint {
            get {
                return ResourceManager.GetString("Shop_DeliveryPoint", resourceCulture);
            }
        }
        
        public static string Shop_EnterDeliveryPoint {
            get {
                return ResourceManager.GetString("Shop_EnterDeliveryPoint", resourceCulture);
            }
        }
        
        public static string Shop_NoCity {
            get {
                return ResourceManager.GetString("Shop_NoCity", resourceCulture);
            }
        }
        
        public static string Shop_NoDeliveryPoint {
            get {
                return ResourceManager.GetString("Shop_NoDeliveryPoint", resourceCulture);
            }
        }
        
        public static string Shop_SelectCity {
            get {
                return ResourceManager.GetString("Shop_SelectCity", resourceCulture);
            }
        }
        
        /// <summary>
        /// Found only under the "Shops_" prefix; a search for "Shop_" keys would not list it.
        /// </summary>
        public static string Shops_CitySearch {
            get {
                return ResourceManager.GetString("Shops_CitySearch", resourceCulture);
            }
        }
        
        public static string SignIn_Email {
            get {
                return ResourceManager.GetString("SignIn_Email", resourceCulture);
            }
        }
        
        public static string SignIn_EnterPassword {
            get {
                return ResourceManager.GetString("SignIn_EnterPassword", resourceCulture);
            }
        }
        
        public static string SignIn_Login {
            get {
                return ResourceManager.GetString("SignIn_Login", resourceCulture);
            }
        }
        
        /// <summary>
        /// Message text only; no migration work is performed by this class.
        /// </summary>
        public static string SignIn_MigrationMessage {
            get {
                return ResourceManager.GetString("SignIn_MigrationMessage", resourceCulture);
            }
        }
        
        public static string SignIn_Password {
            get {
                return ResourceManager.GetString("SignIn_Password", resourceCulture);
            }
        }
        
        public static string SignIn_PasswordResetMessage {
            get {
                return ResourceManager.GetString("SignIn_PasswordResetMessage", resourceCulture);
            }
        }
        
        /// <summary>
        /// One of several password-reset texts, each its own key, so a missing translation affects
        /// only this message.
        /// </summary>
        public static string SignIn_PasswordResetSent {
            get {
                return ResourceManager.GetString("SignIn_PasswordResetSent", resourceCulture);
            }
        }
        
        public static string SignIn_PasswordResetTitle {
            get {
                return ResourceManager.GetString("SignIn_PasswordResetTitle", resourceCulture);
            }
        }
        
        public static string SignIn_ResetPassword {
            get {
                return ResourceManager.GetString("SignIn_ResetPassword", resourceCulture);
            }
        }
        
        public static string SignUp_ConfirmPass {
            get {
                return ResourceManager.GetString("SignUp_ConfirmPass", resourceCulture);
            }
        }
        
        public static string SignUp_IncorrectEmail {
            get {
                return ResourceManager.GetString("SignUp_IncorrectEmail", resourceCulture);
            }
        }
        
        public static string SignUp_LastName {
            get {
                return ResourceManager.GetString("SignUp_LastName", resourceCulture);
            }
        }
        
        /// <summary>
        /// The key is spelled "PassMistmatch"; it is separate from UserInfo_PasswordsDontMatch, so
        /// sign-up and profile messages can differ.
        /// </summary>
        public static string SignUp_PassMistmatch {
            get {
                return ResourceManager.GetString("SignUp_PassMistmatch", resourceCulture);
            }
        }
        
        public static string SignUp_Register {
            get {
                return ResourceManager.GetString("SignUp_Register", resourceCulture);
            }
        }
        
        public static string SignUp_UserRegister {
            get {
                return ResourceManager.GetString("SignUp_UserRegister", resourceCulture);
            }
        }
        
        /// <summary>
        /// The key begins "SingUp_", so it sorts among the keys after the SignUp_ group and needs
        /// this exact spelling to resolve.
        /// </summary>
        public static string SingUp_Name {
            get {
                return ResourceManager.GetString("SingUp_Name", resourceCulture);
            }
        }
        
        public static string SizeTable {
            get {
                return ResourceManager.GetString("SizeTable", resourceCulture);
            }
        }
        
        public static string SizeTable_MakeSizes {
            get {
                return ResourceManager.GetString("SizeTable_MakeSizes", resourceCulture);
            }
        }
        
        public static string SizeTable_SearchSizes {
            get {
                return ResourceManager.GetString("SizeTable_SearchSizes", resourceCulture);
            }
        }
        
        /// <summary>
        /// The SizeTable_Step keys are separate entries; their order on screen is decided by the
        /// caller, not by this class.
        /// </summary>
        public static string SizeTable_Step1 {
            get {
                return ResourceManager.GetString("SizeTable_Step1", resourceCulture);
            }
        }
        
        public static string SizeTable_Step2 {
            get {
                return ResourceManager.GetString("SizeTable_Step2", resourceCulture);
            }
        }
        
        /// <summary>
        /// A general label with no prefix; like every entry it follows the shared Culture at the
        /// moment it is read.
        /// </summary>
        public static string Sorry {
            get {
                return ResourceManager.GetString("Sorry", resourceCulture);
            }
        }
        
        public static string Sort {
            get {
                return ResourceManager.GetString("Sort", resourceCulture);
            }
        }
        
        /// <summary>
        /// The SortView_ labels are text only; no sorting happens in this class.
        /// </summary>
        public static string SortView_Latest {
            get {
                return ResourceManager.GetString("SortView_Latest", resourceCulture);
            }
        }
        
        public static string SortView_PriceHigh {
            get {
                return ResourceManager.GetString("SortView_PriceHigh", resourceCulture);
            }
        }
        
        public static string SortView_PriceLow {
            get {
                return ResourceManager.GetString("SortView_PriceLow", resourceCulture);
            }
        }
        
        public static string Support_Call {
            get {
                return ResourceManager.GetString("Support_Call", resourceCulture);
            }
        }
        
        /// <summary>
        /// The key is spelled "CallBackSended"; the table row must match it exactly.
        /// </summary>
        public static string Support_CallBackSended {
            get {
                return ResourceManager.GetString("Support_CallBackSended", resourceCulture);
            }
        }
        
        public static string Support_CallUs {
            get {
                return ResourceManager.GetString("Support_CallUs", resourceCulture);
            }
        }
        
        public static string Support_Choose {
            get {
                return ResourceManager.GetString("Support_Choose", resourceCulture);
            }
        }
        
        public static string Support_Confirmation {
            get {
                return ResourceManager.GetString("Support_Confirmation", resourceCulture);
            }
        }
        
        public static string Support_ConfirmCall {
            get {
                return ResourceManager.GetString("Support_ConfirmCall", resourceCulture);
            }
        }
        
        public static string Support_FreeCall {
            get {
                return ResourceManager.GetString("Support_FreeCall", resourceCulture);
            }
        }
        
        public static string Support_No {
            get {
                return ResourceManager.GetString("Support_No", resourceCulture);
            }
        }
        
        public static string Support_Thanks {
            get {
                return ResourceManager.GetString("Support_Thanks", resourceCulture);
            }
        }
        
        public static string Support_WriteEmail {
            get {
                return ResourceManager.GetString("Support_WriteEmail", resourceCulture);
            }
        }
        
        /// <summary>
        /// Distinct from Alert_Yes, so the support and alert confirmations can be worded
        /// independently.
        /// </summary>
        public static string Support_Yes {
            get {
                return ResourceManager.GetString("Support_Yes", resourceCulture);
            }
        }
        
        /// <summary>
        /// Prefixed "SupportPage_" rather than "Support_", so it is listed apart from the Support_
        /// keys and found only under its own prefix.
        /// </summary>
        public static string SupportPage_IncorrectPhoneNumber {
            get {
                return ResourceManager.GetString("SupportPage_IncorrectPhoneNumber", resourceCulture);
            }
        }
        
        /// <summary>
        /// The ThingDetail_ keys form the largest group here; each is still a single lookup with
        /// its own fallback, so a partly translated satellite can mix languages on one screen.
        /// </summary>
        public static string ThingDetail_AddedToCart {
            get {
                return ResourceManager.GetString("ThingDetail_AddedToCart", resourceCulture);
            }
        }
        
        /// <summary>
        /// Message text only; the add operation and its failure handling live outside this class.
        /// </summary>
        public static string ThingDetail_AddFailed {
            get {
                return ResourceManager.GetString("ThingDetail_AddFailed", resourceCulture);
            }
        }
        
        public static string ThingDetail_AddToCart {
            get {
                return ResourceManager.GetString("ThingDetail_AddToCart", resourceCulture);
            }
        }
        
        public static string ThingDetail_Availability {
            get {
                return ResourceManager.GetString("ThingDetail_Availability", resourceCulture);
            }
        }
        
        public static string ThingDetail_Buy {
            get {
                return ResourceManager.GetString("ThingDetail_Buy", resourceCulture);
            }
        }
        
        public static string ThingDetail_Cashback {
            get {
                return ResourceManager.GetString("ThingDetail_Cashback", resourceCulture);
            }
        }
        
        public static string ThingDetail_Characteristics {
            get {
                return ResourceManager.GetString("ThingDetail_Characteristics", resourceCulture);
            }
        }
        
        public static string ThingDetail_Comments {
            get {
                return ResourceManager.GetString("ThingDetail_Comments", resourceCulture);
            }
        }
        
        public static string ThingDetail_Count {
            get {
                return ResourceManager.GetString("ThingDetail_Count", resourceCulture);
            }
        }
        
        public static string ThingDetail_Delivery {
            get {
                return ResourceManager.GetString("ThingDetail_Delivery", resourceCulture);
            }
        }
        
        public static string ThingDetail_Description {
            get {
                return ResourceManager.GetString("ThingDetail_Description", resourceCulture);
            }
        }
        
        public static string ThingDetail_Details {
            get {
                return ResourceManager.GetString("ThingDetail_Details", resourceCulture);
            }
        }
        
        public static string ThingDetail_ItemSaved {
            get {
                return ResourceManager.GetString("ThingDetail_ItemSaved", resourceCulture);
            }
        }
        
        /// <summary>
        /// Separate from ThingDetail_OneClickInfo below, so the label and its explanation can be
        /// translated independently.
        /// </summary>
        public static string ThingDetail_OneClick {
            get {
                return ResourceManager.GetString("ThingDetail_OneClick", resourceCulture);
            }
        }
        
        public static string ThingDetail_OneClickInfo {
            get {
                return ResourceManager.GetString("ThingDetail_OneClickInfo", resourceCulture);
            }
        }
        
        public static string ThingDetail_OrderForm {
            get {
                return ResourceManager.GetString("ThingDetail_OrderForm", resourceCulture);
            }
        }
        
        public static string ThingDetail_Recommended {
            get {
                return ResourceManager.GetString("ThingDetail_Recommended", resourceCulture);
            }
        }
        
        public static string ThingDetail_Removed {
            get {
                return ResourceManager.GetString("ThingDetail_Removed", resourceCulture);
            }
        }
        
        /// <summary>
        /// Returned as stored; joining it with a price or other text is the caller's job.
        /// </summary>
        public static string ThingDetail_SalePrefix {
            get {
                return ResourceManager.GetString("ThingDetail_SalePrefix", resourceCulture);
            }
        }
        
        public static string ThingDetail_Save {
            get {
                return ResourceManager.GetString("ThingDetail_Save", resourceCulture);
            }
        }
        
        public static string ThingDetail_SelectSize {
            get {
                return ResourceManager.GetString("ThingDetail_SelectSize", resourceCulture);
            }
        }
        
        public static string ThingDetail_Share {
            get {
                return ResourceManager.GetString("ThingDetail_Share", resourceCulture);
            }
        }
        
        public static string ThingDetail_Size {
            get {
                return ResourceManager.GetString("ThingDetail_Size", resourceCulture);
            }
        }
        
        public static string ThingDetail_SizeGuide {
            get {
                return ResourceManager.GetString("ThingDetail_SizeGuide", resourceCulture);
            }
        }
        
        public static string ThingDetail_SizingHelp {
            get {
                return ResourceManager.GetString("ThingDetail_SizingHelp", resourceCulture);
            }
        }
        
        /// <summary>
        /// Text only; whether an item is sold out is decided elsewhere.
        /// </summary>
        public static string ThingDetail_SoldOut {
            get {
                return ResourceManager.GetString("ThingDetail_SoldOut", resourceCulture);
            }
        }
        
        public static string ThingDetail_Success {
            get {
                return ResourceManager.GetString("ThingDetail_Success", resourceCulture);
            }
        }
        
        /// <summary>
        /// Paired with ThingDetail_Success, but the two keys resolve on their own, so they can come
        /// from different tables when only one is translated.
        /// </summary>
        public static string ThingDetail_SuccessInfo {
            get {
                return ResourceManager.GetString("ThingDetail_SuccessInfo", resourceCulture);
            }
        }
        
        public static string ThingDetail_Video {
            get {
                return ResourceManager.GetString("ThingDetail_Video", resourceCulture);
            }
        }
        
        public static string ThingDetail_ViewCart {
            get {
                return ResourceManager.GetString("ThingDetail_ViewCart", resourceCulture);
            }
        }
        
        public static string ThingDetail_ViewSaved {
            get {
                return ResourceManager.GetString("ThingDetail_ViewSaved", resourceCulture);
            }
        }
        
        /// <summary>
        /// The UserCard_ keys are separate from the Cashback_ and CheckOut_ cashback texts, so each
        /// screen's wording can differ.
        /// </summary>
        public static string UserCard_ActiveCashback {
            get {
                return ResourceManager.GetString("UserCard_ActiveCashback", resourceCulture);
            }
        }
        
        public static string UserCard_InactiveCashback {
            get {
                return ResourceManager.GetString("UserCard_InactiveCashback", resourceCulture);
            }
        }
        
        /// <summary>
        /// The UserInfo_ keys below are read one by one like every other entry; none of them
        /// performs any profile action.
        /// </summary>
        public static string UserInfo_AddPhone {
            get {
                return ResourceManager.GetString("UserInfo_AddPhone", resourceCulture);
            }
        }
        
        public static string UserInfo_AddPhoto {
            get {
                return ResourceManager.GetString("UserInfo_AddPhoto", resourceCulture);
            }
        }
        
        public static string UserInfo_AreYouSureToDelete {
            get {
                return ResourceManager.GetString("UserInfo_AreYouSureToDelete", resourceCulture);
            }
        }
        
        public static string UserInfo_BirthDate {
            get {
                return ResourceManager.GetString("UserInfo_BirthDate", resourceCulture);
            }
        }
        
        public static string UserInfo_Confirm {
            get {
                return ResourceManager.GetString("UserInfo_Confirm", resourceCulture);
            }
        }
        
        public static string UserInfo_ConfirmNewPass {
            get {
                return ResourceManager.GetString("UserInfo_ConfirmNewPass", resourceCulture);
            }
        }
        
        public static string UserInfo_ConfirmPassword {
            get {
                return ResourceManager.GetString("UserInfo_ConfirmPassword", resourceCulture);
            }
        }
        
        public static string UserInfo_DataUpdated {
            get {
                return ResourceManager.GetString("UserInfo_DataUpdated", resourceCulture);
            }
        }
        
        public static string UserInfo_DeleteAccount {
            get {
                return ResourceManager.GetString("UserInfo_DeleteAccount", resourceCulture);
            }
        }
        
        public static string UserInfo_Edit {
            get {
                return ResourceManager.GetString("UserInfo_Edit", resourceCulture);
            }
        }
        
        public static string UserInfo_EmptyFirstname {
            get {
                return ResourceManager.GetString("UserInfo_EmptyFirstname", resourceCulture);
            }
        }
        
        public static string UserInfo_EmptyLastname {
            get {
                return ResourceManager.GetString("UserInfo_EmptyLastname", resourceCulture);
            }
        }
        
        /// <summary>
        /// The key is spelled "FromGalery" and must match the table row exactly for the lookup to
        /// succeed.
        /// </summary>
        public static string UserInfo_FromGalery {
            get {
                return ResourceManager.GetString("UserInfo_FromGalery", resourceCulture);
            }
        }
        
        public static string UserInfo_IncorrectPassword {
            get {
                return ResourceManager.GetString("UserInfo_IncorrectPassword", resourceCulture);
            }
        }
        
        public static string UserInfo_Interface {
            get {
                return ResourceManager.GetString("UserInfo_Interface", resourceCulture);
            }
        }
        
        public static string UserInfo_LangSettings {
            get {
                return ResourceManager.GetString("UserInfo_LangSettings", resourceCulture);
            }
        }
        
        public static string UserInfo_LogOut {
            get {
                return ResourceManager.GetString("UserInfo_LogOut", resourceCulture);
            }
        }
        
        public static string UserInfo_MainEmail {
            get {
                return ResourceManager.GetString("UserInfo_MainEmail", resourceCulture);
            }
        }
        
        public static string UserInfo_MainPhone {
            get {
                return ResourceManager.GetString("UserInfo_MainPhone", resourceCulture);
            }
        }
        
        /// <summary>
        /// The key is spelled "MidlName"; renaming the table row without regenerating this class
        /// would make this property return null.
        /// </summary>
        public static string UserInfo_MidlName {
            get {
                return ResourceManager.GetString("UserInfo_MidlName", resourceCulture);
            }
        }
        
        public static string UserInfo_MoreEmail {
            get {
                return ResourceManager.GetString("UserInfo_MoreEmail", resourceCulture);
            }
        }
        
        public static string UserInfo_MorePhone {
            get {
                return ResourceManager.GetString("UserInfo_MorePhone", resourceCulture);
            }
        }
        
        public static string UserInfo_MoreSocial {
            get {
                return ResourceManager.GetString("UserInfo_MoreSocial", resourceCulture);
            }
        }
        
        public static string UserInfo_NewPass {
            get {
                return ResourceManager.GetString("UserInfo_NewPass", resourceCulture);
            }
        }
        
        public static string UserInfo_Notifications {
            get {
                return ResourceManager.GetString("UserInfo_Notifications", resourceCulture);
            }
        }
        
        public static string UserInfo_OldPass {
            get {
                return ResourceManager.GetString("UserInfo_OldPass", resourceCulture);
            }
        }
        
        public static string UserInfo_Password {
            get {
                return ResourceManager.GetString("UserInfo_Password", resourceCulture);
            }
        }
        
        public static string UserInfo_PasswordChanging {
            get {
                return ResourceManager.GetString("UserInfo_PasswordChanging", resourceCulture);
            }
        }
        
        public static string UserInfo_PasswordDescription {
            get {
                return ResourceManager.GetString("UserInfo_PasswordDescription", resourceCulture);
            }
        }
        
        /// <summary>
        /// Distinct from Password_TooShort; each message is maintained separately in the tables.
        /// </summary>
        public static string UserInfo_PasswordMinLengthError {
            get {
                return ResourceManager.GetString("UserInfo_PasswordMinLengthError", resourceCulture);
            }
        }
        
        /// <summary>
        /// Separate from SignUp_PassMistmatch, so the profile and sign-up forms can word the same
        /// mismatch differently.
        /// </summary>
        public static string UserInfo_PasswordsDontMatch {
            get {
                return ResourceManager.GetString("UserInfo_PasswordsDontMatch", resourceCulture);
            }
        }
        
        public static string UserInfo_PersonalData {
            get {
                return ResourceManager.GetString("UserInfo_PersonalData", resourceCulture);
            }
        }
        
        public static string UserInfo_Save {
            get {
                return ResourceManager.GetString("UserInfo_Save", resourceCulture);
            }
        }
        
        public static string UserInfo_SavingSuccess {
            get {
                return ResourceManager.GetString("UserInfo_SavingSuccess", resourceCulture);
            }
        }
        
        public static string UserInfo_Sex {
            get {
                return ResourceManager.GetString("UserInfo_Sex", resourceCulture);
            }
        }
        
        public static string UserInfo_Social {
            get {
                return ResourceManager.GetString("UserInfo_Social", resourceCulture);
            }
        }
        
        public static string UserInfo_TakePhoto {
            get {
                return ResourceManager.GetString("UserInfo_TakePhoto", resourceCulture);
            }
        }
        
        public static string UserInfo_ToChangePassword {
            get {
                return ResourceManager.GetString("UserInfo_ToChangePassword", resourceCulture);
            }
        }
        
        /// <summary>
        /// Last entry in the case-insensitive alphabetical order of keys; like every property here,
        /// it returns null if no table consulted holds the key.
        /// </summary>
        public static string Warning {
            get {
                return ResourceManager.GetString("Warning", resourceCulture);
            }
        }
    }
}
