/*
 * Exception naming the property and the AutoInitializeAttribute involved in a failed
 * initialization, with an optional message.
 */
using System;

namespace TelnoZa.Utils
{
    public class InitializeException : Exception
    {
        public string PropertyName { get; }
        public AutoInitializeAttribute Attribute { get; }

        public InitializeException(string propertyName, AutoInitializeAttribute attribute, string message = null) : base(message)
        {
            this.PropertyName = propertyName;
            this.Attribute = attribute;
        }

        /// <summary>
        /// Embeds the attribute's own ToString, e.g. "InitializeException(VideoUrl,
        /// AutoInitializeAttribute(video_url, True), ...)".
        /// </summary>
        public override string ToString()
        {
            return $"{nameof(InitializeException)}({PropertyName}, {Attribute}, {Message})";
        }
    }
}
