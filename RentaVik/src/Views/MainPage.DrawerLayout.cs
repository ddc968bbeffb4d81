/*
 * Builds the main page's visual tree in code as a side drawer. Its main pane holds a top bar and
 * an item list. Its drawer pane holds member details, account buttons, a shortcut list, an exit
 * button and a version label. Every control takes its content, commands, enabled state and
 * visibility from string-path bindings, so all of these values resolve against the page's binding
 * context, which the controls inherit once they sit under the returned drawer.
 */
using Telerik.XamarinForms.Primitives;
using Xamarin.CommunityToolkit.Behaviors;
using Xamarin.CommunityToolkit.Converters;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RentaVik.Views
{
    [XamlCompilation (XamlCompilationOptions.Compile)]
    public partial class MainPage : ContentPage
    {
        /// <summary>
        /// Returns the drawer as a root view and also stores the bar, the main list and the drawer
        /// in members of the page, so code elsewhere in the class can reach those three after
        /// building.
        /// </summary>
        private View BuildLayout()
        {
            var logo = new Image();
            // Binding paths are plain strings. A path the binding context lacks fails without an
            // exception and leaves the property at its default.
            logo.SetBinding(Image.SourceProperty, "LogoIcon");
            var logoTap = new TapGestureRecognizer();
            logoTap.SetBinding(TapGestureRecognizer.CommandProperty, "ReadMeCmd");
            logo.GestureRecognizers.Add(logoTap);

            var logoLabel = new Label();
            logoLabel.SetBinding(Label.TextProperty, "LogoText");

            var qrLoginButton = new Button();
            qrLoginButton.SetBinding(Button.CommandProperty, "QRLoginCmd");
            // Available enables this button together with the re-upload button, the avatar and the
            // exit button. IsLogin sets visibility here and also on the member area.
            qrLoginButton.SetBinding(VisualElement.IsEnabledProperty, "Available");
            qrLoginButton.SetBinding(VisualElement.IsVisibleProperty, "IsLogin");

            var reUploadButton = new Button();
            reUploadButton.SetBinding(Button.CommandProperty, "ReUploadExDataCmd");
            reUploadButton.SetBinding(VisualElement.IsEnabledProperty, "Available");
            reUploadButton.SetBinding(VisualElement.IsVisibleProperty, "NeedUpload");

            NaviBar = new StackLayout { Orientation = StackOrientation.Horizontal };
            NaviBar.Children.Add(logo);
            NaviBar.Children.Add(logoLabel);
            NaviBar.Children.Add(qrLoginButton);
            NaviBar.Children.Add(reUploadButton);

            list = new ListView();
            list.SetBinding(ListView.ItemsSourceProperty, "MainPageItems");
            // The converter turns the ItemTapped event arguments into the tapped item, so the
            // bound command receives that item as its parameter instead of the raw event
            // arguments.
            var listTapped = new EventToCommandBehavior
            {
                EventName = "ItemTapped",
                EventArgsConverter = new ItemTappedEventArgsConverter()
            };
            listTapped.SetBinding(EventToCommandBehavior.CommandProperty, "MPItemTappedCMD");
            list.Behaviors.Add(listTapped);

            var mainContent = new StackLayout();
            mainContent.Children.Add(NaviBar);
            mainContent.Children.Add(list);

            var memberArea = new StackLayout();
            // Only this stack and the image inside it hide with IsLogin. The avatar, the name and
            // the buttons added after it are siblings in the drawer pane, so they stay visible.
            memberArea.SetBinding(VisualElement.IsVisibleProperty, "IsLogin");

            var memberImage = new Image();
            // This is a nested path, so while Member is null the image gets no source.
            memberImage.SetBinding(Image.SourceProperty, "Member.ImageUrl");
            memberArea.Children.Add(memberImage);

            var avatar = new Image();
            avatar.SetBinding(Image.SourceProperty, "AvatorIcon");
            var avatarTap = new TapGestureRecognizer();
            avatarTap.SetBinding(TapGestureRecognizer.CommandProperty, "SignCmd");
            avatar.GestureRecognizers.Add(avatarTap);
            avatar.SetBinding(VisualElement.IsEnabledProperty, "Available");

            var memberName = new Label();
            memberName.SetBinding(Label.TextProperty, "Member.Name");

            var deleteAccountButton = new Button();
            deleteAccountButton.SetBinding(Button.TextProperty, "DABtn.DABtn_Name");
            deleteAccountButton.SetBinding(VisualElement.BackgroundColorProperty, "DABtn.DABtn_BGColor");
            deleteAccountButton.SetBinding(Button.BorderColorProperty, "DABtn.DABtn_BDColor");
            deleteAccountButton.SetBinding(Button.CommandProperty, "DeleteAccountCmd");

            var reSelectFieldButton = new Button();
            reSelectFieldButton.SetBinding(Button.CommandProperty, "ReSelectFieldCmd");

            // A box one unit tall serves as a divider line, and its colour follows MemberColor.
            var separator = new BoxView { HeightRequest = 1 };
            separator.SetBinding(BoxView.ColorProperty, "MemberColor");

            var shortcutList = new ListView();
            shortcutList.SetBinding(ListView.ItemsSourceProperty, "ShortcutItems");
            var shortcutTapped = new EventToCommandBehavior
            {
                EventName = "ItemTapped",
                EventArgsConverter = new ItemTappedEventArgsConverter()
            };
            shortcutTapped.SetBinding(EventToCommandBehavior.CommandProperty, "SCItemTappedCommand");
            shortcutList.Behaviors.Add(shortcutTapped);

            var exitButton = new Button();
            exitButton.SetBinding(Button.CommandProperty, "ExitCmd");
            exitButton.SetBinding(VisualElement.IsEnabledProperty, "Available");

            var versionLabel = new Label();
            versionLabel.SetBinding(Label.TextProperty, "VersionCode");

            // Children stack top to bottom in the order they are added, so this sequence is the
            // on-screen order of the drawer pane.
            var drawerContent = new StackLayout();
            drawerContent.Children.Add(memberArea);
            drawerContent.Children.Add(avatar);
            drawerContent.Children.Add(memberName);
            drawerContent.Children.Add(deleteAccountButton);
            drawerContent.Children.Add(reSelectFieldButton);
            drawerContent.Children.Add(separator);
            drawerContent.Children.Add(shortcutList);
            drawerContent.Children.Add(exitButton);
            drawerContent.Children.Add(versionLabel);

            // Both stacks go into a single RadSideDrawer, and that drawer is the view this method
            // returns.
            drawer = new RadSideDrawer
            {
                MainContent = mainContent,
                DrawerContent = drawerContent
            };
            return drawer;
        }
    }
}
