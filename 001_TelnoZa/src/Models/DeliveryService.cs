/*
 * Declares a delivery service type that adds nothing to BaseHydraModel.
 */
namespace TelnoZa.Models
{
    public class DeliveryService : BaseHydraModel
    {
    }
}
