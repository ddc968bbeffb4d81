/*
 * Runs the login dialog, which signs a user in with an email or phone plus password, or through
 * Apple, Google or Facebook web sign-in. Each sign-in route sends its credentials through
 * IAppService and passes the HTTP response to LoginResult. LoginResult reads the token, fetches
 * the member record, and then does one of two things. If no member exists it opens
 * MemberUpdatePage; otherwise it stores the member, the tokens and the roles and closes the
 * dialog. Preferences hold the state shared with the rest of the app, SecureStorage holds the
 * password, and closing happens by raising RequestClose. OnDialogOpened prefills the email and
 * password when the RMBMeState preference is true.
 */
using Acr.UserDialogs;
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services.Dialogs;
using System;
using System.IdentityModel.Tokens.Jwt;
using System.IO;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Input;
using RentaVik.Helpers;
using RentaVik.Models.Member;
using RentaVik.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using RentaVik.Resources;
using RentaVik.Dialogs.Views;
using Microsoft.AppCenter.Crashes;

namespace RentaVik.Dialogs.ViewModels
{
    public class LoginDialogViewModel : ViewModelBase, IDialogAware
    {
        INavigationService _navigationService;
        RentaVik.Services.IAppService _appService;
        IDialogService _dialogService;

        private string _email = "";

        public string Email
        {
            get { return _email; }
            set { SetProperty(ref _email, value); }
        }

        private string _password = "";

        public string Password
        {
            get { return _password; }
            set { SetProperty(ref _password, value); }
        }

        bool _isLoading = false;

        public bool IsLoading
        {
            get { return _isLoading; }
            set { SetProperty(ref _isLoading, value); }
        }

        public ICommand LoginCommand { get; }

        public ICommand GoogleCmd { get; }

        public ICommand FacebookCmd { get; }

        public ICommand AppleCmd { get; }

        public ICommand WeChatCmd { get; }

        public DelegateCommand CloseCommand { get; }

        public DelegateCommand GoSignupCommand { get; }

        public DelegateCommand FPCommand { get; }

        public LoginDialogViewModel(INavigationService navigationService, RentaVik.Services.IAppService appService, IDialogService dialogService) : base(navigationService)
        {
            _navigationService = navigationService;
            _appService = appService;
            _dialogService = dialogService;

            LoginCommand = new Command(OnLoginAsync);

            GoogleCmd = new Command(async () => await OnAuthenticate("Google"));

            FacebookCmd = new Command(async () => await OnAuthenticate("Facebook"));

            AppleCmd = new Command(async () => await OnAuthenticate("Apple"));

            WeChatCmd = new Command(async () => await WeChatSignIn());

            // Closes with empty parameters; GoSignupCommand is the only close path that carries a
            // "message" entry for whoever opened the dialog.
            CloseCommand = new DelegateCommand(() =>
            {
                Available = false;
                RequestClose(new DialogParameters());
            });

            GoSignupCommand = new DelegateCommand(() =>
            {
                Available = false;
                DialogParameters parameters = new DialogParameters();
                parameters.Add("message", "go to SignupPage");
                RequestClose(parameters);
            });

            // Opens the reset dialog on top of this one without closing it or changing Available.
            FPCommand = new DelegateCommand(() =>
            {
                _dialogService.ShowDialog("ResetPwDialog");
            });
        }

