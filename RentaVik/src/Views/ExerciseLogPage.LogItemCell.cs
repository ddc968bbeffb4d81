/*
 * Builds, in code, the list cell that shows one exercise log entry on this page: a card with a
 * coloured header, a summary row and a details section. Labels and buttons bind to properties of
 * the entry the cell is given. The three header buttons instead take their commands from the
 * binding context of list and pass the entry as the command parameter. Sizes and spacing come from
 * ByIdiom, which picks a phone or tablet value, while a few insets and the shadow come from
 * ByPlatform. Converters are looked up by key through FindConverter, page resources first, then
 * application resources.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using RentaVik.ViewModels;
using RentaVik.Resources;
using Prism.Navigation;

namespace RentaVik.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExerciseLogPage : ContentPage
    {
        /// <summary>
        /// Returns tablet only when the device idiom is Tablet; phones, desktops and every other
        /// idiom get the phone value. Most tablet values here are double the phone ones, e.g. font
        /// size 12 on a phone and 24 on a tablet.
        /// </summary>
        private static T ByIdiom<T>(T phone, T tablet)
        {
            return Device.Idiom == TargetIdiom.Tablet ? tablet : phone;
        }

        private static T ByPlatform<T>(T ios, T android)
        {
            if (Device.RuntimePlatform == Device.iOS)
                return ios;
            if (Device.RuntimePlatform == Device.Android)
                return android;
            // Any platform other than iOS or Android falls through to default(T): a zero Thickness
            // or false. On such a platform the point icon gets no margin and the frame gets no
            // shadow.
            return default(T);
        }

        /// <summary>
        /// Searches the page's own resource dictionary before the application's, so a page-level
        /// entry overrides an app-wide one with the same key. Returns null when the key is in
        /// neither dictionary or its value is not an IValueConverter. A Binding given a null
        /// converter passes the source value through unchanged.
        /// </summary>
        private IValueConverter FindConverter(string key)
        {
            object value;
            // The null checks let the lookup go on to the next dictionary, or return null, when no
            // dictionary has been assigned.
            if (Resources != null && Resources.TryGetValue(key, out value))
                return value as IValueConverter;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value as IValueConverter;
            return null;
        }

        private ViewCell CreateLogItemCell()
        {
            // Looked up once per cell and shared by every binding below that toggles visibility on
            // IsExerciseTest or converts seconds.
            var booleanConverter = FindConverter("booleanConverter");
            var minuteConverter = FindConverter("minuteConverter");

            // Holds the whole card content; it inherits the cell's entry as its binding context,
            // which is why the buttons below can read the entry from it.
            var stLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical
            };

            // Header: date, machine name or test label, Strava, share and delete buttons
            var header = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                BackgroundColor = Color.DarkSeaGreen,
                Spacing = 0,
                Padding = ByIdiom(new Thickness(10, 5, 5, 5), new Thickness(20, 10, 10, 10))
            };

            var logTimeLabel = new Label
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                TextColor = Color.White,
                FontSize = ByIdiom(12d, 24d)
            };
            // dateConverter is looked up inline; if it is missing, the label shows LogTime through
            // the default string conversion.
            logTimeLabel.SetBinding(Label.TextProperty, new Binding("LogTime", converter: FindConverter("dateConverter")));
            header.Children.Add(logTimeLabel);

            var machineLabel = new Label
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                TextColor = Color.White,
                FontSize = ByIdiom(12d, 24d),
                Margin = ByIdiom(new Thickness(20, 0, 0, 0), new Thickness(40, 0, 0, 0))
            };
            machineLabel.SetBinding(Label.TextProperty, new Binding("MachineName"));
            // machineLabel and testLabel both read IsExerciseTest, one through booleanConverter
            // and one directly, so their visibility differs only by what booleanConverter does
            // with the flag.
            machineLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsExerciseTest", converter: booleanConverter));
            header.Children.Add(machineLabel);

            var testLabel = new Label
            {
                Text = AppResources.ExerciseTest,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                TextColor = Color.White,
                FontSize = ByIdiom(12d, 24d),
                Margin = ByIdiom(new Thickness(20, 0, 0, 0), new Thickness(40, 0, 0, 0))
            };
            testLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsExerciseTest"));
            header.Children.Add(testLabel);

            var stravaButton = new Button
            {
                Text = "\uF428",
                FontFamily = "FontAwesome5Brands_Regular",
                BackgroundColor = Color.DarkSeaGreen,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                FontSize = ByIdiom(18d, 36d),
                Padding = ByIdiom(new Thickness(0), new Thickness(0)),
                HeightRequest = ByIdiom(30d, 60d),
                WidthRequest = ByIdiom(30d, 60d)
            };
            // A dynamic resource lets the text colour follow later changes to the WhiteDefault
            // entry instead of keeping the value found when the cell was built.
            stravaButton.SetDynamicResource(Button.TextColorProperty, "WhiteDefault");
            stravaButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsExerciseTest", converter: booleanConverter));
            // Rebinding the button's own BindingContext to that of list makes the StravaLog
            // command path resolve there rather than on the row entry. The parameter binding names
            // stLayout as its explicit source, so it still carries the row entry, and the command
            // receives the entry it acts on.
            stravaButton.SetBinding(BindableObject.BindingContextProperty, new Binding("BindingContext", source: list));
            stravaButton.SetBinding(Button.CommandParameterProperty, new Binding("BindingContext", source: stLayout));
            stravaButton.SetBinding(Button.CommandProperty, new Binding("StravaLog"));
            header.Children.Add(stravaButton);

            var shareButton = new Button
            {
                Text = "\uF1E0",
                FontFamily = "FontAwesome5Pro_Solid",
                BackgroundColor = Color.DarkSeaGreen,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                FontSize = ByIdiom(18d, 36d),
                Padding = ByIdiom(new Thickness(0), new Thickness(0)),
                HeightRequest = ByIdiom(30d, 60d),
                WidthRequest = ByIdiom(30d, 60d)
            };
            shareButton.SetDynamicResource(Button.TextColorProperty, "WhiteDefault");
            shareButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsExerciseTest", converter: booleanConverter));
            // Same context switch as for the Strava button: ShareLog is read from list's binding
            // context and the row entry is passed as the parameter.
            shareButton.SetBinding(BindableObject.BindingContextProperty, new Binding("BindingContext", source: list));
            shareButton.SetBinding(Button.CommandParameterProperty, new Binding("BindingContext", source: stLayout));
            shareButton.SetBinding(Button.CommandProperty, new Binding("ShareLog"));
            header.Children.Add(shareButton);

            var deleteButton = new Button
            {
                Text = "\uF00D",
                FontFamily = "FontAwesome5Pro_Solid",
                BackgroundColor = Color.DarkSeaGreen,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                FontSize = ByIdiom(20d, 40d),
                Padding = ByIdiom(new Thickness(0), new Thickness(0)),
                HeightRequest = ByIdiom(30d, 60d),
                WidthRequest = ByIdiom(30d, 60d)
            };
            deleteButton.SetDynamicResource(Button.TextColorProperty, "WhiteDefault");
            deleteButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsExerciseTest", converter: booleanConverter));
            // Same context switch again, with DeleteLog as the command and the row entry as its
            // parameter.
            deleteButton.SetBinding(BindableObject.BindingContextProperty, new Binding("BindingContext", source: list));
            deleteButton.SetBinding(Button.CommandParameterProperty, new Binding("BindingContext", source: stLayout));
            deleteButton.SetBinding(Button.CommandProperty, new Binding("DeleteLog"));
            header.Children.Add(deleteButton);

            stLayout.Children.Add(header);

            // Summary row: distance, calories, METs, resting HR, VO2max, points
            var summary = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Margin = new Thickness(0, 0, 0, 0),
                Padding = ByIdiom(new Thickness(10, 10, 0, 0), new Thickness(20, 20, 0, 0))
            };

            var distanceLabel = new Label
            {
                TextColor = Color.Black,
                FontSize = ByIdiom(12d, 24d)
            };
            // Distance has no visibility binding, so it shows for exercise tests and ordinary logs
            // alike.
            distanceLabel.SetBinding(Label.TextProperty, new Binding("Distance", stringFormat: AppResources.FormatDistance2));
            summary.Children.Add(distanceLabel);

            var caloriesLabel = new Label
            {
                TextColor = Color.Black,
                FontSize = ByIdiom(12d, 24d),
                Margin = ByIdiom(new Thickness(5, 0, 0, 0), new Thickness(10, 0, 0, 0))
            };
            caloriesLabel.SetBinding(Label.TextProperty, new Binding("Calories", stringFormat: AppResources.FormatCalories2));
            caloriesLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsExerciseTest", converter: booleanConverter));
            summary.Children.Add(caloriesLabel);

            var metsLabel = new Label
            {
                TextColor = Color.Black,
                FontSize = ByIdiom(12d, 24d),
                Margin = ByIdiom(new Thickness(5, 0, 0, 0), new Thickness(10, 0, 0, 0))
            };
            metsLabel.SetBinding(Label.TextProperty, new Binding("METs", stringFormat: AppResources.FormatMETs2));
            metsLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsExerciseTest", converter: booleanConverter));
            summary.Children.Add(metsLabel);

            var hrRestLabel = new Label
            {
                TextColor = Color.Black,
                FontSize = ByIdiom(12d, 24d),
                Margin = ByIdiom(new Thickness(5, 0, 0, 0), new Thickness(10, 0, 0, 0))
            };
            hrRestLabel.SetBinding(Label.TextProperty, new Binding("HRRest", stringFormat: AppResources.FormatHRRest));
            // hrRestLabel and vo2MaxLabel bind IsExerciseTest directly, like testLabel, while
            // calories, METs and the heart-rate labels go through booleanConverter. The visible
            // summary content therefore depends on the kind of entry.
            hrRestLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsExerciseTest"));
            summary.Children.Add(hrRestLabel);

            var vo2MaxLabel = new Label
            {
                TextColor = Color.Black,
                FontSize = ByIdiom(12d, 24d),
                Margin = ByIdiom(new Thickness(5, 0, 0, 0), new Thickness(10, 0, 0, 0))
            };
            vo2MaxLabel.SetBinding(Label.TextProperty, new Binding("VO2Max", stringFormat: AppResources.FormatVo2Max));
            vo2MaxLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsExerciseTest"));
            summary.Children.Add(vo2MaxLabel);

            var pointIcon = new Label
            {
                Text = "\uF615",
                TextColor = Color.Red,
                FontFamily = "FontAwesome5Pro_Solid",
                FontSize = ByIdiom(12d, 24d),
                Margin = ByIdiom(
                    ByPlatform(new Thickness(5, 1.5, 0, 0), new Thickness(5, 2.5, 0, 0)),
                    ByPlatform(new Thickness(10, 3, 0, 0), new Thickness(10, 5, 0, 0)))
            };
            summary.Children.Add(pointIcon);

            var pointLabel = new Label
            {
                TextColor = Color.Black,
                FontSize = ByIdiom(12d, 24d)
            };
            // Point is bound with no format string or converter, so the raw value is shown next to
            // the icon.
            pointLabel.SetBinding(Label.TextProperty, new Binding("Point"));
            summary.Children.Add(pointLabel);

            stLayout.Children.Add(summary);

            // Details: target and actual time, average and maximum heart rate
            var details = new StackLayout
            {
                Orientation = StackOrientation.Horizontal
            };

            // Both columns use StartAndExpand with the same margin and padding, so extra width in
            // the details row is shared between them.
            var timeColumn = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Margin = ByIdiom(new Thickness(0, 30, 0, 10), new Thickness(0, 60, 0, 20)),
                Padding = ByIdiom(new Thickness(10, 0, 0, 0), new Thickness(20, 0, 0, 0))
            };

            var targetTimeLabel = new Label
            {
                TextColor = Color.Black,
                FontSize = ByIdiom(12d, 24d)
            };
            // The converter runs on TargetSeconds before the stringFormat is applied, so the
            // format receives the converted value. If minuteConverter is missing, the format gets
            // the raw seconds.
            targetTimeLabel.SetBinding(Label.TextProperty, new Binding("TargetSeconds", converter: minuteConverter, stringFormat: AppResources.FormatTargetTime));
            timeColumn.Children.Add(targetTimeLabel);

            var actualTimeLabel = new Label
            {
                TextColor = Color.Black,
                FontSize = ByIdiom(12d, 24d)
            };
            // StatusSeconds goes through the same converter-then-format path as the target time.
            actualTimeLabel.SetBinding(Label.TextProperty, new Binding("StatusSeconds", converter: minuteConverter, stringFormat: AppResources.FormatActualTime));
            timeColumn.Children.Add(actualTimeLabel);

            details.Children.Add(timeColumn);

            var heartRateColumn = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Margin = ByIdiom(new Thickness(0, 30, 0, 10), new Thickness(0, 60, 0, 20)),
                Padding = ByIdiom(new Thickness(10, 0, 0, 0), new Thickness(20, 0, 0, 0))
            };

            var avgHrLabel = new Label
            {
                TextColor = Color.Black,
                FontSize = ByIdiom(12d, 24d)
            };
            // Average and maximum heart rate share the converter-based visibility used for
            // calories and METs.
            avgHrLabel.SetBinding(Label.TextProperty, new Binding("HRAverage", stringFormat: AppResources.FormatAvgHR2));
            avgHrLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsExerciseTest", converter: booleanConverter));
            heartRateColumn.Children.Add(avgHrLabel);

            var maxHrLabel = new Label
            {
                TextColor = Color.Black,
                FontSize = ByIdiom(12d, 24d)
            };
            maxHrLabel.SetBinding(Label.TextProperty, new Binding("HRMax", stringFormat: AppResources.FormatMaxHR2));
            maxHrLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsExerciseTest", converter: booleanConverter));
            heartRateColumn.Children.Add(maxHrLabel);

            details.Children.Add(heartRateColumn);

            stLayout.Children.Add(details);

            // IsClippedToBounds with the corner radius trims the coloured header to the rounded
            // corners, and zero padding lets the header reach the frame's edges.
            var frame = new Frame
            {
                IsClippedToBounds = true,
                Padding = new Thickness(0),
                BackgroundColor = Color.White,
                CornerRadius = ByIdiom(5f, 10f),
                Margin = ByIdiom(new Thickness(10), new Thickness(20)),
                HasShadow = ByPlatform(false, true),
                Content = stLayout
            };

            // The frame sits inside a plain white layout, so its margin shows as white space
            // around each card.
            var root = new StackLayout
            {
                BackgroundColor = Color.White
            };
            root.Children.Add(frame);

            // Each call returns a new, independent control tree; nothing is cached or shared
            // between cells apart from the looked-up converters.
            return new ViewCell
            {
                View = root
            };
        }
    }
}
