/*
 * Marks a property to be filled from a named value, with Require flagging it as mandatory; it can
 * be applied only to properties, once per property.
 */
using System;

namespace TelnoZa.Utils
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class AutoInitializeAttribute : Attribute
    {
        public string Name { get; set; }
        public bool Require { get; set; }

        public AutoInitializeAttribute(string name = null, bool require = false)
        {
            this.Name = name;
            this.Require = require;
        }

        /// <summary>
        /// For example, a name of "video_url" with require true gives
        /// "AutoInitializeAttribute(video_url, True)".
        /// </summary>
        public override string ToString()
        {
            return $"{nameof(AutoInitializeAttribute)}({Name}, {Require})";
        }
    }
}
