/*
 * Bindable base whose Id is a plain property that raises no change notification.
 */
using Prism.Mvvm;

namespace TelnoZa.Models
{
    public class BaseModel : BindableBase
    {
        public string Id { get; set; }
    }
}