        /// <summary>
        /// Command handler for the password login; any exception is logged and Available is
        /// restored so the dialog can be used again.
        /// </summary>
        public async void OnLoginAsync()
        {
            try
            {
                // Returns before Available is touched, so with no internet the dialog stays in its
                // current state.
                if (Connectivity.NetworkAccess != NetworkAccess.Internet)
                {
                    UserDialogs.Instance.Toast(AppResources.NoInternetInfo);
                    return;
                }

                Available = false;

                // The loading indicator is disposed when the using block ends, including when an
                // exception escapes to the catch below.
                using (UserDialogs.Instance.Loading(AppResources.LoadingInfo)) 
                {
                    // The email and password are saved before the input is validated, so even a
                    // rejected entry is remembered for the next OnDialogOpened.
                    Preferences.Set("Email", Email);

                    await StorePasswordAsync(Password);

                    // Account has every space removed, e.g. " A123456789" becomes "A123456789",
                    // but the patterns below test Email as typed.
                    LoginItem loginItem = new LoginItem
                    {
                        Account = (Email.Replace(" ","")),

                        Password = Password
                    };

                    string pattern_email = @"^(?("")("".+?(?<!\\)""@)|(([0-9a-z]((\.(?!\.))|[-!#\$%&'\*\+/=\?\^`\{\}\|~\w])*)(?<=[0-9a-z])@))" +
                                          @"(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-z][-\w]*[0-9a-z]*\.)+[a-z0-9][\-a-z0-9]{0,22}[a-z0-9]))$";

                    // Matches one uppercase letter followed by exactly nine digits, e.g.
                    // "A123456789"; unlike the email test it is not case-insensitive, so
                    // "a123456789" fails.
                    string pattern_phone = @"^[A-Z]\d{9}$";

                    // Both the email form and the phone form are accepted, and the password must
                    // be non-empty; anything else only shows a format toast.
                    if ((Regex.IsMatch(Email, pattern_email, RegexOptions.IgnoreCase) || Regex.IsMatch(Email, pattern_phone)) && !Password.Equals(""))
                    {
                        var response = await _appService.PostLoginAsync(loginItem); 

                        await LoginResult(response);
                    }
                    else
                    {
                        UserDialogs.Instance.Toast(AppResources.APFormatWrong);
                    }
                }

                // Reached after LoginResult returns, including its early return for the special
                // account, so the dialog is re-enabled in every non-throwing case.
                Available = true;
            }
            catch (Exception e)
            {
                Console.WriteLine(e);

                Available = true;
            }
        }
        /// <summary>
        /// Used by every login route. A non-success login status shows APWrong, and a non-success
        /// member request shows FailSignin. Otherwise it branches on whether the member body is
        /// empty.
        /// </summary>
        private async Task LoginResult(HttpResponseMessage response)
        {
            if (response.IsSuccessStatusCode)
            {
                var content = await response.Content.ReadAsStringAsync();

                Token2 token = JsonConvert.DeserializeObject<Token2>(content);

                // Whole seconds since DateTime's epoch plus a fixed offset, e.g. a current value
                // of 63,800,000,000 s is stored as 63,802,592,000.
                Preferences.Set("RefreshExpireTime", (DateTime.Now.Ticks / TimeSpan.TicksPerSecond) + 2592000L);

                Preferences.Set("RenewExpireTime", (DateTime.Now.Ticks / TimeSpan.TicksPerSecond) + 15768000L);

                // The response variable is reused for the member request, which is authorised with
                // the freshly issued access token.
                response = await _appService.GetMemberAysnc(token.AccessToken);

                if (response.IsSuccessStatusCode)
                {
                    var info = await response.Content.ReadAsStringAsync();

                    // An empty body means the server has no member data for this account yet.
                    if (info.Equals(""))  // 需先添加會員資料
                    {
                        Member member = new Member 
                        {
                            Name = "",
                            Birth = DateTime.Now.AddYears(-20),
                            Gender = 0,
                            ExType = 1,
                            Height = 160,
                            Weight = 50,
                            WeekMets =0,
                            PerDate =0
                        }; 

                        // The token travels to MemberUpdatePage as a parameter; on this branch
                        // nothing is written to Preferences or the database here.
                        var navigationParameters = new NavigationParameters
                            {
                                { "Title", AppResources.MemberBuildPage},
                                { "Member",member },
                                { "IsMemberUpdate",false },
                                { "Token2",token }
                            };
                      
                        // 跳轉至Member added/update page
                        await _navigationService.NavigateAsync("MemberUpdatePage", navigationParameters);

                        // 關閉 LoginDialog
                        RequestClose(new DialogParameters());
                    }
                    else   // 已存在會員資料
                    {
                        // The success toast after this branch still shows for an existing member,
                        // unless the special account check returns first.
                        Member member = JsonConvert.DeserializeObject<Member>(info);

                        //指定一個特殊帳號(假裝註銷) 讓Google Apple審核用
                        if (!string.IsNullOrEmpty(member.Email) && member.Email.Equals(Preferences.Get("FakeDeleteAccount", "")))
                        {
                            UserDialogs.Instance.Alert(AppResources.FakeDAInfo);

                            // This return skips storing the tokens, closing the dialog and the
                            // success toast, so the dialog stays open.
                            return;
                        }

                        //計算運動心率區分
                        Preferences.Set("HrMax", 220 - CommonHelper.CalculateAge(member.Birth));

                        //將Member資料存入sqlite
                        await App.Database.DeleteMemberDatasAsync();

                        // Runs after the delete, so the stored member data comes from this login.
                        await App.Database.InsertMemberDataAsync(member);

                        // Tokens are persisted only on the existing-member path.
                        Preferences.Set("Token", token.AccessToken);

                        Preferences.Set("RefreshToken", token.RefreshToken);

                        Preferences.Set("RenewToken", token.Renew);

                        //記錄使用者角色
                        JwtSecurityTokenHandler tokenHandler = new JwtSecurityTokenHandler();

                        // The payload is decoded only to read the roles claim; if the claim is
                        // absent or null, UserRoles keeps whatever value it had before.
                        JwtSecurityToken securityToken = tokenHandler.ReadJwtToken(token.AccessToken);

                        if (securityToken.Payload.TryGetValue("roles", out object role))
                        {
                            if (role != null)
                            {
                                string roles = role.ToString();

                                Preferences.Set("UserRoles", roles);
                            }
                        }

                        // 關閉 LoginDialog
                        RequestClose(new DialogParameters());
                    }

                    //輕視窗提示 登錄成功
                    UserDialogs.Instance.Toast(AppResources.SuccessSignin);
                }
                else
                {
                    UserDialogs.Instance.Toast(AppResources.FailSignin);
                }
            }
            else
            {
                UserDialogs.Instance.Toast(AppResources.APWrong);
            }
        }

