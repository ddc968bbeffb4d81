/*
 * Backs a dialog that shows a fitness machine's Bluetooth device information and offers firmware
 * update, wheel circumference and spin-down actions. OnDialogOpened stores the machine model and
 * optional exercise type, then GetMachineInfo connects, reads the Device Information service into
 * InfoItems and reads the FTMS feature set. For T-SoX machines it also adds a wheel row and
 * compares the firmware with the server through CheckFirmwareVer. The fields ConnectedMachine,
 * fmFeature and newVerStr are filled there and later read by the tap, close and spin-down
 * handlers, so those handlers depend on GetMachineInfo having run first. Closing disconnects
 * unless the dialog was opened with an exercise type.
 */
using Xamarin.Forms;
using Xamarin.Essentials;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services.Dialogs;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using RentaVik.Helpers;
using RentaVik.Models;
using RentaVik.Models.Machine;
using RentaVik.ViewModels;
using System.Threading.Tasks;
using System.Net.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE;
using Acr.UserDialogs;
using RentaVik.Consts;
using RentaVik.Services;
using RentaVik.BLE.FTMS;

namespace RentaVik.Dialogs.ViewModels
{
    public class MachineInfoDialogViewModel : ViewModelBase, IDialogAware
    {

        #region field
        /// <summary>
        /// Device found or connected by GetMachineInfo; every later GATT write and disconnect in
        /// this class goes through it.
        /// </summary>
        private IDevice ConnectedMachine;

        private IAppService _appService;
        private Prism.Services.Dialogs.IDialogService _dialogService;
        private INavigationService _navigationService;

        IAdapter adapter = CrossBluetoothLE.Current.Adapter;
        MachineModel machineModel;
        /// <summary>
        /// FTMS feature flags read in GetMachineInfo; stays null for vendor-protocol machines,
        /// which are allowed to continue loading without it.
        /// </summary>
        FitnessMachineFeature fmFeature;
        /// <summary>
        /// Holds the hardware-plus-firmware key sent to the server, replaced by the server's
        /// version string when the two differ; passed to DFUDialog on iOS.
        /// </summary>
        string newVerStr;
        /// <summary>
        /// Null or empty when opened outside an exercise; decides whether CloseCommand disconnects
        /// and is forwarded to SpinDownPage.
        /// </summary>
        string exerciseType;
        #endregion

        #region properties
        private ObservableCollection<PickerItem> _infoItems;
        public ObservableCollection<PickerItem> InfoItems
        {
            get => _infoItems;
            set => SetProperty(ref _infoItems, value);
        }

        private bool _canSpinDown = false;
        public bool CanSpinDown
        {
            get => _canSpinDown;
            set => SetProperty(ref _canSpinDown, value);
        }

        #endregion

        #region commands
        public DelegateCommand<PickerItem> ItemTappedCommand { get; }
        public DelegateCommand CloseCommand { get; }
        public DelegateCommand GoSpinDownCmd { get; }
        #endregion

