namespace TelnoZa.Models
{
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
