/*
 * Requests a password reset for the email entered as Account. ResetPasswordAsync checks local
 * input first, then connectivity, then calls ResetPasswordAsync_CY while a loading indicator is
 * shown. A body without "error" toasts success for 8 seconds and closes with empty parameters.
 * Otherwise the Error_CY message is shown. CloseCommand closes with the same empty parameters, so
 * the caller cannot tell the two apart by parameters.
 */
using System;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services.Dialogs;
using RentaVik.Models.Member;
using RentaVik.Resources;
using RentaVik.Services;
using RentaVik.ViewModels;
using System.Text.RegularExpressions;
using Xamarin.Essentials;
using Acr.UserDialogs;
using System.Linq;
using RentaVik.Models;
using Newtonsoft.Json;

namespace RentaVik.Dialogs.ViewModels
{
	public class ResetPwDialogViewModel : ViewModelBase, IDialogAware
	{
		private IAppService _appService;
		private LoginItem _loginItem = new LoginItem();

		public LoginItem LoginItem
		{
			get { return _loginItem; }
			set { SetProperty(ref _loginItem, value); }
		}

		public DelegateCommand ResetPasswordCmd { get; }
		public DelegateCommand CloseCommand { get; }


		public ResetPwDialogViewModel(INavigationService navigationService,
			IAppService appService)
			: base(navigationService)
		{
			_appService = appService;
			// The command does not await the async void method, so any failure must be handled
			// inside it.
			ResetPasswordCmd = new DelegateCommand(() => ResetPasswordAsync());
			CloseCommand = new DelegateCommand(() => RequestClose(new DialogParameters()));
		}

		public async void ResetPasswordAsync()
		{
			try
			{
				/// Email定義
				string pattern = "^(?(\")(\".+?(?<!\\\\)\"@)|(([0-9a-z]((\\.(?!\\.))|[-!#\\$%&'\\*\\+/=\\?\\^`\\{\\}\\|~\\w])*)(?<=[0-9a-z])@))(?(\\[)(\\[(\\d{1,3}\\.){3}\\d{1,3}\\])|(([0-9a-z][-\\w]*[0-9a-z]*\\.)+[a-z0-9][\\-a-z0-9]{0,22}[a-z0-9]))$";

				// Account is validated as an email below, so it must hold the address rather than
				// a user name.
				if (string.IsNullOrEmpty(LoginItem.Account) || string.IsNullOrEmpty(LoginItem.Password))
				{
					UserDialogs.Instance.Toast(AppResources.InfoInCompleteAlert);
					return;
				}

				if (!Regex.IsMatch(LoginItem.Account, pattern, RegexOptions.IgnoreCase))
				{
					UserDialogs.Instance.Toast(AppResources.WrongEFormatInfo);
					return;
				}

				// 長度至少8碼且至少2英文
				if (LoginItem.Password.Length < 8 || LoginItem.Password.Count(char.IsLetter) < 2 || LoginItem.Password.Contains(" "))
				{
					// Same rule as sign-up: at least 8 characters, at least two letters, and no
					// spaces.
					UserDialogs.Instance.Alert(AppResources.WrongPFormatInfo);
					return;
				}

				// Connectivity is checked only after all local validation passes.
				if (Connectivity.NetworkAccess != NetworkAccess.Internet)
				{
					UserDialogs.Instance.Toast(AppResources.NoInternetInfo);
					return;
				}

				Available = false;
				using (UserDialogs.Instance.Loading(AppResources.LoadingInfo))
				{
					var response = await _appService.ResetPasswordAsync_CY(LoginItem);

					if (!response.IsSuccessStatusCode)
					{
						UserDialogs.Instance.Toast(AppResources.FailUpdate);
						Available = true;
						return;
					}

					var content = await response.Content.ReadAsStringAsync();

					// Success is decided by the text "error" being absent from the body.
					if (!content.Contains("error"))
					{
						UserDialogs.Instance.Toast(AppResources.SuccessSendPasswordVerify,
							TimeSpan.FromSeconds(8));
						RequestClose(new DialogParameters());
					}
					else
					{
						// An error body is expected to deserialize into Error_CY with a nested
						// Error.Message.
						var cyError = JsonConvert.DeserializeObject<Error_CY>(content);
						UserDialogs.Instance.Toast(cyError.Error.Message);
					}
				}
				// The early return above skips this line, so it sets Available itself after a
				// non-success status.
				Available = true;
			}
			catch (Exception e)
			{
				// Any exception is logged and Available is restored, with no message shown to the
				// user.
				Console.WriteLine(e);
				Available = true;
			}
		}


		public event Action<IDialogParameters> RequestClose;

		public bool CanCloseDialog()
		{
			return true;
		}

		public void OnDialogClosed()
		{
		}

		public void OnDialogOpened(IDialogParameters parameters)
		{
		}
	}
}
