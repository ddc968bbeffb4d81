/*
 * Sends the hardware back button to the view model's navigation and lets the user switch an
 * "AutoConnect" preference through a confirmation dialog. The button's glyph text holds the
 * current state, and text and preference change together only after the user confirms.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RentaVik.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DevicesPage : ContentPage
    {
        public DevicesPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Returning true marks the back press as handled, so the platform does not pop the page;
        /// if the binding context is not a DevicesPageViewModel, nothing happens.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            (BindingContext as ViewModels.DevicesPageViewModel)?.NaviToPage("MainPage");
            return true;
        }

        private async void BtnAutoConn_Clicked(object sender, EventArgs e)
        {
            // The glyph is the only state read here, and any other text counts as off.
            if (BtnAutoConn.Text.Equals("\uF0C1"))
            {
                if(await DisplayAlert(RentaVik.Resources.AppResources.ConfirmWindow, RentaVik.Resources.AppResources.AutoConnectMsgCancel, RentaVik.Resources.AppResources.Confirm, RentaVik.Resources.AppResources.Cancel))
                {
                    BtnAutoConn.Text = "\uF127";
                    Preferences.Set("AutoConnect", false);
                }
            }
            else
            {
                if(await DisplayAlert(RentaVik.Resources.AppResources.ConfirmWindow, RentaVik.Resources.AppResources.AutoConnectMsgActivate, RentaVik.Resources.AppResources.Confirm, RentaVik.Resources.AppResources.Cancel))
                {
                    BtnAutoConn.Text = "\uF0C1";
                    Preferences.Set("AutoConnect", true);
                }
            }
        }
    }
}
