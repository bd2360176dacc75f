/*
 * Gender values; None is 0, so an unset field reads as None.
 */
namespace TelnoZa.Models
{
    public enum Gender
    {
        None = 0,
        male = 1,
        feminine = 2
    }
}
