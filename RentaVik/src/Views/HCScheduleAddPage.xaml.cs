/*
 * Code-behind for a compiled XAML content page; its constructor only builds the controls declared
 * in markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using RentaVik.ViewModels;
using RentaVik.Resources;
using RentaVik.Models.Schedule;
using RentaVik.Converters;

namespace RentaVik.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HCScheduleAddPage : ContentPage
    {
        public HCScheduleAddPage()
        {
            // Named XAML elements stay unassigned until this call runs, so any later constructor
            // code must come after it.
            InitializeComponent();
        }
    }
}
