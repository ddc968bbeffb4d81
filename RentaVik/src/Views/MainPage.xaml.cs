/*
 * Sets up a page that keeps the screen awake, opens a drawer from a menu button and asks for
 * confirmation before exiting on Back. On phones and other non-tablet, non-TV devices, the list's
 * side margins change when the page's orientation changes.
 */
using System;
using System.Diagnostics;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace RentaVik.Views
{
    public partial class MainPage : ContentPage
    {
        double width, height;
        public MainPage()
        {
            InitializeComponent();

            DeviceDisplay.KeepScreenOn = true;
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // The cached size starts at zero, so the first real allocation always applies a
            // margin. Later calls with an unchanged size are skipped.
            if (this.width != width || this.height != height)
            {
                this.width = width;
                this.height = height;

                // Width greater than height counts as landscape; a square size is treated as
                // portrait.
                if (width > height)
                {
                    switch (Device.Idiom)
                    {
                        case TargetIdiom.Tablet:
                        case TargetIdiom.TV:
                            // Tablets and TVs keep whatever margin the list already has.
                            break;
                        default:
                            this.list.Margin = new Thickness(80, 0, 80, 10);
                            break;
                    }
                }
                else
                {
                    switch (Device.Idiom)
                    {
                        case TargetIdiom.Tablet:
                        case TargetIdiom.TV:
                            break;
                        default:
                            this.list.Margin = new Thickness(20, 0, 20, 10);
                            break;
                    }
                }
            }
        }

        protected override bool OnBackButtonPressed()
        {
            ExitApp();
            // Returning true suppresses the default back navigation, so only the dialog can end
            // the app.
            return true;
        }

        private void BtnMenu_Clicked(object sender, EventArgs e)
        {
            this.drawer.IsOpen = true;
        }

        void ExitApp()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (await Application.Current.MainPage.DisplayAlert(RentaVik.Resources.AppResources.ConfirmWindow, RentaVik.Resources.AppResources.ExitAppInfo, RentaVik.Resources.AppResources.Confirm, RentaVik.Resources.AppResources.Cancel))
                {
                    // Ends the process at once when Confirm is chosen; Cancel leaves the app
                    // running.
                    Process.GetCurrentProcess().Kill();
                }
            });
        }
    }
}
