/*
 * Code-behind for an intro page that hands input to its IntroPageViewModel binding context: the
 * hardware back button navigates to "MainPage", and horizontal swipes step through pages.
 */
using System;
using Xamarin.Forms.Xaml;
using RentaVik.ViewModels;
using Xamarin.Forms;

namespace RentaVik.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class IntroPage : ContentPage
    {
        public IntroPage()
        {
            InitializeComponent();
        }

        protected override bool OnBackButtonPressed()
        {
            var vm = BindingContext as IntroPageViewModel;

            vm?.NaviToPage("MainPage");

            // Returning true consumes the back press, so the default pop never runs, even when no
            // view model is bound.
            return true;
        }

        void SwipeGestureRecognizer_Swiped(System.Object sender, Xamarin.Forms.SwipedEventArgs e)
        {
            var vm = BindingContext as IntroPageViewModel;

            if (null == vm) return;

            // Left swipe advances and right swipe goes back; up and down swipes are ignored.
            switch (e.Direction)
            {
                case SwipeDirection.Left:
                    vm.NextPage();

                    break;
                case SwipeDirection.Right:
                    vm.PreviousPage();

                    break;
            }
        }
    }
}
