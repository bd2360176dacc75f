/*
 * Fades a view's opacity from its current value to Opacity over Length milliseconds each time the
 * owning trigger fires.
 */
using Xamarin.Forms;

namespace TelnoZa.Views.TriggerActions
{
    public class FadeAction : TriggerAction<View>
    {
        public double Opacity { get; set; }
        public uint Length { get; set; } = 250;

        public FadeAction()
        {
        }

        protected override void Invoke(View sender)
        {
            if (Opacity != 0)
                sender.IsVisible = true;

            var animation = new Animation(
                (a) =>
                {
                    sender.Opacity = a;
                },
                sender.Opacity,
                Opacity);

            // Cancelling the earlier run first lets a new trigger take over mid-fade, starting
            // from whatever opacity was reached.
            sender.AbortAnimation("FadeAction");

            animation.Commit(
                sender,
                "FadeAction",
                rate: 12,
                length: Length,
                finished: (v, c) =>
                {
                    // c is true when the animation was aborted, so only a finished fade sets
                    // visibility and a superseding fade-in is not hidden.
                    if (!c)
                    {
                        sender.IsVisible = Opacity != 0;
                    }
                });
        }
    }
}
