/*
 * Builds a schedule page's whole view tree in code: a header with back, delete-all and add
 * buttons, a weekly METs summary frame, a swipeable schedule list with an empty-state label, and a
 * footer with heart-rate and play controls, all bound to an autowired view model. The constructor
 * then hands the content, summary frame and list to CoPageParent.
 */
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Navigation.Xaml;
using Telerik.XamarinForms.DataControls;
using RentaVik.Converters;
using RentaVik.Interfaces.UI;
using RentaVik.Resources;
using Xamarin.Forms;

namespace RentaVik.Views
{
    public partial class DevicesSEPage : ContentPage
    {
       CoPageParent _KitParent = null;

        Frame infoFrame;
        RadListView list;

        public DevicesSEPage()
        {
            // This must run first, because infoFrame and list stay null until it assigns them.
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);


            if (_KitParent == null)
            {
                var initKit = new IGenericInitKit();
                initKit.Content = this.Content as ContentView;
                initKit.MainLayout = infoFrame;
                initKit.List = this.list;
               

                _KitParent = new CoPageParent(initKit);
                _KitParent.InitSubModules();
            }
        }

        void InitializeComponent()
        {
            Resources = new ResourceDictionary
            {
                { "minuteConverter", new MinuteConverter() },
                { "booleanConverter", new BooleanConverter() }
            };
            ViewModelLocator.SetAutowireViewModel(this, true);
            NavigationPage.SetHasNavigationBar(this, false);

            var root = new StackLayout();
            root.SetDynamicResource(VisualElement.BackgroundColorProperty, "WhiteDefault");

            // Header bar
            var header = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Start,
                Padding = OnPlatformValue(new Thickness(6, 30, 6, 6), new Thickness(6))
            };
            header.SetDynamicResource(VisualElement.BackgroundColorProperty, "IxvotiaDrakBlue");

            var backButton = new Button
            {
                Text = "\uF060",
                FontFamily = "FontAwesome5Pro_Solid",
                Margin = new Thickness(0, 0, 10, 0),
                FontSize = OnIdiomValue(20d, 40d),
                CornerRadius = OnIdiomValue(25, 50),
                HeightRequest = OnIdiomValue(50d, 100d),
                WidthRequest = OnIdiomValue(50d, 100d)
            };
            backButton.SetDynamicResource(Button.TextColorProperty, "WhiteDefault");
            backButton.SetDynamicResource(VisualElement.BackgroundColorProperty, "IxvotiaDrakBlue");
            backButton.SetBinding(Button.CommandProperty, new Binding("GoBackCommand"));
            header.Children.Add(backButton);

            var titleLabel = new Label
            {
                Text = AppResources.SchedulePage,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                FontSize = OnIdiomValue(20d, 40d)
            };
            titleLabel.SetDynamicResource(Label.TextColorProperty, "WhiteDefault");
            header.Children.Add(titleLabel);

            var deleteAllButton = new Button
            {
                Text = "\uF273",
                TextColor = Color.White,
                FontFamily = "FontAwesome5Pro_Solid",
                HorizontalOptions = LayoutOptions.EndAndExpand,
                FontSize = OnIdiomValue(20d, 40d),
                CornerRadius = OnIdiomValue(25, 50),
                HeightRequest = OnIdiomValue(50d, 100d),
                WidthRequest = OnIdiomValue(50d, 100d)
            };
            deleteAllButton.SetDynamicResource(VisualElement.BackgroundColorProperty, "IxvotiaDrakBlue");
            deleteAllButton.SetBinding(Button.CommandProperty, new Binding("DeleteAllScheduleCmd"));
            deleteAllButton.SetBinding(VisualElement.IsEnabledProperty,
                new Binding("NoSchedule", converter: (IValueConverter)Resources["booleanConverter"]));
            header.Children.Add(deleteAllButton);

