using Prism.Navigation;
using Telerik.XamarinForms.Common.Model;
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

                // Child order is the on-screen order, top to bottom; the template-only rows go
                // last so hiding them leaves no gaps among the shared rows.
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
                        CreateTemplateLabel(nameof(ScheduleItem.Value1T)),
                        CreateTemplateLabel(nameof(ScheduleItem.Value1)),
                        CreateTemplateLabel(nameof(ScheduleItem.Value2T)),
                        CreateTemplateLabel(nameof(ScheduleItem.Value2)),
                        CreateTemplateLabel(nameof(ScheduleItem.TemplateTitle)),
                        CreateTemplateLabel(nameof(ScheduleItem.TemplateName))
                    }
                };

                return layout;
            });
        }

        /// <summary>
        /// Builds a label that shows one template property and is visible only while the bound
        /// item's IsTemplate is true, so non-template entries hide all six of these rows.
        /// </summary>
        private static Label CreateTemplateLabel(string path)
        {
            var label = new Label();
            label.SetBinding(Label.TextProperty, path);
            label.SetBinding(VisualElement.IsVisibleProperty, nameof(ScheduleItem.IsTemplate));
            return label;
        }
    }
}
