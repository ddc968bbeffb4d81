using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Telerik.XamarinForms.Common;
using Telerik.XamarinForms.Input;
using RentaVik.Models;
using RentaVik.ViewModels;
using static Telerik.Data.Core.ChartData;
using Telerik.XamarinForms.DataVisualization;
using FFImageLoading.Forms;
using Acr.UserDialogs;
using Xamarin.Forms.Maps;
using RentaVik.Models.ExerciseLog;
using Lottie.Forms;
using LanteVio.Cores;
using Telerik.XamarinForms.DataGrid;

namespace RentaVik.Views
{
    public partial class ExerciseLogPage : ContentPage
    {
        /// <summary>
        /// variable declaration(s)
        /// </summary>
        ExerciseLogPageViewModel ViewModel;
    }
}
