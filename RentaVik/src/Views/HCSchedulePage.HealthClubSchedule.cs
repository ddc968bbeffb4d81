/*
 * Builds the health club schedule page in either eDemand or kiosk mode. The constructor records
 * the mode, loads the XAML and hides the navigation bar. It then picks a title by the current
 * language and creates a view model for the matching schedule type. Each time the page appears, it
 * has the view model refresh its day string from the schedule items and registers the mode's view
 * model type with the navigation service. A static factory builds the layout for one schedule
 * entry by binding each child view to a ScheduleItem property.
 */
using RentaVik.Converters;
using RentaVik.Models.Schedule;
using RentaVik.Services;
using RentaVik.ViewModels;
using RentaVik.Views.Modal;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using static RentaVik.Services.NavigationService;

namespace RentaVik.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HCSchedulePage : ContentPage
    {
        public HCSchedulePage(bool edemand)
        {
            // The flag is kept for OnAppearing, which reads it on every appearance to choose which
            // view model type to register.
            isEdemand = edemand;
            InitializeComponent();
            // Hides the bar that a NavigationPage would otherwise show above this page.
            NavigationPage.SetHasNavigationBar(this, false);

            // Any language other than English gets the Spanish title.
            Title = CurrentLang == LangEnum.English
                ? "Health Clubs, Gyms & Fitness Centers Schedule"
                : "Horario de Clubs de Salud, Gimnasios y Centros de Fitness";

            // The same flag picks the schedule type, so true gives ScheduleType.edemand and false
            // gives ScheduleType.kiosk.
            BindingContext = new HealthClubScheduleViewModel(edemand ? Services.NavigationService.ScheduleType.edemand : Services.NavigationService.ScheduleType.kiosk);
        }

        protected override void OnAppearing()
        {
            // The cast below assumes BindingContext still holds the HealthClubScheduleViewModel
            // set in the constructor, and it throws InvalidCastException if something else was
            // assigned.
            base.OnAppearing();

            ((HealthClubScheduleViewModel)BindingContext).UpdateDayStringFromScheduleItems();

            // This runs on every appearance, so coming back to this page from another one sets the
            // navigation service's type back to this page's mode.
            if (isEdemand)
            {
                NavigationService.SetViewModelType(ViewModelType.EdemandHCSchedulePageViewModel);
            }
            else
            {
                NavigationService.SetViewModelType(ViewModelType.KioskHCSchedulePageViewModel);
            }

        }

        // Item layout of one schedule entry
        private static DataTemplate CreateScheduleItemTemplate()
        {
            // DataTemplate takes a factory, so a fresh set of views is built for each displayed
            // item, with that item as their binding context.
            return new DataTemplate(() =>
            {
                var banner = new BoxView();
                banner.SetBinding(BoxView.ColorProperty, nameof(ScheduleItem.BannerColor));

                var icon = new Image();
                icon.SetBinding(Image.SourceProperty, nameof(ScheduleItem.IconUrl));

                var machineLabel = new Label();
                machineLabel.SetBinding(Label.TextProperty, nameof(ScheduleItem.Machine));

                var metsLabel = new Label();
                metsLabel.SetBinding(Label.TextProperty, nameof(ScheduleItem.METs));

                var targetSecondsLabel = new Label();
                targetSecondsLabel.SetBinding(Label.TextProperty, nameof(ScheduleItem.TargetSeconds));

                var value1TitleLabel = new Label();
                value1TitleLabel.SetBinding(Label.TextProperty, nameof(ScheduleItem.Value1T));
                // The four set-value labels are shown when IsTemplate is false; the two template
                // labels are shown when it is true.
                value1TitleLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding(nameof(ScheduleItem.IsTemplate), converter: new BooleanConverter()));

                // Each IsVisible binding gets its own BooleanConverter instance rather than
                // sharing one.
                var value1Label = new Label();
                value1Label.SetBinding(Label.TextProperty, nameof(ScheduleItem.Value1));
                value1Label.SetBinding(VisualElement.IsVisibleProperty, new Binding(nameof(ScheduleItem.IsTemplate), converter: new BooleanConverter()));

                var value2TitleLabel = new Label();
                value2TitleLabel.SetBinding(Label.TextProperty, nameof(ScheduleItem.Value2T));
                value2TitleLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding(nameof(ScheduleItem.IsTemplate), converter: new BooleanConverter()));

                var value2Label = new Label();
                value2Label.SetBinding(Label.TextProperty, nameof(ScheduleItem.Value2));
                value2Label.SetBinding(VisualElement.IsVisibleProperty, new Binding(nameof(ScheduleItem.IsTemplate), converter: new BooleanConverter()));

                var templateTitleLabel = new Label();
                templateTitleLabel.SetBinding(Label.TextProperty, nameof(ScheduleItem.TemplateTitle));
                // The template labels bind IsVisible straight to IsTemplate with no converter.
                templateTitleLabel.SetBinding(VisualElement.IsVisibleProperty, nameof(ScheduleItem.IsTemplate));

                var templateNameLabel = new Label();
                templateNameLabel.SetBinding(Label.TextProperty, nameof(ScheduleItem.TemplateName));
                templateNameLabel.SetBinding(VisualElement.IsVisibleProperty, nameof(ScheduleItem.IsTemplate));

                // The children stack vertically in the listed order, and labels hidden through
                // IsVisible take up no space in the layout.
                return new StackLayout
                {
                    Children =
                    {
                        banner,
                        icon,
                        machineLabel,
                        metsLabel,
                        targetSecondsLabel,
                        value1TitleLabel,
                        value1Label,
                        value2TitleLabel,
                        value2Label,
                        templateTitleLabel,
                        templateNameLabel
                    }
                };
            });
        }
    }
}
