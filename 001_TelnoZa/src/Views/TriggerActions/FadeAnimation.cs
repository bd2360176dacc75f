/*
 * Toggles an element: one at opacity 0 is made visible and faded in, while any other opacity fades
 * out and is then hidden.
 */
using System;

using Xamarin.Forms;

namespace TelnoZa.Views.TriggerActions
{
    public class FadeAnimation : TriggerAction<VisualElement>
    {
        public uint Duration { get; set; } = 250;

        public FadeAnimation()
        {
        }

        protected override async void Invoke(VisualElement sender)
        {
            if (sender.Opacity == 0)
            {
                // Visibility comes first so the fade-in can be seen.
                sender.IsVisible = true;

                await sender.FadeTo(1, length: Duration);
            }
            else
            {
                await sender.FadeTo(0, length: Duration);

                sender.IsVisible = false;
            }
        }
    }
}
