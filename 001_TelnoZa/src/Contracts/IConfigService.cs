/*
 * Fetches the app Configuration asynchronously in a single call.
 */
using System.Threading.Tasks;
using TelnoZa.Models;

namespace TelnoZa.Contracts
{
    public interface IConfigService
    {
        Task<Configuration> GetConfigurationAsync();
    }
}
