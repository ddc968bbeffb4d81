using Prism.Navigation;
using Telerik.XamarinForms.Common.Model;
using RentaVik.Converters;
using RentaVik.Models.Schedule;
using RentaVik.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RentaVik.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DevicesSEPage : ContentPage
    {
        private DataTemplate CreateScheduleItemView()
        {
            // The factory runs once per realized item, so each row gets its own controls; sharing
            // views across rows would move a single view between parents.
            return new DataTemplate(() =>
            {
                var banner = new BoxView();
                banner.SetBinding(BoxView.ColorProperty, nameof(ScheduleItem.BannerColor));

                var icon = new Image();
                icon.SetBinding(Image.SourceProperty, nameof(ScheduleItem.IconUrl));

                var machine = new Label();
                machine.SetBinding(Label.TextProperty, nameof(ScheduleItem.Machine));

                // The binding uses the default mode of IsChecked, so a tap may write OnSchedule
                // back to the item.
                var onSchedule = new CheckBox();
                onSchedule.SetBinding(CheckBox.IsCheckedProperty, nameof(ScheduleItem.OnSchedule));

                var mets = new Label();
                mets.SetBinding(Label.TextProperty, nameof(ScheduleItem.METs));

                var targetSeconds = new Label();
                targetSeconds.SetBinding(Label.TextProperty, nameof(ScheduleItem.TargetSeconds));

                // Child order is the on-screen order, top to bottom; the rows shown by IsTemplate
                // go last so hiding them leaves no gaps among the shared rows.
                var layout = new StackLayout
                {
                    Children =
                    {
                        banner,
                        icon,
                        machine,
                        onSchedule,
                        mets,
                        targetSeconds,
                        CreateTemplateLabel(nameof(ScheduleItem.Value1T), false),
                        CreateTemplateLabel(nameof(ScheduleItem.Value1), false),
                        CreateTemplateLabel(nameof(ScheduleItem.Value2T), false),
                        CreateTemplateLabel(nameof(ScheduleItem.Value2), false),
                        CreateTemplateLabel(nameof(ScheduleItem.TemplateTitle)),
                        CreateTemplateLabel(nameof(ScheduleItem.TemplateName))
                    }
                };

                return layout;
            });
        }

        /// <summary>
        /// Builds a label that shows one property: a template label is visible only while the
        /// bound item's IsTemplate is true, a set-value label only while it is false.
        /// </summary>
        private static Label CreateTemplateLabel(string path, bool shownOnTemplate = true)
        {
            var label = new Label();
            label.SetBinding(Label.TextProperty, path);
            label.SetBinding(VisualElement.IsVisibleProperty, new Binding(nameof(ScheduleItem.IsTemplate), converter: shownOnTemplate ? null : new BooleanConverter()));
            return label;
        }
    }
}
