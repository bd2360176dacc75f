/*
 * Contract for opening the notification and GPS settings screens.
 */
namespace TelnoZa.Contracts
{
    public interface ISettingsHelper
    {
        void OpenNotificationSettings();
        void OpenGPSSettings();
    }
}
