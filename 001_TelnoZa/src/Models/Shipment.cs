/*
 * Shipment tracking: a number plus details holding a status, where unknown is 0 and so the
 * default.
 */
namespace TelnoZa.Models
{
    public class Shipment
    {
        public string TrackingNumber { get; set; }

        public ShipmentDetails Details { get; set; }
    }

    public class ShipmentDetails
    {
        public ShipmentStatus Status { get; set; }
    }

    public enum ShipmentStatus
    {
        unknown,
        heading_to_the_city,
        estimated_delivery_at,
        arrived,
        received
    }
}
