/*
 * Uses reflection to copy Prism navigation parameters into the target's public writable properties
 * that carry AutoInitializeAttribute. It throws when a required key is missing. The work runs
 * synchronously and the method returns an already completed task.
 */
using System.Linq;
using System.Threading.Tasks;
using Prism.Navigation;
using TelnoZa.Contracts;

namespace TelnoZa.Utils
{
    /// <summary>
    /// Sets the [AutoInitialize] properties of a target from navigation parameters.
    /// </summary>
    public class AutoInitializeAdapter
    {
        private readonly ILogService _logService;

        public AutoInitializeAdapter(ILogService logger)
        {
            _logService = logger;
        }

        public Task AutoInitialize(object target, INavigationParameters parameters)
        {
            // Properties without a setter are skipped even when they carry the attribute.
            var properties = target.GetType().GetProperties()
                .Select(propertyInfo => (attribute: propertyInfo.GetCustomAttributes(typeof(AutoInitializeAttribute), true).FirstOrDefault() as AutoInitializeAttribute, propertyInfo))
                .Where(x => x.attribute != null && x.propertyInfo.CanWrite);

            foreach (var (attribute, propertyInfo) in properties)
            {
                // The attribute's Name, when set, replaces the property name as the parameter key.
                var key = attribute.Name ?? propertyInfo.Name;
                // A null parameters collection counts as having no keys.
                if (parameters?.ContainsKey(key) == true)
                {
                    // The value is assigned as is, with no conversion, so a stored value of
                    // another type makes SetValue throw ArgumentException.
                    propertyInfo.SetValue(target, parameters[key]);
                }
                else if (attribute.Require)
                {
                    // A missing required key is logged as a warning and then thrown. Properties
                    // that come earlier in reflection order may already be set by then.
                    var exception = new InitializeException(propertyInfo.Name, attribute, $"Require key {key}");
                    _logService.Warn(this, exception.ToString(), exception);
                    throw exception;
                }
            }
            return Task.CompletedTask;
        }
    }
}
