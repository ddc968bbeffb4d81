/*
 * When the binding context becomes an HCSchedulePageViewModel, passes that view model's own
 * EditSchedule and DeleteSchedule to its SetRemoveCommands.
 */
using System;
using RentaVik.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RentaVik.Views
{
    public partial class HCSchedulePage : ContentPage
    {
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // The null-conditional call also skips its arguments, so the direct casts run only
            // when the as-cast succeeds; exceptions go to debug output and are not rethrown.
            try
            {
                (BindingContext as HCSchedulePageViewModel)?.SetRemoveCommands(((HCSchedulePageViewModel)BindingContext).EditSchedule, ((HCSchedulePageViewModel)BindingContext).DeleteSchedule);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine(ex.Message);
            }
        }
    }
}
