using System;
using RentaVik.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RentaVik.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HCSchedulePage : ContentPage
    {
        public HCSchedulePage()
        {
            InitializeComponent();

            // Only build "40" gets the 21-unit top inset, and only when the page root is a Layout;
            // other roots are left unpadded.
            if(VersionTracking.CurrentBuild.Equals("40"))
            {
                if (this.Content is Layout layout)
                {
                    layout.Padding = new Thickness(0, 21, 0, 0);
                }
            }
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // The cast runs only when BindingContext is an HCSchedulePageViewModel; any other
            // context is skipped, and errors are written to debug output instead of thrown.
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
