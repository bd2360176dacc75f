/*
 * On Android, moves any top page padding onto the scroll view and the nav bar's top margin, then
 * clears it from the page; separately, re-centers the ThingName label over the nav bar's title
 * view when the nav bar resizes or the label's text changes.
 */
using System;
using System.ComponentModel;

using Xamarin.Forms;


namespace TelnoZa.Views.Pages
{
  public partial class ProductPage : ContentPage
  {
    protected override void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
    {
      base.OnPropertyChanged(propertyName);

      // Zeroing the top padding below re-enters this method, and the Top > 0 check keeps that
      // second pass from shifting anything again.
      if (propertyName == nameof(Padding) &&
          Padding.Top > 0.0 &&
          Device.RuntimePlatform == Device.Android)
      {
        scroll.Padding = new Thickness(
            top: Padding.Top,
            left: scroll.Padding.Left,
            right: scroll.Padding.Right,
            bottom: scroll.Padding.Bottom
            );

        NavBar.Margin = new Thickness(
            left: NavBar.Margin.Left,
            top: NavBar.Margin.Top + Padding.Top,
            right: NavBar.Margin.Right,
            bottom: NavBar.Margin.Bottom
            );

        Padding = new Thickness(
            left: Padding.Left,
            top: 0.0,
            right: Padding.Right,
            bottom: Padding.Bottom
            );
      }
    }


    void NavBar_SizeChanged(object sender, EventArgs e) => FixThingNameMargin();
    void FixThingNameMargin()
    {
      // Half the page width not covered by the title view, e.g. page 400 and title 300 give 50 per
      // side.
      var margin = (ThisPage.Width - NavBar.TitleView.Width) / 2;
      // Vertically centers the label within the title view, offset by that view's own top margin.
      ThingName.Margin = new Thickness(
          left: margin,
          top: (NavBar.TitleView.Height - ThingName.Height) / 2 + NavBar.TitleView.Margin.Top,
          right: margin,
          bottom: 0.0
          );
    }


    void ThingName_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      if (e.PropertyName == nameof(ThingName.Text)) FixThingNameMargin();
    }
  }
}
