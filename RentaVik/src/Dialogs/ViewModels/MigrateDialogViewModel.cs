/*
 * Backs a dialog that links an existing account by posting the entered account name and password
 * through the app service, then storing the returned tokens and their expiry times. Commands bound
 * from the view drive it: LinkCmd runs MigrateAsync, and the others close the dialog or open a
 * sub-dialog. The shared Available flag is cleared while a request or sub-dialog is running and
 * set back when it ends. Raising RequestClose hands parameters such as needLogout back to whoever
 * opened this dialog.
 */
using Prism.Commands;
using Prism.Navigation;
using Prism.Services.Dialogs;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.RegularExpressions;
using RentaVik.Models.Member;
using RentaVik.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.Media;
using Acr.UserDialogs;
using RentaVik.Services;
using RentaVik.Helpers;
using RentaVik.Resources;

namespace RentaVik.Dialogs.ViewModels
{
    public class MigrateDialogViewModel : ViewModelBase, IDialogAware
    {
        private INavigationService _navigationService;
        IAppService _appService;
        Prism.Services.Dialogs.IDialogService _dialogService;

        #region properties
        private string _email = "";
        public string Email
        {
            get => _email;
            set => SetProperty(ref _email, value);
        }
        private string _password = "";
        public string Password
        {
            get => _password;
            set => SetProperty(ref _password, value);
        }
        #endregion

        #region commands
        public DelegateCommand LinkCmd { get; }
        public DelegateCommand CloseCmd { get; }
        public DelegateCommand AddEmailCmd { get; }
        public DelegateCommand FPCommand { get; }
        #endregion
        public MigrateDialogViewModel(INavigationService navigationService, IAppService appService, Prism.Services.Dialogs.IDialogService dialogService) : base(navigationService)
        {
            _navigationService = navigationService;
            _appService = appService;
            _dialogService = dialogService;
            LinkCmd = new DelegateCommand(() =>
            {
                MigrateAsync();
            });
            CloseCmd = new DelegateCommand(() =>
            {
                Available = false;
                RequestClose(new DialogParameters());
            });
            // Hides this dialog's controls while the sign-up dialog runs; if that dialog reports
            // needLogout, this one closes and passes the flag on so its own opener can act on it.
            AddEmailCmd = new DelegateCommand(() =>
            {
                Available = false;

                _dialogService.ShowDialog("ReSignupDialog", new DialogParameters(), result =>
                {
                    Available = true;
                    if (result.Parameters.GetValue<bool>("needLogout"))
                    {
                        RequestClose(new DialogParameters{ {"needLogout", true}});
                    }
                });
            });
            // Opens the password reset dialog; whatever it returns, this dialog only becomes
            // available again.
            FPCommand = new DelegateCommand(() =>
            {
                Available = false;
                _dialogService.ShowDialog("ResetPwDialog", new DialogParameters(), result =>
                {
                    Available = true;
                });
            });
        }

