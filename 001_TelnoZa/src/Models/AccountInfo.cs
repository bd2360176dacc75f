/*
 * Row model for a view: Clickable is true only when a Command is set, and HasIcon only when Icon
 * holds non-blank text.
 */
using System.Windows.Input;

namespace TelnoZa.Models
{
    public class AccountInfo
    {
        public string Icon { get; set; }
        public string NameValue { get; set; }
        public ICommand Command { get; set; }
        public bool Clickable => Command != null;
        public bool HasIcon => !string.IsNullOrWhiteSpace(Icon);
        public bool HasArrow { get; set; }
    }
}
