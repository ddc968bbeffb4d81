using Telerik.XamarinForms.DataControls;
using Xamarin.Forms;

namespace RentaVik.Converters
{
    /// <summary>
    /// The swipe content of a group day schedule card (BindingContext is a ScheduleItem): an edit and
    /// a delete button running the list's view-model commands EditSchedule and DeleteSchedule on the item.
    /// </summary>
    public class ScheduleOpButton : ContentView
    {
        public ScheduleOpButton()
        {
            var layout = new StackLayout { Orientation = StackOrientation.Horizontal };
            layout.Children.Add(OpButton("\uf0ad", "EditSchedule", LayoutOptions.Start));
            layout.Children.Add(OpButton("\uf2ed", "DeleteSchedule", LayoutOptions.EndAndExpand));
            Content = layout;
        }

        static Button OpButton(string icon, string command, LayoutOptions options)
        {
            var button = new Button { Text = icon, FontFamily = "FontAwesome5Pro_Solid", HorizontalOptions = options };
            button.SetBinding(Button.CommandProperty, new Binding("BindingContext." + command,
                source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(RadListView))));
            button.SetBinding(Button.CommandParameterProperty, new Binding("."));
            return button;
        }
    }
}
