/*
 * Turns a numeric order status code, 0 through 8, into its localized text for display. Any input
 * that does not give such a number shows as empty text.
 */
using System;
using System.Globalization;
using TelnoZa.Localization;
using Xamarin.Forms;

namespace TelnoZa.Converters
{
    /// <summary>
    /// The order status code of OrderPageViewModel.OrderStatus (0 processing ... 8 abandoned) → its localized text.
    /// </summary>
    public class StatusCodeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return string.Empty;

            int code;
            try
            {
                // Accepts ints, other numeric types and integer strings. Convert.ToInt32 rounds a
                // double to the nearest integer with ties to even, so 2.5 gives 2 and 3.5 gives 4.
                code = System.Convert.ToInt32(value, CultureInfo.InvariantCulture);
            }
            catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException)
            {
                // Non-numeric text such as "2.5" or "abc", objects that cannot be converted and
                // values beyond Int32 give empty text instead of an exception.
                return string.Empty;
            }

            switch (code)
            {
                case 0: return LocalizationResource.MyOrders_Status_processing;      // pending
                case 1: return LocalizationResource.MyOrders_Status_complectation;   // confirmed
                // Codes 2 and 8 reuse the Order_ texts that OrderStatusConverter shows for shipped
                // and abandoned, so both converters show the same words for those states.
                case 2: return LocalizationResource.Order_Shipped;                   // shipped, delivery state unknown
                case 3: return LocalizationResource.MyOrders_Status_delievering;     // on the way
                case 4: return LocalizationResource.MyOrders_Status_inAnticipation;  // arrived, waits for the client
                case 5: return LocalizationResource.MyOrders_Status_received;
                case 6: return LocalizationResource.MyOrders_Status_returned;
                case 7: return LocalizationResource.MyOrders_Status_cancelled;
                case 8: return LocalizationResource.Order_Abandoned;
                // Negative codes and codes above 8 show nothing.
                default: return string.Empty;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
