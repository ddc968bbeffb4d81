/*
 * Clears the page's busy flag whenever the page appears, after base appearing handling.
 */
using Xamarin.Forms;

namespace RentaVik.Views
{
    public partial class ExercisePage : ContentPage
    {
        protected override void OnAppearing()
        {
            base.OnAppearing();
            this.IsBusy = false;
        }
    }
}
