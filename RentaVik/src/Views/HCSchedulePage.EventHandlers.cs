/*
 * Forwards Telerik calendar and list view events on this page to commands on the view model held
 * in BindingContext. Each handler casts BindingContext to HCSchedulePageViewModel, so it must be
 * set to that type before any event fires, or the handler throws.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Telerik.XamarinForms.Input.Calendar;
using RentaVik.ViewModels;
using RentaVik.Models.Schedule;

namespace RentaVik.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HCSchedulePage : ContentPage
    {
        public HCSchedulePage()
        {
            InitializeComponent();
        }

        private void Calendar_SelectionChanged(object sender, CalendarSelectionChangedEventArgs<object> e)
        {
            var vm = (HCSchedulePageViewModel)this.BindingContext;
            // The command receives the date as a string in the current culture's format; with no
            // selected date it receives DateTime.MinValue.
            vm.SelectedCommand.Execute(((Telerik.XamarinForms.Input.RadCalendar)sender).SelectedDate.GetValueOrDefault().ToString());
        }

        private void List_LoadOnDemand(object sender, EventArgs e)
        {
            var vm = (HCSchedulePageViewModel)this.BindingContext;
            vm.LoadOnDemandCommand.Execute(null);
        }

        private void List_ReorderEnded(object sender, Telerik.XamarinForms.DataControls.ListView.ReorderEndedEventArgs e)
        {
            var vm = (HCSchedulePageViewModel)this.BindingContext;
            // The raw event args go through unchanged, so the command gets the reorder details
            // itself.
            vm.ReorderEndedCommand.Execute(e);
        }


        private void List_RefreshRequested(object sender, Telerik.XamarinForms.DataControls.ListView.PullToRefreshRequestedEventArgs e)
        {
            var vm = (HCSchedulePageViewModel)this.BindingContext;
            // The command takes no parameter.
            vm.RefreshCommand.Execute(null);
        }
    }
}
