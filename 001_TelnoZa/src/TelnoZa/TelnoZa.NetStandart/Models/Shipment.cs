namespace TelnoZa.Models
{
    public enum ShipmentStatus
    {
        unknown,
        heading_to_the_city,
        estimated_delivery_at,
        arrived,
        received
    }
}
