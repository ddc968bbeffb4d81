using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using RentaVik.Models.Exercise;
using RentaVik.Models.SQLite;
using RentaVik.ModuleBLE.RD4EP;

namespace RentaVik.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExercisePage : ContentPage
    {
        #region Timmer
        /// <summary>
        /// Instance counter for slide changes; every new page instance starts it at zero.
        /// </summary>
        int SlideChangeCounting = 0;
        #endregion
    }
}
