/*
 * Slides the popup's visible body into place once it has a real height, and sends the hardware
 * back button to the bound view model's back command. It animates the body's vertical translation
 * over 250 ms to a top offset from the app resources, minus the body's height.
 */
using System;
using Prism;
using Prism.Ioc;
using TelnoZa.ViewModels;
using Prism.Navigation;
using Prism.Services;
using Rg.Plugins.Popup.Pages;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TelnoZa.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SetQuantityPopUp : PopupPage
    {
        private readonly double _top;
        public SetQuantityPopUp()
        {
            InitializeComponent();
            // If the resource is missing or isn't a double, the offset falls back to 0.
            _top = Application.Current.Resources.TryGetValue("QuantityPopupTop", out var data) && data is double ? (double) data : 0;
        }

        protected override bool OnBackButtonPressed()
        {
            if (!(BindingContext is SizeVariantsPageViewModel pageViewModel))
                return base.OnBackButtonPressed();

            pageViewModel.BackCommand?.Execute(null);
            // Returning true marks the press as handled, so only the command decides what happens.
            return true;
        }

        private void VisibleBody_SizeChanged(object sender, EventArgs e)
        {
            // SizeChanged can fire before layout with a negative height, so the handler waits for
            // a real one.
            if (VisibleBody.Height < 0) 
                return;
            
            // Unsubscribing makes the slide run once; later resizes won't restart it.
            VisibleBody.SizeChanged -= VisibleBody_SizeChanged;
            
            var startY = VisibleBody.TranslationY;
            // For example, a top of 100 and a height of 300 give a target translation of -200.
            var endY = _top - VisibleBody.Height; // straight to the top

            // a custom animation
            var animation = new Animation(v => VisibleBody.TranslationY = v, startY, endY, null, null);
            
            animation.Commit(VisibleBody, "QuantityPopupAnimation", length: 250);
            
        }
    }
}
