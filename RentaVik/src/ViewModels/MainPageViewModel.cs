/*
 * Backs the app's main page by reading stored preferences to decide whether a member is signed in,
 * building the exercise-mode cards and the shortcut list for that state, and turning taps on them
 * into page navigation after Bluetooth and location checks. CheckLogin is the hub: the
 * constructor, the login dialog, the migrate dialog and Logout all call it. Each run replaces
 * MainPageItems and ShortcutItems before CheckField, CheckHealthCircuitUser and CheckEmployee
 * append extra shortcuts. Preferences hold the shared state (tokens, roles, field ID, intro bits).
 * logSeqList carries pending exercise-log numbers from CheckNonUploadExData to the re-upload
 * dialog.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Services;
using Prism.Services.Dialogs;
using Plugin.BLE;
using Plugin.BLE.Abstractions.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Telerik.XamarinForms.ChartView;

using RentaVik.Helpers;
using RentaVik.Consts;
using RentaVik.Models;
using RentaVik.Models.Member;
using RentaVik.Models.Exercise;
using RentaVik.Services;
using RentaVik.Resources;
using RentaVik.Models.Schedule;

using Newtonsoft.Json;
using System.Net.Http;
using RentaVik.Models.HealthCloudNet;
using Xamarin.Forms.Internals;
using Microsoft.AppCenter.Crashes;
using System.Collections.ObjectModel;
using ZXing;
using Microsoft.AppCenter.Analytics;
using SettingKey = RentaVik.Consts.PreferencesId;

namespace RentaVik.ViewModels
{
    public class MainPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Services injected through the constructor: _appService makes the member and group HTTP
        /// requests, and the two dialog services show Prism dialogs and action sheets.
        /// </summary>
        private IAppService _appService;
        private Plugin.BLE.Abstractions.Contracts.IAdapter Adapter;
        private INavigationService _navigationService;
        private IDialogService _dialogService;
        private IPageDialogService _pageDialogService;

        /// <summary>
        /// Look of the delete-account button. CheckLogin gives signed-in members a named button
        /// with fixed colours and gives guests one with no name and transparent colours.
        /// </summary>
        private DAButton _DABtn;
        public DAButton DABtn
        {
            get => _DABtn;
            set { SetProperty(ref _DABtn, value); }
        }

        private Member _member;
        public Member Member
        {
            get => _member;
            set { SetProperty(ref _member, value); }
        }

        /// <summary>
        /// Guests get a fixed glyph character here, and signed-in members get an empty string.
        /// </summary>
        private string _avatorIcon;
        public string AvatorIcon
        {
            get => _avatorIcon;
            set { SetProperty(ref _avatorIcon, value); }
        }

        /// <summary>
        /// LogoIcon and LogoText are set only by CheckField from the stored FieldID.
        /// </summary>
        private string _logoIcon;
        public string LogoIcon
        {
            get => _logoIcon;
            set { SetProperty(ref _logoIcon, value); }
        }

        private string _logoText;
        public string LogoText
        {
            get => _logoText;
            set { SetProperty(ref _logoText, value); }
        }

        /// <summary>
        /// Set in the constructor from VersionTracking.CurrentVersion and compared there with the
        /// stored version to detect an app update.
        /// </summary>
        private string _versionCode;
        public string VersionCode
        {
            get => _versionCode;
            set { SetProperty(ref _versionCode, value); }
        }

        /// <summary>
        /// True only after CheckLogin has found a stored token and a local member row. SignCmd
        /// picks login or logout from it, and DeleteAccountCmd refuses to run while it is false.
        /// </summary>
        private bool isLogin;
        public bool IsLogin
        {
            get => isLogin;
            set { SetProperty(ref isLogin, value); }
        }
        /// <summary>
        /// Set by CheckNonUploadExData: true when the local database returns at least one log
        /// sequence for the member, false when it returns none.
        /// </summary>
        private bool _needUpload;
        public bool NeedUpload
        {
            get => _needUpload;
            set { SetProperty(ref _needUpload, value); }
        }

        /// <summary>
        /// Starts white. CheckjalteNex switches it to a fixed hex colour while a RenewToken
        /// preference exists, and back to white when it does not.
        /// </summary>
        private Color _memberColor = Color.White;
        public Color MemberColor
        {
            get => _memberColor;
            set { SetProperty(ref _memberColor, value); }
        }

        /// <summary>
        /// Opens the database maintenance sheet in ShowDatabaseCtrlDialog. It is a plain
        /// Xamarin.Forms Command, unlike the Prism DelegateCommands below.
        /// </summary>
        public ICommand ShowDatabaseCtrlCmd { get; }
        public DelegateCommand SignCmd { get; }
        public DelegateCommand ExitCmd { get; }
        public DelegateCommand ReUploadExDataCmd { get; }
        public DelegateCommand DeleteAccountCmd { get; }
        public DelegateCommand ReSelectFieldCmd { get; }
        public DelegateCommand ReadMeCmd { get; }

        public DelegateCommand QRLoginCmd { get; }
        private ObservableCollection<PickerItem> _shortcutItems;
        /// <summary>
        /// Rebuilt as a new collection by every CheckLogin run and then appended to by CheckField,
        /// CheckHealthCircuitUser and CheckEmployee, so extra shortcuts do not pile up across
        /// repeated runs.
        /// </summary>
        public ObservableCollection<PickerItem> ShortcutItems
        {
            get => _shortcutItems;
            set => SetProperty(ref _shortcutItems, value);
        }
        private ObservableCollection<PickerItem> _mainPageItems;
        /// <summary>
        /// Exercise-mode cards: one for guests, six for signed-in members. Their Value is what
        /// MPItemTappedCMD switches on.
        /// </summary>
        public ObservableCollection<PickerItem> MainPageItems
        {
            get => _mainPageItems;
            set => SetProperty(ref _mainPageItems, value);
        }

        private ICommand mpItemTappedCMD;
        /// <summary>
        /// Created on first read and cached in mpItemTappedCMD. A card tap passes gates in order:
        /// Bluetooth must be on, and location permission must be granted (skipped on iOS). Then the
        /// nearby-devices permission request is fired without waiting, and a page is picked. Each
        /// mode except quick start tests its own bit of the stored IntroState value. A set bit goes
        /// to the device page, and a clear bit goes to IntroPage with the same ExerciseType.
        /// </summary>
        public ICommand MPItemTappedCMD => mpItemTappedCMD = mpItemTappedCMD ?? new DelegateCommand<PickerItem>(async (mainPageItem) =>
        {
            if (!CrossBluetoothLE.Current.IsOn)
            {
                UserDialogs.Instance.Toast(AppResources.NoBluetoothInfo);
                return;
            }
            if (!await CheckLocationPermission())
            {
                return;
            }
            CheckBLEPermissions();
            INavigationParameters navParameters;
            // Example: IntroState 5 (0x01 | 0x04) sends smart exercise to DevicesSEPage and Watt
            // mode to DevicesPage, while interval, map and fitness test still open IntroPage. A
            // missing preference reads as 0, so every mode with a bit shows its intro first.
            int _IntroStateValue = Preferences.Get(SettingKey.IntroState.ToString(), 0);
            // The cases are the literals 0 to 5, so they must stay in step with the
            // ExerciseModeEnum values given to MainPageItems. An unmatched value does nothing.
            switch (mainPageItem.Value)
            {
                //快速開始
                case 0:
                    // Quick start has no intro bit and goes straight to DevicesPage.
                    navParameters = new NavigationParameters { { "ExerciseType", ExerciseType.QuickStart.ToString() } };
                    await _navigationService.NavigateAsync("DevicesPage", navParameters);
                    break;
                //智慧運動
                case 1:
                    navParameters = new NavigationParameters { { "ExerciseType", ExerciseType.SmartExercise.ToString() } };
                    // Smart exercise is the only mode whose device page is DevicesSEPage rather
                    // than DevicesPage.
                    if (Convert.ToBoolean(_IntroStateValue & 0x01))
                    {
                        await _navigationService.NavigateAsync("DevicesSEPage", navParameters);
                    }
                    else
                    {
                        await _navigationService.NavigateAsync("IntroPage", navParameters);
                    }
                    break;
                //間歇運動
                case 2:
                    navParameters = new NavigationParameters { { "ExerciseType", ExerciseType.Interval.ToString() } };
                    if (Convert.ToBoolean(_IntroStateValue & 0x02))
                    {
                        await _navigationService.NavigateAsync("DevicesPage", navParameters);
                    }
                    else
                    {
                        await _navigationService.NavigateAsync("IntroPage", navParameters);
                    }
                    break;
                //Watt模式  
                case 3:
                    navParameters = new NavigationParameters { { "ExerciseType", ExerciseType.Power.ToString() } };
                    if (Convert.ToBoolean(_IntroStateValue & 0x04))
                    {
                        await _navigationService.NavigateAsync("DevicesPage", navParameters);
                    }
                    else
                    {
                        await _navigationService.NavigateAsync("IntroPage", navParameters);
                    }
                    break;
                //地圖模式
                case 4:
                    navParameters = new NavigationParameters { { "ExerciseType", ExerciseType.MapMyRoute.ToString() } };
                    if (Convert.ToBoolean(_IntroStateValue & 0x08))
                    {
                        await _navigationService.NavigateAsync("DevicesPage", navParameters);
                    }
                    else
                    {
                        await _navigationService.NavigateAsync("IntroPage", navParameters);
                    }
                    break;
                //動態心肺適能
                case 5:
                    navParameters = new NavigationParameters { { "ExerciseType", ExerciseType.ExerciseTest.ToString() } };
                    if (Convert.ToBoolean(_IntroStateValue & 0x10))
                    {
                        await _navigationService.NavigateAsync("DevicesPage", navParameters);
                    }
                    else
                    {
                        await _navigationService.NavigateAsync("IntroPage", navParameters);
                    }
                    break;
                default:
                    break;
            }
        });

        public DelegateCommand<PickerItem> SCItemTappedCommand { get; }

        /// <summary>
        /// Replaced by CheckNonUploadExData with the member's pending log sequences, and handed
        /// as-is to UploadExDialog by ReUploadExDataCmd.
        /// </summary>
        private List<int> logSeqList = new List<int>();

        /// <summary>
        /// Stores the injected services, resets the stored field when the app version changes,
        /// starts CheckLogin, and then wires every command. A failure in the version check or the
        /// login start is sent to crash tracking and shown as an alert with the exception text. The
        /// commands are still created because they sit outside the try.
        /// </summary>
        public MainPageViewModel(INavigationService navigationService, IDialogService dialogService, IPageDialogService pageDialogService
            , IAppService appService)
            : base(navigationService)
        {
            _navigationService = navigationService;
            _dialogService = dialogService;
            _pageDialogService = pageDialogService;
            _appService = appService;
            try
            {
                var blEpermission = CrossBluetoothLE.Current.IsOn;
                VersionCode = VersionTracking.CurrentVersion;
                var snapVersion = Preferences.Get(SettingKey.VersionCode.ToString(), "");
                // When the stored version differs from the current one, the new version is saved
                // and FieldID removed, so CheckField finds no field and opens FieldPage. On first
                // install the stored value is empty, which differs from the current version, so
                // the field is cleared then as well.
                if (!snapVersion.Equals(VersionCode))
                {
                    Preferences.Set(SettingKey.VersionCode.ToString(), VersionCode);
                    Preferences.Remove(SettingKey.FieldID.ToString());
                }

                // CheckLogin is async void, so the constructor goes on before the login state,
                // lists and refresh have finished; the rest of the constructor must not depend on
                // them. It runs after the version check, so CheckField sees a dropped field.
                CheckLogin();
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                UserDialogs.Instance.Alert(String.Format("{0}", ex), null, null);
            }
            ShowDatabaseCtrlCmd = new Command(ShowDatabaseCtrlDialog);
            // Clears Available before opening a dialog. ShowLogoutDialog and the LoginDialog
            // callback each set it back, so both paths must keep restoring it.
            SignCmd = new DelegateCommand(() =>
            {
                Available = false;
                if (IsLogin)
                {
                    ShowLogoutDialog();
                }
                else
                {
                    ShowLoginDialog();
                }
            });
            // On confirm the process is killed at once and nothing after it runs. On cancel
            // Available is restored.
            ExitCmd = new DelegateCommand(async () =>
            {
                Available = false;
                if (await Application.Current.MainPage.DisplayAlert(AppResources.ConfirmWindow, AppResources.ExitAppInfo, AppResources.Confirm, AppResources.Cancel))
                {
                    System.Diagnostics.Process.GetCurrentProcess().Kill();
                }
                Available = true;
            });
            // Asks first; on refusal Available is restored and nothing is sent. The dialog gets
            // the current logSeqList and reports countLeft, the number still not uploaded. A
            // countLeft of 0 shows the success toast, and 3 shows a toast naming 3 entries. Either
            // way the pending list is reloaded for Member.MemberID, so NeedUpload reflects what is
            // left.
            ReUploadExDataCmd = new DelegateCommand(async () =>
            {
                Available = false;
                if (!await Application.Current.MainPage.DisplayAlert(AppResources.UploadExTitle, AppResources.UploadExAsk, AppResources.Confirm, AppResources.Cancel))
                {
                    Available = true;
                    return;
                }
                var dialogParameters = new DialogParameters { { "logSeqList", logSeqList } };
                _dialogService.ShowDialog("UploadExDialog", dialogParameters, result =>
                {
                    var countLeft = result.Parameters.GetValue<int>("countLeft");
                    if (countLeft != 0)
                    {
                        UserDialogs.Instance.Toast(String.Format("{0}筆數據未上傳", countLeft));
                    }
                    else
                    {
                        UserDialogs.Instance.Toast(AppResources.SuccessUpload);
                    }
                    CheckNonUploadExData(Member.MemberID);
                    Available = true;
                });
            });

            // Shortcuts fall into two groups. Member page, exercise log, check-in, field,
            // attendance, purchase, lesson list and sensor page skip the hardware gates. The
            // exercise modes and machine management need Bluetooth on and location granted, and
            // they fire the nearby-devices request. Exercise shortcuts test the same IntroState
            // bits as MPItemTappedCMD, so an intro bit set through either list counts for both.
            SCItemTappedCommand = new DelegateCommand<PickerItem>(async (shortcutItem) =>
            {
                if (shortcutItem.Value != (int)ShorcutItemEnum.MemberPage &&
                    shortcutItem.Value != (int)ShorcutItemEnum.ExerciseLogPage &&
                    shortcutItem.Value != (int)ShorcutItemEnum.HCCheckin &&
                    shortcutItem.Value != (int)ShorcutItemEnum.Field &&
                    shortcutItem.Value != (int)ShorcutItemEnum.Attendance &&
                    shortcutItem.Value != (int)ShorcutItemEnum.Purchase &&
                    shortcutItem.Value != (int)ShorcutItemEnum.LessonList &&
                    shortcutItem.Value != (int)ShorcutItemEnum.SensorPage)
                {
                    if (!CrossBluetoothLE.Current.IsOn && shortcutItem.Value != (int)ShorcutItemEnum.MemberPage)
                    {
                        UserDialogs.Instance.Toast(AppResources.NoBluetoothInfo);
                        return;
                    }
                    if (!await CheckLocationPermission())
                    {
                        return;
                    }
                    CheckBLEPermissions();
                }
                int _IntroStateValue = Preferences.Get(SettingKey.IntroState.ToString(), 0);
                switch (shortcutItem.Value)
                {
                    //會員中心
                    case (int)ShorcutItemEnum.MemberPage:
                        var parameters = new NavigationParameters
                        {
                            {"Title", AppResources.MemberPage },
                            {"Member", Member },
                            {"IsMemberUpdate", true }
                        };
                        await _navigationService.NavigateAsync("MemberUpdatePage", parameters);
                        break;
                    //運動記錄
                    case (int)ShorcutItemEnum.ExerciseLogPage:
                        await _navigationService.NavigateAsync("ExerciseLogPage");
                        break;
                    //快速開始
                    case (int)ShorcutItemEnum.ExerciseStart:
                        var QStartparameters = new NavigationParameters { { "ExerciseType", ExerciseType.QuickStart.ToString() } };
                        await _navigationService.NavigateAsync("DevicesPage", QStartparameters);
                        break;
                    //智慧運動
                    case (int)ShorcutItemEnum.SmartExercise:
                        var SEXparameters = new NavigationParameters { { "ExerciseType", ExerciseType.SmartExercise.ToString() } };
                        if (Convert.ToBoolean(_IntroStateValue & 0x01))
                        {
                            await _navigationService.NavigateAsync("DevicesSEPage", SEXparameters);
                        }
                        else
                        {
                            await _navigationService.NavigateAsync("IntroPage", SEXparameters);
                        }
                        break;
                    //間歇運動
                    case (int)ShorcutItemEnum.ExerciseInterval:
                        var IVparameters = new NavigationParameters { { "ExerciseType", ExerciseType.Interval.ToString() } };
                        if (Convert.ToBoolean(_IntroStateValue & 0x02))
                        {
                            await _navigationService.NavigateAsync("DevicesPage", IVparameters);
                        }
                        else
                        {
                            await _navigationService.NavigateAsync("IntroPage", IVparameters);
                        }
                        break;
                    //Watt模式
                    case (int)ShorcutItemEnum.ExerciseWattMode:
                        var PGparameters = new NavigationParameters { { "ExerciseType", ExerciseType.Power.ToString() } };
                        if (Convert.ToBoolean(_IntroStateValue & 0x04))
                        {
                            await _navigationService.NavigateAsync("DevicesPage", PGparameters);
                        }
                        else
                        {
                            await _navigationService.NavigateAsync("IntroPage", PGparameters);
                        }
                        break;
                    //地圖模式
                    case (int)ShorcutItemEnum.ExerciseHrFitnessPage:
                        var MFparameters = new NavigationParameters { { "ExerciseType", ExerciseType.MapMyRoute.ToString() } };
                        if (Convert.ToBoolean(_IntroStateValue & 0x08))
                        {
                            await _navigationService.NavigateAsync("DevicesPage", MFparameters);
                        }
                        else
                        {
                            await _navigationService.NavigateAsync("IntroPage", MFparameters);
                        }
                        break;
                    //動態心肺適能
                    case (int)ShorcutItemEnum.ExerciseFitnessTest:
                        var FTparameters = new NavigationParameters { { "ExerciseType", ExerciseType.ExerciseTest.ToString() } };
                        if (Convert.ToBoolean(_IntroStateValue & 0x10))
                        {
                            await _navigationService.NavigateAsync("DevicesPage", FTparameters);
                        }
                        else
                        {
                            await _navigationService.NavigateAsync("IntroPage", FTparameters);
                        }
                        break;
                    //器材管理
                    case (int)ShorcutItemEnum.MachineManagement:
                        // Machine management is not in the exempt list above, so it goes through
                        // the Bluetooth and location gates like the exercise shortcuts.
                        var manparameters = new NavigationParameters { { "Title", AppResources.MachineManagement } };
                        await _navigationService.NavigateAsync("MachinesPage", manparameters);
                        break;
                    //健康雲
                    case (int)ShorcutItemEnum.HCCheckin:
                        // Check-in needs internet access; without it a toast is shown and no
                        // dialog opens. The ImageDialog result is ignored.
                        if (Connectivity.NetworkAccess != NetworkAccess.Internet)
                        {
                            UserDialogs.Instance.Toast(AppResources.NoInternetInfo);
                            break;
                        }
                        _dialogService.ShowDialog("ImageDialog", new DialogParameters(), result => { });
                        break;
                    //場域
                    case (int)ShorcutItemEnum.Field:
                        // ShowFieldList is async void and runs its own loading, choice and
                        // navigation; this command does not wait for it.
                        ShowFieldList();
                        break;
                    //團課簽到
                    case (int)ShorcutItemEnum.Attendance:
                        // SelectGroups returns null on a failed request, an empty group list or an
                        // exception, having already shown a toast in the first two cases, so null
                        // just ends this case.
                        var AttendanceGroups = await SelectGroups();
                        if (AttendanceGroups == null)
                        {
                            break;
                        }
                        List<string> rNameList = new List<string>();
                        for (int i = 0; i < AttendanceGroups.Count; i++)
                        {
                            // Entries read "GroupID.GroupName". The ID before the first dot is
                            // recovered below to find the chosen group.
                            rNameList.Add(AttendanceGroups[i].GroupID + "." + AttendanceGroups[i].GroupName);
                        }
                        string[] sb = rNameList.ToArray();
                        var action2 = await _pageDialogService.DisplayActionSheetAsync(AppResources.SelectGroupInfo, null, AppResources.Cancel, sb);
                        if (action2 != null && !action2.Equals(AppResources.Cancel))
                        {
                            // Example: choosing "12.Morning" gives "12", which is matched against
                            // each GroupID.ToString(). The whole group list and the match both go
                            // to AttendancePage.
                            var selectedGroupId = action2.Split('.')[0];
                            var GroupItem = AttendanceGroups.FirstOrDefault(g => g.GroupID.ToString() == selectedGroupId);
                            var AttendanceParameters = new NavigationParameters { { "Groups", AttendanceGroups }, { "SelectedGroup", GroupItem } };
                            await _navigationService.NavigateAsync("AttendancePage", AttendanceParameters);
                        }
                        break;
                    //商品列表
                    case (int)ShorcutItemEnum.Purchase:
                        await _navigationService.NavigateAsync("PurchasePage");
                        break;
                    //課程列表
                    case (int)ShorcutItemEnum.LessonList:
                        await _navigationService.NavigateAsync("LessonsPage");
                        break;
                    //Mioalpha心率量測
                    case (int)ShorcutItemEnum.SensorPage:
                        await _navigationService.NavigateAsync("SensorsInfoPage");
                        break;
                }
            });

            // Runs only when signed in and after two steps: a confirm alert, then a prompt whose
            // text must equal AppResources.Confirm exactly, case included. Empty, cancelled or
            // other text stops here. The member is then fetched with the stored token. On success
            // its email is stored under FakeDeleteAccount and Logout clears the session. A failed
            // response shows FailDelete and changes nothing.
            DeleteAccountCmd = new DelegateCommand(async () =>
            {
                if (!IsLogin)
                {
                    return;
                }
                if (!await Application.Current.MainPage.DisplayAlert(AppResources.ConfirmWindow, AppResources.FakeDACheck, AppResources.Confirm, AppResources.Cancel))
                {
                    return;
                }
                var result = await Application.Current.MainPage.DisplayPromptAsync(AppResources.ConfirmWindow, AppResources.FakeDAConfirm, AppResources.Confirm, AppResources.Cancel);
                if (string.IsNullOrEmpty(result))
                {
                    return;
                }
                if (!result.Equals(AppResources.Confirm))
                {
                    return;
                }
                var response = await _appService.GetMemberAysnc(Preferences.Get(SettingKey.Token.ToString(), ""));
                if (response.IsSuccessStatusCode)
                {
                    using (UserDialogs.Instance.Loading(AppResources.LoadingInfo))
                    {
                        // The body is read as a flat string dictionary that must hold an "email"
                        // key. The loading indicator stays up until Logout has finished.
                        var dict = JsonConvert.DeserializeObject<Dictionary<string, string>>(await response.Content.ReadAsStringAsync());
                        Preferences.Set(SettingKey.FakeDeleteAccount.ToString(), dict["email"]);
                        UserDialogs.Instance.Alert(AppResources.SuccessDelete);
                        await Logout();
                    }
                }
                else
                {
                    UserDialogs.Instance.Toast(AppResources.FailDelete);
                }
            });

            // Opens FieldPage without clearing the stored FieldID.
            ReSelectFieldCmd = new DelegateCommand(async () =>
            {
                await _navigationService.NavigateAsync("FieldPage");
            });

            // Proceeds only when the stored roles string contains "Admin" as a substring;
            // otherwise it silently does nothing. An absent preference reads as empty and fails
            // the test.
            ReadMeCmd = new DelegateCommand(async () =>
            {
                var roles = Preferences.Get(SettingKey.UserRoles.ToString(), "");
                if (!roles.Contains("Admin"))
                {
                    return;
                }
                await _navigationService.NavigateAsync("ReadMePage");
            });

            // Without a RenewToken, the migrate dialog opens in QR-code mode and may ask for
            // logout. With one, camera permission is requested; a grant opens QRScanPage, and a
            // refusal shows a toast.
            QRLoginCmd = new DelegateCommand(async () =>
            {
                var renewToken = Preferences.Get(SettingKey.RenewToken.ToString(), "");
                if (string.IsNullOrEmpty(renewToken))
                {
                    var dialogParameters = new DialogParameters { { "type", "QRCode" } };
                    _dialogService.ShowDialog("MigrateDialog", dialogParameters, async result =>
                    {
                        var needLogout = result.Parameters.GetValue<bool>("needLogout");
                        if (needLogout)
                        {
                            await Logout();
                        }
                    });
                }
                else
                {
                    var cameraStatus = await Permissions.RequestAsync<Permissions.Camera>();
                    if (cameraStatus != PermissionStatus.Granted)
                    {
                        UserDialogs.Instance.Toast(AppResources.CameraPermissionInfo);
                        return;
                    }
                    await _navigationService.NavigateAsync("QRScanPage");
                }
            });
        }
        /// <summary>
        /// Async void, so callers cannot await it; it rebuilds all main-page state from
        /// preferences. No token means guest state. With a token it loads the member, builds the
        /// full lists and refreshes the token, and the follow-up checks run only after a successful
        /// refresh. Any exception ends in Logout, which removes the token and calls back here, so
        /// the second pass lands in the guest branch.
        /// </summary>
        private async void CheckLogin()
        {
            try
            {
                var _token = Preferences.Get(SettingKey.Token.ToString(), "");
                if (string.IsNullOrEmpty(_token))
                {
                    NeedUpload = false;
                    IsLogin = false;
                    // Placeholder member so bindings on Member have a name to show while signed
                    // out.
                    Member = new Member() { Name = AppResources.NotSignin, ImageUrl = "" };
                    AvatorIcon = "\uf007";
                    MainPageItems = new ObservableCollection<PickerItem>()
                    {
                        new PickerItem { Name = AppResources.QuickStart, SubName = AppResources.QuickStartSubTitle, Icon = "quick_start_bg.jpg", Value = (int)ExerciseModeEnum.QuickStart },
                    };
                    ShortcutItems = new ObservableCollection<PickerItem>
                    {
                        new PickerItem { Name = AppResources.QuickStart, Value = (int)ShorcutItemEnum.ExerciseStart, Icon = '\uF017'.ToString() },
                    };
                    DABtn = new DAButton() { DABtn_Name = "", DABtn_BGColor = Color.Transparent, DABtn_BDColor = Color.Transparent };
                    MemberColor = Color.White;
                }
                else
                {
                    IsLogin = true;
                    // A stored token with no member row is logged as an analytics event. Logout
                    // then removes the token, so its nested CheckLogin builds guest state, and
                    // this run stops.
                    Member = App.Database.GetMemberAsync();
                    if (Member == null)
                    {
                        Analytics.TrackEvent("會員已登入，Member卻為null，登出");
                        await Logout();
                        return;
                    }
                    AvatorIcon = "";

                    MainPageItems = new ObservableCollection<PickerItem>()
                    {
                        new PickerItem { Name = AppResources.QuickStart, SubName = AppResources.QuickStartSubTitle, Icon = "quick_start_bg.jpg", Value = (int)ExerciseModeEnum.QuickStart },
                        new PickerItem { Name = AppResources.SmartExercise, SubName = AppResources.SmartExerciseSubTitle, Icon = "smart_exercise_bg.jpg", Value = (int)ExerciseModeEnum.SmartExercise },
                        new PickerItem { Name = AppResources.ExerciseInterval, SubName = AppResources.ExerciseIntervalSubTitle, Icon = "interval_bg.jpg", Value = (int)ExerciseModeEnum.Interval },
                        new PickerItem { Name = AppResources.ExerciseWattMode, SubName = AppResources.ExerciseWattModeSubTitle, Icon = "constant_power_bg.jpg", Value = (int)ExerciseModeEnum.Power },
                        new PickerItem { Name = AppResources.ExerciseMapPage, SubName = AppResources.ExerciseMapPageSubTitle, Icon = "map_mode_bg.jpg", Value = (int)ExerciseModeEnum.MapMyRoute },
                        new PickerItem { Name = AppResources.ExerciseTest, SubName = AppResources.ExerciseTestSubTitle, Icon = "exercise_test_bg.jpg", Value = (int)ExerciseModeEnum.ExerciseTest },
                    };
                    ShortcutItems = new ObservableCollection<PickerItem>
                    {
                        new PickerItem { Name = AppResources.MemberPage, Value = (int)ShorcutItemEnum.MemberPage, Icon = '\uF007'.ToString() },
                        new PickerItem { Name = AppResources.ExerciseLogPage, Value = (int)ShorcutItemEnum.ExerciseLogPage, Icon = '\uF56C'.ToString() },
                        new PickerItem { Name = AppResources.QuickStart, Value = (int)ShorcutItemEnum.ExerciseStart, Icon = '\uF017'.ToString() },
                        new PickerItem { Name = AppResources.SmartExercise, Value = (int)ShorcutItemEnum.SmartExercise, Icon = '\uF46D'.ToString() },
                        new PickerItem { Name = AppResources.ExerciseInterval, Value = (int)ShorcutItemEnum.ExerciseInterval, Icon = '\uF643'.ToString() },
                        new PickerItem { Name = AppResources.ExerciseWattMode, Value = (int)ShorcutItemEnum.ExerciseWattMode, Icon = '\uF44B'.ToString() },
                        new PickerItem { Name = AppResources.ExerciseMapPage, Value = (int)ShorcutItemEnum.ExerciseHrFitnessPage, Icon = '\uF4D7'.ToString() },
                        new PickerItem { Name = AppResources.ExerciseTest, Value = (int)ShorcutItemEnum.ExerciseFitnessTest, Icon = '\uF604'.ToString() },
                        new PickerItem { Name = AppResources.MachineManagement, Value = (int)ShorcutItemEnum.MachineManagement, Icon = '\uF085'.ToString() },
                        new PickerItem { Name = AppResources.PurchaseList, Value = (int)ShorcutItemEnum.Purchase, Icon = '\uF290'.ToString() },
                    };

                    DABtn = new DAButton() { DABtn_Name = AppResources.DeleteAccount, DABtn_BGColor = Color.FromHex("#BB3937"), DABtn_BDColor = Color.Black };
                    // CheckField is not awaited. Every branch except the empty-field one has no
                    // await and finishes synchronously, so a field's extra shortcut is added
                    // before the ones appended below.
                    CheckField();
                    // A result of 0 from RefreshTokenAsync is treated as an expired session: the
                    // user is logged out and told so, and none of the follow-up checks run.
                    if (await CommonHelper.RefreshTokenAsync(_appService) == 0)
                    {
                        await Logout();
                        UserDialogs.Instance.Toast(AppResources.TokenExpired);
                    }
                    else
                    {
                        // Follow-ups in order: migration colour and offer, pending-upload flag,
                        // member refresh, then shortcut additions. Check-in and field shortcuts
                        // come before role-based ones in the list.
                        CheckjalteNex();
                        CheckNonUploadExData(Member.MemberID);
                        await UpdateMemberInfo();
                        await CheckHealthCircuitUser();
                        CheckEmployee();
                    }
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                await Logout();
            }

        }

        /// <summary>
        /// Maps the stored FieldID to LogoIcon and LogoText. An empty ID sends the user to
        /// FieldPage to pick one. "0" sets the default logo with empty text. An ID not listed
        /// leaves both properties at their previous values.
        /// </summary>
        private async void CheckField()
        {
            var fieldID = Preferences.Get(SettingKey.FieldID.ToString(), "");
            if (string.IsNullOrEmpty(fieldID))
            {
                await _navigationService.NavigateAsync("FieldPage");
            }
            else
            {
                switch (fieldID)
                {
                    case "0":
                        LogoIcon = "RentaVik_Logo_White.png";
                        LogoText = "";
                        break;
                    case "000601":
                        LogoIcon = "RentaVik_Zaldera_Logo_Banner.png";
                        LogoText = "示範場域一";
                        // Only this field adds a shortcut. It appends to the collection CheckLogin
                        // has just built, so it follows the member's base shortcuts.
                        ShortcutItems.Add(new PickerItem { Name = AppResources.SensorPage, Value = (int)ShorcutItemEnum.SensorPage, Icon = '\uF2C8'.ToString() });
                        break;
                    case "0007":
                        LogoIcon = "LORVORA_Logo.png";
                        LogoText = "示範場域二";
                        break;
                    case "0008":
                        LogoIcon = "PririLin_Logo.png";
                        LogoText = "示範場域三";
                        break;
                    case "A001":
                        LogoIcon = "RentaVik_Lorvovo_Logo_Banner.png";
                        LogoText = "示範場域四";
                        break;
                    case "A002":
                        LogoIcon = "LanteVio_Logo.png";
                        LogoText = "示範場域五";
                        break;
                    case "A003":
                        LogoIcon = "DALSALIO_Logo.png";
                        LogoText = "示範場域六";
                        break;
                    case "A004":
                        LogoIcon = "ZENRELIX_Logo.png";
                        LogoText = "示範場域七";
                        break;
                    case "A005":
                        LogoIcon = "WELBENOR_Logo.png";
                        LogoText = "示範場域八";
                        break;
                    case "A006":
                        LogoIcon = "LORROREN_Logo.png";
                        LogoText = "示範場域九";
                        break;
                    case "A007":
                        LogoIcon = "LORROREN_Logo.png";
                        LogoText = "示範場域十";
                        break;
                    case "A008":
                        LogoIcon = "TALLEFEN_Logo.png";
                        LogoText = "示範場域十一";
                        break;
                    case "A009":
                        LogoIcon = "PribeFen_Logo_Banner.png";
                        LogoText = "示範場域十二";
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Fetches the member with the stored token and saves it to the local database. It also
        /// derives HrMax as 220 minus age; a birth date giving 35 years stores 185. Offline it only
        /// shows a toast, a failed response changes nothing, and exceptions are swallowed.
        /// </summary>
        private async Task UpdateMemberInfo()
        {
            try
            {
                if (Connectivity.NetworkAccess != NetworkAccess.Internet)
                {
                    UserDialogs.Instance.Toast(AppResources.NoInternetInfo);
                    return;
                }
                var response = await _appService.GetMemberAysnc(Preferences.Get(SettingKey.Token.ToString(), ""));
                if (response.IsSuccessStatusCode)
                {
                    var member = JsonConvert.DeserializeObject<Member>(await response.Content.ReadAsStringAsync());
                    var Age = CommonHelper.CalculateAge(member.Birth);
                    Preferences.Set(SettingKey.HrMax.ToString(), 220 - Age);
                    await App.Database.UpdateMemberDatasAsync(member);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The check-in and group-schedule shortcuts are added before the network test, so they show
        /// even when offline.
        /// </summary>
        private async Task CheckHealthCircuitUser()
        {
            try
            {
                // The check-in entry opens ImageDialog. The second entry is labelled
                // SelectGroupInfo but carries the Field value, so tapping it runs ShowFieldList.
                ShortcutItems.Add(new PickerItem { Name = AppResources.HCCheckin, Value = (int)ShorcutItemEnum.HCCheckin, Icon = '\uF029'.ToString() });
                ShortcutItems.Add(new PickerItem { Name = AppResources.SelectGroupInfo, Value = (int)ShorcutItemEnum.Field, Icon = '\uF073'.ToString() });
                if (Connectivity.NetworkAccess != NetworkAccess.Internet)
                {
                    UserDialogs.Instance.Toast(AppResources.NoInternetInfo);
                    return;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Tests substrings of the stored role string. "Coach" or "Employee" adds attendance, and
        /// "Coach" alone also adds the lesson list. Example: "Coach" adds both, "Employee" adds
        /// only attendance, and an empty string adds nothing.
        /// </summary>
        private void CheckEmployee()
        {
            try
            {
                var roles = Preferences.Get(SettingKey.UserRoles.ToString(), "");
                if (roles.Contains("Coach") || roles.Contains("Employee"))
                {
                    ShortcutItems.Add(new PickerItem { Name = AppResources.AttendancePage, Value = (int)ShorcutItemEnum.Attendance, Icon = '\uF7F3'.ToString() });
                    if (roles.Contains("Coach"))
                    {
                        ShortcutItems.Add(new PickerItem { Name = AppResources.LessonList, Value = (int)ShorcutItemEnum.LessonList, Icon = '\uF0B1'.ToString() });
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Runs on the main thread because it changes a bound colour and may open dialogs. Whether
        /// a RenewToken preference exists decides both MemberColor and whether the migrate offer
        /// appears.
        /// </summary>
        private void CheckjalteNex()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                var renewToken = Preferences.Get(SettingKey.RenewToken.ToString(), "");
                if (string.IsNullOrEmpty(renewToken))
                {
                    MemberColor = Color.White;
                    var dialogParameters = new DialogParameters { { "optionType", OptionType.Migrate } };
                    // Only index 0 from OptionDialog opens MigrateDialog; any other choice or a
                    // null index leaves things as they are. After migration, needLogout ends the
                    // session. Otherwise CheckLogin reruns, rebuilding the lists and repeating
                    // this check against the updated preferences.
                    _dialogService.ShowDialog("OptionDialog", dialogParameters, result =>
                    {
                        var index = result.Parameters.GetValue<int?>("index");
                        if (index != null)
                        {
                            if (index == 0)
                            {
                                _dialogService.ShowDialog("MigrateDialog", new DialogParameters(), async r =>
                                {
                                    var needLogout = r.Parameters.GetValue<bool>("needLogout");
                                    if (needLogout)
                                    {
                                        await Logout();
                                    }
                                    else
                                    {
                                        CheckLogin();
                                    }
                                });
                            }
                        }
                    });
                    return;
                }
                else
                {
                    MemberColor = Color.FromHex("#ff541e");
                }
            });
        }

        /// <summary>
        /// Replaces logSeqList with the database's log sequences for the member. The count alone
        /// decides NeedUpload, and ReUploadExDataCmd later hands this same list to UploadExDialog.
        /// </summary>
        private void CheckNonUploadExData(string memberID)
        {
            logSeqList = App.Database.GetAllLogSeqByMember(memberID);
            if (logSeqList.Count == 0)
            {
                NeedUpload = false;
            }
            else
            {
                NeedUpload = true;
            }
        }

        /// <summary>
        /// On iOS returns true with no check. Elsewhere it checks LocationWhenInUse and requests it
        /// if missing. It returns false only when that request is refused, showing a six-second
        /// toast. With permission granted but GPS off, it offers the settings page and returns true
        /// whether or not the user goes there.
        /// </summary>
        private async Task<bool> CheckLocationPermission()
        {
            if (Device.RuntimePlatform.Equals(Consts.Platform.iOS))
            {
                return true;
            }
            else
            {
                var locationPermission = Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>().Result;
                if (locationPermission != PermissionStatus.Granted)
                {
                    locationPermission = await Permissions.RequestAsync<Permissions.LocationWhenInUse>();
                    if (locationPermission == PermissionStatus.Granted)
                    {
                        if (!DependencyService.Get<IGpsDependencyService>().IsGpsEnable())
                        {
                            var confirm = await Application.Current.MainPage.DisplayAlert(AppResources.LocationPermissionTitle, AppResources.LocationPermissionInfo, AppResources.Confirm, AppResources.Cancel);
                            if (confirm)
                            {
                                DependencyService.Get<IGpsDependencyService>().OpenSettings();
                            }
                        }
                        return true;
                    }
                    else
                    {
                        UserDialogs.Instance.Toast(AppResources.InfoLocationPermission, TimeSpan.FromSeconds(6));
                        return false;
                    }
                }
                else
                {
                    if (!DependencyService.Get<IGpsDependencyService>().IsGpsEnable())
                    {
                        var confirm = await Application.Current.MainPage.DisplayAlert(AppResources.LocationPermissionTitle, AppResources.LocationPermissionInfo, AppResources.Confirm, AppResources.Cancel);
                        if (confirm)
                        {
                            DependencyService.Get<IGpsDependencyService>().OpenSettings();
                        }
                    }
                    return true;
                }
            }
        }

        /// <summary>
        /// On platforms other than iOS, subscribes for a one-time int reply on "GetBLEPermission"
        /// and then sends "CheckBLEPermission". Subscribing first means a reply delivered during
        /// Send is not missed. Replies 0 and 2 each show their own six-second toast, other values
        /// show nothing, and the handler unsubscribes after the first reply. Callers keep
        /// navigating without waiting for it.
        /// </summary>
        private void CheckBLEPermissions()
        {
            if (Device.RuntimePlatform.Equals(Consts.Platform.iOS))
            {
                return;
            }
            MessagingCenter.Subscribe<object, int>(this, "GetBLEPermission", (sender, granted) =>
            {
                switch (granted)
                {
                    case 0:
                        UserDialogs.Instance.Toast(AppResources.InfoNearbyDevicesPermission, TimeSpan.FromSeconds(6));
                        break;
                    case 2:
                        UserDialogs.Instance.Toast(AppResources.InfoNearbyDevicesPermissionConfirm, TimeSpan.FromSeconds(6));
                        break;
                }
                MessagingCenter.Unsubscribe<object, int>(this, "GetBLEPermission");
            });
            MessagingCenter.Send<MainPageViewModel>(this, "CheckBLEPermission");
        }

        /// <summary>
        /// A non-empty "message" in the dialog result opens SignupPage first. CheckLogin then runs
        /// in every case, so a login made in the dialog is picked up from the stored token.
        /// Available is restored at the end.
        /// </summary>
        private void ShowLoginDialog()
        {
            Available = false;
            _dialogService.ShowDialog("LoginDialog", async result =>
            {
                var signup = result.Parameters.GetValue<string>("message");
                if (!string.IsNullOrEmpty(signup))
                {
                    await _navigationService.NavigateAsync("SignupPage");
                }
                CheckLogin();
                Available = true;
            });
        }

        /// <summary>
        /// Confirming logs out and shows a toast. Either answer restores Available, which SignCmd
        /// cleared.
        /// </summary>
        public async void ShowLogoutDialog()
        {
            if (await Application.Current.MainPage.DisplayAlert(AppResources.ConfirmWindow, AppResources.SignoutConfirmInfo, AppResources.Confirm, AppResources.Cancel))
            {
                await Logout();
                UserDialogs.Instance.Toast(AppResources.SuccessLogout);
            }
            Available = true;
        }

        /// <summary>
        /// Deletes the local member data, then removes the session preferences (tokens, JWT,
        /// refresh times, HrMax, HC_User and roles). It then calls CheckLogin, which finds no token
        /// and builds guest state. FieldID, IntroState and the stored version are not removed, so
        /// the field choice and intro progress survive a logout.
        /// </summary>
        private async Task Logout()
        {
            await App.Database.DeleteMemberDatasAsync();
            Preferences.Remove(SettingKey.Token.ToString());
            Preferences.Remove(SettingKey.RefreshToken.ToString());
            Preferences.Remove(SettingKey.Jwt.ToString());
            Preferences.Remove(SettingKey.RenewToken.ToString());
            Preferences.Remove(SettingKey.LastRefreshTime.ToString());
            Preferences.Remove(SettingKey.RefreshExpireTime.ToString());
            Preferences.Remove(SettingKey.HrMax.ToString());
            Preferences.Remove(SettingKey.HC_User.ToString());
            Preferences.Remove(SettingKey.UserRoles.ToString());
            CheckLogin();
        }

        /// <summary>
        /// Database maintenance sheet behind ShowDatabaseCtrlCmd. The case labels compare the
        /// chosen text with the literal option strings, so a change to one must be made in both.
        /// The options show the latest log sequence as a toast, delete all exercise data, or set
        /// the stored member's resting heart rate to 72 and save it.
        /// </summary>
        public async void ShowDatabaseCtrlDialog()
        {
            var action = await Application.Current.MainPage.DisplayActionSheet("資料庫", AppResources.Cancel, null, new string[] { "顯示最新的LogSeq", "刪除ExerciseData全部資料", "將靜心率設成72" });
            if (action != null && !action.Equals(AppResources.Cancel))
            {
                switch (action)
                {
                    case "顯示最新的LogSeq":
                        UserDialogs.Instance.Toast(String.Format("{0}", App.Database.GetLastestExLogSeq()));
                        break;
                    case "刪除ExerciseData全部資料":
                        await App.Database.DeleteExerciseDatasAsync();
                        break;
                    case "將靜心率設成72":
                        var curMember = App.Database.GetMemberAsync();
                        curMember.HrRest = 72;
                        await App.Database.UpdateMemberDatasAsync(curMember);
                        break;
                }
            }
        }

        /// <summary>
        /// Loads the member's groups, with the loading indicator shown only during the request. A
        /// failed response or an empty list shows a toast and stops. Each group is listed as a
        /// 1-based number, dot, space and name. A choice stores today's date, the group name and
        /// the group's ID as FieldID, then opens HCSchedulePage. Exceptions are only written to the
        /// console.
        /// </summary>
        public async void ShowFieldList()
        {
            try
            {
                ObservableCollection<GroupItem> GroupItems;
                HttpResponseMessage response;
                using (UserDialogs.Instance.Loading(AppResources.LoadingInfo))
                {
                    response = await _appService.GetGroupAysnc(Member.MemberID);
                }
                if (response.IsSuccessStatusCode)
                {
                    var groups = JsonConvert.DeserializeObject<List<GroupItem>>(await response.Content.ReadAsStringAsync());
                    GroupItems = new ObservableCollection<GroupItem>(groups);
                    if (GroupItems.Count == 0)
                    {
                        UserDialogs.Instance.Toast(AppResources.NeverGroupInfo);
                        return;
                    }
                }
                else
                {
                    UserDialogs.Instance.Toast(AppResources.FailSearchGroup);
                    return;
                }
                List<string> rNameList = new List<string>();
                for (int i = 0; i < GroupItems.Count; i++)
                {
                    rNameList.Add((i + 1).ToString() + ". " + GroupItems[i].GroupName);
                }
                string[] sb = rNameList.ToArray();
                var action = await _pageDialogService.DisplayActionSheetAsync(AppResources.SelectGroupInfo, null, AppResources.Cancel, sb);
                if (action != null && !action.Equals(AppResources.Cancel))
                {
                    Preferences.Set(SettingKey.SelectedDate.ToString(), System.DateTime.Now.ToString("yyyy-MM-dd"));
                    // Example: choosing "2. Yoga" stores "Yoga" as Field (text after the first
                    // space). The "2" before the first dot selects GroupItems[1], whose GroupID
                    // becomes FieldID.
                    Preferences.Set(SettingKey.Field.ToString(), action.Substring(action.IndexOf(' ') + 1));
                    Preferences.Set(SettingKey.FieldID.ToString(), GroupItems[int.Parse(action.Substring(0, action.IndexOf('.'))) - 1].GroupID);
                    await _navigationService.NavigateAsync("HCSchedulePage");
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }

        /// <summary>
        /// Same request as ShowFieldList, but it returns the groups instead of listing them. Null
        /// means a failed request, no groups or an exception, and the user has already seen a toast
        /// in the first two cases.
        /// </summary>
        public async Task<ObservableCollection<GroupItem>> SelectGroups()
        {
            ObservableCollection<GroupItem> GroupItems;
            try
            {
                HttpResponseMessage response;
                using (UserDialogs.Instance.Loading(AppResources.LoadingInfo))
                {
                    response = await _appService.GetGroupAysnc(Member.MemberID);
                }
                if (response.IsSuccessStatusCode)
                {
                    var groups = JsonConvert.DeserializeObject<List<GroupItem>>(await response.Content.ReadAsStringAsync());
                    GroupItems = new ObservableCollection<GroupItem>(groups);
                    if (GroupItems.Count == 0)
                    {
                        UserDialogs.Instance.Toast(AppResources.NeverGroupInfo);
                        return null;
                    }
                }
                else
                {
                    UserDialogs.Instance.Toast(AppResources.FailSearchGroup);
                    return null;
                }
                return GroupItems;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                return null;
            }
        }

        private async void Scan()
        {
            Adapter = CrossBluetoothLE.Current.Adapter;

            var scanner = new RentaVik.BLE.BluetoothLE.RxScanner(Adapter);
            scanner.DeviceDiscovered.Subscribe(x =>
            {
            },
            ex =>
            {
            });
            scanner.ScanTimeoutElapsed.Subscribe(x =>
            {
            });
            await scanner.StartScanningForDevicesAsync();
        }

        private void IndoorBikeDataOnValueUpdated(object sender, Plugin.BLE.Abstractions.EventArgs.CharacteristicUpdatedEventArgs characteristicUpdatedEventArgs)
        {
            var c = characteristicUpdatedEventArgs.Characteristic;
            Console.WriteLine("IBD:" + c?.Value.ToHexString());
        }

        /// <summary>
        /// Bindable look of the delete-account button, with each setter raising change
        /// notifications. CheckLogin assigns a new instance on each pass rather than editing the
        /// old one.
        /// </summary>
        public class DAButton : BindableBase
        {
            private string _DABtn_Name;
            public string DABtn_Name
            {
                get => _DABtn_Name;
                set => SetProperty(ref _DABtn_Name, value);
            }
            private Color _DABtn_BGColor;
            public Color DABtn_BGColor
            {
                get => _DABtn_BGColor;
                set => SetProperty(ref _DABtn_BGColor, value);
            }
            private Color _DABtn_BDColor;
            public Color DABtn_BDColor
            {
                get => _DABtn_BDColor;
                set => SetProperty(ref _DABtn_BDColor, value);
            }
        }
    }
}
