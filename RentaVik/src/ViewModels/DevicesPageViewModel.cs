/*
 * Keeps machineModel in step with the machine that the BLE adapter has connected, and fills the
 * page's name, type, icon, colour and count properties from it. Each visit subscribes to the
 * adapter's connect and disconnect events and removes them on leaving. If the AutoConnect
 * preference is on, it first reconnects the saved devices, then runs SetDevices. Each device
 * dialog and each adapter event also ends in SetDevices. GoExercise passes the exercise type and
 * the model to the page that fits the type, first checking the watt range or the heart-rate source
 * where the type needs one.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using LanteVio.Cores;
using Plugin.BLE;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services.Dialogs;
using RentaVik.Consts;
using RentaVik.Helpers;
using RentaVik.Models.Machine;
using RentaVik.Resources;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace RentaVik.ViewModels
{
    /// <summary>
    /// The devices of one workout ("ExerciseType"): the machine, the heart-rate monitor and the
    /// cadence sensor, each chosen in DeviceListDialog. Play leads to the exercise page, or first
    /// to the type's setting page.
    /// </summary>
    public class DevicesPageViewModel : DevicesViewModelBase
    {
        private readonly IDialogService _dialogService;
        /// <summary>
        /// CrossBluetoothLE.Current is a process-wide instance, so the handlers attached to its
        /// events in OnNavigatedTo must be removed in OnNavigatedFrom, or this view model keeps
        /// getting events after the page is left.
        /// </summary>
        private readonly IAdapter adapter = CrossBluetoothLE.Current.Adapter;
        /// <summary>
        /// Set once in Initialize from the "ExerciseType" parameter. It chooses the target page in
        /// GoExercise and is also handed to MachineInfoDialog.
        /// </summary>
        private string exerciseType;
        /// <summary>
        /// Null while no machine is connected. It is kept across SetDevices runs while the same
        /// machine Guid stays connected, so the database lookup and the GATT reads happen only when
        /// the machine changes.
        /// </summary>
        private MachineModel machineModel;

        public DelegateCommand GoBackCommand { get; }
        public DelegateCommand ShowMachineDialogCmd { get; }
        public DelegateCommand ShowHRDDialogCmd { get; }
        public DelegateCommand ShowSCDDialogCmd { get; }
        public DelegateCommand GoDeviceInfoCmd { get; }
        public DelegateCommand GoExerciseCmd { get; }

        private bool _isConnect; public bool IsConnect { get => _isConnect; set => SetProperty(ref _isConnect, value); }
        /// <summary>
        /// These start values and those of PlusBg, MachineBg, MachineName and PlayColor are the
        /// ones SetDevices sets when no machine is connected, so the page looks the same before its
        /// first refresh.
        /// </summary>
        private string _plusIcon = "\uF067"; public string PlusIcon { get => _plusIcon; set => SetProperty(ref _plusIcon, value); }
        private Color _plusColor = Color.FromHex("#3E53A1"); public Color PlusColor { get => _plusColor; set => SetProperty(ref _plusColor, value); }
        private Color _plusBg = Color.FromHex("#64D0D0D0"); public Color PlusBg { get => _plusBg; set => SetProperty(ref _plusBg, value); }
        private Color _machineBg = Color.Transparent; public Color MachineBg { get => _machineBg; set => SetProperty(ref _machineBg, value); }
        private string _machineIcon; public string MachineIcon { get => _machineIcon; set => SetProperty(ref _machineIcon, value); }
        private string _machineName = AppResources.MachineNotConnect; public string MachineName { get => _machineName; set => SetProperty(ref _machineName, value); }
        private string _machineType; public string MachineType { get => _machineType; set => SetProperty(ref _machineType, value); }
        // The glyphs match those DevicesPage.BtnAutoConn_Clicked compares against.
        private string _autoConnIcon = Preferences.Get("AutoConnect", false) ? "\uF0C1" : "\uF127"; public string AutoConnIcon { get => _autoConnIcon; set => SetProperty(ref _autoConnIcon, value); }
        /// <summary>
        /// Counts every device the adapter has connected, not only the machine, monitor and sensor
        /// roles.
        /// </summary>
        private int _deviceCount; public int DeviceCount { get => _deviceCount; set => SetProperty(ref _deviceCount, value); }
        private Color _playColor = Color.Gray; public Color PlayColor { get => _playColor; set => SetProperty(ref _playColor, value); }

        public DevicesPageViewModel(INavigationService navigationService, IDialogService dialogService) : base(navigationService)
        {
            _dialogService = dialogService;
            GoBackCommand = new DelegateCommand(() => NaviToPage("MainPage"));
            ShowMachineDialogCmd = new DelegateCommand(() => ShowDeviceDialog(DeviceType.Machine));
            ShowHRDDialogCmd = new DelegateCommand(() => ShowDeviceDialog(DeviceType.HeartRate));
            ShowSCDDialogCmd = new DelegateCommand(() => ShowDeviceDialog(DeviceType.Speed_Cadence_Sensor));
            // Passes the current machineModel and exerciseType to the dialog; closing it re-reads
            // the devices, because the dialog may have changed them.
            GoDeviceInfoCmd = new DelegateCommand(() =>
            {
                // Available stays false until SetDevices in the close callback has finished, so it
                // is not set again before the refreshed state is in place.
                Available = false;
                _dialogService.ShowDialog("MachineInfoDialog", new DialogParameters { { "machineModel", machineModel }, { "ExerciseType", exerciseType } }, async result =>
                {
                    await SetDevices();
                    Available = true;
                });
            });
            GoExerciseCmd = new DelegateCommand(GoExercise);
        }

        public override void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);
            // Prism calls Initialize before OnNavigatedTo on the first visit, so exerciseType is
            // set before the first SetDevices or any command runs.
            exerciseType = parameters.GetValue<string>("ExerciseType");
        }

        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            // Connect and disconnect both change what the page shows, so both events use the same
            // refresh handler.
            adapter.DeviceConnected += Adapter_DeviceChanged;
            adapter.DeviceDisconnected += Adapter_DeviceChanged;
            // Reconnecting comes before SetDevices, so the first refresh already includes the
            // devices that came back.
            if (Preferences.Get("AutoConnect", false)) await ConnectKnownDevices();
            await SetDevices();
        }

        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            base.OnNavigatedFrom(parameters);
            adapter.DeviceConnected -= Adapter_DeviceChanged;
            adapter.DeviceDisconnected -= Adapter_DeviceChanged;
        }

        private void ShowDeviceDialog(DeviceType deviceType)
        {
            Available = false;
            _dialogService.ShowDialog("DeviceListDialog", new DialogParameters { { "deviceType", deviceType } }, async result =>
            {
                await SetDevices();
                Available = true;
            });
        }

        private void Adapter_DeviceChanged(object sender, DeviceEventArgs e)
        {
            // Adapter events may arrive off the UI thread. SetDevices sets bound properties and
            // may show a loading indicator or toasts, so it is moved to the main thread.
            Device.BeginInvokeOnMainThread(async () => await SetDevices());
        }

        /// <summary>
        /// With "AutoConnect" on, the saved machine, monitor and sensor are connected again when the
        /// page opens; one out of range is left for the lists.
        /// </summary>
        private async Task ConnectKnownDevices()
        {
            SetBLEAdapter();
            // Tried one at a time in the order machine, monitor, sensor. Guid.Empty means no
            // device is saved for that role, and a device that is already connected is skipped.
            foreach (var guid in new[] { machineGuid, hrdGuid, cscdGuid })
            {
                if (guid == Guid.Empty || adapter.ConnectedDevices.Any(x => x.Id == guid)) continue;
                try
                {
                    await adapter.ConnectToKnownDeviceAsync(guid);
                }
                catch (Exception e)
                {
                    // A failed connection is only logged, so the loop goes on to the next saved
                    // device.
                    Console.WriteLine(e.ToString());
                }
            }
        }

        /// <summary>
        /// Shows the connected devices. The machine's model is the one registered in machine
        /// management, else it is read from the machine as registering does.
        /// </summary>
        private async Task SetDevices()
        {
            var machine = GetConnectMachine();
            // Example: if the same Guid is still connected, the model is kept; if a different
            // machine or a first machine is found, it is read again; if none is found, the model
            // is cleared, so a later connection is read fresh.
            if (machine == null) machineModel = null;
            else if (machineModel == null || machineModel.MachineGuid != machine.Id) machineModel = await ReadMachineModel(machine);
            // ReadMachineModel returns null when no supported service answers or a read fails, so
            // such a machine shows as not connected.
            IsConnect = machineModel != null;
            MachineName = IsConnect ? machineModel.MachineName : AppResources.MachineNotConnect;
            // Reset before the switch, so a model whose MachineType matches no case shows an empty
            // type and no icon.
            MachineType = "";
            MachineIcon = null;
            switch (machineModel?.MachineType)
            {
                case "Treadmill":
                    MachineType = AppResources.Treadmill;
                    MachineIcon = "treadmill_icon.png";
                    break;
                case "CrossTrainer":
                    MachineType = AppResources.CrossTrainer;
                    MachineIcon = "crosstrainer_icon.png";
                    break;
                case "Rower":
                    MachineType = AppResources.Rower;
                    MachineIcon = "rower_icon.png";
                    break;
                case "IndoorBike":
                    MachineType = AppResources.IndoorBike;
                    MachineIcon = "indoorbike_icon.png";
                    break;
            }
            PlusIcon = IsConnect ? "" : "\uF067";
            PlusBg = IsConnect ? Color.Transparent : Color.FromHex("#64D0D0D0");
            MachineBg = IsConnect ? Color.FromHex("#64D0D0D0") : Color.Transparent;
            PlayColor = IsConnect ? Color.FromHex("#3E53A1") : Color.Gray;
            // The heart-rate footer is refreshed on every run as well, since a monitor may have
            // connected or dropped.
            await NotifyHRD();
            DeviceCount = adapter.ConnectedDevices.Count;
        }

        private async Task<MachineModel> ReadMachineModel(IDevice machine)
        {
            // A model registered in the database is used as stored, with no Bluetooth reads.
            var model = App.Database.GetMachineModelsAsync().FirstOrDefault(x => x.MachineGuid == machine.Id);
            if (model != null) return model;
            model = new MachineModel() { MachineGuid = machine.Id, MachineName = machine.Name };
            // The indicator is disposed when the using block ends, including the early return when
            // no service is found.
            using (UserDialogs.Instance.Loading(AppResources.LoadingInfo))
            {
                // 0x1826 is the Bluetooth SIG Fitness Machine Service. Here the range is read
                // before the device type, and the type read is skipped once the range read gives
                // null.
                var gatt = await machine.GetServiceAsync(Guid.Parse("00001826-0000-1000-8000-00805F9B34FB"));
                if (gatt != null)
                {
                    model = await BLEHelper.SetFTMSSupportRange(gatt, model);
                    if (model != null) model = await BLEHelper.GetFTMSDeviceType2(gatt, model);
                }
                else
                {
                    // UUIDType is set before each attempt, so it names the variant whose service
                    // was found: Short first, then Long.
                    model.UUIDType = "Short";
                    gatt = await machine.GetServiceAsync(UUIDs.SHORT_GATT_SERVICE);
                    if (gatt == null)
                    {
                        model.UUIDType = "Long";
                        gatt = await machine.GetServiceAsync(UUIDs.LONG_GATT_SERVICE);
                    }
                    if (gatt == null)
                    {
                        UserDialogs.Instance.Toast(AppResources.UnsupportFTMS);
                        // Returns before the check below, so only the UnsupportFTMS toast is
                        // shown.
                        return null;
                    }
                    // In this branch the device type is read before the range, unlike the FTMS
                    // branch above.
                    model = await BLEHelper.GetLanteVioDeviceType(gatt, model);
                    model = await BLEHelper.GetLanteVioSupportRange(gatt, model);
                }
            }
            // A null from any BLEHelper read ends here with the DeviceFailRead toast.
            if (model == null) UserDialogs.Instance.Toast(AppResources.DeviceFailRead);
            return model;
        }

        private void GoExercise()
        {
            // Every target page gets the same two parameters; only the page name depends on the
            // type.
            var para = new NavigationParameters { { "ExerciseType", exerciseType }, { "MachineModel", machineModel } };
            switch (exerciseType)
            {
                case "Interval":
                    NaviToPageWithParam("SettingIntervalPage", para);
                    break;
                case "Power":
                    if (RefuseWithoutWattRange()) return;
                    NaviToPageWithParam("SettingWattModePage", para);
                    break;
                case "ExerciseTest":
                    if (RefuseWithoutWattRange()) return;
                    // ExerciseTest needs a heart-rate source: a connected monitor or the
                    // AppleWatchUsed preference.
                    if (GetConnectHRD() == null && !Preferences.Get("AppleWatchUsed", false))
                    {
                        UserDialogs.Instance.Toast(AppResources.FailGoExerciseTestNoHR);
                        return;
                    }
                    NaviToPageWithParam("SettingExerciseTestPage", para);
                    break;
                case "MapMyRoute":
                    NaviToPageWithParam("ExerciseMapPage", para);
                    break;
                // Any type not named above goes straight to the exercise page without a setting
                // page.
                default:
                    NaviToPageWithParam("ExercisePage", para);
                    break;
            }
        }

        /// <summary>
        /// The Power and ExerciseTest setting pages start from the machine's watt range: a treadmill,
        /// rower or cross trainer without one is refused with the toast of its type.
        /// </summary>
        private bool RefuseWithoutWattRange()
        {
            // Example: with MaxWatt set, toast is null and the result is false for any type. With
            // MaxWatt null on an IndoorBike, no case matches, so the exercise still goes on.
            var toast = machineModel.MaxWatt != null ? null
                : machineModel.MachineType == "Treadmill" ? AppResources.UnsupportTreadmill
                : machineModel.MachineType == "Rower" ? AppResources.UnsupportRower
                : machineModel.MachineType == "CrossTrainer" ? AppResources.UnsupportCrossTrainer : null;
            if (toast != null) UserDialogs.Instance.Toast(toast);
            return toast != null;
        }
    }
}
