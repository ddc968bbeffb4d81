/*
 * Builds the schedule detail page from XAML, then binds its list's items to the binding context's
 * ScheduleDetailList.
 */
using RentaVik.Commons;
using RentaVik.ViewModels;
using RentaVik.Views.ContentViews;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Prism;

namespace RentaVik.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [XamlFilePath("Views\\ScheduleDetailPage.xaml")]
    public partial class ScheduleDetailPage : ContentPage
    {
        public ScheduleDetailPage()
        {
            InitializeComponent();
            // Must run after InitializeComponent, which creates the list control.
            ApplyListBindings();
        }

        private void ApplyListBindings()
        {
            if (list == null)
            {
                return;
            }

            // The path resolves against whatever BindingContext the page later receives.
            list.SetBinding(ListView.ItemsSourceProperty, nameof(ScheduleDetailPageViewModel.ScheduleDetailList));
        }
    }
}
