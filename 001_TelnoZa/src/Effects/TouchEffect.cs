using System;
using Xamarin.Forms;

namespace TelnoZa.Effects
{
    public enum TouchActionType { Entered, Pressed, Moved, Released, Exited, Cancelled }

    /// <summary>
    /// Reports every touch of the element it is attached to (pressed, moved, released...) through TouchAction.
    /// The platform effect "TelnoZa.TouchEffect" calls OnTouchAction; Capture keeps the touch on the element once pressed.
    /// </summary>
    public class TouchEffect : RoutingEffect
    {
        /// <summary>
        /// Must equal the id the platform effect is registered under. Otherwise no platform code
        /// attaches and TouchAction never fires.
        /// </summary>
        public const string EffectId = "TelnoZa.TouchEffect";

        public event EventHandler<TouchActionEventArgs> TouchAction;

        public TouchEffect() : base(EffectId)
        {
        }

        public bool Capture { get; set; }

        /// <summary>
        /// The touched element is the event's sender, not the effect.
        /// </summary>
        public void OnTouchAction(Element element, TouchActionEventArgs args) =>
            TouchAction?.Invoke(element, args);
    }

    public class TouchActionEventArgs : EventArgs
    {
        public TouchActionEventArgs(long id, TouchActionType type, Point location, bool isInContact)
        {
            Id = id;
            Type = type;
            Location = location;
            IsInContact = isInContact;
        }

        public long Id { get; }

        public TouchActionType Type { get; }

        public Point Location { get; }

        public bool IsInContact { get; }

        /// <summary>
        /// The only settable member, so handlers can mark a touch as dealt with.
        /// </summary>
        public bool Handled { get; set; }
    }
}
