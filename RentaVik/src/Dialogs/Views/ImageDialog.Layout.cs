/*
 * Builds the dialog's visual tree in code, with every control bound by path to the BindingContext.
 * The QR image frame and the lesson list share one grid cell and toggle on CachesVisible. The
 * employee and member button rows also share one cell, and both bind to QRModel.Employee, the
 * member row through booleanConverter.
 */
using Prism.Behaviors;
using RentaVik.Converters;
using RentaVik.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace RentaVik.Dialogs.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ImageDialog : Frame
    {
        private Image qrCode;

        public ImageDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Only the Tablet idiom gets the second value; for example, ByIdiom(250d, 500d) yields 500
        /// on a tablet and 250 everywhere else.
        /// </summary>
        private static T ByIdiom<T>(T phone, T tablet)
        {
            return Device.Idiom == TargetIdiom.Tablet ? tablet : phone;
        }

        private void InitializeComponent()
        {
            var resources = new ResourceDictionary();
            resources.Add("booleanConverter", new BooleanConverter());
            resources.Add("multiDateConverter", new MultiDateConverter());
            Resources = resources;
            var booleanConverter = (IValueConverter)resources["booleanConverter"];

            SetDynamicResource(BackgroundColorProperty, "WhiteDefault");
            BorderColor = Color.Black;
            CornerRadius = ByIdiom(10f, 20f);
            Padding = ByIdiom(new Thickness(20), new Thickness(40));

            qrCode = new Image
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HeightRequest = ByIdiom(250d, 500d),
                WidthRequest = ByIdiom(250d, 500d)
            };
            qrCode.SetBinding(Image.SourceProperty, "ImageSource");

            INameScope nameScope = new NameScope();
            NameScope.SetNameScope(this, nameScope);
            nameScope.RegisterName("qrCode", qrCode);
            if (qrCode.StyleId == null)
            {
                qrCode.StyleId = "qrCode";
            }

            var imageFrame = new Frame
            {
                Margin = new Thickness(0),
                HasShadow = false,
                CornerRadius = ByIdiom(10f, 20f),
                Padding = ByIdiom(new Thickness(5), new Thickness(10)),
                Content = qrCode
            };
            imageFrame.SetDynamicResource(BorderColorProperty, "IxvotiaDrakBlue");
            imageFrame.SetBinding(IsVisibleProperty, new Binding("CachesVisible", converter: booleanConverter));

            var lessonList = new ListView
            {
                HasUnevenRows = true,
                SelectionMode = ListViewSelectionMode.None,
                HeightRequest = 300d,
                WidthRequest = 250d
            };
            lessonList.SetBinding(ListView.ItemsSourceProperty, "LessonCaches");
            lessonList.SetDynamicResource(BackgroundColorProperty, "WhiteDefault");
            lessonList.SetBinding(IsVisibleProperty, "CachesVisible");
            var itemTapped = new EventToCommandBehavior
            {
                EventName = "ItemTapped",
                EventArgsParameterPath = "Item"
            };
            itemTapped.SetBinding(EventToCommandBehavior.CommandProperty, "ItemTappedCommand");
            lessonList.Behaviors.Add(itemTapped);
            lessonList.ItemTemplate = LoadDataTemplate();

            var imageGrid = new Grid();
            imageGrid.Children.Add(imageFrame);
            imageGrid.Children.Add(lessonList);

            var messageLabel = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                FontSize = ByIdiom(20d, 40d)
            };
            messageLabel.SetBinding(Label.TextProperty, "Message");
            messageLabel.SetDynamicResource(Label.TextColorProperty, "IxvotiaDrakBlue");

            var pointList = new ListView
            {
                HasUnevenRows = true,
                SelectionMode = ListViewSelectionMode.None,
                RowHeight = ByIdiom(90, 180),
                HeightRequest = ByIdiom(150d, 300d),
                WidthRequest = ByIdiom(200d, 400d)
            };
            pointList.SetBinding(ListView.ItemsSourceProperty, "QRModel.Points");
            pointList.SetDynamicResource(BackgroundColorProperty, "WhiteDefault");
            pointList.SetBinding(IsVisibleProperty, "PointVisible");
            pointList.ItemTemplate = new DataTemplate(CreatePointCell);

            var employeeGrid = new Grid();
            employeeGrid.SetBinding(IsVisibleProperty, "QRModel.Employee");

            var employeeCheckIn = CreateActionButton(AppResources.CheckIn, 0, "GetQRCodeCmd");
            employeeCheckIn.BackgroundColor = Color.DarkOrange;
            employeeGrid.Children.Add(employeeCheckIn);

            var clockIn = CreateActionButton(AppResources.ClockIn, 1, "PostQRCodeCmd");
            clockIn.SetDynamicResource(BackgroundColorProperty, "IxvotiaDrakBlue");
            clockIn.CommandParameter = "ONDUTY";
            employeeGrid.Children.Add(clockIn);

            var clockOut = CreateActionButton(AppResources.ClockOut, 2, "PostQRCodeCmd");
            clockOut.BackgroundColor = Color.FromHex("#4CBB17");
            clockOut.CommandParameter = "OFFDUTY";
            employeeGrid.Children.Add(clockOut);

            var employeeLesson = CreateActionButton(AppResources.Lesson, 3, "GetLessonsCacheCmd");
            employeeLesson.BackgroundColor = Color.FromHex("#9F4FA3");
            employeeGrid.Children.Add(employeeLesson);

            var memberGrid = new Grid();
            memberGrid.SetBinding(IsVisibleProperty, new Binding("QRModel.Employee", converter: booleanConverter));

            var memberCheckIn = CreateActionButton(AppResources.CheckIn, 0, "GetQRCodeCmd");
            memberCheckIn.BackgroundColor = Color.DarkOrange;
            memberGrid.Children.Add(memberCheckIn);

            var memberLesson = CreateActionButton(AppResources.Lesson, 1, "GetLessonsCacheCmd");
            memberLesson.BackgroundColor = Color.FromHex("#9F4FA3");
            memberGrid.Children.Add(memberLesson);

            var buttonGrid = new Grid();
            buttonGrid.Children.Add(employeeGrid);
            buttonGrid.Children.Add(memberGrid);

            var closeButton = CreateActionButton(AppResources.Close, 0, "CloseCommand");
            closeButton.BackgroundColor = Color.CornflowerBlue;
            closeButton.SetBinding(IsEnabledProperty, "Available");

            var stack = new StackLayout();
            stack.Children.Add(imageGrid);
            stack.Children.Add(messageLabel);
            stack.Children.Add(pointList);
            stack.Children.Add(buttonGrid);
            stack.Children.Add(closeButton);

            Content = stack;
        }

        private Button CreateActionButton(string text, int column, string commandPath)
        {
            var button = new Button
            {
                Text = text,
                FontSize = ByIdiom(14d, 28d),
                CornerRadius = ByIdiom(25, 50),
                BorderWidth = ByIdiom(1d, 2d),
                Margin = ByIdiom(new Thickness(0, 10, 0, 0), new Thickness(0, 20, 0, 0))
            };
            // The column matters only inside a Grid; the close button sits in a StackLayout, where
            // it is ignored.
            Grid.SetColumn(button, column);
            button.SetDynamicResource(Button.TextColorProperty, "WhiteDefault");
            button.SetDynamicResource(Button.BorderColorProperty, "BlackDefault");
            // Bound by path, so the BindingContext must expose a command under this name.
            button.SetBinding(Button.CommandProperty, commandPath);
            return button;
        }
    }
}
