/*
 * Lets a user re-register an account with an email and a new password. The constructor pre-fills
 * and locks the email field when the local member record has an email. ResetAccount reads the
 * stored password from SecureStorage and validates the form. It checks connectivity and posts
 * ReSignupItem through IAppService, with Available false during the request. A response body
 * without "error" closes the dialog with "needLogout" set to true. Otherwise the body is parsed as
 * Error_CY and its message is toasted.
 */
using System;
using Prism.Commands;
using Prism.Navigation;
using RentaVik.Models.Member;
using RentaVik.Resources;
using RentaVik.Services;
using RentaVik.ViewModels;
using Prism.Services.Dialogs;
using Xamarin.Essentials;
using Acr.UserDialogs;
using System.Text.RegularExpressions;
using System.Linq;
using Newtonsoft.Json;
using RentaVik.Models;

namespace RentaVik.Dialogs.ViewModels
{
	public class ReSignupDialogViewModel : ViewModelBase, IDialogAware
	{
		private IAppService _appService;
		private ReSignupItem _reSignupItem = new ReSignupItem();
		private string type;
		/// <summary>
		/// Stays true unless CheckEmailExist finds an email, which makes the field read-only.
		/// </summary>
		private bool _emailEnable = true;

		public ReSignupItem ReSignupItem
		{
			get { return _reSignupItem; }
			set { SetProperty(ref _reSignupItem, value); }
		}

		public bool EmailEnable
		{
			get { return _emailEnable; }
			set { SetProperty(ref _emailEnable, value); }
		}

		public DelegateCommand ResetCmd { get; }
		public DelegateCommand CloseCommand { get; }


		public ReSignupDialogViewModel(INavigationService navigationService,
			IAppService appService)
			: base(navigationService)
		{
			_appService = appService;

			CheckEmailExist();
			
			ResetCmd = new DelegateCommand(() => ResetAccount());
			CloseCommand = new DelegateCommand(() => RequestClose(new DialogParameters()));
		}

		private async void ResetAccount()
		{
			try
			{
				// A missing stored password becomes "", so the completeness check below fails with
				// the incomplete-info toast.
				ReSignupItem.OldPassword = await SecureStorage.GetAsync("Password") ?? "";

				/// Email定義
				string pattern = "^(?(\")(\".+?(?<!\\\\)\"@)|(([0-9a-z]((\\.(?!\\.))|[-!#\\$%&'\\*\\+/=\\?\\^`\\{\\}\\|~\\w])*)(?<=[0-9a-z])@))(?(\\[)(\\[(\\d{1,3}\\.){3}\\d{1,3}\\])|(([0-9a-z][-\\w]*[0-9a-z]*\\.)+[a-z0-9][\\-a-z0-9]{0,22}[a-z0-9]))$";

				if (string.IsNullOrEmpty(ReSignupItem.OldPassword)
					|| string.IsNullOrEmpty(ReSignupItem.Email)
					|| string.IsNullOrEmpty(ReSignupItem.Password)
					|| string.IsNullOrEmpty(ReSignupItem.ConfirmPassword))
				{
					UserDialogs.Instance.Toast(AppResources.InfoInCompleteAlert);
					return;
				}

				// The ^ and $ anchors require the whole email to match, and letters match in
				// either case.
				if (!Regex.IsMatch(ReSignupItem.Email, pattern, RegexOptions.IgnoreCase))
				{
					UserDialogs.Instance.Toast(AppResources.WrongEFormatInfo);
					return;
				}

				// 長度至少8碼且至少2英文
				if (ReSignupItem.Password.Length < 8 || ReSignupItem.Password.Count(char.IsLetter) < 2 || ReSignupItem.Password.Contains(" "))
				{
					// Shown when the password has fewer than 8 characters, fewer than two letters,
					// or a space. For example, "abc12345" passes with 8 characters and 3 letters,
					// while "1234567a" fails with only one letter.
					UserDialogs.Instance.Alert(AppResources.WrongPFormatInfoNew);
					return;
				}

				// The comparison is ordinal and case-sensitive, so confirmation must match
				// exactly.
				if (!ReSignupItem.Password.Equals(ReSignupItem.ConfirmPassword))
				{
					UserDialogs.Instance.Toast(AppResources.WrongPVerificateInfo);
					return;
				}

				if (Connectivity.NetworkAccess != NetworkAccess.Internet)
				{
					UserDialogs.Instance.Toast(AppResources.NoInternetInfo);
					return;
				}

				Available = false;
				using (UserDialogs.Instance.Loading(AppResources.LoadingInfo))
				{
					var response = await _appService.PostReSignupAsync(ReSignupItem);

					// This return leaves the using block, so the loading indicator is disposed.
					// Available is reset here because the assignment after the block is skipped.
					if (!response.IsSuccessStatusCode)
					{
						UserDialogs.Instance.Toast(AppResources.FailUpdate);
						Available = true;
						return;
					}

					var content = await response.Content.ReadAsStringAsync();

					// Success is decided by the body not containing the text "error", on top of
					// the success status.
					if (!content.Contains("error"))
					{
						UserDialogs.Instance.Toast(AppResources.SuccessSendEmailVerifyNew,
							TimeSpan.FromSeconds(8));
						// Gives the opener of the dialog a flag to act on after the verification
						// email is sent.
						RequestClose(new DialogParameters()
						{
							{ "needLogout", true }
						});
					}
					else
					{
						var cyError = JsonConvert.DeserializeObject<Error_CY>(content);
						UserDialogs.Instance.Toast(cyError.Error.Message);
					}
				}
				Available = true;
			}
			catch (Exception e)
			{
				// Errors are only logged; the user sees no message, but Available is restored.
				Console.WriteLine(e);
				Available = true;
			}
		}

		private void CheckEmailExist()
		{
			// A null member or an empty member email leaves the email field editable.
			var member = App.Database.GetMemberAsync();

			
			if (member == null)
				return;

			if (string.IsNullOrEmpty(member.Email))
				return;

			// The value filled in comes from the "Email" preference, or "" if unset; the member
			// record only decides whether to lock the field.
			ReSignupItem.Email = Preferences.Get("Email", "");
			EmailEnable = false;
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
