/*
 * Constructs the personal exercise mode page, building its compiled XAML view and hiding the
 * navigation bar and its back button.
 */
using System.Timers;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Prism;

using RentaVik.Models;
using RentaVik.Models.Exercise;
using RentaVik.ViewModels;

using Telerik.XamarinForms.DataVisualization.Gauges;

namespace RentaVik.Views
{
    /// <summary>
    /// 개인운동모드.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExercisePage : ContentPage
    {
        public ExercisePage()
        {
            // Builds the XAML-defined elements; named controls are not usable before this call
            // returns.
            InitializeComponent();

            NavigationPage.SetHasBackButton(this, false);
            NavigationPage.SetHasNavigationBar(this, false);
        }


        #region Methods

        #endregion
    }
}