            var addButton = new Button
            {
                Text = "\uF067",
                TextColor = Color.White,
                FontFamily = "FontAwesome5Pro_Solid",
                Margin = new Thickness(0, 0, 10, 0),
                Command = new NavigateToExtension { Name = "MachinesPage", SourcePage = this },
                HorizontalOptions = LayoutOptions.End,
                FontSize = OnIdiomValue(20d, 40d),
                CornerRadius = OnIdiomValue(25, 50),
                HeightRequest = OnIdiomValue(50d, 100d),
                WidthRequest = OnIdiomValue(50d, 100d)
            };
            addButton.SetDynamicResource(VisualElement.BackgroundColorProperty, "IxvotiaDrakBlue");
            addButton.SetBinding(VisualElement.IsEnabledProperty, new Binding("Available"));
            header.Children.Add(addButton);

            root.Children.Add(header);

            // Weekly summary
            var infoContainer = new StackLayout
            {
                Margin = OnIdiomValue(new Thickness(20, 5, 20, 0), new Thickness(40, 10, 40, 0))
            };

            infoFrame = new Frame
            {
                StyleId = "infoFrame",
                BorderColor = Color.Black,
                CornerRadius = OnIdiomValue(5f, 10f),
                Padding = OnIdiomValue(new Thickness(10, 5, 10, 10), new Thickness(20, 10, 20, 20)),
                HasShadow = OnPlatformValue(false, true)
            };

            var infoContent = new StackLayout { Orientation = StackOrientation.Vertical };

            var dateRow = new StackLayout { Orientation = StackOrientation.Horizontal };
            var dateLabel = new Label
            {
                TextColor = Color.Black,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                FontSize = OnIdiomValue(20d, 40d)
            };
            dateLabel.SetBinding(Label.TextProperty, new Binding("SelectedDate"));
            dateRow.Children.Add(dateLabel);
            infoContent.Children.Add(dateRow);