        /// <summary>
        /// Because this is async void, callers cannot await it or see its exceptions; every thrown
        /// failure ends in the catch, which logs it and restores Available.
        /// </summary>
        public async void MigrateAsync()
        {
            try
            {
                // Without internet access it returns before Available is cleared, so nothing needs
                // restoring.
                if (Connectivity.NetworkAccess != NetworkAccess.Internet)
                {
                    UserDialogs.Instance.Toast(Resources.AppResources.NoInternetInfo);
                    return;
                }
                Available = false;
                using (UserDialogs.Instance.Loading(AppResources.LoadingInfo))
                {
                    // The account sent to the server has spaces removed, while the format checks
                    // below test Email as entered.
                    LoginItem member = new LoginItem()
                    {
                        Account = Email.Replace(" ", ""),
                        Password = Password
                    };

                    string emailPattern = "^(?(\")(\".+?(?<!\\\\)\"@)|(([0-9a-z]((\\.(?!\\.))|[-!#\\$%&'\\*\\+/=\\?\\^`\\{\\}\\|~\\w])*)(?<=[0-9a-z])@))(?(\\[)(\\[(\\d{1,3}\\.){3}\\d{1,3}\\])|(([0-9a-z][-\\w]*[0-9a-z]*\\.)+[a-z0-9][\\-a-z0-9]{0,22}[a-z0-9]))$";
                    // Second accepted form: exactly one capital letter followed by nine digits,
                    // matched case-sensitively because no IgnoreCase option is passed for it.
                    string uidPattern = "^[A-Z]\\d{9}$";

                    // Input passes if it matches either pattern; a mismatch and an empty password
                    // both show the same format error toast.
                    if (Regex.IsMatch(Email, emailPattern, RegexOptions.IgnoreCase) || Regex.IsMatch(Email, uidPattern))
                    {
                        if (!Password.Equals(""))
                        {
                            // Saved before the request, so it stays stored even when the server
                            // rejects the link.
                            Preferences.Set("Email", Email);

                            HttpResponseMessage responseMessage = await _appService.PostMigrateAsync(member);

                            if (responseMessage.IsSuccessStatusCode)
                            {
                                var Token = JsonConvert.DeserializeObject<Token2>(await responseMessage.Content.ReadAsStringAsync());
                                // Ticks divided by 10,000,000 gives whole seconds; adding 2592000
                                // (30 days) here and 15768000 (182.5 days) below stores each
                                // expiry as an absolute second count rather than a duration.
                                Preferences.Set("RefreshExpireTime", DateTime.Now.Ticks / 10000000 + 2592000);
                                Preferences.Set("RenewExpireTime", DateTime.Now.Ticks / 10000000 + 15768000);
                                Preferences.Set("Token", Token.AccessToken);
                                Preferences.Set("RefreshToken", Token.RefreshToken);
                                Preferences.Set("RenewToken", Token.Renew);
                                await SecureStorage.SetAsync("Password", Password);

                                UserDialogs.Instance.Toast(Resources.AppResources.SuccessLinkjalteNex);
                                RequestClose(new DialogParameters());
                            }
                            else
                            {
                                // A missing error field gives null, so the toast shows empty
                                // parentheses; a body that is not JSON throws and is handled by
                                // the catch.
                                var error = JObject.Parse(await responseMessage.Content.ReadAsStringAsync())["error"]?.ToString();
                                UserDialogs.Instance.Toast(Resources.AppResources.FailSend + "(" + error + ")");
                            }
                        }
                        else
                        {
                            UserDialogs.Instance.Toast(Resources.AppResources.APFormatWrong);
                        }
                    }
                    else
                    {
                        UserDialogs.Instance.Toast(Resources.AppResources.APFormatWrong);
                    }
                }
                // Reached on every path that does not throw, after the loading indicator has been
                // disposed.
                Available = true;

            }
            catch (Exception Ex)
            {
                Console.WriteLine(Ex);
                Available = true;
            }
        }

        /// <summary>
        /// Only the type QRCode shows the usage alert; any other value, including null, does
        /// nothing.
        /// </summary>
        private async void InfoAlert(string type)
        {
            if (type == "QRCode")
            {
                await UserDialogs.Instance.AlertAsync(Resources.AppResources.QRScanUsageInfo);
            }
        }
        public event Action<IDialogParameters> RequestClose;

        /// <summary>
        /// Always true, so the dialog host may dismiss it without going through CloseCmd.
        /// </summary>
        public bool CanCloseDialog()
        {
            return true;
        }


        public void OnDialogClosed()
        {

        }

        /// <summary>
        /// The opener's type parameter picks the help alert; the async call is not awaited, so
        /// opening does not wait for the alert to be dismissed.
        /// </summary>
        public void OnDialogOpened(IDialogParameters parameters)
        {
            string type = parameters.GetValue<string>("type");
            InfoAlert(type);
        }
    }
}
