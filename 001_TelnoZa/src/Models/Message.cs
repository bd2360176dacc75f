/*
 * Message model built on Prism's BindableBase, alongside enums for message kinds and order states.
 * Only Processing raises change notifications, through SetProperty, and it is kept out of JSON.
 * The other properties are plain and do not notify a bound view when set.
 */
namespace TelnoZa.Models
{
    public class Message : Prism.Mvvm.BindableBase
    {
        private bool _processing;

        public string Id { get; set; }

        /// <summary>
        /// Type is a plain int, not the MessageType enum below.
        /// </summary>
        public int Type { get; set; }

        public string Title { get; set; }

        public string Content { get; set; }

        public string OrderId { get; set; }

        public string OrderToken { get; set; }

        public System.DateTime CreatedAt { get; set; }

        [Newtonsoft.Json.JsonIgnore]
        public bool Processing
        {
            get => _processing;
            set => SetProperty(ref _processing, value);
        }
    }

    public enum MessageType
    {
        Default,
        Reply,
        Order
    }
    public enum OrderStatus
    {
        cart,           // корзина
        abandoned,      // бвшена
        pending,        // в обработке
        released,       // выпущен
        confirmed,      // подверждён
        cancelled,      // отменён
        shipped,        // отправлен
        returned,       // возвращён
        completed,      // завершён
        received        // получен
    }
}
