/*
 * Runs the account settings dialog, which can send an email verification code, change the account
 * email, or change the password. Each command follows the same order. It checks the inputs
 * locally, checks for internet access, and shows a loading overlay. It then refreshes the token
 * through CommonHelper and calls IAppService only if the refresh returns 2. The result is shown as
 * a toast. A successful email or password change closes the dialog with empty parameters. Sending
 * a code leaves the dialog open so the user can type the code in.
 */
using System;
using System.Text.RegularExpressions;
using Acr.UserDialogs;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services.Dialogs;
using RentaVik.Helpers;
using RentaVik.Models.Member;
using RentaVik.Resources;
using RentaVik.Services;
using RentaVik.ViewModels;
using Xamarin.Essentials;

namespace RentaVik.Dialogs.ViewModels
{
    public class AccountSeDialogViewModel : ViewModelBase, IDialogAware
    {
        private IAppService _appService;

        public event Action<IDialogParameters> RequestClose;

        /// <summary>
        /// Set once from the "isCPW" dialog parameter in OnDialogOpened. Nothing in this class
        /// reads it back, and all three commands stay usable whatever its value.
        /// </summary>
        private bool _isCPW = false;
        public bool IsCPW
        {
            get => _isCPW;
            set => SetProperty(ref _isCPW, value);
        }

        /// <summary>
        /// Email and VerifyCode are filled in from the view. SendVertifyCMD reads only Email, while
        /// ChangeEmailCMD sends the whole object to PutEmailChangeAysnc.
        /// </summary>
        private ChangeEmailModel _changeEmailModel = new ChangeEmailModel();
        public ChangeEmailModel ChangeEmailModel
        {
            get => _changeEmailModel;
            set => SetProperty(ref _changeEmailModel, value);
        }

        /// <summary>
        /// OldPassword, Password and ConfirmPassword must all be non-empty before ChangePasswordCMD
        /// goes any further.
        /// </summary>
        private ChangePasswordModel _changePasswordModel = new ChangePasswordModel();
        public ChangePasswordModel ChangePasswordModel
        {
            get => _changePasswordModel;
            set => SetProperty(ref _changePasswordModel, value);
        }

        public DelegateCommand CloseCommand { get; }
        public DelegateCommand SendVertifyCMD { get; }
        public DelegateCommand ChangeEmailCMD { get; }
        public DelegateCommand ChangePasswordCMD { get; }

