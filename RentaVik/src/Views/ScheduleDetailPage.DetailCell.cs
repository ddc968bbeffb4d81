/*
 * Builds in code the cell used to show one schedule-detail item: an outer vertical stack holding a
 * rounded, bordered frame with a header row and slider for a first value and, when enabled, a
 * second pair. Every text, maximum, value, color and visibility binds to properties of the cell's
 * binding context, so one template serves each item. Sizes, paddings and fonts come from ForIdiom,
 * the seconds converter is looked up through FindResource, and drag start and end on either slider
 * go to page handlers.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RentaVik.Views
{
    public partial class ScheduleDetailPage : ContentPage
    {
        private ViewCell CreateScheduleDetailCell()
        {
            var stLayout = new StackLayout
            {
                StyleId = "stLayout",
                Orientation = StackOrientation.Vertical
            };
            // A dynamic resource keeps the background following the "WhiteDefault" entry if that
            // resource is replaced at runtime, unlike a one-time assignment.
            stLayout.SetDynamicResource(VisualElement.BackgroundColorProperty, "WhiteDefault");

            var frame = new Frame
            {
                CornerRadius = ForIdiom(5f, 10f),
                Margin = ForIdiom(new Thickness(10, 0, 10, 10), new Thickness(20, 0, 20, 20)),
                Padding = ForIdiom(new Thickness(10, 10, 10, 10), new Thickness(20, 20, 20, 20)),
                HasShadow = Device.RuntimePlatform == Device.Android
            };
            frame.SetDynamicResource(VisualElement.BackgroundColorProperty, "WhiteDefault");
            frame.SetDynamicResource(Frame.BorderColorProperty, "BlackDefault");

            var content = new StackLayout { Orientation = StackOrientation.Vertical };

            var value1Header = new StackLayout { Orientation = StackOrientation.Horizontal };

            var secondsLabel = new Label();
            // If "minuteConverter" is not found, FindResource returns null, the cast yields null,
            // and Seconds is shown through its default string conversion instead.
            secondsLabel.SetBinding(Label.TextProperty, new Binding("Seconds", converter: FindResource("minuteConverter") as IValueConverter));
            secondsLabel.HorizontalOptions = LayoutOptions.StartAndExpand;
            secondsLabel.FontSize = ForIdiom(12d, 24d);
            secondsLabel.Padding = ForIdiom(new Thickness(10, 0, 0, 0), new Thickness(20, 0, 0, 0));
            value1Header.Children.Add(secondsLabel);

            var value1TitleLabel = new Label();
            // The title gets a trailing full-width colon; for example, a Value1T of "Speed" shows
            // "Speed：".
            value1TitleLabel.SetBinding(Label.TextProperty, new Binding("Value1T", stringFormat: "{0}："));
            value1TitleLabel.Padding = new Thickness(0, 0, 0, 0);
            // StartAndExpand on the seconds label and EndAndExpand here share the spare width,
            // keeping seconds on the left and the title beside the value on the right.
            value1TitleLabel.HorizontalOptions = LayoutOptions.EndAndExpand;
            value1TitleLabel.FontSize = ForIdiom(12d, 24d);
            value1Header.Children.Add(value1TitleLabel);

            var value1Label = new Label();
            value1Label.SetBinding(Label.TextProperty, new Binding("Value1"));
            value1Label.HorizontalOptions = LayoutOptions.End;
            value1Label.FontSize = ForIdiom(12d, 24d);
            value1Label.Padding = ForIdiom(new Thickness(0, 0, 10, 0), new Thickness(0, 0, 20, 0));
            value1Header.Children.Add(value1Label);

            content.Children.Add(value1Header);

            var value1Slider = new Slider();
            value1Slider.SetBinding(Slider.MaximumProperty, new Binding("MaxValue1"));
            // The Slider keeps Value within Minimum and Maximum, so a Value1 above MaxValue1 is
            // clamped to the maximum.
            value1Slider.Minimum = 0d;
            // Slider.Value binds two-way by default, so dragging writes back into Value1 and the
            // label bound to Value1 follows.
            value1Slider.SetBinding(Slider.ValueProperty, new Binding("Value1"));
            value1Slider.SetBinding(Slider.MinimumTrackColorProperty, new Binding("Color1"));
            value1Slider.SetDynamicResource(Slider.MaximumTrackColorProperty, "BlackDefault");
            value1Slider.SetBinding(Slider.ThumbColorProperty, new Binding("Color1"));
            // Each created cell attaches its slider to the same page handlers, so these handlers
            // serve every row.
            value1Slider.DragCompleted += SliderValue1_DragCompleted;
            value1Slider.DragStarted += SliderValue1_DragStarted;
            value1Slider.HeightRequest = ForIdiom(30d, 60d);
            content.Children.Add(value1Slider);

            var value2Header = new StackLayout { Orientation = StackOrientation.Horizontal };
            // The header and value2Slider both bind to Value2Visible, so the second label row and
            // slider hide and show together.
            value2Header.SetBinding(VisualElement.IsVisibleProperty, new Binding("Value2Visible"));

            var value2TitleLabel = new Label();
            value2TitleLabel.SetBinding(Label.TextProperty, new Binding("Value2T", stringFormat: "{0}："));
            value2TitleLabel.Padding = new Thickness(0, 0, 0, 0);
            value2TitleLabel.HorizontalOptions = LayoutOptions.EndAndExpand;
            value2TitleLabel.FontSize = ForIdiom(12d, 24d);
            value2Header.Children.Add(value2TitleLabel);

            var value2Label = new Label();
            value2Label.SetBinding(Label.TextProperty, new Binding("Value2"));
            value2Label.HorizontalOptions = LayoutOptions.End;
            value2Label.FontSize = ForIdiom(12d, 24d);
            value2Label.Padding = ForIdiom(new Thickness(0, 0, 10, 0), new Thickness(0, 0, 20, 0));
            value2Header.Children.Add(value2Label);

            content.Children.Add(value2Header);

            var value2Slider = new Slider();
            value2Slider.SetBinding(Slider.MaximumProperty, new Binding("MaxValue2"));
            value2Slider.Minimum = 0d;
            value2Slider.SetBinding(Slider.ValueProperty, new Binding("Value2"));
            value2Slider.SetBinding(Slider.MinimumTrackColorProperty, new Binding("Color2"));
            value2Slider.SetDynamicResource(Slider.MaximumTrackColorProperty, "BlackDefault");
            value2Slider.SetBinding(Slider.ThumbColorProperty, new Binding("Color2"));
            value2Slider.DragCompleted += SliderValue2_DragCompleted;
            value2Slider.DragStarted += SliderValue2_DragStarted;
            value2Slider.SetBinding(VisualElement.IsVisibleProperty, new Binding("Value2Visible"));
            value2Slider.HeightRequest = ForIdiom(30d, 60d);
            content.Children.Add(value2Slider);

            frame.Content = content;
            stLayout.Children.Add(frame);

            return new ViewCell { View = stLayout };
        }

        /// <summary>
        /// Returns the tablet value only when Device.Idiom is Tablet; phones and any other idiom
        /// get the default, e.g. ForIdiom(12d, 24d) gives 24 on a tablet and 12 otherwise.
        /// </summary>
        private static T ForIdiom<T>(T defaultValue, T tabletValue)
        {
            return Device.Idiom == TargetIdiom.Tablet ? tabletValue : defaultValue;
        }

        private object FindResource(string key)
        {
            // Page resources are checked first, so a page entry shadows an application entry with
            // the same key; null means neither dictionary has it.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }
    }
}
