/*
 * Builds the row template for schedule items. Each row is a rounded frame holding a three-column
 * grid, with an edit button on the left and a delete button on the right, each spanning both rows.
 * CreateScheduleSwipeView builds the layout. CreateScheduleButton wires each button so its command
 * comes from the context of list, while the command parameter is the row's own item.
 */
using RentaVik.Models.Schedule;
using RentaVik.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RentaVik.Views
{
    public partial class DevicesSEPage : ContentPage
    {
        private DataTemplate CreateScheduleSwipeView()
        {
            return new DataTemplate(() =>
            {
                var frame = new Frame
                {
                    StyleId = "frame",
                    IsClippedToBounds = true,
                    CornerRadius = 5,
                    Margin = new Thickness(10, 5, 10, 5),
                    Padding = new Thickness(0),
                    HasShadow = Device.RuntimePlatform == Device.Android
                };
                // A dynamic resource keeps the background tracking "WhiteDefault" if that resource
                // changes at runtime, unlike a one-time assignment.
                frame.SetDynamicResource(VisualElement.BackgroundColorProperty, "WhiteDefault");

                // The outer columns are fixed at 70 units for the buttons, and the Star middle
                // column takes the remaining width.
                var grid = new Grid
                {
                    Margin = new Thickness(0),
                    Padding = new Thickness(0),
                    ColumnSpacing = 0,
                    RowSpacing = 0,
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new GridLength(70) },
                        new ColumnDefinition { Width = GridLength.Star },
                        new ColumnDefinition { Width = new GridLength(70) }
                    },
                    RowDefinitions =
                    {
                        new RowDefinition { Height = GridLength.Star },
                        new RowDefinition { Height = GridLength.Star }
                    }
                };

                var editButton = CreateScheduleButton(frame, Color.FromRgb(36, 116, 210), "\uf0ad", nameof(DevicesSEPageViewModel.EditScheduleCmd));
                Grid.SetRowSpan(editButton, 2);
                grid.Children.Add(editButton);

                var deleteButton = CreateScheduleButton(frame, Color.Red, "\uf2ed", nameof(DevicesSEPageViewModel.DeleteScheduleCmd));
                Grid.SetRowSpan(deleteButton, 2);
                // Without SetColumn the delete button would default to column 0 and overlap the
                // edit button.
                Grid.SetColumn(deleteButton, 2);
                grid.Children.Add(deleteButton);

                frame.Content = grid;
                return frame;
            });
        }

        private Button CreateScheduleButton(Frame frame, Color backgroundColor, string glyph, string commandPath)
        {
            bool isTablet = Device.Idiom == TargetIdiom.Tablet;

            var button = new Button
            {
                BackgroundColor = backgroundColor,
                FontFamily = "FontAwesome5Pro_Solid",
                Text = glyph,
                TextColor = Color.White
            };
            // Inside a template the button would inherit the row item as its context, so rebinding
            // to the BindingContext of list lets the command path resolve there instead.
            button.SetBinding(BindingContextProperty, new Binding("BindingContext", source: list));
            // The frame keeps the row item as its context, so the command receives the item of the
            // tapped row.
            button.SetBinding(Button.CommandParameterProperty, new Binding("BindingContext", source: frame));
            button.SetBinding(Button.CommandProperty, commandPath);
            // Tablets get doubled width and font size.
            button.WidthRequest = isTablet ? 140 : 70;
            button.FontSize = isTablet ? 48 : 24;
            return button;
        }
    } // end of class DevicesSEPage
} // end of namespace RentaVik.Views
