/*
 * Drives the signup screen: two commands validate the fields bound to SignupItem and call
 * IAppService, one to send a verification mail and one to register the account. Each path checks
 * its inputs in a fixed order, then connectivity, and stops at the first failure after showing a
 * toast or an alert. A network call runs only after every check passes, under a loading dialog. A
 * successful signup navigates to MainPage.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Windows.Input;
using Acr.UserDialogs;
using Newtonsoft.Json;
using Prism.Navigation;
using RentaVik.Models.Member;
using RentaVik.Resources;
using RentaVik.Services;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace RentaVik.ViewModels
{
    public class SignupPageViewModel : ViewModelBase
    {
        private INavigationService _navigationService;
        private IAppService _appService;

        /// <summary>
        /// Starts as a fresh instance, so bindings and both commands can read its properties before
        /// any value is assigned; SetProperty raises the change notification when the whole item is
        /// replaced.
        /// </summary>
        private SignupItem _signupItem = new SignupItem();

        public SignupItem SignupItem
        {
            get => _signupItem;
            set => SetProperty(ref _signupItem, value);
        }

        public ICommand SignupCommand { get; }

        public Prism.Commands.DelegateCommand SendVertifyCMD { get; }

        public SignupPageViewModel(INavigationService navigationService, IAppService appService) : base(navigationService)
        {
            _navigationService = navigationService;
            _appService = appService;

            // OnSignup is async void, so executing this command returns before the network work
            // finishes.
            SignupCommand = new Command(OnSignup);
            // Needs only the email; the checks run in order (empty, format, connectivity) before
            // any request, and each failure shows a toast and stops.
            SendVertifyCMD = new Prism.Commands.DelegateCommand(async () =>
            {
                string pattern = @"^(?(\"")(\"".+?(?<!\\)\""@)|(([0-9a-z]((\.(?!\.))|[-!#\$%&'\*\+/=\?\^`\{\}\|~\w])*)(?<=[0-9a-z])@))(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-z][-\w]*[0-9a-z]*\.)+[a-z0-9][\-a-z0-9]{0,22}[a-z0-9]))$";

                if (string.IsNullOrEmpty(SignupItem.Email))
                {
                    UserDialogs.Instance.Toast(AppResources.EmailInCompleteAlert);
                    return;
                }

                if (!System.Text.RegularExpressions.Regex.IsMatch(SignupItem.Email, pattern, System.Text.RegularExpressions.RegexOptions.IgnoreCase))
                {
                    UserDialogs.Instance.Toast(AppResources.WrongEFormatInfo);
                    return;
                }

                //偵測是否能連上網路
                if (Connectivity.NetworkAccess != NetworkAccess.Internet)
                {
                    UserDialogs.Instance.Toast(AppResources.NoInternetInfo);
                    return;
                }

                try
                {
                    // The using block disposes the loading dialog even when the await throws, so
                    // the dialog is gone before the catch shows its toast.
                    using (UserDialogs.Instance.Loading(AppResources.LoadingInfo, null, null, true))
                    {
                        var response = await _appService.PostVertifyMailAysnc(SignupItem.Email);
                        // Only the status code decides which toast is shown; the response body is
                        // not read on this path.
                        if (response.IsSuccessStatusCode)
                        {
                            UserDialogs.Instance.Toast(AppResources.SuccessSend);
                        }
                        else
                        {
                            UserDialogs.Instance.Toast(AppResources.FailSend);
                        }
                    }
                }
                catch (Exception)
                {
                    UserDialogs.Instance.Toast(AppResources.ExceptionRetryInfo);
                }
            });
        }

        /// <summary>
        /// 註冊功能
        /// </summary>
        public async void OnSignup()
        {
            try
            {
                string pattern = @"^(?(\"")(\"".+?(?<!\\)\""@)|(([0-9a-z]((\.(?!\.))|[-!#\$%&'\*\+/=\?\^`\{\}\|~\w])*)(?<=[0-9a-z])@))(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-z][-\w]*[0-9a-z]*\.)+[a-z0-9][\-a-z0-9]{0,22}[a-z0-9]))$";

                // All three fields must be non-empty before any format check runs.
                if (string.IsNullOrEmpty(SignupItem.Email) || string.IsNullOrEmpty(SignupItem.Password) || string.IsNullOrEmpty(SignupItem.ConfirmPassword))
                {
                    UserDialogs.Instance.Toast(AppResources.InfoInCompleteAlert);
                    return;
                }

                if (!System.Text.RegularExpressions.Regex.IsMatch(SignupItem.Email, pattern, System.Text.RegularExpressions.RegexOptions.IgnoreCase))
                {
                    UserDialogs.Instance.Toast(AppResources.WrongEFormatInfo);
                    return;
                }

                //8 碼以上, 不含空格
                if (SignupItem.Password.Length < 8 || SignupItem.Password.Count(char.IsLetter) < 2 || SignupItem.Password.Contains(" "))
                {
                    UserDialogs.Instance.Alert(AppResources.WrongPFormatInfo);
                    return;
                }

                // string.Equals is an ordinal comparison, so the two entries must match exactly,
                // including case.
                if (!SignupItem.Password.Equals(SignupItem.ConfirmPassword))
                {
                    UserDialogs.Instance.Toast(AppResources.WrongPVerificateInfo);
                    return;
                }

                //偵測是否能連上網路
                if (Connectivity.NetworkAccess != NetworkAccess.Internet)
                {
                    UserDialogs.Instance.Toast(AppResources.NoInternetInfo);
                    return;
                }

                // The email is compared ordinally with the value stored under this preference key;
                // because Email is non-empty at this point, the default value cannot match.
                if (SignupItem.Email.Equals(Preferences.Get("FakeDeleteAccount", "")))
                {
                    UserDialogs.Instance.Alert(AppResources.FakeDAInfo);
                    return;
                }

                using (UserDialogs.Instance.Loading(AppResources.LoadingInfo, null, null, true))
                {
                    HttpResponseMessage response = await _appService.PostSignupAysnc(SignupItem);

                    if (!response.IsSuccessStatusCode)
                    {
                        UserDialogs.Instance.Toast(AppResources.FailSignup);
                    }
                    else
                    {
                        var content = await response.Content.ReadAsStringAsync();

                        // This is a plain substring test on the raw body, so any occurrence of
                        // "error" sends the response to the else branch.
                        if (!content.Contains("error"))
                        {
                            UserDialogs.Instance.Toast(AppResources.SuccessSendEmailVerify, new TimeSpan(0, 0, 8));

                            await _navigationService.NavigateAsync("MainPage");
                        }
                        else
                        {
                            // The body must be a JSON object of string values with an "error" key;
                            // otherwise deserialization or the key lookup throws, and the catch
                            // below logs it without any toast.
                            string errorInfo = JsonConvert.DeserializeObject<System.Collections.Generic.Dictionary<string, string>>(content)["error"];
                            UserDialogs.Instance.Toast(errorInfo);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only written to the console, so the user sees no message for
                // them.
                Console.WriteLine(ex);
            }
        }
    }
}
