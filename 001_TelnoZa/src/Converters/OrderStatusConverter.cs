/*
 * Turns an OrderStatus, or its name as text, into the text shown for that status, read from
 * LocalizationResource. It converts in one direction only.
 */
using System;
using System.Globalization;
using TelnoZa.Localization;
using TelnoZa.Models;
using Xamarin.Forms;

namespace TelnoZa.Converters
{
    /// <summary>
    /// OrderStatus (or its name) → the localized status text.
    /// </summary>
    public class OrderStatusConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            OrderStatus status;
            // Accepts the enum itself or a member name matched ignoring case, so "Shipped" and
            // "shipped" both work. Enum.TryParse also accepts numeric strings such as "2", which
            // become the member with that value. Anything else, including null, gives empty text.
            if (value is OrderStatus orderStatus)
                status = orderStatus;
            else if (value is string name && Enum.TryParse(name, true, out orderStatus))
                status = orderStatus;
            else
                return string.Empty;

            switch (status)
            {
                case OrderStatus.cart: return LocalizationResource.Order_Cart;
                case OrderStatus.abandoned: return LocalizationResource.Order_Abandoned;
                case OrderStatus.pending: return LocalizationResource.Order_Pending;
                case OrderStatus.released: return LocalizationResource.Order_Released;
                case OrderStatus.confirmed: return LocalizationResource.Order_Confirmed;
                case OrderStatus.cancelled: return LocalizationResource.Order_Cancelled;
                case OrderStatus.shipped: return LocalizationResource.Order_Shipped;
                case OrderStatus.returned: return LocalizationResource.Order_Returned;
                case OrderStatus.completed: return LocalizationResource.Order_Completed;
                // The received status takes its text from the MyOrders_ family of keys rather than
                // an Order_ key.
                case OrderStatus.received: return LocalizationResource.MyOrders_Status_received;
                // A value with no case here, such as a number cast to OrderStatus that matches no
                // member, shows its name or number via ToString.
                default: return status.ToString();
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
