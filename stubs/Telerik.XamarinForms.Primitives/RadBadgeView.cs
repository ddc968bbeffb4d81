// Stand-in for the Telerik badge view and border: content views holding the badge properties the
// app sets. Nothing is drawn.
using Xamarin.Forms;

namespace Telerik.XamarinForms.Primitives
{
    public enum BadgePosition
    {
        Center
    }

    public enum BadgeAlignment
    {
        Inside
    }

    public class RadBadgeView : ContentView
    {
        public static readonly BindableProperty BadgeTextProperty = BindableProperty.Create(nameof(BadgeText), typeof(string), typeof(RadBadgeView));

        public static readonly BindableProperty BadgeTextColorProperty = BindableProperty.Create(nameof(BadgeTextColor), typeof(Color), typeof(RadBadgeView), Color.Default);

        public static readonly BindableProperty BadgeBackgroundColorProperty = BindableProperty.Create(nameof(BadgeBackgroundColor), typeof(Color), typeof(RadBadgeView), Color.Default);

        public static readonly BindableProperty BadgeFontSizeProperty = BindableProperty.Create(nameof(BadgeFontSize), typeof(double), typeof(RadBadgeView), 0d);

        public static readonly BindableProperty BadgeHorizontalPositionProperty = BindableProperty.Create(nameof(BadgeHorizontalPosition), typeof(BadgePosition),
            typeof(RadBadgeView), BadgePosition.Center);

        public static readonly BindableProperty BadgeHorizontalAlignmentProperty = BindableProperty.Create(nameof(BadgeHorizontalAlignment), typeof(BadgeAlignment),
            typeof(RadBadgeView), BadgeAlignment.Inside);

        public string BadgeText
        {
            get => (string)GetValue(BadgeTextProperty);
            set => SetValue(BadgeTextProperty, value);
        }

        public Color BadgeTextColor
        {
            get => (Color)GetValue(BadgeTextColorProperty);
            set => SetValue(BadgeTextColorProperty, value);
        }

        public Color BadgeBackgroundColor
        {
            get => (Color)GetValue(BadgeBackgroundColorProperty);
            set => SetValue(BadgeBackgroundColorProperty, value);
        }

        public double BadgeFontSize
        {
            get => (double)GetValue(BadgeFontSizeProperty);
            set => SetValue(BadgeFontSizeProperty, value);
        }

        public BadgePosition BadgeHorizontalPosition
        {
            get => (BadgePosition)GetValue(BadgeHorizontalPositionProperty);
            set => SetValue(BadgeHorizontalPositionProperty, value);
        }

        public BadgeAlignment BadgeHorizontalAlignment
        {
            get => (BadgeAlignment)GetValue(BadgeHorizontalAlignmentProperty);
            set => SetValue(BadgeHorizontalAlignmentProperty, value);
        }
    }

    /// <summary>
    /// Telerik's RadBorder adds BorderColor, BorderThickness and CornerRadius; this stub adds
    /// nothing to ContentView, so the content shows with no border.
    /// </summary>
    public class RadBorder : ContentView
    {
    }
}
