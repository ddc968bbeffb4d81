using System.Windows.Input;
using Xamarin.Forms;

namespace RentaVik.Converters
{
    /// <summary>
    /// The swipe content of a group day schedule card (BindingContext is a ScheduleItem): an edit and
    /// a delete button running the commands that HCSchedulePageViewModel.SetRemoveCommands hands on
    /// (the view model's EditSchedule and DeleteSchedule) on the item.
    /// </summary>
    public class ScheduleOpButton : ContentView
    {
        public static ICommand EditCommand { get; set; }
        public static ICommand DeleteCommand { get; set; }

        public ScheduleOpButton()
        {
            var layout = new StackLayout { Orientation = StackOrientation.Horizontal };
            layout.Children.Add(OpButton("\uf0ad", EditCommand, LayoutOptions.Start));
            layout.Children.Add(OpButton("\uf2ed", DeleteCommand, LayoutOptions.EndAndExpand));
            Content = layout;
        }

        static Button OpButton(string icon, ICommand command, LayoutOptions options)
        {
            var button = new Button { Text = icon, FontFamily = "FontAwesome5Pro_Solid", HorizontalOptions = options, Command = command };
            button.SetBinding(Button.CommandParameterProperty, new Binding("."));
            return button;
        }
    }
}
