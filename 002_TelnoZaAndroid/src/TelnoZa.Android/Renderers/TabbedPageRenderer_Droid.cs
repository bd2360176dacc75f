/*
 * Renders ExtendedTabbedPage on Android. When a page is attached, it searches all descendant views
 * for the single BottomNavigationView. It then sets that view's label mode and icon tint, applies
 * the page's IconSize and inserts a 4 dp shadow line above it. Later IconSize changes go to the
 * same navigation view, kept in _bottomNavigationView.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Google.Android.Material.BottomNavigation;
using TelnoZa.Views.Controls;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms.Platform.Android.AppCompat;
using View = Android.Views.View;
using RelativeLayout = Android.Widget.RelativeLayout;

[assembly: ExportRenderer(typeof(ExtendedTabbedPage), typeof(TelnoZa.Droid.Renderers.TabbedPageRenderer_Droid))]

namespace TelnoZa.Droid.Renderers
{
    public class TabbedPageRenderer_Droid : TabbedPageRenderer
    {
        private BottomNavigationView _bottomNavigationView;

        public TabbedPageRenderer_Droid(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<TabbedPage> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement != null)
            {
            
                // SingleOrDefault throws if the tree holds more than one BottomNavigationView and
                // returns null when there is none; with null, nothing else is configured.
                var bottomNavigationView = GetAllChildViews(ViewGroup).SingleOrDefault(x => x is BottomNavigationView) as BottomNavigationView;

                if (bottomNavigationView != null)
                {
                    double density = DeviceDisplay.MainDisplayInfo.Density;

                    _bottomNavigationView = bottomNavigationView;
                    _bottomNavigationView.LabelVisibilityMode = 2;
                    // A null tint list leaves the icons drawn in their own colors instead of
                    // tinted.
                    _bottomNavigationView.ItemIconTintList = null;
                    OnIconSizeChanged();
                  


                    // The shadow is added only when the renderer's first child is a ViewGroup; the
                    // navigation view settings above stay applied either way.
                    if (GetChildAt(0) is not ViewGroup viewGroup)
                        return;
                    var topLine = LayoutInflater.From(Context).Inflate(Resource.Layout.TabbedPageDefaultShadow, null);
                    topLine.Rotation = 180;
                    // Height is 4 dp in pixels, for example 11 px at density 2.75 after
                    // truncation.
                    var shadowLayout = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, (int)(4 * density));
                    shadowLayout.AddRule(LayoutRules.Above, bottomNavigationView.Id);
                    viewGroup.AddView(topLine, 2, shadowLayout);
                }

            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == "IconSize")
            {
                OnIconSizeChanged();
            }
        }

        /// <summary>
        /// Returns a depth-first list of a ViewGroup's descendants without the group itself; a
        /// plain view returns a list holding only itself. A leaf child is therefore added twice,
        /// once directly and once from its own call. For example, a group with one TextView gives
        /// [tv, tv], which Distinct reduces to [tv].
        /// </summary>
        private List<View> GetAllChildViews(View view)
        {
            if(view is not ViewGroup viewGroup)
            {
                return new List<View> { view };
            }
            else
            {
                List<View> childViews = new List<View>();
                for(int i = 0; i < viewGroup.ChildCount; i++)
                {
                    var child = viewGroup.GetChildAt(i);
                    var views = new List<View> { child };
                    views.AddRange(GetAllChildViews(child));
                    childViews.AddRange(views);

                }
                return childViews.Distinct().ToList();
            }
        }

        protected virtual void OnIconSizeChanged()
        {
            if (Element is not ExtendedTabbedPage page)
            {
                return;
            }

            // IconSize is in density-independent units; for example, 24 at density 2.75 gives 66
            // pixels.
            _bottomNavigationView.ItemIconSize = (int)(page.IconSize * DeviceDisplay.MainDisplayInfo.Density);
        }


    }

}
