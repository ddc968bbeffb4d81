/*
 * Gives the schedule page a private field that holds a reference to its view model.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using RentaVik.Models;
using RentaVik.Models.Schedule;
using RentaVik.ViewModels;
using Prism.Navigation;
using Telerik.XamarinForms.Primitives;
using Telerik.XamarinForms.DataControls.ListView;
using Telerik.XamarinForms.Input.Calendar;

namespace RentaVik.Views
{
    public partial class HCSchedulePage : ContentPage
    {
        /// <summary>
        /// Starts as null because the field has no initializer.
        /// </summary>
        HCSchedulePageViewModel _vm;
    }
}
