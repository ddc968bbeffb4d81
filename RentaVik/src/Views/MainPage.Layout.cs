/*
 * Builds the main page's view tree in code: a side drawer whose main area holds a top bar and an
 * item list, and whose panel shows member details, shortcuts, exit and version. Controls bind to
 * view-model members by name, and sizes switch between phone and tablet values.
 */
using Prism.Behaviors;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using Telerik.XamarinForms.Primitives;
using RentaVik.Converters;
using RentaVik.DataService;
using RentaVik.Models;
using RentaVik.Resources;
using RentaVik.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RentaVik.Views {
  public partial class MainPage : ContentPage {
    /// <summary>
    /// The page's root content, assigned to Content at the end of InitializeComponent.
    /// </summary>
    RadSideDrawer drawer;
    StackLayout NaviBar;
    internal ListView list;

    private void InitializeComponent() {
      Resources = new ResourceDictionary();
      Resources.Add("booleanConverter", new BooleanConverter());
      ViewModelLocator.SetAutowireViewModel(this, true);
      NavigationPage.SetHasNavigationBar(this, false);

      drawer = new RadSideDrawer {
        DrawerTransitionType = SideDrawerTransitionType.Push,
        VerticalOptions = LayoutOptions.FillAndExpand,
        DrawerLength = ForIdiom(300d, 600d)
      };

      // Main content
      var mainContent = new StackLayout();
      mainContent.SetDynamicResource(VisualElement.BackgroundColorProperty, "WhiteDefault");

      NaviBar = new StackLayout {
        Orientation = StackOrientation.Horizontal,
        VerticalOptions = LayoutOptions.Start,
        Spacing = 0d,
        Padding = ForPlatform(new Thickness(6), new Thickness(6, 30, 6, 6))
      };
      NaviBar.SetDynamicResource(VisualElement.BackgroundColorProperty, "IxvotiaDrakBlue");

      var menuButton = new Button {
        Text = "\uF0C9",
        FontFamily = "FontAwesome5Pro_Solid",
        Margin = new Thickness(0, 0, 0, 0),
        FontSize = ForIdiom(20d, 40d),
        CornerRadius = ForIdiom(25, 50),
        WidthRequest = ForIdiom(50d, 100d)
      };
      menuButton.SetDynamicResource(Button.TextColorProperty, "WhiteDefault");
      menuButton.SetDynamicResource(VisualElement.BackgroundColorProperty, "IxvotiaDrakBlue");
      menuButton.Clicked += BtnMenu_Clicked;
      NaviBar.Children.Add(menuButton);

      var logoGrid = new Grid {
        ColumnDefinitions = (ColumnDefinitionCollection)new ColumnDefinitionCollectionTypeConverter().ConvertFromInvariantString("Auto,Auto")
      };
      var logoImage = new Image {
        HorizontalOptions = LayoutOptions.Start,
        Margin = new Thickness(0),
        HeightRequest = ForIdiom(40d, 80d)
      };
      logoImage.SetBinding(Image.SourceProperty, "LogoIcon");
      logoGrid.Children.Add(logoImage);
      var readMeButton = new Button {
        BackgroundColor = Color.Transparent,
        WidthRequest = ForIdiom(40d, 80d)
      };
      readMeButton.SetBinding(Button.CommandProperty, "ReadMeCmd");
      logoGrid.Children.Add(readMeButton);
      var logoLabel = new Label {
        TextColor = Color.White,
        FontSize = 16d,
        VerticalTextAlignment = TextAlignment.Center,
        HorizontalOptions = LayoutOptions.StartAndExpand,
        Margin = new Thickness(6, 0, 0, 0)
      };
      Grid.SetColumn(logoLabel, 1);
      logoLabel.SetBinding(Label.TextProperty, "LogoText");
      logoGrid.Children.Add(logoLabel);
      NaviBar.Children.Add(logoGrid);

      var qrLoginButton = new Button {
        Text = "\uF464",
        FontFamily = "FontAwesome5Pro_Solid",
        Margin = new Thickness(0, 0, 0, 0),
        HorizontalOptions = LayoutOptions.EndAndExpand,
        FontSize = ForIdiom(20d, 40d),
        CornerRadius = ForIdiom(25, 50),
        WidthRequest = ForIdiom(50d, 100d)
      };
      qrLoginButton.SetDynamicResource(Button.TextColorProperty, "WhiteDefault");
      qrLoginButton.SetDynamicResource(VisualElement.BackgroundColorProperty, "IxvotiaDrakBlue");
      qrLoginButton.SetBinding(Button.CommandProperty, "QRLoginCmd");
      qrLoginButton.SetBinding(VisualElement.IsEnabledProperty, "Available");
      qrLoginButton.SetBinding(VisualElement.IsVisibleProperty, "IsLogin");
      NaviBar.Children.Add(qrLoginButton);

      var reUploadButton = new Button {
        Text = "\uF0EE",
        FontFamily = "FontAwesome5Pro_Solid",
        Margin = new Thickness(0, 0, 0, 0),
        HorizontalOptions = LayoutOptions.End,
        FontSize = ForIdiom(20d, 40d),
        CornerRadius = ForIdiom(25, 50),
        WidthRequest = ForIdiom(50d, 100d)
      };
      reUploadButton.SetDynamicResource(Button.TextColorProperty, "WhiteDefault");
      reUploadButton.SetDynamicResource(VisualElement.BackgroundColorProperty, "IxvotiaDrakBlue");
      reUploadButton.SetBinding(Button.CommandProperty, "ReUploadExDataCmd");
      reUploadButton.SetBinding(VisualElement.IsEnabledProperty, "Available");
      reUploadButton.SetBinding(VisualElement.IsVisibleProperty, "NeedUpload");
      NaviBar.Children.Add(reUploadButton);
      mainContent.Children.Add(NaviBar);

      list = new ListView {
        HasUnevenRows = true,
        SelectionMode = ListViewSelectionMode.None,
        BackgroundColor = Color.Transparent,
        Margin = new Thickness(20, 0, 20, 10),
        VerticalScrollBarVisibility = ScrollBarVisibility.Never
      };
      list.SetBinding(ListView.ItemsSourceProperty, "MainPageItems");
      var mainItemTapped = new EventToCommandBehavior {
        EventName = "ItemTapped",
        EventArgsParameterPath = "Item"
      };
      mainItemTapped.SetBinding(EventToCommandBehavior.CommandProperty, "MPItemTappedCMD");
      list.Behaviors.Add(mainItemTapped);
      list.ItemTemplate = new DataTemplate(new MainItemTemplate { root = this }.LoadDataTemplate);
      mainContent.Children.Add(list);
      drawer.MainContent = mainContent;

      // Drawer content
      var drawerContent = new StackLayout {
        Padding = ForPlatform(new Thickness(10), new Thickness(10, 30, 10, 10))
      };
      var background = new LinearGradientBrush { EndPoint = new Point(1, 1) };
      var firstStop = new GradientStop { Offset = 0.1f };
      firstStop.SetDynamicResource(GradientStop.ColorProperty, "IxvotiaDrakBlue");
      background.GradientStops.Add(firstStop);
      background.GradientStops.Add(new GradientStop { Color = Color.FromHex("#213F71"), Offset = 1f });
      drawerContent.Background = background;

      var memberGrid = new Grid { ColumnSpacing = 0d };
      for (int i = 0; i < 5; i++) {
        memberGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
      }
      memberGrid.RowDefinitions.Add(new RowDefinition { Height = ForIdiom(new GridLength(100), new GridLength(200)) });

      var photoFrame = new Frame {
        HorizontalOptions = LayoutOptions.Center,
        VerticalOptions = LayoutOptions.Center,
        Padding = new Thickness(0),
        IsClippedToBounds = true,
        CornerRadius = ForIdiom(42f, 84f),
        WidthRequest = ForIdiom(84d, 168d),
        HeightRequest = ForIdiom(84d, 168d)
      };
      Grid.SetColumnSpan(photoFrame, 2);
      photoFrame.SetBinding(VisualElement.IsVisibleProperty, "IsLogin");
      var photoSource = new UriImageSource { CachingEnabled = false };
      photoSource.SetBinding(UriImageSource.UriProperty, "Member.ImageUrl");
      photoFrame.Content = new Image {
        HorizontalOptions = LayoutOptions.Center,
        VerticalOptions = LayoutOptions.Center,
        Aspect = Aspect.AspectFit,
        Source = photoSource,
        WidthRequest = ForIdiom(84d, 168d),
        HeightRequest = ForIdiom(84d, 168d)
      };
      memberGrid.Children.Add(photoFrame);

      var avatarButton = new Button {
        FontFamily = "FontAwesome5Pro_Solid",
        BackgroundColor = Color.Transparent,
        HorizontalOptions = LayoutOptions.FillAndExpand,
        FontSize = ForIdiom(84d, 168d)
      };
      Grid.SetColumnSpan(avatarButton, 2);
      avatarButton.SetBinding(Button.TextProperty, "AvatorIcon");
      avatarButton.SetBinding(Button.CommandProperty, "SignCmd");
      avatarButton.SetBinding(VisualElement.IsEnabledProperty, "Available");
      memberGrid.Children.Add(avatarButton);

      var nameLabel = new Label {
        VerticalOptions = LayoutOptions.CenterAndExpand,
        HorizontalOptions = LayoutOptions.StartAndExpand,
        FontSize = ForIdiom(24d, 48d)
      };
      Grid.SetColumn(nameLabel, 2);
      Grid.SetColumnSpan(nameLabel, 3);
      nameLabel.SetBinding(Label.TextProperty, "Member.Name");
      nameLabel.SetDynamicResource(Label.TextColorProperty, "WhiteDefault");
      memberGrid.Children.Add(nameLabel);

      var deleteAccountButton = new Button {
        Padding = new Thickness(4, 0, 4, 0),
        VerticalOptions = LayoutOptions.EndAndExpand,
        HorizontalOptions = LayoutOptions.EndAndExpand,
        BorderWidth = 1d,
        CornerRadius = 5,
        FontSize = ForIdiom(12d, 24d),
        HeightRequest = ForIdiom(30d, 80d),
        IsVisible = ForPlatform(false, true)
      };
      Grid.SetColumn(deleteAccountButton, 3);
      Grid.SetColumnSpan(deleteAccountButton, 2);
      deleteAccountButton.SetBinding(Button.TextProperty, "DABtn.DABtn_Name");
      deleteAccountButton.SetBinding(VisualElement.BackgroundColorProperty, "DABtn.DABtn_BGColor");
      deleteAccountButton.SetDynamicResource(Button.TextColorProperty, "WhiteDefault");
      deleteAccountButton.SetBinding(Button.BorderColorProperty, "DABtn.DABtn_BDColor");
      deleteAccountButton.SetBinding(Button.CommandProperty, "DeleteAccountCmd");
      memberGrid.Children.Add(deleteAccountButton);

      var reSelectFieldButton = new Button {
        Text = "\uF14D",
        FontFamily = "FontAwesome5Pro_Solid",
        BackgroundColor = (Color)Application.Current.Resources["IxvotiaDrakBlue"],
        Padding = new Thickness(0),
        VerticalOptions = LayoutOptions.StartAndExpand,
        HorizontalOptions = LayoutOptions.EndAndExpand,
        CornerRadius = 5,
        FontSize = ForIdiom(12d, 24d),
        HeightRequest = ForIdiom(30d, 60d),
        WidthRequest = ForIdiom(30d, 60d)
      };
      Grid.SetColumnSpan(reSelectFieldButton, 5);
      reSelectFieldButton.SetDynamicResource(Button.TextColorProperty, "WhiteDefault");
      reSelectFieldButton.SetBinding(Button.CommandProperty, "ReSelectFieldCmd");
      memberGrid.Children.Add(reSelectFieldButton);
      drawerContent.Children.Add(memberGrid);

      var memberLine = new BoxView {
        HorizontalOptions = LayoutOptions.FillAndExpand,
        HeightRequest = 2d,
        Margin = new Thickness(0, 0, 0, 5)
      };
      memberLine.SetBinding(BoxView.ColorProperty, "MemberColor");
      drawerContent.Children.Add(memberLine);

      var shortcutList = new ListView {
        HasUnevenRows = true,
        SelectionMode = ListViewSelectionMode.None,
        BackgroundColor = Color.Transparent
      };
      shortcutList.SetBinding(ListView.ItemsSourceProperty, "ShortcutItems");
      var shortcutTapped = new EventToCommandBehavior {
        EventName = "ItemTapped",
        EventArgsParameterPath = "Item"
      };
      shortcutTapped.SetBinding(EventToCommandBehavior.CommandProperty, "SCItemTappedCommand");
      shortcutList.Behaviors.Add(shortcutTapped);
      shortcutList.ItemTemplate = new ShortcutItemTemplate { root = this }.LoadDataTemplate();
      drawerContent.Children.Add(shortcutList);

      var exitButton = new Button {
        Text = AppResources.ExitApp,
        Margin = new Thickness(0, 0, 0, 0),
        BackgroundColor = Color.FromHex("#BB3937"),
        BorderColor = Color.Black,
        BorderWidth = 1d,
        VerticalOptions = LayoutOptions.EndAndExpand,
        FontSize = ForIdiom(16d, 32d)
      };
      exitButton.SetDynamicResource(Button.TextColorProperty, "WhiteDefault");
      exitButton.SetBinding(Button.CommandProperty, "ExitCmd");
      exitButton.SetBinding(VisualElement.IsEnabledProperty, "Available");
      drawerContent.Children.Add(exitButton);

      var versionLabel = new Label {
        TextColor = Color.FromHex("#4DFFFFFF"),
        VerticalOptions = LayoutOptions.EndAndExpand,
        HorizontalOptions = LayoutOptions.EndAndExpand,
        Margin = new Thickness(0, 0, 0, 0),
        FontSize = ForIdiom(12d, 24d)
      };
      versionLabel.SetBinding(Label.TextProperty, "VersionCode");
      drawerContent.Children.Add(versionLabel);
      drawer.DrawerContent = drawerContent;

      Content = drawer;
    }

    /// <summary>
    /// Every idiom other than Tablet, such as Desktop, gets the phone value.
    /// </summary>
    private static T ForIdiom<T>(T phone, T tablet) {
      return Device.Idiom == TargetIdiom.Tablet ? tablet : phone;
    }

    private static T ForPlatform<T>(T android, T iOS) {
      if (Device.RuntimePlatform == Device.Android) {
        return android;
      }
      if (Device.RuntimePlatform == Device.iOS) {
        return iOS;
      }
      // Other platforms get default(T), which is a zero Thickness or false for the values passed
      // here.
      return default(T);
    }
  }

}