        /// <summary>
        /// Picks a flow by scheme; an unmatched scheme, or "Apple" when not on iOS 13 or later,
        /// matches no case and the method returns without doing anything.
        /// </summary>
        private async Task OnAuthenticate(string scheme)
        {
            try
            {
                WebAuthenticatorResult result = null;

                HttpResponseMessage httpResponse;

                switch (scheme)
                {
                    case "Apple" when DeviceInfo.Platform == DevicePlatform.iOS && DeviceInfo.Version.Major >= 13:
                        result = await AppleSignInAuthenticator.AuthenticateAsync(
                            new AppleSignInAuthenticator.Options
                            {
                                IncludeEmailScope = true,
                                IncludeFullNameScope = true
                            });

                        using (UserDialogs.Instance.Loading(AppResources.LoadingInfo))
                        {
                           // Reads the email claim from Apple's ID token; if the claim is missing
                           // the indexer throws and the catch below reports it.
                           string applemail =  new JwtSecurityTokenHandler().ReadJwtToken(result?.IdToken).Payload["email"].ToString();

                            httpResponse = await _appService.PostAppleLoginAsync(result?.Properties["user_id"], applemail, result?.IdToken);

                            await LoginResult(httpResponse); 
                        }

                        Console.WriteLine("authorization code received");

                        break;
                    case "Google":
                        // Both stay null on any platform other than iOS and Android, and building
                        // the callback Uri from "" then throws into the catch.
                        string clientId = null;
                        string redirectUrl = null;
                        switch (Device.RuntimePlatform)
                        {
                            case Device.iOS:
                                clientId = "GOOGLE-IOS-CLIENT-ID.apps.googleusercontent.com";
                                redirectUrl = "com.googleusercontent.apps.GOOGLE-IOS-CLIENT-ID:/oauth2redirect";
                                break;
                            case Device.Android:
                                clientId = "GOOGLE-ANDROID-CLIENT-ID.apps.googleusercontent.com";
                                redirectUrl = "com.googleusercontent.apps.GOOGLE-ANDROID-CLIENT-ID:/oauth2redirect";
                                break;
                        }

                        // Authorization-code flow: the base URL comes from the RENTAVIK_SERVER
                        // environment variable when set, and the returned code is exchanged by
                        // GetGoogleToken.
                        Uri authUrl = new Uri($"{Environment.GetEnvironmentVariable("RENTAVIK_SERVER") ?? "https://accounts.google.com"}/o/oauth2/v2/auth?client_id={clientId}&redirect_uri={redirectUrl}&scope=profile email&response_type=code");
                        Uri callbackUrl = new Uri(redirectUrl ?? "");
                        result = await WebAuthenticator.AuthenticateAsync(authUrl, callbackUrl);

                        // GetGoogleToken returns null on a failed exchange, and that null is
                        // passed to PostGoogleLoginAsync unchanged.
                        GoogleToken http_result = await GetGoogleToken(result.Properties["code"], clientId, redirectUrl);

                        using (UserDialogs.Instance.Loading(AppResources.LoadingInfo))
                        {
                            httpResponse = await _appService.PostGoogleLoginAsync(http_result);

                            await LoginResult(httpResponse);
                        }
         
                        Console.WriteLine("authorization code received");

                        break;

                    case "Facebook":

                        // Uses response_type=token, so the access token comes back directly in the
                        // callback properties rather than as a code.
                        Uri authUrl1 = new Uri((Environment.GetEnvironmentVariable("RENTAVIK_SERVER") ?? "https://www.facebook.com") + "/dialog/oauth?client_id=FACEBOOK-APP-ID" + $"&redirect_uri=fbFACEBOOK-APP-ID://authorize&scope=email&response_type=token");
                        Uri callbackUrl1 = new Uri("fbFACEBOOK-APP-ID://authorize");

                        result = await WebAuthenticator.AuthenticateAsync(authUrl1, callbackUrl1);

                        FacebookToken facebookToken = GetFacebookToken(result);

                        // This flow uses the IsLoading and Available flags instead of a
                        // UserDialogs loading overlay; the catch resets both if a step throws.
                        IsLoading = true;

                        Available = false;

                        httpResponse = await _appService.PostFacebookLoginAsync(facebookToken);

                        await LoginResult(httpResponse);

                        IsLoading = false;

                        Available = true;

                        Console.WriteLine("access token received");

                        break;
                }
            }
            catch (Exception e)
            {
                // Shared failure path for all three flows, including a cancelled web sign-in,
                // which also ends here and shows an alert with the exception message.
                Crashes.TrackError(e);

                IsLoading = false;

                Available = true;

                UserDialogs.Instance.Alert($"Failed: {e.Message}");

                Console.WriteLine($"Failed: {e.Message}");
            }
        }

        /// <summary>
        /// Sends the Register message and then the Login message to platform code, then subscribes
        /// to LoginSuccess; the subscriber only logs the received code.
        /// </summary>
        private async Task WeChatSignIn()
        {
            #region 調用 iOS 或 Android 原生 UI
            MessagingCenter.Send<object>(new object(), "Register");    // 先註冊
            MessagingCenter.Send<object>(new object(), "Login");      // 登錄
            MessagingCenter.Subscribe<object, string>(this, "LoginSuccess", async (sender, code) =>
            {
                try
                {
                    Console.WriteLine("Code received");
                }
                catch (Exception ex)
                {
                    Console.WriteLine(string.Format("錯誤：{0}", ex));
                }
            });
            #endregion
        }

        /// <summary>
        /// Exchanges a Google authorization code for tokens by posting multipart form fields, and
        /// returns null for any non-success status.
        /// </summary>
        private async Task<GoogleToken> GetGoogleToken(string authCode, string clientId, string redirectUrl)
        {
            var myHttpClient = new HttpClient();

            myHttpClient.Timeout = TimeSpan.FromSeconds(10); //timeout after 10 sec

            // The same RENTAVIK_SERVER override as the authorization URL, otherwise Google's token
            // host.
            Uri authUri = new Uri((Environment.GetEnvironmentVariable("RENTAVIK_SERVER") ?? "https://www.googleapis.com") + "/oauth2/v4/token");

            MultipartFormDataContent formUrlEncoded = new MultipartFormDataContent
                {
                    {new StringContent(authCode), "code"},
                    {new StringContent("authorization_code"), "grant_type"},
                    {new StringContent(clientId), "client_id"},
                    {new StringContent(""), "client_secret"},
                    {new StringContent(redirectUrl), "redirect_uri"}
                };

            // get access_token
            HttpResponseMessage response = await myHttpClient.PostAsync(authUri, formUrlEncoded);

            if (response.IsSuccessStatusCode)
            {
                var content = await response.Content.ReadAsStringAsync();

                var result = JsonConvert.DeserializeObject<GoogleToken>(content);

                return result;
            }

            return null;
        }

        private async void GetGoogleUserInfo(string authToken)
        {
            var myHttpClient = new HttpClient();
            myHttpClient.BaseAddress = new Uri("https://www.googleapis.com/oauth2/v3/");

            using (var stream = await (await myHttpClient.GetAsync("tokeninfo?access_token=" + authToken)).Content.ReadAsStreamAsync())
            using (var sReader = new StreamReader(stream))
            using (var reader = new JsonTextReader(sReader))
            {
            }
        }

        /// <summary>
        /// Builds the token from the callback properties; a missing key throws from the dictionary
        /// indexer and a non-numeric value throws from int.Parse, both caught in OnAuthenticate.
        /// </summary>
        private FacebookToken GetFacebookToken(WebAuthenticatorResult result)
        {
            if (result != null)
            { 
                return new FacebookToken
                {
                    Access_Token = result?.Properties["access_token"],
                    Data_access_expiration_time = int.Parse(result?.Properties["data_access_expiration_time"]),
                    Expires_in = int.Parse(result?.Properties["expires_in"]),
                };
            }

            return null;
        }

        public event Action<IDialogParameters> RequestClose;

        #region interface implement
        /// <summary>
        /// Closing is never vetoed.
        /// </summary>
        public bool CanCloseDialog()
        {
            return true;
        }

        public void OnDialogClosed()
        {
            // No Used
        }

        /// <summary>
        /// Prefills only when the RMBMeState preference is true; otherwise the fields keep their
        /// current values, which are empty at construction.
        /// </summary>
        public void OnDialogOpened(IDialogParameters parameters)
        {
            if (Preferences.Get("RMBMeState", false) == true)
            {
                Email = Preferences.Get("Email", "");

                LoadStoredPassword();
            }
        }
        #endregion

        /// <summary>
        /// A null password is stored as "". A SecureStorage failure is logged and swallowed, and
        /// the Preferences copy is removed in either case.
        /// </summary>
        private static async Task StorePasswordAsync(string password)
        {
            try
            {
                await SecureStorage.SetAsync("Password", password ?? "");
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }

            Preferences.Remove("Password");
        }

        /// <summary>
        /// Tries SecureStorage first; if it yields nothing and a Preferences "Password" still
        /// exists, that value is moved into SecureStorage, and StorePasswordAsync removes the
        /// Preferences copy.
        /// </summary>
        private async void LoadStoredPassword()
        {
            string password = null;

            try
            {
                password = await SecureStorage.GetAsync("Password");
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }

            if (password == null && Preferences.ContainsKey("Password"))
            {
                password = Preferences.Get("Password", "");

                await StorePasswordAsync(password);
            }

            // Ensures the bound property is never null, e.g. when both stores are empty it becomes
            // "".
            Password = password ?? "";
        }
    }
}