        public AccountSeDialogViewModel(
            INavigationService navigationService
            ,IAppService appService
            ) : base(navigationService)
        {
            _appService = appService;
            // Closing sends an empty DialogParameters, the same as a successful change does, so
            // the caller cannot tell a cancel from a success by the parameters alone.
            CloseCommand = new DelegateCommand(async() => {
                IDialogParameters p = new DialogParameters();
                RequestClose(p);
            });

            SendVertifyCMD = new DelegateCommand(async () => {
                string emailpattern = @"^(?("")("".+?(?<!\\)""@)|(([0-9a-z]((\.(?!\.))|[-!#\$%&'\*\+/=\?\^`\{\}\|~\w])*)(?<=[0-9a-z])@))" + 
                                     @"(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-z][-\w]*[0-9a-z]*\.)+[a-z0-9][\-a-z0-9]{0,22}[a-z0-9]))$";

                if (string.IsNullOrEmpty(ChangeEmailModel.Email))
                {
                    UserDialogs.Instance.Toast(AppResources.EmailInCompleteAlert);
                    return;
                }
                if (!Regex.IsMatch(ChangeEmailModel.Email, emailpattern, RegexOptions.IgnoreCase))
                {
                    UserDialogs.Instance.Toast(AppResources.WrongEFormatInfo);
                    return;
                }
                if (Connectivity.NetworkAccess != NetworkAccess.Internet)
                {
                    UserDialogs.Instance.Toast(AppResources.NoInternetInfo);
                    return;
                }
                // Disposing the loading handle at the end of the using block hides the overlay on
                // every exit, including the early return after a failed token refresh.
                using (UserDialogs.Instance.Loading(AppResources.LoadingInfo, null, null, true))
                {
                    // Only a status of exactly 2 lets the request go ahead. Any other value shows
                    // FailSend without calling the service.
                    int status = await CommonHelper.RefreshTokenAsync(_appService);
                    if (status != 2)
                    {
                        UserDialogs.Instance.Toast(AppResources.FailSend);
                        return;
                    }
                    // On success the dialog stays open, because ChangeEmailCMD then needs the code
                    // the user receives.
                    var res = await _appService.PostVertifyMailAysnc(ChangeEmailModel.Email);
                    if (res.IsSuccessStatusCode)
                        UserDialogs.Instance.Toast(AppResources.SuccessSend);
                    else
                        UserDialogs.Instance.Toast(AppResources.FailSend);
                }
            });

            ChangeEmailCMD = new DelegateCommand(async () =>
            {
                string emailpattern = @"^(?("")("".+?(?<!\\)""@)|(([0-9a-z]((\.(?!\.))|[-!#\$%&'\*\+/=\?\^`\{\}\|~\w])*)(?<=[0-9a-z])@))" +@"(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-z][-\w]*[0-9a-z]*\.)+[a-z0-9][\-a-z0-9]{0,22}[a-z0-9]))$";

                // The format check on the email repeats the one in SendVertifyCMD, so an address
                // edited after the code was sent is still validated.
                if (string.IsNullOrEmpty(ChangeEmailModel.Email) || string.IsNullOrEmpty(ChangeEmailModel.VerifyCode))
                {
                    UserDialogs.Instance.Toast(AppResources.InfoInCompleteAlert);
                    return;
                }
                if (!Regex.IsMatch(ChangeEmailModel.Email, emailpattern, RegexOptions.IgnoreCase))
                {
                    UserDialogs.Instance.Toast(AppResources.WrongEFormatInfo);
                    return;
                }
                if (Connectivity.NetworkAccess != NetworkAccess.Internet)
                {
                    UserDialogs.Instance.Toast(AppResources.NoInternetInfo);
                    return;
                }
                using (UserDialogs.Instance.Loading(AppResources.LoadingInfo, null, null, true))
                {
                    int status = await CommonHelper.RefreshTokenAsync(_appService);
                    if (status != 2)
                    {
                        UserDialogs.Instance.Toast(AppResources.FailUpdate);
                        return;
                    }
                    // Only a success status closes the dialog. A failure keeps it open with the
                    // entered values in place.
                    var res = await _appService.PutEmailChangeAysnc(ChangeEmailModel);
                    if (res.IsSuccessStatusCode)
                    {
                        UserDialogs.Instance.Toast(AppResources.SuccessUpdate);
                        IDialogParameters p = new DialogParameters();
                        RequestClose(p);
                    }
                    else
                        UserDialogs.Instance.Toast(AppResources.FailUpdate);
                }
            });

            ChangePasswordCMD = new DelegateCommand(async () =>
            {
                // These are lookaheads at the start of the string. At least one lowercase a–z
                // letter, at least one digit, and eight or more characters are required.
                // "abcdefg1" passes, "abc12" is too short, and "ABCDEFG1" fails because no
                // IgnoreCase is given.
                string pwpattern = @"^(?=.*[a-z])(?=.*[0-9])(?=.{8,})";

                if (string.IsNullOrEmpty(ChangePasswordModel.OldPassword) || string.IsNullOrEmpty(ChangePasswordModel.Password) || string.IsNullOrEmpty(ChangePasswordModel.ConfirmPassword))
                {
                    UserDialogs.Instance.Toast(AppResources.InfoInCompleteAlert);
                    return;
                }
                // Only the new password is checked against the pattern. The old password only has
                // to be non-empty.
                if (!Regex.IsMatch(ChangePasswordModel.Password, pwpattern))
                {
                    UserDialogs.Instance.Toast(AppResources.WrongPFormatInfo);
                    return;
                }
                // String.Equals compares ordinally and case-sensitively, so "abcdefg1" and
                // "Abcdefg1" are treated as different and rejected here.
                if (!ChangePasswordModel.Password.Equals(ChangePasswordModel.ConfirmPassword))
                {
                    UserDialogs.Instance.Toast(AppResources.WrongPVerificateInfo);
                    return;
                }
                if (Connectivity.NetworkAccess != NetworkAccess.Internet)
                {
                    UserDialogs.Instance.Toast(AppResources.NoInternetInfo);
                    return;
                }
                using (UserDialogs.Instance.Loading(AppResources.LoadingInfo, null, null, true))
                {
                    int status = await CommonHelper.RefreshTokenAsync(_appService);
                    if (status != 2)
                    {
                        UserDialogs.Instance.Toast(AppResources.FailUpdate);
                        return;
                    }
                    var res = await _appService.PutPasswordChangeAysnc(ChangePasswordModel);
                    if (res.IsSuccessStatusCode)
                    {
                        UserDialogs.Instance.Toast(AppResources.SuccessUpdate);
                        IDialogParameters p = new DialogParameters();
                        RequestClose(p);
                    }
                    else
                        UserDialogs.Instance.Toast(AppResources.FailUpdate);
                }
            });
        }

        public bool CanCloseDialog()
        {
            return true;
        }

        public void OnDialogClosed()
        {
        }

        public void OnDialogOpened(IDialogParameters parameters)
        {
            // Read when the dialog opens, before the user can run any command.
            IsCPW = parameters.GetValue<bool>("isCPW");
        }
    }
}
