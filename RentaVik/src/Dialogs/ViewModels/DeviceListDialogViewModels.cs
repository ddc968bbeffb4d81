/*
 * Lists nearby Bluetooth LE devices for a dialog whose kind comes from the "deviceType" parameter:
 * a training machine, a machine to add, a heart-rate sensor or a speed/cadence sensor.
 * OnDialogOpened picks the service filter and title, then ScanDevice clears the list, adds
 * already-connected devices, subscribes Adapter_DeviceDiscovered and starts a 60-second scan.
 * OnDialogClosed removes that subscription. A tap either reads a machine's capabilities and stores
 * it in the local database (MachineAdd), or connects the device and saves its id in Preferences
 * for the other kinds. CloseDialog stops the scan and reports through "needSet" whether anything
 * was chosen.
 */
using LanteVio.Cores;
using Acr.UserDialogs;
using Plugin.BLE;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services.Dialogs;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using RentaVik.Consts;
using RentaVik.Helpers;
using RentaVik.Models;
using RentaVik.Models.Machine;
using RentaVik.Resources;
using RentaVik.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace RentaVik.Dialogs.ViewModels
{
    public class DeviceListDialogViewModels : ViewModelBase, IDialogAware
    {
        /// <summary>
        /// Taken once from the shared CrossBluetoothLE adapter. Scanning, connecting, disconnecting
        /// and the discovery event all go through this one object.
        /// </summary>
        private IAdapter adapter = CrossBluetoothLE.Current.Adapter;
        public event Action<IDialogParameters> RequestClose;

		/// <summary>
		/// Assigned only on the MachineAdd path, and FuncDeviceFailRead disconnects whatever it
		/// holds, so that helper is only meaningful after that path has connected a device.
		/// </summary>
		IDevice ConnectedMachine;

		private DeviceType _DeviceType;				//Dialog類型; Machine, MachineAdd, HeartRate, Speed_Cadence_Sensor
        private ObservableCollection<DeviceItem> _devices;			//搜尋到的藍芽裝置清單
		private List<MachineModel> _localMachines;					//本機紀錄的機台資料庫
		private string _listTitle;
		
        public ObservableCollection<DeviceItem> Devices
        {
            get => _devices;
            set => SetProperty(ref _devices, value);
        }
        /// <summary>
        /// Loaded only for MachineAdd. It is used in ScanDevice and Adapter_DeviceDiscovered to
        /// hide machines whose id is already saved.
        /// </summary>
        public List<MachineModel> LocalMachines
        {
            get => _localMachines;
            set => SetProperty(ref _localMachines, value);
        }
        public string ListTitle
        {
            get => _listTitle;
            set => SetProperty(ref _listTitle, value);
        }


        public DelegateCommand CloseCommand { get; }

        private bool canAppleWatch;
        /// <summary>
        /// Becomes true only for the HeartRate dialog on iOS and is never set back to false here.
        /// </summary>
        public bool CanAppleWatch
        {
            get => canAppleWatch;
            set => SetProperty(ref canAppleWatch, value);
        }
        public DelegateCommand AppleWatchCmd { get; }
        public DelegateCommand<DeviceItem> ItemTappedCommand { get; }
        public DeviceListDialogViewModels(INavigationService navigationService)
            : base(navigationService)
        {
            //點擊取消Btn:結束["掃描Device"],回前頁
            CloseCommand = new DelegateCommand(async () => {
                // Available is cleared before closing so further taps are ignored while the scan
                // stops. Passing false tells the caller nothing was selected.
                Available = false;
                await CloseDialog(false);
            });
            AppleWatchCmd = new DelegateCommand(async () => {
                // The "AppleWatchUsed" preference works as a toggle. Turning it off leaves the
                // dialog open, while turning it on closes the dialog with needSet true.
                if (Preferences.Get("AppleWatchUsed", false))
                {
                    // ConfirmAsync returns true when the user confirms, so declining leaves the
                    // preference unchanged.
                    bool cancel = await Acr.UserDialogs.UserDialogs.Instance.ConfirmAsync("", AppResources.StopHRSync??"", null, null);
                    if (!cancel) return;
                    Preferences.Set("AppleWatchUsed", false);
                }
                else
                {
                    bool cancel = await Acr.UserDialogs.UserDialogs.Instance.ConfirmAsync(AppResources.StartHRSyncInfo ?? "", AppResources.StartHRSync ?? "", null, null);
                    if (!cancel) return;
                    Preferences.Set("AppleWatchUsed", true);
                    await CloseDialog(true);
                }
            });

            //點擊裝置:連裝置->>連藍芽特徵 <--帶不出裝置資料時,要取消帶回
            ItemTappedCommand = new DelegateCommand<DeviceItem>(async (device) => {
                try
                {
                    // Every path that leaves without closing the dialog must set Available back to
                    // true. If it stays false, later taps are ignored. The catch block also
                    // restores it.
                    Available = false;
                    if (device != null)
                    {
                        //沒開藍芽:禁止執行
                        if (!CrossBluetoothLE.Current.IsOn)
                        {
                            UserDialogs.Instance.Toast(AppResources.NoBluetoothInfo);
                            Available = true;
                            return;
                        }
                        #region deviceType = MachineAdd
                        // The MachineAdd path connects only long enough to read the machine's type
                        // and supported ranges, saves a MachineModel, disconnects and closes. It
                        // never writes the MachineGuid preference.
                        if (_DeviceType == DeviceType.MachineAdd)
                        {
                            bool conn = await UserDialogs.Instance.ConfirmAsync(AppResources.AddMachine
                                                                                       +" '" + device.Name + "'?"
                                                                                       , null, null, null);
                            if (!conn)
                            {
                                Available = true;
                                return;
                            }
                            using (UserDialogs.Instance.Loading(AppResources.LoadingInfo, null, null, true))
                            {
                                #region 判斷是否連線裝置
                                if (!device.IsConnected)
                                {
                                    var cancellationTokenSource = new CancellationTokenSource();
                                    await adapter.ConnectToDeviceAsync(device.Device, new ConnectParameters(true, true), cancellationTokenSource.Token);
                                }
                                // The IDevice is looked up again in ConnectedDevices by id,
                                // because the service lookups below run on the adapter's connected
                                // instance.
                                ConnectedMachine = adapter.ConnectedDevices.Where(x => x.Id.Equals(device.Id)).FirstOrDefault();
                                #endregion
                                MachineModel model = new MachineModel() { MachineGuid = device.Id, MachineName = device.Name };
                                // Services are probed in a fixed order: this UUID first, then the
                                // short vendor service, then the long one. The first one found
                                // decides which BLEHelper methods read the model. UUIDType is
                                // recorded only for the short and long cases.
                                var gatt = await ConnectedMachine.GetServiceAsync(Guid.Parse("00001826-0000-1000-8000-00805F9B34FB"));
                                if (gatt != null)
                                {
                                    // A null model means the support range could not be read.
                                    // FuncDeviceFailRead disconnects, shows a toast and restores
                                    // Available before the return.
                                    model = await BLEHelper.SetFTMSSupportRange(gatt, model);
                                    if (model == null)
                                    {
                                        await FuncDeviceFailRead();
                                        return;
                                    }
                                    model = await BLEHelper.GetFTMSDeviceType2(gatt, model);
                                }
                                else
                                {
                                    gatt = await ConnectedMachine.GetServiceAsync(UUIDs.SHORT_GATT_SERVICE);
                                    if (gatt != null)
                                    {
                                        model.UUIDType = "Short";
                                        model = await BLEHelper.GetLanteVioDeviceType(gatt, model);
                                        model = await BLEHelper.GetLanteVioSupportRange(gatt, model);
                                        if (model == null)
                                        {
                                            await FuncDeviceFailRead();
                                            return;
                                        }
                                    }
                                    else
                                    {
                                        gatt = await ConnectedMachine.GetServiceAsync(UUIDs.LONG_GATT_SERVICE);
                                        if (gatt != null)
                                        {
                                            model.UUIDType = "Long";
                                            model = await BLEHelper.GetLanteVioDeviceType(gatt, model);
                                            model = await BLEHelper.GetLanteVioSupportRange(gatt, model);
                                            if (model == null)
                                            {
                                                await FuncDeviceFailRead();
                                                return;
                                            }
                                        }
                                        else
                                        {
                                            // If none of the three services exists, the machine is
                                            // disconnected and rejected without saving anything.
                                            await adapter.DisconnectDeviceAsync(ConnectedMachine);
                                            UserDialogs.Instance.Toast(AppResources.UnsupportFTMS);
                                            Available = true;
                                            return;
                                        }
                                    }
                                }
                                // The model is saved before disconnecting and closing, so the
                                // caller receiving needSet true can already load it from the
                                // database.
                                await App.Database.InsertMachineModelAsync(model);
                                await adapter.DisconnectDeviceAsync(ConnectedMachine);
                                await CloseDialog(true);
                            }
                            Available = true;
                            return;
                        }
                        #endregion
                        #region deviceType = Machine, HeartRate, Speed_Cadence_Sensor
                        // Tapping a connected device disconnects it and leaves the dialog open.
                        if (device.IsConnected)
                            await DisconnectDeviceAsync(device);
                        else
                        {
                            //一次只能有一台跑步機連線
                            DeviceItem dt = Devices.Where(x => x.IsConnected).FirstOrDefault();
                            if (dt != null)
                            {
                                // If the user declines, or fails, to drop the current connection,
                                // the tap stops there. This keeps at most one device of this list
                                // connected.
                                if (!await DisconnectDeviceAsync(dt))//結束既有跑步機
                                {
                                    Available = true;
                                    return;
                                }
                            }
                            //選取裝置.結束
                            if (await ConnectDeviceAsync(device))
                            {
                                switch (_DeviceType)
                                {
                                    case DeviceType.Machine:
                                        // A device chosen as the machine is removed from the
                                        // cadence-sensor slot if it was stored there, so one id is
                                        // not kept under both keys.
                                        Preferences.Set("MachineGuid", device.Id.ToString());
                                        if (device.Id.ToString().Equals(Preferences.Get("CSCDGuid", "")))
                                            Preferences.Remove("CSCDGuid");
                                        break;
                                    case DeviceType.HeartRate:
                                        Preferences.Set("HRDGuid", device.Id.ToString());
                                        break;
                                    case DeviceType.Speed_Cadence_Sensor:
                                        Preferences.Set("CSCDGuid", device.Id.ToString());
                                        break;
                                }
                                await CloseDialog(true);
                            }
                        }
                        #endregion
                        Available = true;
                    }
                }
                catch (Exception ex)
                {
                    // Any exception on either path is sent to App Center Crashes and shown in full
                    // as a toast. Available is restored so the list can be tapped again.
                    Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                    UserDialogs.Instance.Toast(ex.ToString());
                    System.Console.WriteLine(ex.ToString());
                    Available = true;
                }
            });
        }
        #region 連裝置失敗
        /// <summary>
        /// Shared exit for a failed capability read on the MachineAdd path. It disconnects
        /// ConnectedMachine, tells the user, and re-enables taps.
        /// </summary>
        private async Task FuncDeviceFailRead()
        {
            await adapter.DisconnectDeviceAsync(ConnectedMachine);
            UserDialogs.Instance.Toast(AppResources.DeviceFailRead);
            Available = true;
        }
        #endregion
        #region adapter 【掃描藍芽裝置】
        /// <summary>
        /// ScanDevice must run only once per opened dialog, because each call adds another
        /// DeviceDiscovered subscription and OnDialogClosed removes just one.
        /// </summary>
        private void ScanDevice(Guid[] serviceGuids = null)
        {
            // 【清空】裝置清單,【事件】註冊裝置搜尋【Device_discovered】,搜尋60秒
            Devices = new ObservableCollection<DeviceItem>();
            adapter.DeviceDiscovered += Adapter_DeviceDiscovered;
            // The adapter's ScanTimeout is in milliseconds, so 60000 stops the scan after 60
            // seconds.
            adapter.ScanTimeout = 60000;

            #region [掃描中即測試是否有在adapter的已連裝置清單]
            // Devices already connected to the adapter may not show up in a scan. Any whose id
            // matches the Preferences key for this dialog kind is added first. Machine and
            // MachineAdd both use "MachineGuid".
            if (adapter.ConnectedDevices.Count > 0)
            {
                string guid = "";
                switch (_DeviceType)
                {
                    case DeviceType.Machine:
                    case DeviceType.MachineAdd:
                        guid = Preferences.Get("MachineGuid", "");
                        break;
                    case DeviceType.HeartRate:
                        guid = Preferences.Get("HRDGuid", "");
                        break;
                    case DeviceType.Speed_Cadence_Sensor:
                        guid = Preferences.Get("CSCDGuid", "");
                        break;
                }
                foreach (var device in adapter.ConnectedDevices.Where(x => x.Id.ToString().Equals(guid)))
                {
                    // For MachineAdd, a connected machine that is already saved locally is left
                    // out. Other kinds add the match unconditionally.
                    if (_DeviceType != DeviceType.MachineAdd || LocalMachines.FirstOrDefault(d => d.MachineGuid == device.Id) == null)
                    {
                        Devices.Add(new DeviceItem(device));
                    }
                }
            }
            #endregion
            // Results from here on arrive through Adapter_DeviceDiscovered, filtered to devices
            // advertising one of serviceGuids.
            adapter.StartScanningForDevicesAsync(serviceGuids);
        }
        #endregion
        #region Adapter 【事件】註冊裝置搜尋【Device_discovered】
        private void Adapter_DeviceDiscovered(object sender, DeviceEventArgs e)
        {
            try
            {
                // Devices is bound to the view, so every change to it is posted to the main
                // thread.
                Device.BeginInvokeOnMainThread(() =>
                {
                    Console.WriteLine("This " + e.Device.Id.ToString());
                    // Devices are matched by id, so a repeat advertisement refreshes the existing
                    // item instead of adding a duplicate.
                    var existing = Devices.FirstOrDefault(d => d.Device.Id == e.Device.Id);
                    if (existing != null)
                    {
                        existing.Update();
                    }
                    else
                    {
                        // In MachineAdd mode, a newly found device whose id is already in
                        // LocalMachines is dropped.
                        if (_DeviceType == DeviceType.MachineAdd)
                            if (LocalMachines.FirstOrDefault(d => d.MachineGuid == e.Device.Id) != null)
                                return;
                        Devices.Add(new DeviceItem(e.Device));
                    }
                });
            }
            catch (Exception ex)
            {
                Console.WriteLine($"DeviceDiscovered Error: {ex}");
                UserDialogs.Instance.Toast($"DeviceDiscovered Error: {ex}");
            }
        }
        #endregion
        #region 連線/斷線裝置
        /// <summary>
        /// Returns true only after the adapter finishes connecting. It returns false if the user
        /// declines the prompt (skipped when showPrompt is false) or if the connection throws, in
        /// which case an alert is shown.
        /// </summary>
        public async Task<bool> ConnectDeviceAsync(DeviceItem device, bool showPrompt = true)
        {
            if (showPrompt && !await UserDialogs.Instance.ConfirmAsync("Connect to device '" + device.Name + "'?", null, null, null))
                return false;
            var cancellationTokenSource = new CancellationTokenSource();

            try
            {
                // Pressing Cancel on the progress dialog cancels the token passed to
                // ConnectToDeviceAsync, which ends the attempt through the catch block.
                var config = new ProgressDialogConfig()
                {
                    Title = string.Format("Connecting to '{0}'", device.Id),
                    CancelText = "Cancel",
                    IsDeterministic = false,
                    OnCancel = cancellationTokenSource.Cancel,
                };
                using (var progress = UserDialogs.Instance.Progress(config))
                {
                    progress.Show();
                    await adapter.ConnectToDeviceAsync(device.Device, new ConnectParameters(false, true), cancellationTokenSource.Token);
                }
                return true;
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                await UserDialogs.Instance.AlertAsync(ex.Message, "Connection error");
                Trace.Message(ex.Message);
                return false;
            }
            finally
            {
                // This runs on success, failure and cancel. device.Update() refreshes the item so
                // the list reflects the new connection state.
                UserDialogs.Instance.HideLoading();
                device.Update();

                cancellationTokenSource.Dispose();
                cancellationTokenSource = null;
            }
        }
        /// <summary>
        /// Returns true when the device ends up disconnected, including when it already was. It
        /// returns false when the user declines or the disconnect throws.
        /// </summary>
        public async Task<bool> DisconnectDeviceAsync(DeviceItem device)
        {
            try
            {
                if (!device.IsConnected) return true;
                if (!await UserDialogs.Instance.ConfirmAsync("Disconnect to device '" + device.Name + "'?")) return false;
                using (UserDialogs.Instance.Loading("Disconnecting " + device.Name + "...", null, null, true))
                    await adapter.DisconnectDeviceAsync(device.Device);
                return true;
            }
            catch (Exception ex)
            {
                await UserDialogs.Instance.AlertAsync(ex.Message, "Disconnect error");
                return false;
            }
            finally
            {
                device.Update();
                UserDialogs.Instance.HideLoading();
            }
        }
        #endregion
        #region 檢查裝置訊號
        /// <summary>
        /// Refreshes every listed item on a background thread for as long as the adapter reports it
        /// is scanning, then the thread ends.
        /// </summary>
        public void CheckDeviceSignalThread()
        {
            Thread th = new Thread(() =>
            {
                while (adapter.IsScanning)
                {
                    if (Devices != null)
                    {
                        for (int i = 0; i < Devices.Count; i++)
                        {
                            Devices[i].Update();
                        }
                    }
                }
            });
            th.Start();
        }
        #endregion
        /// <summary>
        /// Stops the scan before raising RequestClose. The flag becomes "needSet": true after a
        /// device was chosen, added or Apple Watch sync was enabled, and false on cancel.
        /// </summary>
        private async Task CloseDialog(bool b)
        {
            await adapter.StopScanningForDevicesAsync();
            RequestClose(new DialogParameters {{ "needSet", b }});
        }
        #region Prism.Services.Dialogs.IDialogAware 實作
        public bool CanCloseDialog()
        {
            return true;
        }
        public void OnDialogClosed()
        {
            //【清除】註冊【Device_discovered】
            adapter.DeviceDiscovered -= Adapter_DeviceDiscovered;
        }
        //接受上一層傳入的 parameters
        //deviceType:接收DeviceType開啟BLE清單
        public void OnDialogOpened(IDialogParameters parameters)
        {
            // The dialog kind is set here before any scan starts, because ScanDevice and the tap
            // handler both branch on it.
            _DeviceType = parameters.GetValue<DeviceType>("deviceType");
            switch (_DeviceType)
            {
                case DeviceType.Machine: // 開啟DeviceType.Machine BLE清單
                    // 開始掃描BLE;跑步機
                    ScanDevice(new[] { Guid.Parse("00001826-0000-1000-8000-00805F9B34FB"), UUIDs.SHORT_GATT_SERVICE, UUIDs.LONG_GATT_SERVICE });
                    ListTitle = AppResources.Machine;
                    break;
                case DeviceType.MachineAdd: // 開啟DeviceType.MachineAdd BLE清單
                    // 開始掃描BLE;跑步機
                    LocalMachines = App.Database.GetMachineModelsAsync();
                    ScanDevice(new[] { Guid.Parse("00001826-0000-1000-8000-00805F9B34FB"), UUIDs.SHORT_GATT_SERVICE, UUIDs.LONG_GATT_SERVICE });
                    ListTitle = AppResources.AddMachine;
                    break;
                case DeviceType.HeartRate: // 開啟DeviceType.HeartRate BLE清單
                    // 開始掃描BLE;心律
                    ScanDevice(new[] { Guid.Parse("0000180D-0000-1000-8000-00805F9B34FB") });
                    ListTitle = AppResources.HRDevice;
                    // iOS 刷出 [手錶設定]
                    if (Device.RuntimePlatform == Device.iOS){
                        CanAppleWatch = true;
                    }
                    break;
                case DeviceType.Speed_Cadence_Sensor: // 開啟DeviceType.Speed_Cadence_Sensor BLE清單
                    // 開始掃描BLE;速度、踩踏
                    ScanDevice(new[] { Guid.Parse("00001816-0000-1000-8000-00805F9B34FB") });
                    ListTitle = AppResources.CadenceDevice;
                    break;
            }
        }
        #endregion
    }
}
