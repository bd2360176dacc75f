/*
 * Sets and reads the culture used for localisation.
 */
using System.Globalization;

namespace TelnoZa.Contracts
{
    public interface ILocalize
    {
        void SetLocale(CultureInfo ci);
        CultureInfo GetCurrentCultureInfo();
    }
}
