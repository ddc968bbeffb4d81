using RentaVik.Resources;
using Xamarin.Forms;

namespace RentaVik.Converters
{
    /// <summary>
    /// One card of the group day schedule (HCSchedulePage's list; BindingContext is a ScheduleItem):
    /// machine, METs, time, and either the set values or the template's title and name.
    /// </summary>
    public class ScheduleElement : ContentView
    {
        public ScheduleElement()
        {
            var layout = new StackLayout();
            layout.Children.Add(BoundLabel("Machine", null));
            layout.Children.Add(BoundLabel("METs", null, AppResources.FormatMETs3));
            layout.Children.Add(BoundLabel("TargetSeconds", null, AppResources.FormatTargetTime, new MinuteConverter()));
            foreach (var path in new[] { "Value1T", "Value1", "Value2T", "Value2" })
            {
                layout.Children.Add(BoundLabel(path, new Binding("IsTemplate", converter: new BooleanConverter())));
            }
            layout.Children.Add(BoundLabel("TemplateTitle", new Binding("IsTemplate")));
            layout.Children.Add(BoundLabel("TemplateName", new Binding("IsTemplate")));
            Content = layout;
        }

        static Label BoundLabel(string path, Binding visible, string format = null, IValueConverter converter = null)
        {
            var label = new Label();
            label.SetBinding(Label.TextProperty, new Binding(path, converter: converter, stringFormat: format));
            if (visible != null)
            {
                label.SetBinding(IsVisibleProperty, visible);
            }
            return label;
        }
    }
}
