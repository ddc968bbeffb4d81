/*
 * Handles a decoded QR code by stopping the scanner, refreshing the session token and sending the
 * text to one of three service calls, chosen by what the text contains. For two kinds of address,
 * a login code is cut out of the text before posting; any other text is posted unchanged. Each
 * outcome is reported with a toast, and the flow ends by navigating to the main page. The back
 * command also stops the scanner before navigating there.
 */
using Acr.UserDialogs;
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Navigation;
using System;
using RentaVik.Helpers;
using RentaVik.Models;
using RentaVik.Resources;
using RentaVik.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using ZXing;
using ZXing.QrCode;

namespace RentaVik.ViewModels
{
    public class QRScanPageViewModel : ViewModelBase
    {
        private INavigationService _navigationService;
        private IAppService _appService;

        /// <summary>
        /// Both flags start true, so the camera view analyses frames as soon as the page opens.
        /// </summary>
        private bool _isAnalyzing = true;
        public bool IsAnalyzing
        {
            get => _isAnalyzing;
            set => SetProperty(ref _isAnalyzing, value);
        }

        private bool iScanning = true;
        public bool IsScanning
        {
            get => iScanning;
            set => SetProperty(ref iScanning, value);
        }

        private Result _scanResult;
        public Result ScanResult
        {
            get => _scanResult;
            set => SetProperty(ref _scanResult, value);
        }

        public DelegateCommand ScanResultCommand { get; set; }
        public DelegateCommand BackCommand { get; set; }

        public QRScanPageViewModel(INavigationService navigationService,
            IAppService appService)
            : base(navigationService)
        {

            _navigationService = navigationService;
            _appService = appService;

            ScanResultCommand = new DelegateCommand(() =>
            {
                // ScanResult must already be set when this command runs, because its Text is read
                // directly.
                var resultTest = ScanResult.Text;
                // Together the three tests pass for any non-empty text, since empty text has no
                // space and splits into a single part.
                if (resultTest.Length != 0 || resultTest.Contains(" ") || resultTest.Split(' ').Length == 2)
                {
                    // Turning both flags off keeps further frames from being handled while this
                    // result is processed.
                    IsAnalyzing = false;
                    IsScanning = false;

                    // The work is queued on the UI thread, which shows the dialogs and navigates,
                    // and the command itself returns at once.
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        var refresh_ret = await CommonHelper.RefreshTokenAsync(_appService);
                        // Only a refresh result of 2 continues; otherwise the user is sent to
                        // MainPage and the scan is not posted.
                        if (refresh_ret != 2)
                        {
                            UserDialogs.Instance.Toast(AppResources.FailLoading);
                            await _navigationService.NavigateAsync("MainPage");
                            return;
                        }

                        if (resultTest.Contains("ixvotia"))
                        {
                            string pattern = "code=";
                            // Everything after "code=" is the code, so "...?code=AB12" gives
                            // "AB12". Without "code=", IndexOf returns -1, start becomes 4 and the
                            // text from its fifth character is sent.
                            int start = resultTest.IndexOf(pattern) + pattern.Length;
                            var qrcode = resultTest.Substring(start);

                            using (UserDialogs.Instance.Loading(AppResources.LoadingInfo, null, null, true))
                            {
                                var response = await _appService.PostQRLoginAsync(qrcode);
                                if (response.IsSuccessStatusCode)
                                    UserDialogs.Instance.Toast(AppResources.SuccessQRSignin);
                                else
                                    UserDialogs.Instance.Toast(AppResources.FailSignin);
                            }
                        }
                        else if (resultTest.Contains("jaltenex"))
                        {
                            // The code is the last path segment without its extension, so
                            // ".../x/AB12.png" gives "AB12".
                            int start = resultTest.LastIndexOf('/') + 1;
                            int end = resultTest.LastIndexOf('.');
                            var qrcode = resultTest.Substring(start, end - start);
                            using (UserDialogs.Instance.Loading(AppResources.LoadingInfo, null, null, true))
                            {
                                var response = await _appService.PostQRLoginAsync_CY(qrcode);
                                if (response.IsSuccessStatusCode)
                                {
                                    var responseData = await response.Content.ReadAsStringAsync();
                                    // A success status whose body contains "error" is still
                                    // treated as a failure: the body is parsed as Error_CY and its
                                    // message is shown.
                                    if (!responseData.Contains("error"))
                                    {
                                        UserDialogs.Instance.Toast(AppResources.SuccessQRSignin);
                                    }
                                    else
                                    {
                                        var error = JsonConvert.DeserializeObject<Error_CY>(responseData);

                                        UserDialogs.Instance.Toast(error.Error.Message);
                                    }

                                }
                                else
                                    UserDialogs.Instance.Toast(AppResources.FailSignin);
                            }
                        }
                        else
                        {
                            using (UserDialogs.Instance.Loading(AppResources.LoadingInfo, null, null, true))
                            {
                                // Any other scan text is posted unchanged.
                                var reponse = await _appService.PostLessonsScanAysnc(resultTest);
                                if (reponse.IsSuccessStatusCode)
                                    UserDialogs.Instance.Toast(AppResources.SuccessSend);
                                else
                                    UserDialogs.Instance.Toast(AppResources.FailLoading);
                            }
                        }


                        // The leading slash makes this an absolute Prism path that replaces the
                        // navigation stack. Every branch that passed the token check ends here.
                        await _navigationService.NavigateAsync("/MainPage");
                    });
                }
            });

            // Stops the scanner before leaving, so no result is handled during navigation.
            BackCommand = new DelegateCommand(async () =>
            {
                IsAnalyzing = false;
                IsScanning = false;
                await _navigationService.NavigateAsync("/MainPage");
            });
        }
    }
}
