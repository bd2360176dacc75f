/*
 * Rounds a Frame's corners to half its current height on every size change, giving fully round
 * ends; the handler is removed on detach.
 */
using System;
using Xamarin.Forms;

namespace TelnoZa.Views.Behaviors
{
    public class RoundedFrameBehavior : Behavior<Frame>
    {
        protected override void OnAttachedTo(Frame bindable)
        {
            base.OnAttachedTo(bindable);

            bindable.SizeChanged += Frame_SizeChanged;
        }

        protected override void OnDetachingFrom(Frame bindable)
        {
            bindable.SizeChanged -= Frame_SizeChanged;
            base.OnDetachingFrom(bindable);
        }

        void Frame_SizeChanged(object sender, EventArgs e) 
        {
            if (!(sender is Frame frame)) return;

            // Max turns a negative Height, such as before layout, into a zero radius.
            frame.CornerRadius = (float)Math.Max(0, frame.Height / 2);
        }
    }
}
