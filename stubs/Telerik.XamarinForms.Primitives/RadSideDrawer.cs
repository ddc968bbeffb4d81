// Stand-in for the Telerik side drawer: a Xamarin.Forms grid that shows MainContent, and DrawerContent
// over it while IsOpen. Nothing is drawn; no animation.
using Xamarin.Forms;

namespace Telerik.XamarinForms.Primitives
{
    public enum SideDrawerTransitionType
    {
        Push
    }

    public class RadSideDrawer : Grid
    {
        public static readonly BindableProperty MainContentProperty = BindableProperty.Create(nameof(MainContent), typeof(View), typeof(RadSideDrawer),
            propertyChanged: (b, o, n) => ((RadSideDrawer)b).Replace((View)o, (View)n, 0));

        public static readonly BindableProperty DrawerContentProperty = BindableProperty.Create(nameof(DrawerContent), typeof(View), typeof(RadSideDrawer),
            propertyChanged: (b, o, n) => ((RadSideDrawer)b).Replace((View)o, (View)n, -1));

        public static readonly BindableProperty IsOpenProperty = BindableProperty.Create(nameof(IsOpen), typeof(bool), typeof(RadSideDrawer), false,
            BindingMode.TwoWay, propertyChanged: (b, o, n) => ((RadSideDrawer)b).UpdateDrawer());

        public static readonly BindableProperty DrawerLengthProperty = BindableProperty.Create(nameof(DrawerLength), typeof(double), typeof(RadSideDrawer), 0d);

        public static readonly BindableProperty DrawerTransitionTypeProperty = BindableProperty.Create(nameof(DrawerTransitionType), typeof(SideDrawerTransitionType),
            typeof(RadSideDrawer), SideDrawerTransitionType.Push);

        public View MainContent
        {
            get => (View)GetValue(MainContentProperty);
            set => SetValue(MainContentProperty, value);
        }

        public View DrawerContent
        {
            get => (View)GetValue(DrawerContentProperty);
            set => SetValue(DrawerContentProperty, value);
        }

        public bool IsOpen
        {
            get => (bool)GetValue(IsOpenProperty);
            set => SetValue(IsOpenProperty, value);
        }

        /// <summary>
        /// DrawerLength is only stored and never used to size or place DrawerContent, unlike
        /// Telerik, where it sets how far the drawer opens.
        /// </summary>
        public double DrawerLength
        {
            get => (double)GetValue(DrawerLengthProperty);
            set => SetValue(DrawerLengthProperty, value);
        }

        public SideDrawerTransitionType DrawerTransitionType
        {
            get => (SideDrawerTransitionType)GetValue(DrawerTransitionTypeProperty);
            set => SetValue(DrawerTransitionTypeProperty, value);
        }

        // The main content sits at the bottom (index 0), the drawer on top of it.
        private void Replace(View oldView, View newView, int index)
        {
            if (oldView != null)
            {
                Children.Remove(oldView);
            }
            if (newView != null)
            {
                if (index == 0)
                {
                    Children.Insert(0, newView);
                }
                else
                {
                    Children.Add(newView);
                }
            }
            UpdateDrawer();
        }

        private void UpdateDrawer()
        {
            if (DrawerContent != null)
            {
                DrawerContent.IsVisible = IsOpen;
            }
        }
    }
}
