/*
 * Renders HideableTabbedPage on Android with the AppCompat tabbed renderer, and shows or hides the
 * tab strip when the page's TabBarHidden property changes. On each element change it locates the
 * native TabLayout and ViewPager among its children. It also moves its PropertyChanging
 * subscription from the old element to the new one.
 */
using System.ComponentModel;
using Android.Support.Design.Widget;
using Android.Support.V4.View;
using Android.Views;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms.Platform.Android.AppCompat;
using _123FormsControls;
using Android.Graphics;
using Android.Content;

[assembly: ExportRenderer(typeof(HideableTabbedPage), typeof(_galsaFen.HideableTabbedPageRenderer))]

namespace _galsaFen
{
    public class HideableTabbedPageRenderer : TabbedPageRenderer
    {
        public HideableTabbedPageRenderer(Context context) : base(context)
        {
        }
        TabLayout TabsLayout { get; set; }

        ViewPager PagerLayout { get; set; }

        HideableTabbedPage CurrentTabbedPage { get; set; }


        protected override void OnElementChanged(ElementChangedEventArgs<TabbedPage> e)
        {
            base.OnElementChanged(e);

            if (e.NewElement != null)
            {
                CurrentTabbedPage = (HideableTabbedPage)e.NewElement;
            }
            else
            {
                CurrentTabbedPage = (HideableTabbedPage)e.OldElement;
            }

            // The base renderer has already created its child views, so this loop picks out the
            // tab strip and the pager. If there is no TabLayout child, TabsLayout stays null.
            for (int i = 0; i < ChildCount; i++)
            {
                var child = GetChildAt(i);
                if (child is TabLayout)
                {
                    TabsLayout = (TabLayout)child;
                }
                else if (child is ViewPager)
                {
                    PagerLayout = (ViewPager)child;
                }
            }

            if (e.OldElement != null)
            {
                e.OldElement.PropertyChanging -= OnElementPropertyChanging;
            }
            if (e.NewElement != null)
            {
                e.NewElement.PropertyChanging += OnElementPropertyChanging;
            }
        }

        /// <summary>
        /// PropertyChanging fires before the new value is stored, so TabBarHidden still holds the
        /// old value. If it reads true (hidden), the bar is about to be shown, which gives Visible.
        /// </summary>
        void OnElementPropertyChanging(object sender, Xamarin.Forms.PropertyChangingEventArgs args)
        {
            if (args.PropertyName == "TabBarHidden")
            {
                TabsLayout.Visibility = CurrentTabbedPage.TabBarHidden ? ViewStates.Visible : ViewStates.Gone;
                // Requests a new layout pass so the change in the tab strip's visibility is
                // measured and laid out.
                this.RequestLayout();
            }
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            base.OnLayout(changed, l, t, r, b);
        }
    }
}
