/*
 * Page code-behind that replaces the hardware back button's default pop with a view-model request
 * to navigate to MainPage.
 */
using Microsoft.AppCenter.Crashes;
using Prism.Navigation;
using TcxTools;
using RentaVik.Models.Member;
using RentaVik.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RentaVik.Views
{
    public partial class AttendancePage : ContentPage
    {
        public AttendancePage()
        {
            InitializeComponent();
        }

        #region (override) 返回設定
        protected override bool OnBackButtonPressed()
        {
            if (this.BindingContext is AttendancePageViewModel vm) vm.NaviToPage("MainPage");

            // Returning true marks the press as handled, so no page pops; if BindingContext isn't
            // AttendancePageViewModel, back does nothing.
            return true;
        }
        #endregion
    }
}
