using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace RentaVik.Views
{
    public partial class HCSchedulePage : ContentPage
    {
        private sealed partial class al
        {
            internal object LoadDataTemplate()
            {
                var frame = new Frame();
                var frameScope = new NameScope();
                NameScope.SetNameScope(frame, frameScope);
                ((INameScope)frameScope).RegisterName("frame", frame);
                if (frame.StyleId == null)
                {
                    frame.StyleId = "frame";
                }

                object list = null;
                foreach (var parent in parentValues)
                {
                    if (parent is BindableObject bindable)
                    {
                        list = NameScope.GetNameScope(bindable)?.FindByName("list");
                        if (list != null)
                        {
                            break;
                        }
                    }
                }

                frame.SetDynamicResource(VisualElement.BackgroundColorProperty, "WhiteDefault");
                frame.IsClippedToBounds = true;
                frame.CornerRadius = 5f;
                frame.Margin = new Thickness(10, 5, 10, 5);
                frame.Padding = new Thickness(0);
                frame.HasShadow = Device.RuntimePlatform == Device.Android;

                var grid = new Grid
                {
                    Margin = new Thickness(0),
                    Padding = new Thickness(0),
                    ColumnSpacing = 0,
                    RowSpacing = 0
                };
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(70) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(70) });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

                bool isTablet = Device.Idiom == TargetIdiom.Tablet;

                var editButton = new Button
                {
                    BackgroundColor = Color.FromRgb(36, 116, 210),
                    FontFamily = "FontAwesome5Pro_Solid",
                    Text = "\uf0ad",
                    TextColor = Color.White
                };
                Grid.SetRowSpan(editButton, 2);
                editButton.SetBinding(BindableObject.BindingContextProperty, new Binding("BindingContext", source: list));
                editButton.SetBinding(Button.CommandParameterProperty, new Binding("BindingContext", source: frame));
                editButton.SetBinding(Button.CommandProperty, new Binding("EditSchedule"));
                editButton.WidthRequest = isTablet ? 140d : 70d;
                editButton.FontSize = isTablet ? 48d : 24d;
                grid.Children.Add(editButton);

                var deleteButton = new Button
                {
                    BackgroundColor = Color.Red,
                    FontFamily = "FontAwesome5Pro_Solid",
                    Text = "\uf2ed",
                    TextColor = Color.White
                };
                Grid.SetRowSpan(deleteButton, 2);
                Grid.SetColumn(deleteButton, 2);
                deleteButton.SetBinding(BindableObject.BindingContextProperty, new Binding("BindingContext", source: list));
                deleteButton.SetBinding(Button.CommandParameterProperty, new Binding("BindingContext", source: frame));
                deleteButton.SetBinding(Button.CommandProperty, new Binding("DeleteSchedule"));
                deleteButton.WidthRequest = isTablet ? 140d : 70d;
                deleteButton.FontSize = isTablet ? 48d : 24d;
                grid.Children.Add(deleteButton);

                frame.Content = grid;
                return frame;
            }
        }
    }
}