        public MachineInfoDialogViewModel(INavigationService navigationService, IAppService appService, Prism.Services.Dialogs.IDialogService dialogService) : base(navigationService)
        {
            _appService = appService;
            _dialogService = dialogService;
            _navigationService = navigationService;

            // Dispatches on the tapped item's Value: 5 is the firmware row and 7 the wheel row
            // that GetMachineInfo adds; other values do nothing.
            ItemTappedCommand = new DelegateCommand<PickerItem>(async (infoItem) =>
            {
                switch (infoItem.Value)
                {
                    case 5: //Firmware Update
                        // The firmware row acts only when it carries an icon, which GetMachineInfo
                        // sets when the server reports a different version.
                        if (!string.IsNullOrEmpty(infoItem.Icon))
                        {
                            switch (Device.RuntimePlatform)
                            {
                                case Device.iOS:
                                    Available = false;
                                    {
                                        DialogParameters dialogParameters = new DialogParameters();
                                        dialogParameters.Add("newVerStr", newVerStr);
                                        dialogParameters.Add("machineGuid", String.Format("{0}", machineModel.MachineGuid));
                                        // After the update dialog closes, the info is read again
                                        // so the list shows the firmware now on the machine.
                                        _dialogService.ShowDialog("DFUDialog", dialogParameters, async (result) =>
                                        {
                                            await GetMachineInfo();
                                            Available = true;
                                        });
                                        break;
                                    }
                                case Device.Android:
                                    // Android hands the update to a separate app by package id,
                                    // then releases the BLE link and closes this dialog.
                                    DependencyService.Get<IAppLauncher>().LaunchApp("com.valvinor.tsoxdfu");
                                    await adapter.DisconnectDeviceAsync(ConnectedMachine);
                                    Available = false;
                                    RequestClose(new DialogParameters());
                                    break;
                            }
                        }
                        break;
                    case 7://wheel
                        // Prompts with the stored circumference (default 2097) as initial text;
                        // cancel or non-numeric input leaves everything unchanged.
                        string wheelCircumference = await Application.Current.MainPage.DisplayPromptAsync(Resources.AppResources.WheelCircumference, null, Resources.AppResources.Confirm, Resources.AppResources.Cancel, Preferences.Get("WheelCircumference", 2097).ToString(), -1, keyboard: Keyboard.Numeric, "");
                        int cm;
                        if (int.TryParse(wheelCircumference, out cm))
                        {
                            // The value sent is cm*10 and must fit an unsigned 16-bit field while
                            // being at least 256, so accepted input runs from 26 to 6553.
                            if (cm * 10 < 256 || cm * 10 > 65535)
                            {
                                UserDialogs.Instance.Toast(Resources.AppResources.WheelError);
                                break;
                            }

                            // 0x1826 is the Bluetooth Fitness Machine service; without it there is
                            // no control point to write to.
                            var service = await ConnectedMachine.GetServiceAsync(Guid.Parse("00001826-0000-1000-8000-00805f9b34fb"));
                            if (service == null)
                            {
                                UserDialogs.Instance.Toast(Resources.AppResources.UnsupportFTMS);
                                break;
                            }
                            //static ushort to bitinfo
                            string _cm = (cm * 10).ToString("X4");
                            // Formats as four hex digits, then swaps the two byte pairs into
                            // little-endian order: 2097 becomes 20970, then "51EA", then "EA51".
                            _cm = _cm.Substring(2, 2) + _cm.Substring(0, 2);

                            bool written = false;
                            try
                            {
                                // 0x2AD9 is the FTMS control point; the payload is the byte 0x12
                                // followed by the two value bytes, for example {0x12, 0xEA, 0x51}.
                                var m_CccdCharacteristic = await service.GetCharacteristicAsync(Guid.Parse("00002ad9-0000-1000-8000-00805f9b34fb"));
                                written = m_CccdCharacteristic != null && await m_CccdCharacteristic.WriteAsync(ToByteArray("12" + _cm));
                            }
                            catch (Exception Ex)
                            {
                                Microsoft.AppCenter.Crashes.Crashes.TrackError(Ex);
                            }
                            // The preference and the shown value change only after a confirmed
                            // write; an exception is logged and counts as a failed save.
                            if (written)
                            {
                                Preferences.Set("WheelCircumference", cm);
                                infoItem.SubName = String.Format("{0}mm", cm);
                                UserDialogs.Instance.Toast(Resources.AppResources.SuccessSave);
                            }
                            else
                            {
                                UserDialogs.Instance.Toast(Resources.AppResources.FailSave);
                            }
                        }
                        break;

                }
            });
            CloseCommand = new DelegateCommand(async () =>
            {
                Available = false;
                // A connection opened for an exercise is kept; otherwise it is released before
                // closing.
                if (String.IsNullOrEmpty(exerciseType)&& ConnectedMachine!=null)
                {
                    await adapter.DisconnectDeviceAsync(ConnectedMachine);
                }
                RequestClose(new DialogParameters());
            });
            GoSpinDownCmd = new DelegateCommand(() =>
            {
                GoSpinDown();
            });
        }
        public event Action<IDialogParameters> RequestClose;
        public bool CanCloseDialog()
        {
            return true;
        }


        public void OnDialogClosed()
        {

        }

