/*
 * Runs a firmware update dialog that downloads a firmware zip and flashes it to a device over
 * Bluetooth. OnDialogOpened reads the version string, update type and device id from the dialog
 * parameters. The constructor queues a main-thread load of the release notes; if that runs before
 * OnDialogOpened sets newVerStr, GetFirmwareLog returns an empty log. DFUCommand checks internet
 * and Bluetooth, downloads the file, saves it through the platform IUpdateFirmwareService, then
 * builds a DfuInstallation and starts it. The installation's state events set the title, close
 * text and IsComplete.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using Plugin.BLE.Abstractions.Contracts;
using Prism.Navigation;
using Prism.Services;
using Prism.Services.Dialogs;
using Prism.Commands;
using SkiaSharp;
using System.IO.Compression;
using Laerdal.Dfu;
using Laerdal.Dfu.EventArgs;
using Laerdal.Dfu.Enums;
using System.Linq;
using RentaVik.Services;
using static RentaVik.Resources.AppResources;
using System.IO;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using RentaVik.Models.Member;
using Xamarin.CommunityToolkit;
using Xamarin.CommunityToolkit.Extensions;
using Acr.UserDialogs;
using Plugin.BLE;
using Prism.Common;
using RentaVik.ViewModels;
using Xamarin.Essentials;

namespace RentaVik.Dialogs.ViewModels
{
    public class DFUDialogViewModel : ViewModelBase, IDialogAware
    {
        private IAppService _appService;
        private string sMachineGuid;
        private string fileUrl;
        private string newVerStr;
        private string updateType;

        #region Properties

        /// <summary>
        /// Starts true so the dialog is idle before an update; DFUCommand sets it false, and only a
        /// Disconnecting or Aborted state or a caught exception sets it true again.
        /// </summary>
        private bool _isComplete = true;
        public bool IsComplete
        {
            get { return _isComplete; }
            set
            {
                SetProperty(ref _isComplete, value);
            }
        }
        
        private string _firmwareTitle;
        public string FirmwareTitle
        {
            get { return _firmwareTitle; }
            set
            {
                SetProperty(ref _firmwareTitle, value);
            }
        }
        
        private string _firmwareLog;
        public string FirmwareLog
        {
            get { return _firmwareLog; }
            set
            {
                SetProperty(ref _firmwareLog, value);
            }
        }
        
        /// <summary>
        /// Stays "Cancel" unless the update reaches the Disconnecting state, which changes it to
        /// "Done".
        /// </summary>
        private string _closeText = "Cancel";
        public string CloseText
        {
            get { return _closeText; }
            set
            {
                SetProperty(ref _closeText, value);
            }
        }
        
        private DfuInstallation _dfuInstallation;

        /// <summary>
        /// Needs both sMachineGuid and fileUrl, so it is called only after the download has set
        /// fileUrl; each call creates a new installation with the three handlers attached.
        /// </summary>
        private void GetDfuInstallation()
        {
            DfuInstallation = new DfuInstallation(sMachineGuid, fileUrl);
            DfuInstallation.ErrorOccured += DfuInstallationOnErrorOccured;
            DfuInstallation.StateChanged += DfuInstallationOnStateChanged;
            DfuInstallation.ProgressChanged += DfuInstallationOnProgressChanged;
            DfuInstallation.EnableUnsafeExperimentalButtonlessServiceInSecureDfu = true;
        }

        /// <summary>
        /// Progress is only written to the console; nothing in the dialog shows it.
        /// </summary>
        private static void DfuInstallationOnProgressChanged(object sender, DfuProgressChangedEventArgs e)
        {
            Console.WriteLine($"Progress : {e.Progress} ");
        }

        private void DfuInstallationOnStateChanged(object sender, DfuState e)
        {
            Console.WriteLine($"State : {e} ({(int)e}) ");
            switch ((int)e)
            {
                // Reaching Disconnecting is taken as success. Aborted shows the failure title but
                // leaves CloseText unchanged; every other state only logs.
                case (int)DfuState.Disconnecting:
                    FirmwareTitle = $"{SuccessUpdate}";
                    CloseText = $"Done";
                    IsComplete = true;
                    break;
                case (int)DfuState.Aborted: //意外斷線
                    FirmwareTitle = $"{FailUpdate}";
                    IsComplete = true;
                    break;
                default:
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Errors are only logged; the dialog relies on a later Aborted state to show failure.
        /// </summary>
        private static void DfuInstallationOnErrorOccured(object sender, DfuErrorEventArgs e)
        {
            Console.WriteLine($"Error : {e.Error} ({(int)e.Error}) ");
            Console.WriteLine($"Error Message : {e.Message}");
        }
        
        public DfuInstallation DfuInstallation
        {
            get { return _dfuInstallation; }
            set { SetProperty(ref _dfuInstallation, value); }
        }
        #endregion

        public DelegateCommand DFUCommand { get; }
        public DelegateCommand CloseCommand { get; }

        public DFUDialogViewModel(INavigationService navigationService, IDialogService dialogService, IAppService appService) : base(navigationService)
        {
            _appService = appService;

            // Queued rather than awaited, so the constructor returns at once and the log fills in
            // later.
            Device.BeginInvokeOnMainThread(async () =>
            {
                var newVerInfo = NewVerInfo;
                var log =  await GetFirmwareLog();
                FirmwareLog = newVerInfo + "\n"+log;
            });
            
            CloseCommand = new DelegateCommand(() =>
            {
                RequestClose.Invoke(new DialogParameters());
            });
            
            DFUCommand = new DelegateCommand(async () =>
            {
                try
                {
                    if (Connectivity.NetworkAccess != NetworkAccess.Internet)
                    {
                        UserDialogs.Instance.Toast(NoInternetInfoFD);
                        return;
                    }
                    else if (!CrossBluetoothLE.Current.IsOn)
                    {
                        UserDialogs.Instance.Toast(NoBluetoothInfoFU);
                        return;
                    }

                    // IsComplete goes false only after both checks pass, so a toast for a missing
                    // connection leaves the dialog state unchanged.
                    Available = false;
                    IsComplete = false;
                    HttpClient httpClient = new HttpClient(new HttpClientHandler());
                    // The loading indicator covers only the download and save; it is disposed
                    // before the transfer to the device starts.
                    using (UserDialogs.Instance.Loading(DownloadingInfo))
                    {
                        string httpHeaderUrl;
                        // An empty or null updateType uses the first server path and adds ".zip"
                        // before the request. Any other value uses the second path with a bearer
                        // token taken from the stored "Token" preference, or an empty token if
                        // none is stored.
                        if (string.IsNullOrEmpty(updateType))
                        {
                            httpHeaderUrl = (Environment.GetEnvironmentVariable("RENTAVIK_SERVER") ?? "https://api.vendor-updates.example") + "/v2/firmware/download/";
                            newVerStr += ".zip";
                        }
                        else
                        {
                            httpHeaderUrl = (Environment.GetEnvironmentVariable("RENTAVIK_SERVER") ?? "https://app.partner-portal.example") + "/firmware/rentavik/";
                            httpClient.DefaultRequestHeaders.Authorization =
                                new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", Xamarin.Essentials.Preferences.Get("Token", ""));
                        }

                        using (Stream file = await httpClient.GetStreamAsync(httpHeaderUrl + newVerStr))
                        {
                            // In the token branch the requested name has no ".zip" added yet, so
                            // it is added here for the local file name.
                            if (!newVerStr.Contains(".zip"))
                            {
                                newVerStr += ".zip";
                            }

                            fileUrl =
                                DependencyService.Get<IUpdateFirmwareService>().DownloadFile(file,newVerStr ?? "");
                        }
                    }

                    GetDfuInstallation();
                    DfuInstallation.Start();
                }
                catch (Exception ex)
                {
                    Crashes.TrackError(ex);
                    IsComplete = true;
                    UserDialogs.Instance.Alert($"{ex}");
                    Console.WriteLine($"This way:{ex}");
                }
            });
            
        }
        
        /// <summary>
        /// Returns an empty string when there is no version or no internet, the response body on
        /// success, and NoVerInfo for any non-success status.
        /// </summary>
        private async Task<string> GetFirmwareLog()
        {
            if (newVerStr == null)
            {
                return "";
            }

            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                UserDialogs.Instance.Toast(NoInternetInfo);
                return "";
            }

            var response = await _appService.GetFirmwareLog(newVerStr);
            string content;
            if (response.IsSuccessStatusCode)
            {
                content = await response.Content.ReadAsStringAsync();
            }
            else
            {
                content = NoVerInfo;
            }

            return content;
        }

        public event Action<IDialogParameters> RequestClose;

        public bool CanCloseDialog()
        {
            // 對話框是否可關閉
            return true;
        }

        public void OnDialogClosed()
        {
            // 關閉視窗之前
        }

        public void OnDialogOpened(IDialogParameters parameters)
        {
            newVerStr = parameters.GetValue<string>("newVerStr");
            updateType = parameters.GetValue<string>("updateType");
            // For example, with newVerStr "1.2.3" the title is the NewFirmwareTitle resource, a
            // line break, the Version resource, a full-width colon, then "1.2.3".
            FirmwareTitle = NewFirmwareTitle + "\n" + Resources.AppResources.Version + "：" + newVerStr;
            if (Device.RuntimePlatform.Equals("iOS"))
            {
                sMachineGuid = parameters.GetValue<string>("machineGuid");
            }
            else
            {
                // Takes everything from index 24, so the id must have at least 36 characters or
                // Substring throws. For example, a tail of "a1b2c3d4e5f6" becomes
                // "A1:B2:C3:D4:E5:F6"; characters after the first twelve of the tail are dropped.
                var cpuVer = parameters.GetValue<string>("machineGuid").Substring(24);
                sMachineGuid = (cpuVer.Substring(0,2)+":"+cpuVer.Substring(2,2)+":"+cpuVer.Substring(4,2)+":"+cpuVer.Substring(6,2)+":"+cpuVer.Substring(8,2)+":"+cpuVer.Substring(10,2)).ToUpper();
            }
        }
    }
}
