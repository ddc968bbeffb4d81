/*
 * Xamarin.Forms page whose layout comes entirely from its XAML, compiled at build time.
 */
using Prism.Navigation;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using RentaVik.ViewModels;

namespace RentaVik.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FieldPage : ContentPage
    {
               
        public FieldPage()
        {
            // Builds the elements declared in the XAML; named elements stay null until this runs.
            InitializeComponent();

         }
    }
}
