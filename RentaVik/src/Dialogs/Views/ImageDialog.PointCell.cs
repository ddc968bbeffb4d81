/*
 * Builds the cell that shows one venue entry in a list. It is a framed grid with the venue name
 * across the top row and an icon beside the bound points value in the row below, sized for tablet
 * or phone.
 */
using Xamarin.Forms;

namespace RentaVik.Dialogs.Views
{
    public partial class ImageDialog : Frame
    {
        /// <summary>
        /// Each call returns a new cell, so it can be used as a list item template factory. The
        /// labels take their text from the item set as the cell's binding context.
        /// </summary>
        private static ViewCell CreatePointCell()
        {
            // Tablet values are double the phone ones, for example font size 32 against 16 and
            // corner radius 10 against 5.
            bool isTablet = Device.Idiom == TargetIdiom.Tablet;

            var frame = new Frame();
            frame.SetDynamicResource(VisualElement.BackgroundColorProperty, "WhiteDefault");
            frame.Padding = new Thickness(0d);
            frame.BorderColor = Color.Black;
            frame.CornerRadius = isTablet ? 10f : 5f;
            frame.Margin = isTablet ? new Thickness(0d, 10d, 0d, 10d) : new Thickness(0d, 5d, 0d, 5d);
            frame.Padding = isTablet ? new Thickness(10d) : new Thickness(5d);
            frame.HasShadow = Device.RuntimePlatform == Device.Android;

            // No row definitions are added, because giving a child row 1 makes the grid add that
            // row itself.
            var grid = new Grid();
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            // Column 0 fits the icon's width, and column 1 takes all remaining width for the
            // points text.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1d, GridUnitType.Star) });

            var venueLabel = new Label
            {
                TextColor = Color.Black,
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = isTablet ? 32d : 16d
            };
            Grid.SetColumnSpan(venueLabel, 2);
            venueLabel.SetBinding(Label.TextProperty, "Venue_Name");
            grid.Children.Add(venueLabel);

            var iconLabel = new Label
            {
                Text = "\uF615",
                TextColor = Color.Red,
                FontFamily = "FontAwesome5Pro_Solid",
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = isTablet ? 32d : 16d,
                Margin = isTablet ? new Thickness(0d, 2d, 4d, 0d) : new Thickness(0d, 1d, 2d, 0d)
            };
            Grid.SetRow(iconLabel, 1);
            Grid.SetColumn(iconLabel, 0);
            grid.Children.Add(iconLabel);

            var pointsLabel = new Label
            {
                TextColor = Color.Black,
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = isTablet ? 32d : 16d
            };
            Grid.SetRow(pointsLabel, 1);
            Grid.SetColumn(pointsLabel, 1);
            // The binding is by property name, so the item needs a Points property. If it is
            // missing, the label stays empty instead of throwing.
            pointsLabel.SetBinding(Label.TextProperty, "Points");
            grid.Children.Add(pointsLabel);

            frame.Content = grid;

            return new ViewCell { View = frame };
        }
    }
}
