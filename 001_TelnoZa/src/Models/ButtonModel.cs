/*
 * Plain data holder pairing an icon name, a command and a selection flag.
 */
using System.Windows.Input;

namespace TelnoZa.Models
{
    public class ButtonModel
    {
        public string IconName { get; set; }
        public ICommand Command { get; set; }
        public bool Selected { get; set; }
    }
}
