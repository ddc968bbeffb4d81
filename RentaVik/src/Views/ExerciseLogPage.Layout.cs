/*
 * Builds the page in code: a header whose back button navigates to MainPage, above a grid that
 * overlays the Exerciselogs list with a label shown while NoLogs is true.
 */
using System.Windows.Input;
using Prism.Behaviors;
using Prism.Mvvm;
using Prism.Navigation.Xaml;
using RentaVik.Converters;
using RentaVik.Resources;
using RentaVik.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Xaml.Internals;

namespace RentaVik.Views
{
    public partial class ExerciseLogPage : ContentPage
    {
        Button BtnSwitch;
        ListView list;

        private void InitializeComponent()
        {
            var layout = new StackLayout();
            var header = new StackLayout();
            var content = new Grid();

            INameScope nameScope = NameScope.GetNameScope(this) ?? new NameScope();
            NameScope.SetNameScope(this, nameScope);

            Resources = new ResourceDictionary
            {
                { "dateConverter", new DateConverter() },
                { "minuteConverter", new MinuteConverter() },
                { "booleanConverter", new BooleanConverter() }
            };
            ViewModelLocator.SetAutowireViewModel(this, true);
            NavigationPage.SetHasNavigationBar(this, false);

            // Header bar
            header.SetDynamicResource(VisualElement.BackgroundColorProperty, "IxvotiaDrakBlue");
            header.Orientation = StackOrientation.Horizontal;
            header.VerticalOptions = LayoutOptions.Start;
            header.Padding = new OnPlatform<Thickness>
            {
                iOS = new Thickness(6, 30, 6, 6),
                Android = new Thickness(6)
            };

            var backButton = new Button
            {
                Text = "\uF060",
                FontFamily = "FontAwesome5Pro_Solid",
                Margin = new Thickness(0, 0, 10, 0)
            };
            backButton.SetDynamicResource(Button.TextColorProperty, "WhiteDefault");
            backButton.SetDynamicResource(VisualElement.BackgroundColorProperty, "IxvotiaDrakBlue");

            var serviceProvider = new XamlServiceProvider();
            serviceProvider.Add(typeof(IProvideValueTarget),
                new SimpleValueTargetProvider(new object[] { backButton, header, layout, this }, Button.CommandProperty, nameScope));
            var navigateToMainPage = new NavigateToExtension { Name = "MainPage" };
            backButton.Command = ((IMarkupExtension<ICommand>)navigateToMainPage).ProvideValue(serviceProvider);

            backButton.FontSize = new OnIdiom<double> { Default = 20, Tablet = 40 };
            backButton.CornerRadius = new OnIdiom<int> { Default = 25, Tablet = 50 };
            backButton.HeightRequest = new OnIdiom<double> { Default = 50, Tablet = 100 };
            backButton.WidthRequest = new OnIdiom<double> { Default = 50, Tablet = 100 };
            header.Children.Add(backButton);

            var titleLabel = new Label { Text = AppResources.ExerciseLogPage };
            titleLabel.SetDynamicResource(Label.TextColorProperty, "WhiteDefault");
            titleLabel.VerticalOptions = LayoutOptions.CenterAndExpand;
            titleLabel.FontSize = new OnIdiom<double> { Default = 20, Tablet = 40 };
            header.Children.Add(titleLabel);

            BtnSwitch = new Button
            {
                Text = "\uF56C",
                FontFamily = "FontAwesome5Pro_Solid",
                StyleId = "BtnSwitch"
            };
            nameScope.RegisterName("BtnSwitch", BtnSwitch);
            BtnSwitch.SetDynamicResource(Button.TextColorProperty, "WhiteDefault");
            BtnSwitch.SetDynamicResource(VisualElement.BackgroundColorProperty, "IxvotiaDrakBlue");
            BtnSwitch.Margin = new Thickness(0);
            BtnSwitch.HorizontalOptions = LayoutOptions.EndAndExpand;
            BtnSwitch.Clicked += BtnSwitch_Clicked;
            BtnSwitch.FontSize = new OnIdiom<double> { Default = 24, Tablet = 48 };
            BtnSwitch.CornerRadius = new OnIdiom<int> { Default = 25, Tablet = 50 };
            BtnSwitch.HeightRequest = new OnIdiom<double> { Default = 50, Tablet = 100 };
            BtnSwitch.WidthRequest = new OnIdiom<double> { Default = 50, Tablet = 100 };
            header.Children.Add(BtnSwitch);

            layout.Children.Add(header);

            // Log list
            content.SetDynamicResource(VisualElement.BackgroundColorProperty, "WhiteDefault");
            content.VerticalOptions = LayoutOptions.FillAndExpand;

            list = new ListView { StyleId = "list" };
            nameScope.RegisterName("list", list);
            list.SetBinding(ItemsView<Cell>.ItemsSourceProperty, "Exerciselogs");
            list.HasUnevenRows = true;
            list.ItemAppearing += ListView_ItemAppearing;

            var itemTappedBehavior = new EventToCommandBehavior { EventName = "ItemTapped" };
            itemTappedBehavior.SetBinding(EventToCommandBehavior.CommandProperty, "ItemTappedCommand");
            itemTappedBehavior.EventArgsParameterPath = "Item";
            list.Behaviors.Add(itemTappedBehavior);

            var itemTemplate = new DataTemplate();
            ((IDataTemplate)itemTemplate).LoadTemplate = CreateLogItemCell;
            list.ItemTemplate = itemTemplate;
            content.Children.Add(list);

            var noLogsLabel = new Label
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                Text = AppResources.NoLogsRemind
            };
            noLogsLabel.SetDynamicResource(Label.TextColorProperty, "BlackDefault");
            noLogsLabel.SetBinding(VisualElement.IsVisibleProperty, "NoLogs");
            noLogsLabel.FontSize = new OnIdiom<double> { Default = 12, Tablet = 24 };
            content.Children.Add(noLogsLabel);

            layout.Children.Add(content);
            Content = layout;
        }
    }
}
