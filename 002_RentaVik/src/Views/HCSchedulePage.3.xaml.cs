using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using RentaVik.Models;
using RentaVik.Models.Schedule;
using RentaVik.Services.DataAccessServices.LocalDataAccessServices;
using RentaVik.ViewModels;
using RentaVik.Utility;
using Prism.Navigation;
using Telerik.XamarinForms.Primitives;
using Telerik.XamarinForms.DataControls.ListView;
using Telerik.XamarinForms.Input.Calendar;
using RentaVik.HealthConnect.Components;

namespace RentaVik.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HCSchedulePage : ContentPage
    {
        HCSchedulePageViewModel _vm;

        public HCSchedulePage()
        {
            InitializeComponent();

            // This must follow InitializeComponent, which creates the calendar field.
            calendar.ApplyVisualStyle(CalendarVisualStyle.CreateForMaterial());

            // The explicit cast throws if the binding context is another type, and leaves _vm null
            // if no context is set yet.
            _vm = (HCSchedulePageViewModel)this.BindingContext;
        }
    }
}