        /// <summary>
        /// async void: exceptions inside GetMachineInfo are caught there, and the list fills in
        /// after the dialog is already visible.
        /// </summary>
        public async void OnDialogOpened(IDialogParameters parameters)
        {
            machineModel = parameters.GetValue<MachineModel>("machineModel");
            exerciseType = parameters.GetValue<string>("ExerciseType");
            await GetMachineInfo();
        }
        /// <summary>
        /// Each failure path shows a toast, and the ones after a connection exists also disconnect,
        /// some closing the dialog as well. Later steps index the list from
        /// BLEHelper.GetFTMSDeviceInfo: entry 3 is compared with T-SoX, entry 5 is used as the
        /// firmware version and entry 6 as the hardware version.
        /// </summary>
        private async Task GetMachineInfo()
        {

            try
            {
                // Reuses an already-connected device before falling back to BLEHelper.GetMachine.
                ConnectedMachine = GetConnectMachine();
                if (ConnectedMachine == null)
                    ConnectedMachine = await BLEHelper.GetMachine(machineModel);

                // The loading indicator is disposed on every return from this block.
                using (UserDialogs.Instance.Loading(Resources.AppResources.GetMachineInfo))
                {
                    if (ConnectedMachine == null)
                    {
                        UserDialogs.Instance.Toast(Resources.AppResources.FailConnectMachine);
                        return;
                    }
                    // 0x180A is the standard Bluetooth Device Information service.
                    var service = await ConnectedMachine.GetServiceAsync(Guid.Parse("0000180A-0000-1000-8000-00805F9B34FB"));

                    if (service == null)
                    {
                        await adapter.DisconnectDeviceAsync(ConnectedMachine);
                        UserDialogs.Instance.Toast(Resources.AppResources.FailGetMachineInfo);
                        return;
                    }

                    InfoItems = await BLEHelper.GetFTMSDeviceInfo(service, machineModel);

                    if (InfoItems == null)
                    {
                        await adapter.DisconnectDeviceAsync(ConnectedMachine);
                        UserDialogs.Instance.Toast(Resources.AppResources.DeviceFailRead);
                        Available = false;
                        RequestClose(new DialogParameters());
                        return;
                    }
                    fmFeature = await BLEHelper.GetFitnessMachineFeature(ConnectedMachine);
                    // A vendor-protocol machine (MeterID set) has no FTMS feature to read, and no spin-down.
                    if (fmFeature == null && machineModel.MeterID == null)
                    {
                        await adapter.DisconnectDeviceAsync(ConnectedMachine);
                        UserDialogs.Instance.Toast(Resources.AppResources.DeviceFailRead);
                        Available = false;
                        RequestClose(new DialogParameters());
                        return;
                    }
                    // Spin-down is offered only when the FTMS flags support it and the machine
                    // type is IndoorBike.
                    CanSpinDown = fmFeature?.TargetSetting.SpinDownControl == true;
                    if (!machineModel.MachineType.Equals("IndoorBike"))
                    {
                        CanSpinDown = false;
                    }
                    // Machines whose entry 3 isn't T-SoX stop here, without the wheel row or the
                    // firmware check.
                    if (!InfoItems[3].SubName.Equals("T-SoX"))
                    {
                        return;
                    }
                    InfoItems.Add(new PickerItem()
                    {
                        Name = Resources.AppResources.WheelCircumference,
                        SubName = String.Format("{0}mm", Preferences.Get("WheelCircumference", 2097)),
                        Value = 7
                    });

                    //檢查有無最新版韌體升級功能
                    if (!await CheckFirmwareVer(InfoItems[6].SubName, InfoItems[5].SubName))
                    {
                        // Reached only when CheckFirmwareVer reports a different server version;
                        // the icon is what lets ItemTappedCommand act on the firmware row.
                        InfoItems[5].Icon = "\uF06A";
                    }
                    InfoItems[5].IconColor = Color.Red;
                }
            }
            catch (Exception Ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(Ex);
            }
        }
        /// <summary>
        /// Returns true when no update should be offered: a missing version, no internet, a failed
        /// request, or a server reply equal to the local key. The key strips dots from the hardware
        /// version and appends the firmware version, so "1.0" and "211" give "10211"; quotes are
        /// removed from the reply before comparing, and on a mismatch newVerStr takes the server
        /// value.
        /// </summary>
        private async Task<bool> CheckFirmwareVer(string hardwareVer, string firmwareVer)
        {
            if (hardwareVer == null || firmwareVer == null)
                return true;

            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                UserDialogs.Instance.Toast(Resources.AppResources.NoInternetInfoFC);
                return true;
            }
            newVerStr = hardwareVer.Replace(".", "") + firmwareVer;
            HttpResponseMessage response = await _appService.GetFirmwareVersion(newVerStr);
            if (response.IsSuccessStatusCode)
            {
                string verStr = await response.Content.ReadAsStringAsync();

                if (!verStr.Replace("\"", "").Equals(newVerStr))
                {
                    newVerStr = verStr.Replace("\"", "");
                    return false;
                }
                else
                {
                    return true;
                }
            }
            return true;
        }

        private async void GoSpinDown()
        {
            try
            {
                if (!fmFeature.TargetSetting.SpinDownControl)
                {
                    UserDialogs.Instance.Toast(Resources.AppResources.UnsupportSpinDown);
                    return;
                }

                if (await Application.Current.MainPage.DisplayAlert(Resources.AppResources.ConfirmWindow, Resources.AppResources.GoSpinDownInfo, Resources.AppResources.Confirm, Resources.AppResources.Cancel))
                {
                    // Closes with message GoSpinDown first, so OptionDialogViewModel's callback
                    // also closes its own dialog, then SpinDownPage opens with the exercise type.
                    RequestClose(new DialogParameters { { "message", "GoSpinDown" } });
                    NavigationParameters navigationParams = new NavigationParameters
                    {
                        { "ExerciseType", exerciseType }
                    };
                    await _navigationService.NavigateAsync("SpinDownPage", navigationParams);
                }
            }
            catch (Exception Ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(Ex);
            }
        }
        /// <summary>
        /// Reads each pair of hex characters as one byte, so "12EA51" gives {0x12, 0xEA, 0x51}; an
        /// odd-length string throws on its last single character, and non-hex text throws
        /// FormatException.
        /// </summary>
        public static byte[] ToByteArray(String hex)
        {
            return Enumerable.Range(0, hex.Length)
                             .Where(x => x % 2 == 0)
                             .Select(x => Convert.ToByte(hex.Substring(x, 2), 16))
                             .ToArray();
        }
    }
}
