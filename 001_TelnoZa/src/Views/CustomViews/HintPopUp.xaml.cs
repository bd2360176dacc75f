/*
 * Shows a grid that slides down to its resting position when a non-null Product is assigned, waits
 * two seconds, then slides back up and clears Product and IsProductVisible. A captured TouchEffect
 * lets the user drag it upward. On release, a drag of at least a third of its height hides it, and
 * a shorter drag snaps it back. The show and hide animations and the touch handling share one
 * animation tag and the IsTouched flag, so a touch aborts any running slide and blocks the timed
 * hide.
 */
using FlexiMvvm.Weak.Subscriptions;
using Prism.Ioc;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using TelnoZa.Contracts;
using TelnoZa.Effects;
using TelnoZa.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TelnoZa.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class HintPopUp : Grid
	{
		/// <summary>
		/// All slide animations run under this one tag, so aborting it stops whichever show or hide
		/// is in progress.
		/// </summary>
		const string AnimationTAG = "HintAnimation";
		bool IsTouched;

		double HideY ;
		double touchStartY;

		public HintPopUp()
		{
			InitializeComponent();
			Opacity = 0;
			InputTransparent = true;
			Native = Prism.PrismApplicationBase.Current.Container.Resolve<INative>();

            TouchEffect touchEffect = new TouchEffect { Capture = true };

            Effects.Add(touchEffect);

            // The subscription goes through the TouchEffect property, which looks the effect up in
            // Effects, so it must come after the Add above.
            new EventHandlerWeakEventSubscription<HintPopUp, TouchActionEventArgs>(this,
                (source, handler) => TouchEffect.TouchAction += handler,
                (source, handler) => TouchEffect.TouchAction -= handler,
                OnTouchAction);
            SizeChanged += HintPopUp_SizeChanged;

		}

		#region ShowHIdeAnimation
		void ShowPopUpAnimation(uint duration = 400)
		{

			this.AbortAnimation(AnimationTAG);
            Opacity = 1;
            InputTransparent = false;

			new Animation(
			   a => TranslationY = a,
			   TranslationY, 0
			   ).Commit(this, AnimationTAG, 16, duration, null, async (v, canceled) =>
			   {
				   // Checked when the slide ends; after the two-second wait HidePopUpAnimation
				   // checks IsTouched again, so a touch started during the wait keeps the pop-up
				   // shown.
				   if (!IsTouched && !canceled)
				   {
					   await Task.Delay(2000);
					   HidePopUpAnimation(400);
				   }
			   });

		}

		private void HidePopUpAnimation(uint duration = 400)
		{
			// The target lifts the pop-up its full height plus the status bar height above its
			// resting position.
			var statusBarheight = Native.GetStatusBarHeight();

			var animation = new Animation();
			animation.Add(0, 1, new Animation(
				  a => TranslationY = a,
				   TranslationY, -(Height + statusBarheight)));

			if (!IsTouched)
			{
				this.AbortAnimation(AnimationTAG);
				animation.Commit(this, AnimationTAG, 16, duration, null, (double v, bool canceled) =>
				{
					if (!canceled)
					{
						// Clearing Product does not restart the show, because OnPropertyChanged
						// reacts only to non-null values.
						Product = null;
                        IsProductVisible = false;
					}
				});
			}
		}
        #endregion
        private void HintPopUp_SizeChanged(object sender, EventArgs e)
        {
            // -1 means not yet measured; once measured the handler unsubscribes, so the hidden
            // position is set once, e.g. Height 120 gives HideY -160.
            if(Height != -1)
            {
                SizeChanged -= HintPopUp_SizeChanged;
				HideY = -(Height + 40);
				TranslationY = HideY;
            }
        }

        protected override void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
		{
			base.OnPropertyChanged(propertyName);

			// Assigning a new non-null Product while already shown restarts the show animation
			// from the current position.
			if (propertyName == nameof(Product) && Product!= null)
			{
				ShowPopUpAnimation(400);

			}

		}

		protected void OnTouchAction(object sender, TouchActionEventArgs e)
		{

			switch (e.Type)
			{
				case TouchActionType.Pressed:

					touchStartY = e.Location.Y;

					IsTouched = true;
			this.AbortAnimation(AnimationTAG);
					break;
				case TouchActionType.Moved:

					IsTouched = true;

					// Example: start Y 50, current Y 30 and TranslationY 0 give delta 20, so
					// TranslationY becomes -20; a non-positive delta clamps the pop-up at its
					// resting position so it cannot be pulled downward.
					var delta = touchStartY - e.Location.Y - TranslationY;
					if (delta <= 0)
					{
						TranslationY = 0;
						return;
					}
					TranslationY = -delta;

					break;
				case TouchActionType.Cancelled:
				case TouchActionType.Released:

					IsTouched = false;

					// A drag of at least a third of the height dismisses; a shorter one snaps back
					// in 100 ms through ShowPopUpAnimation, which also restarts the two-second
					// auto-hide.
					if (TranslationY <= -Height / 3)
					{
						// The duration scales with the part still visible: Height 300 and
						// TranslationY -150 give 150 / 300 * 400 = 200 ms.
						HidePopUpAnimation((uint)((Height + TranslationY) / Height * 400));
					}
					else
						ShowPopUpAnimation(100);

					break;


			}


		}


		public static readonly BindableProperty ProductProperty =
		BindableProperty.Create(nameof(Product), typeof(Product), typeof(HintPopUp), default(Product), BindingMode.TwoWay);

		public Product Product
		{
			get { return (Product)GetValue(ProductProperty); }
			set { SetValue(ProductProperty, value); }
		}


		public static readonly BindableProperty CommandProperty =
		BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(HintPopUp), default(ICommand));

		public ICommand Command
		{
			get { return (ICommand)GetValue(CommandProperty); }
			set { SetValue(CommandProperty, value); }
		}

		public static readonly BindableProperty CommandTitleProperty =
		BindableProperty.Create(nameof(CommandTitle), typeof(string), typeof(HintPopUp), default(string));

		public string CommandTitle
		{
			get { return (string)GetValue(CommandTitleProperty); }
			set { SetValue(CommandTitleProperty, value); }
		}

		public static readonly BindableProperty TitleProperty =
		BindableProperty.Create(nameof(Title), typeof(string), typeof(HintPopUp), "");

		public string Title
		{
			get { return (string)GetValue(TitleProperty); }
			set { SetValue(TitleProperty, value); }
		}

		/// <summary>
		/// Matches only an effect whose runtime type is exactly TouchEffect, and yields null when
		/// none is attached.
		/// </summary>
		TouchEffect TouchEffect => Effects.FirstOrDefault(x => x?.GetType() == typeof(TouchEffect)) as TouchEffect;
        INative Native { get; set; }

        /// <summary>
        /// Two-way, and reset to false when the hide animation completes.
        /// </summary>
        public static readonly BindableProperty IsProductVisibleProperty =

        BindableProperty.Create(nameof(IsProductVisible), typeof(bool), typeof(HintPopUp), default(bool), BindingMode.TwoWay);

        public bool IsProductVisible
        {
            get { return (bool)GetValue(IsProductVisibleProperty); }
            set { SetValue(IsProductVisibleProperty, value); }
        }
    }
}
