using FFImageLoading;
using Laerdal.Dfu;
using RentaVik.Logics.Properties;
using RentaVik.NetStandard;
using RentaVik.NetStandard.Modules;
using RentaVik.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RentaVik.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExerciseLogDetailPage : ContentPage
    {
    }
}
