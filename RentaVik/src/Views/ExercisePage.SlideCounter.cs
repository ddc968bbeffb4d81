/*
 * Adds a private integer counter field, starting at zero, to the partial exercise page class.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using RentaVik.Models.Exercise;

namespace RentaVik.Views
{
    public partial class ExercisePage : ContentPage
    {
        #region Timmer
        int SlideChangeCounting = 0;
        #endregion
    }
}
