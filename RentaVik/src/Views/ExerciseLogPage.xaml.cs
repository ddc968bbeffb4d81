/*
 * Code-behind for the exercise log page that forwards hardware back presses, list row appearances
 * and the switch button to the ExerciseLogPageViewModel set as BindingContext. The switch button
 * asks the user to pick between two views through an action sheet before the view model loads
 * data.
 */
using System;
using System.Collections.Generic;
using RentaVik.Resources;
using RentaVik.ViewModels;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RentaVik.Views
{
    [XamlFilePath("Views\\ExerciseLogPage.xaml")]
    public partial class ExerciseLogPage : ContentPage
    {
        public ExerciseLogPage()
        {
            InitializeComponent();
        }

        protected override bool OnBackButtonPressed()
        {
            var viewModel = BindingContext as ExerciseLogPageViewModel;
            if (viewModel != null)
            {
                viewModel.NaviToPage("MainPage");
            }
            // Returning true stops the default back navigation, even when BindingContext is not
            // the expected view model; leaving the page goes through NaviToPage instead.
            return true;
        }

        private void ListView_ItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            var viewModel = BindingContext as ExerciseLogPageViewModel;
            if (viewModel != null)
            {
                // The view model receives a one-based position, so the first row, at ItemIndex 0,
                // is reported as 1.
                viewModel.ListItemAppearedEvents(e.ItemIndex + 1);
            }
        }

        private async void BtnSwitch_Clicked(System.Object sender, System.EventArgs e)
        {
            var viewModel = BindingContext as ExerciseLogPageViewModel;
            List<string> pageList = new List<string>() { AppResources.GeneralExercise, AppResources.ExerciseTest };
            string result = await Application.Current.MainPage.DisplayActionSheet(AppResources.SelectWindow, null, AppResources.Cancel, pageList.ToArray());
            // Cancel or a dismissed sheet gives a result that is not in the list, so IndexOf
            // returns -1, no case matches and nothing is loaded.
            var pageIndex = pageList.IndexOf(result);
            switch (pageIndex)
            {
                case 0:
                    viewModel.GetExerciseLog(1);
                    break;
                case 1:
                    viewModel.GetExerciseTest();
                    break;
            }
        }
    }
}
