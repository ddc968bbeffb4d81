using Newtonsoft.Json;
using RentaVik.Core.IServices;
using RentaVik.Models;
using RentaVik.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace RentaVik.Views
{
    [Preserve(AllMembers = true)]
    [XamlCompilationAttribute (XamlCompilationOptions.Compile)]
    public partial class ExerciseMapPage : ContentPage
    {        
    }
}
