/*
 * Code-behind for a Xamarin.Forms page that lists schedule detail rows and passes back presses and
 * slider drag start and finish events to its ScheduleDetailPageViewModel. Each slider handler
 * reads the ScheduleDetailItem bound to that slider's row and calls the matching view model
 * method. If the page's binding context is some other type, the event is dropped.
 */
using System;
using RentaVik.Models.Schedule;
using RentaVik.ViewModels;
using Xamarin.Forms;

namespace RentaVik.Views
{
    public partial class ScheduleDetailPage : ContentPage
    {
        public ScheduleDetailPage()
        {
            InitializeComponent();
            // The list control exists only after InitializeComponent runs, so its row template
            // must be set after that call.
            list.ItemTemplate = new DataTemplate(CreateScheduleDetailCell);
        }
        protected override bool OnBackButtonPressed()
        {
            if (BindingContext is ScheduleDetailPageViewModel vm)
            {
                vm.NaviToPage("");
            }
            // Returning true consumes the press, so the page is not popped by default.
            return true;
        }
        private void SliderValue1_DragCompleted(object sender, EventArgs e)
        {
            // sdi is null when the row's binding context is not a ScheduleDetailItem, and it is
            // passed on as is.
            ScheduleDetailItem sdi = (sender as Slider).BindingContext as ScheduleDetailItem;
            if (BindingContext is ScheduleDetailPageViewModel vm)
            {
                vm.Value1DragCompletedEvents(sdi);
            }
        }
        private void SliderValue2_DragCompleted(object sender, EventArgs e)
        {
            ScheduleDetailItem sdi = (sender as Slider).BindingContext as ScheduleDetailItem;
            if (BindingContext is ScheduleDetailPageViewModel vm)
            {
                vm.Value2DragCompletedEvents(sdi);
            }
        }
        private void SliderValue1_DragStarted(object sender, EventArgs e)
        {
            ScheduleDetailItem sdi = (sender as Slider).BindingContext as ScheduleDetailItem;
            if (BindingContext is ScheduleDetailPageViewModel vm)
            {
                vm.Value1DragStartedEvents(sdi);
            }
        }
        private void SliderValue2_DragStarted(object sender, EventArgs e)
        {
            ScheduleDetailItem sdi = (sender as Slider).BindingContext as ScheduleDetailItem;
            if (BindingContext is ScheduleDetailPageViewModel vm)
            {
                vm.Value2DragStartedEvents(sdi);
            }
        }
    }
}
