/*
 * Builds, in code, the card-style ViewCell shown for each purchase on this page and resolves the
 * value converters it needs. CreatePurchaseCell stacks an orange header (name plus icon), a column
 * of detail labels and a state badge in a two-row grid inside a rounded white frame. Each label
 * binds by path to whatever object becomes the cell's BindingContext. Converters are fetched
 * through FindStaticResource, which checks the page's resources before the application's.
 */
namespace RentaVik.Views
{
    using RentaVik.Resources;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    public partial class PurchasePage : ContentPage
    {
        /// <summary>
        /// Creates a new cell and control tree on every call and only sets up bindings, so the same
        /// method can back any number of rows; nothing here reads data directly.
        /// </summary>
        private ViewCell CreatePurchaseCell()
        {
            var menuNameLabel = new Label
            {
                TextColor = Color.White,
                FontSize = 20,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            menuNameLabel.SetBinding(Label.TextProperty, new Binding("MenuName"));

            var iconLabel = new Label
            {
                FontFamily = "FontAwesome5Pro_Solid",
                TextColor = Color.White,
                FontSize = 20,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.EndAndExpand
            };
            iconLabel.SetBinding(Label.TextProperty, new Binding("Icon"));

            var header = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                BackgroundColor = Color.Orange,
                Spacing = 0,
                Padding = new Thickness(10, 5, 10, 5)
            };
            Grid.SetRow(header, 0);
            header.Children.Add(menuNameLabel);
            header.Children.Add(iconLabel);

            var groupLabel = new Label { TextColor = Color.Black, FontSize = 16 };
            // The AppResources format strings wrap each bound value, so a null GroupName still
            // yields the format text around an empty value.
            groupLabel.SetBinding(Label.TextProperty, new Binding("GroupName", stringFormat: AppResources.FormatSaleGroup));

            var orderTimeLabel = new Label { TextColor = Color.Black, FontSize = 16 };
            orderTimeLabel.SetBinding(Label.TextProperty, new Binding("OrderTime", stringFormat: AppResources.FormatSaleDate));

            var validDatesLabel = new Label { TextColor = Color.Black, FontSize = 16 };
            validDatesLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsValidDatesVisible"));
            // Both StartDate and EndDate go to the "multiDateConverter" resource, whose single
            // result is placed into FormatValidDate; the cast throws if that resource is not an
            // IMultiValueConverter.
            validDatesLabel.SetBinding(Label.TextProperty, new MultiBinding
            {
                Converter = (IMultiValueConverter)FindStaticResource("multiDateConverter"),
                StringFormat = AppResources.FormatValidDate,
                Bindings =
                {
                    new Binding("StartDate"),
                    new Binding("EndDate")
                }
            });

            var weeksLabel = new Label { TextColor = Color.Black, FontSize = 16 };
            // Weeks passes through "weekConverter" before FormatCourseWeekDate is applied;
            // visibility is bound separately to IsWeeksVisible.
            weeksLabel.SetBinding(Label.TextProperty, new Binding(
                "Weeks",
                converter: (IValueConverter)FindStaticResource("weekConverter"),
                stringFormat: AppResources.FormatCourseWeekDate));
            weeksLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsWeeksVisible"));

            var referrerLabel = new Label { TextColor = Color.Black, FontSize = 16 };
            referrerLabel.SetBinding(Label.TextProperty, new Binding("ReferrerName", stringFormat: AppResources.FormatReference));

            var coachLabel = new Label { TextColor = Color.Black, FontSize = 16 };
            coachLabel.SetBinding(Label.TextProperty, new Binding("CoachName", stringFormat: AppResources.FormatCoach));
            coachLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsCoachVisible"));

            var usageLabel = new Label { TextColor = Color.Black, FontSize = 16 };
            // Visibility is not IsUsageLimitZero itself but that value run through the
            // "booleanConverter" resource.
            usageLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding(
                "IsUsageLimitZero",
                converter: (IValueConverter)FindStaticResource("booleanConverter")));
            // No converter here, so the two counts are inserted as {0} and {1}; for example
            // ApprovalCount 3 and UsageLimit 10 give 3 / 10 after the label prefix.
            usageLabel.SetBinding(Label.TextProperty, new MultiBinding
            {
                StringFormat = "使用次數：{0} / {1}",
                Bindings =
                {
                    new Binding("ApprovalCount"),
                    new Binding("UsageLimit")
                }
            });

            var details = new StackLayout
            {
                Padding = new Thickness(10, 0, 10, 5)
            };
            Grid.SetRow(details, 1);
            details.Children.Add(groupLabel);
            details.Children.Add(orderTimeLabel);
            details.Children.Add(validDatesLabel);
            details.Children.Add(weeksLabel);
            details.Children.Add(referrerLabel);
            details.Children.Add(coachLabel);
            details.Children.Add(usageLabel);

            var stateLabel = new Label { FontSize = 24 };
            stateLabel.SetBinding(Label.TextProperty, new Binding("StateText"));
            stateLabel.SetBinding(Label.TextColorProperty, new Binding("StateColor"));

            // End alignment on both axes places the badge in the card's bottom-right corner, and
            // the right and bottom margins keep it 10 units from the edges.
            var stateFrame = new Frame
            {
                VerticalOptions = LayoutOptions.End,
                HorizontalOptions = LayoutOptions.End,
                HasShadow = false,
                Padding = new Thickness(8, 6, 8, 6),
                Margin = new Thickness(0, 0, 10, 10),
                Content = stateLabel
            };
            // Spanning both rows lets the badge sit over the details area without taking space in
            // it.
            Grid.SetRowSpan(stateFrame, 2);
            stateFrame.SetBinding(Frame.BorderColorProperty, new Binding("StateColor"));
            stateFrame.SetBinding(VisualElement.IsVisibleProperty, new Binding("StateVisible"));

            // The Auto row sizes to the header's content, and the Star row gives all remaining
            // height to the details.
            var grid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Star }
                }
            };
            grid.Children.Add(header);
            grid.Children.Add(details);
            // Added last, so the state badge is drawn above the header and details where they
            // overlap.
            grid.Children.Add(stateFrame);

            // Clipping with zero padding lets the orange header fill the card edge to edge while
            // CornerRadius rounds its top corners; the shadow is turned on only when running on
            // Android.
            var card = new Frame
            {
                IsClippedToBounds = true,
                Padding = new Thickness(0),
                BackgroundColor = Color.White,
                CornerRadius = 5,
                Margin = new Thickness(10),
                HasShadow = Device.RuntimePlatform == Device.Android,
                Content = grid
            };

            return new ViewCell { View = card };
        }

        /// <summary>
        /// Resolves a resource key: a match in the page's own dictionary wins over one with the
        /// same key at application level.
        /// </summary>
        private object FindStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value;
            }

            // Falls back to the application dictionary's indexer, which throws if the key is
            // missing there as well rather than returning null.
            return Application.Current.Resources[key];
        }
    }
}
