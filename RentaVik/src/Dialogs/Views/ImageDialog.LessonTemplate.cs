/*
 * Builds the item template for a lesson list in the image dialog: each item becomes a rounded card
 * with a header strip and a body of detail lines. Text bindings resolve against the item itself.
 * The cancel button instead reaches up to the enclosing ImageDialogViewModel for its command and
 * passes the item as the parameter. Two converters are fetched by key from this dialog's Resources
 * each time a cell is built, so "multiDateConverter" and "booleanConverter" must be registered
 * there first, or the dictionary indexer throws.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using RentaVik.Dialogs.ViewModels;
using RentaVik.Resources;

namespace RentaVik.Dialogs.Views
{
	public partial class ImageDialog : Frame
    {

        /// <summary>
        /// The factory lambda runs once per cell the list creates, so every item gets its own new
        /// set of views and bindings; no view instance is shared between cells.
        /// </summary>
        DataTemplate LoadDataTemplate()
        {
            return new DataTemplate(() =>
            {
                var container = new ViewCell();

                // The shadow is turned on only when running on Android and stays off on every
                // other platform.
                var frame = new Frame
                {
                    IsClippedToBounds = true,
                    Padding = new Thickness(0),
                    BackgroundColor = Color.White,
                    CornerRadius = 5,
                    Margin = new Thickness(10),
                    HasShadow = Device.RuntimePlatform == Device.Android,
                };
                // Row 0 sizes to the header's content and row 1 takes whatever height is left.
                var grid = new Grid
                {
                    RowDefinitions =
                    {
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Star },
                    },
                };


                //標題 ----------------
                var menuStack = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    BackgroundColor = Color.FromRgb(255, 165, 000),
                    Padding = new Thickness(10, 5, 5, 5),
                    Spacing = 0,
                };
                Grid.SetRow(menuStack, 0);

                var menuLabel = new Label
                {
                    Text = "",
                    FontSize = 16,
                    TextColor = Color.White,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                };
                // The path is relative to the cell's BindingContext, the list item; the empty Text
                // only shows until the binding applies.
                menuLabel.SetBinding(Label.TextProperty, new Binding { Path = "MenuName" });
                menuStack.Children.Add(menuLabel);


                
                //取消 ----------------
                var cancelBtn = new Button
                {
                    Text = "\uf518",
                    FontFamily = "FontAwesome5Pro_Solid",
                    FontSize = 14,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    WidthRequest = 30,
                    HeightRequest = 30,
                    CornerRadius = 15,
                    Padding = new Thickness(0),
                };
                // Dynamic resources follow their keys, so the button's colors update if those
                // resource entries are replaced while it is on screen.
                cancelBtn.SetDynamicResource(Button.TextColorProperty, "WhiteDefault");
                cancelBtn.SetDynamicResource(Button.BackgroundColorProperty, "IxvotiaDrakBlue");
                // The cell's BindingContext is the item, not the dialog's view model, so the
                // source walks up the visual tree to the first ancestor whose BindingContext is an
                // ImageDialogViewModel and reads CancelLessonCmd from it.
                cancelBtn.SetBinding(
                    Button.CommandProperty,
                    new Binding
                    {
                        Source = new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(ImageDialogViewModel)),
                        Path = "CancelLessonCmd",
                    });
                // Path "." binds the whole item, so the command receives the lesson object this
                // card shows.
                cancelBtn.SetBinding(
                    Button.CommandParameterProperty,
                    new Binding
                    {
                        Path = ".",
                    });
                // EndAndExpand pushes the button to the right end of the header strip, after the
                // name label.
                menuStack.Children.Add(cancelBtn);
                grid.Children.Add(menuStack);




                //課程 ----------------
                var lessonGrid = new StackLayout
                {
                    Padding = new Thickness(10,0,10,5),
                };
                Grid.SetRow(lessonGrid, 1);


                //課程分組名稱
                var NameLabel = new Label
                {
                    Text = "",
                    FontSize = 12,
                    TextColor = Color.Black,
                };
                // The group name is inserted into the localized format string from AppResources;
                // the date and coach labels below follow the same pattern.
                NameLabel.SetBinding(Label.TextProperty, new Binding
                {
                    StringFormat = AppResources.FormatSaleGroup,
                    Path = "GroupName",
                });
                lessonGrid.Children.Add(NameLabel);


                //購買日
                var TimeLabel = new Label
                {
                    Text = "",
                    FontSize = 12,
                    TextColor = Color.Black,
                };
                TimeLabel.SetBinding(Label.TextProperty, new Binding
                {
                    StringFormat = AppResources.FormatSaleDate,
                    Path = "OrderTime",
                });
                lessonGrid.Children.Add(TimeLabel);


                //有效期限
                var DateLabel = new Label
                {
                    TextColor = Color.Black,
                    FontSize = 12,
                };
                // Both dates go through the converter first and the StringFormat is applied to its
                // single result. The `as` cast yields null if the resource exists but has a
                // different type.
                DateLabel.SetBinding(
                    Label.TextProperty,
                    new MultiBinding
                    {
                        Converter = Resources["multiDateConverter"] as IMultiValueConverter,
                        StringFormat = AppResources.FormatValidDate,
                        Bindings =
                            {
                                new Binding { Path = "StartDate" },
                                new Binding { Path = "EndDate" },
                            }
                    });
                lessonGrid.Children.Add(DateLabel);

                //教練
                var CoachLabel = new Label
                {
                    Text = "",
                    FontSize = 12,
                    TextColor = Color.Black,
                };
                CoachLabel.SetBinding(Label.TextProperty, new Binding
                {
                    StringFormat = AppResources.FormatCoach,
                    Path = "CoachName",
                });
                lessonGrid.Children.Add(CoachLabel);
                grid.Children.Add(lessonGrid);



                
                //次數 ---------------
                var TimesLabel = new Label
                {
                    Text = "",
                    FontSize = 20,
                    TextColor = Color.Black,
                    VerticalOptions = LayoutOptions.End,
                    HorizontalOptions = LayoutOptions.End,
                    Margin = new Thickness(0, 0, 5, 0),
                };
                // No row is set, so it starts at row 0. Spanning both rows with End alignment pins
                // the label to the card's bottom-right corner, overlapping the body instead of
                // adding a row.
                Grid.SetRowSpan(TimesLabel, 2);
                // Visibility depends on IsUsageLimitZero passed through the "booleanConverter"
                // resource.
                TimesLabel.SetBinding(
                    Label.IsVisibleProperty,
                    new Binding
                    {
                        Converter = Resources["booleanConverter"] as IValueConverter,
                        Path = "IsUsageLimitZero",
                    });
                // For example, ApprovalCount 3 and UsageLimit 10 display as "3 / 10".
                TimesLabel.SetBinding(
                    Label.TextProperty,
                    new MultiBinding
                    {
                        StringFormat = "{0} / {1}",
                        Bindings =
                        {
                            new Binding { Path = "ApprovalCount" },
                            new Binding { Path = "UsageLimit" },
                        }
                    });
                // Added after lessonGrid, so it is drawn above the detail lines where they
                // overlap.
                grid.Children.Add(TimesLabel);

                frame.Content = grid;




                // The ViewCell shows only what is assigned to View, so the framed card becomes the
                // whole cell.
                container.View = frame;
                return container;
            });
        }
        
    }
}