            var metsRow = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(10, 0, 10, 0)
            };

            var targetMetsLabel = new Label
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                FontSize = OnIdiomValue(12d, 24d)
            };
            targetMetsLabel.SetBinding(Label.TextProperty,
                new Binding("_MetsKit.WeekMets", stringFormat: AppResources.FormatTargetMETs));
            targetMetsLabel.SetDynamicResource(Label.TextColorProperty, "BlackDefault");
            metsRow.Children.Add(targetMetsLabel);

            var totalMetsLabel = new Label
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                FontSize = OnIdiomValue(12d, 24d)
            };
            totalMetsLabel.SetBinding(Label.TextProperty,
                new Binding("_MetsKit.TotalMets", stringFormat: AppResources.FormatTotalMETs));
            totalMetsLabel.SetDynamicResource(Label.TextColorProperty, "BlackDefault");
            metsRow.Children.Add(totalMetsLabel);

            var currentMetsLabel = new Label
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                FontSize = OnIdiomValue(12d, 24d)
            };
            currentMetsLabel.SetBinding(Label.TextProperty,
                new Binding("_MetsKit.CurrentMets", stringFormat: AppResources.FormatCurrentMETs));
            currentMetsLabel.SetDynamicResource(Label.TextColorProperty, "BlackDefault");
            metsRow.Children.Add(currentMetsLabel);

            infoContent.Children.Add(metsRow);
            infoFrame.Content = infoContent;
            infoContainer.Children.Add(infoFrame);
            root.Children.Add(infoContainer);

            // Schedule list
            var listGrid = new Grid { VerticalOptions = LayoutOptions.FillAndExpand };
            listGrid.SetDynamicResource(VisualElement.BackgroundColorProperty, "WhiteDefault");

            list = new RadListView
            {
                StyleId = "list",
                SelectionMode = Telerik.XamarinForms.DataControls.ListView.SelectionMode.None,
                IsItemSwipeEnabled = true,
                SwipeOffset = new Thickness(70, 0, 70, 0),
                SwipeThreshold = 10,
                Margin = OnIdiomValue(new Thickness(10, 0, 10, 0), new Thickness(20, 0, 20, 0)),
                ItemTemplate = CreateScheduleItemView(),
                ItemSwipeContentTemplate = CreateScheduleSwipeView()
            };
            list.SetBinding(RadListView.ItemsSourceProperty, new Binding("Schedules"));
            list.SetDynamicResource(VisualElement.BackgroundColorProperty, "WhiteDefault");
            listGrid.Children.Add(list);

            var noScheduleLabel = new Label
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                Text = AppResources.NoScheduleRemind,
                FontSize = OnIdiomValue(12d, 24d)
            };
            noScheduleLabel.SetDynamicResource(Label.TextColorProperty, "BlackDefault");
            noScheduleLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("NoSchedule"));
            listGrid.Children.Add(noScheduleLabel);

            root.Children.Add(listGrid);

            // Bottom bar
            var footer = new StackLayout
            {
                Margin = OnIdiomValue(new Thickness(14, 0, 0, 10), new Thickness(28, 0, 0, 20)),
                Padding = OnIdiomValue(new Thickness(6), new Thickness(12))
            };
            footer.SetDynamicResource(VisualElement.BackgroundColorProperty, "WhiteDefault");

            var footerRow = new StackLayout { Orientation = StackOrientation.Horizontal };

            var heartFrame = new Frame
            {
                HasShadow = OnPlatformValue(false, true),
                CornerRadius = OnIdiomValue(5f, 10f),
                Padding = OnIdiomValue(new Thickness(10, 5, 10, 5), new Thickness(20, 10, 20, 10))
            };
            heartFrame.SetDynamicResource(Frame.BorderColorProperty, "BlackDefault");
            heartFrame.SetDynamicResource(VisualElement.BackgroundColorProperty, "WhiteDefault");

            var heartRow = new StackLayout { Orientation = StackOrientation.Horizontal };

            var hrdButton = new Button
            {
                BackgroundColor = Color.FromRgba(208, 208, 208, 100),
                Text = "\uF21E",
                FontFamily = "FontAwesome5Pro_Solid",
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                CornerRadius = OnIdiomValue(25, 50),
                WidthRequest = OnIdiomValue(50d, 100d),
                HeightRequest = OnIdiomValue(50d, 100d),
                Margin = OnIdiomValue(new Thickness(0, 0, 4, 0), new Thickness(0, 0, 8, 0)),
                FontSize = OnIdiomValue(24d, 48d)
            };
            Grid.SetRow(hrdButton, 2);
            hrdButton.SetBinding(Button.TextColorProperty, new Binding("HRDColor"));
            hrdButton.SetBinding(Button.CommandProperty, new Binding("ShowHRDDialogCommand"));
            hrdButton.SetBinding(VisualElement.IsEnabledProperty, new Binding("Available"));
            heartRow.Children.Add(hrdButton);

            var heartInfo = new StackLayout { HeightRequest = OnIdiomValue(70d, 140d) };

            var heartRateRow = new StackLayout { Orientation = StackOrientation.Horizontal };
            var heartRateLabel = new Label
            {
                TextColor = Color.Red,
                FontSize = OnIdiomValue(24d, 48d)
            };
            heartRateLabel.SetBinding(Label.TextProperty, new Binding("HeartRate", stringFormat: "{0}"));
            heartRateRow.Children.Add(heartRateLabel);

            var heartRateUnitLabel = new Label
            {
                Text = "bpm",
                VerticalOptions = LayoutOptions.End,
                Margin = OnIdiomValue(new Thickness(0, 0, 0, 3), new Thickness(0, 0, 0, 6)),
                FontSize = OnIdiomValue(12d, 24d)
            };
            heartRateUnitLabel.SetDynamicResource(Label.TextColorProperty, "BlackDefault");
            heartRateRow.Children.Add(heartRateUnitLabel);
            heartInfo.Children.Add(heartRateRow);

            var restFrame = new Frame
            {
                CornerRadius = OnIdiomValue(5f, 10f),
                Padding = OnIdiomValue(new Thickness(4, 2, 0, 2), new Thickness(8, 4, 0, 4)),
                HasShadow = OnPlatformValue(false, true)
            };
            restFrame.SetDynamicResource(Frame.BorderColorProperty, "BlackDefault");
            restFrame.SetDynamicResource(VisualElement.BackgroundColorProperty, "WhiteDefault");

            var restGrid = new Grid();

            var restRow = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Margin = OnIdiomValue(new Thickness(0, 0, 4, 0), new Thickness(0, 0, 8, 0))
            };

            var restRateLabel = new Label
            {
                TextColor = Color.Red,
                VerticalOptions = LayoutOptions.Center,
                FontSize = OnIdiomValue(12d, 24d)
            };
            restRateLabel.SetBinding(Label.TextProperty, new Binding("HrRest"));
            restRow.Children.Add(restRateLabel);

            var restUnitLabel = new Label
            {
                Text = "bpm",
                VerticalOptions = LayoutOptions.Center,
                FontSize = OnIdiomValue(12d, 24d)
            };
            restUnitLabel.SetDynamicResource(Label.TextColorProperty, "BlackDefault");
            restRow.Children.Add(restUnitLabel);

            var restTitleLabel = new Label
            {
                Text = AppResources.HRRest,
                VerticalOptions = LayoutOptions.Center,
                FontSize = OnIdiomValue(12d, 24d)
            };
            restTitleLabel.SetDynamicResource(Label.TextColorProperty, "BlackDefault");
            restRow.Children.Add(restTitleLabel);

            restGrid.Children.Add(restRow);

            var restButton = new Button
            {
                BackgroundColor = Color.Transparent,
                HeightRequest = OnIdiomValue(20d, 20d)
            };
            restButton.SetBinding(Button.CommandProperty, new Binding("GoHrRestCmd"));
            restGrid.Children.Add(restButton);

            restFrame.Content = restGrid;
            heartInfo.Children.Add(restFrame);
            heartRow.Children.Add(heartInfo);
            heartFrame.Content = heartRow;
            footerRow.Children.Add(heartFrame);

            var playButton = new Button
            {
                Text = "\uF04B",
                FontFamily = "FontAwesome5Pro_Solid",
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.Center,
                CornerRadius = OnIdiomValue(30, 60),
                HeightRequest = OnIdiomValue(60d, 120d),
                WidthRequest = OnIdiomValue(60d, 120d),
                Margin = OnIdiomValue(new Thickness(0, 6, 0, 6), new Thickness(0, 6, 0, 6)),
                Padding = OnIdiomValue(new Thickness(6, 0, 0, 0), new Thickness(12, 0, 0, 0)),
                FontSize = OnIdiomValue(24d, 48d)
            };
            playButton.SetBinding(VisualElement.BackgroundColorProperty, new Binding("PlayColor"));
            playButton.SetDynamicResource(Button.TextColorProperty, "WhiteDefault");
            playButton.SetBinding(Button.CommandProperty, new Binding("GoExerciseCmd"));
            playButton.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsReady"));
            footerRow.Children.Add(playButton);

            footer.Children.Add(footerRow);
            root.Children.Add(footer);

            Content = new ContentView { Content = root };
        }

        static T OnIdiomValue<T>(T phone, T tablet)
        {
            // Every idiom other than tablet, such as desktop, gets the phone value.
            return Device.Idiom == TargetIdiom.Tablet ? tablet : phone;
        }

        static T OnPlatformValue<T>(T iOS, T android)
        {
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    return iOS;
                case Device.Android:
                    return android;
                default:
                    // On any other platform this returns zero or false, so padding becomes an
                    // empty Thickness and shadows are turned off.
                    return default(T);
            }
        }
    }
}
