/*
 * Runs a three-minute resting heart rate measurement and uploads the average. The constructor
 * subscribes to adapter disconnects and starts heart rate notifications, whose handler keeps
 * HeartRate current. MeasureCmd is replaced as the measurement moves on: first it starts the
 * stopwatch, then it cancels, and after 180 seconds it uploads. A background thread polls the
 * stopwatch, adds the current HeartRate into TotalHR once per elapsed second, and at 180 seconds
 * divides the sum to get HRRest. Leaving the page or losing the heart rate device stops the
 * stopwatch, which ends that thread's loop.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Plugin.BLE;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;
using Plugin.BLE.Abstractions.Extensions;
using Prism.Navigation;
using RentaVik.Helpers;
using RentaVik.Models.Member;
using RentaVik.Resources;
using RentaVik.Services;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace RentaVik.ViewModels
{
    public class HrRestMeasurePageViewModel : ViewModelBase
    {
        private INavigationService _navigationService;
        private IAppService _appService;

        private IDevice ConnectedHRD;
        private IService Service;
        private ICharacteristic CharacteristicHRM;

        /// <summary>
        /// Shared with the counting thread, whose loop ends only when IsRunning turns false, so
        /// each path that ends the measurement calls Stop on it.
        /// </summary>
        Stopwatch stopWatch = new Stopwatch();
        private IAdapter adapter = CrossBluetoothLE.Current.Adapter;
        IUserDefaultService UserDefaultService = DependencyService.Get<IUserDefaultService>();

        private int TotalHR;

        private string _btnText = AppResources.Start;
        /// <summary>
        /// Starts at 180 to match the stop point in CountStopWatch and drops by one for each
        /// counted second.
        /// </summary>
        private int _timeRemaining = 180;

        private Command _measureCmd;
        private int _heartRate;
        private int _hrRest;

        private bool _isComplete;

        public Command MeasureCmd
        {
            get => _measureCmd;
            set => SetProperty(ref _measureCmd, value);
        }

        public Command GoBackCmd { get; }
        public string BtnText { get { return _btnText; } set { SetProperty(ref _btnText, value); } }
        public int TimeRemaining { get { return _timeRemaining; } set { SetProperty(ref _timeRemaining, value); } }
        public int HeartRate { get { return _heartRate; } set { SetProperty(ref _heartRate, value); } }
        public int HRRest { get { return _hrRest; } set { SetProperty(ref _hrRest, value); } }
        public bool IsComplete { get { return _isComplete; } set { SetProperty(ref _isComplete, value); } }

        public HrRestMeasurePageViewModel(INavigationService navigationService, IAppService appService) : base(navigationService)
        {
            _navigationService = navigationService;
            _appService = appService;

            // NotifyHRD is async void and not awaited, so the constructor returns while the
            // service and characteristic lookups are still running.
            SetBLEAdapter();

            NotifyHRD();

            MeasureCmd = new Command(StartStopWatch);
            GoBackCmd = new Command(CancelHrMeasure);
        }

        public override void SetBLEAdapter()
        {
            base.SetBLEAdapter();
            adapter.DeviceDisconnected += Adapter_DeviceDisconnected;
        }

        /// <summary>
        /// Compares the disconnected device's id with machineGuid and hrdGuid from the base class.
        /// Losing the heart rate device stops the stopwatch, which ends the count without computing
        /// HRRest, and relabels the button; MeasureCmd itself is not changed here.
        /// </summary>
        private void Adapter_DeviceDisconnected(object sender, DeviceEventArgs e)
        {
            var guid = e.Device.Id;

            if (guid == machineGuid)
            {
                UserDialogs.Instance.Toast(AppResources.DeviceDisconnect + ": " + e.Device.Name);
            }
            else if (guid == hrdGuid)
            {
                UserDialogs.Instance.Toast(AppResources.HRDDisconnect + ": " + e.Device.Name + "\n" + AppResources.FailMeasureHRRest);
                stopWatch.Stop();
                BtnText = AppResources.Back;
            }
        }

        /// <summary>
        /// Looks up the standard Bluetooth Heart Rate service (0x180D) and its Heart Rate
        /// Measurement characteristic (0x2A37) on the device from GetConnectHRD, then subscribes
        /// the update handler. With no device nothing is subscribed; an exception is shown as a
        /// toast and clears ConnectedHRD, so CountStopWatch can fall back to the watch reading.
        /// </summary>
        private async void NotifyHRD()
        {
            try
            {
                using (UserDialogs.Instance.Loading(AppResources.LoadingInfo))
                {

                    ConnectedHRD = GetConnectHRD();

                    if (ConnectedHRD != null)
                    {
                        Service = await ConnectedHRD.GetServiceAsync(Guid.Parse("0000180d-0000-1000-8000-00805f9b34fb"));

                        CharacteristicHRM = await Service.GetCharacteristicAsync(Guid.Parse("00002a37-0000-1000-8000-00805f9b34fb"));

                        await StartCharaUpdate(CharacteristicHRM, HeartRateMeasurementOnValueUpdated);
                    }
                }
            }
            catch (Exception ex)
            {
                UserDialogs.Instance.Toast(ex.ToString());
                ConnectedHRD = null;
            }
        }

        /// <summary>
        /// Unsubscribes only when a characteristic was found; each path that leaves the page calls
        /// this first.
        /// </summary>
        private async Task StopNotifyHRD()
        {
            using (UserDialogs.Instance.Loading(AppResources.LoadingInfo))
            {
                if (CharacteristicHRM != null)
                {
                    await StopCharaUpdate(CharacteristicHRM, HeartRateMeasurementOnValueUpdated);
                }
            }
        }

        /// <summary>
        /// Takes the second byte of the value, the 8-bit heart rate field that follows the flags
        /// byte in the Heart Rate Measurement layout. The byte is written as a hex string and
        /// parsed back as hex, so 0x48 becomes "48" and then 72.
        /// </summary>
        private void HeartRateMeasurementOnValueUpdated(object sender, CharacteristicUpdatedEventArgs characteristicUpdatedEventArgs)
        {
            var characteristic = characteristicUpdatedEventArgs.Characteristic;
            var data = new byte[] { (byte)characteristic?.Value[1] };
            var iHR = int.Parse(data.ToHexString().Replace("-", ""), NumberStyles.HexNumber);

            Console.WriteLine("Heart Rate: " + iHR);

            HeartRate = iHR;
        }

        /// <summary>
        /// Counting runs on its own thread so that its busy loop stays off the UI thread; the
        /// button then switches to cancelling, which stops notifications and navigates away.
        /// </summary>
        private void StartStopWatch()
        {
            stopWatch.Start();
            Thread thread = new Thread(() => { CountStopWatch(); });
            thread.Start();

            MeasureCmd = new Command(CancelHrMeasure);
            BtnText = AppResources.Cancel;
        }

        private void CountStopWatch()
        {
            int nn = 0;
            // Busy-waits on the stopwatch and acts each time the whole elapsed seconds pass nn.
            while (stopWatch.IsRunning)
            {
                TimeSpan ts = stopWatch.Elapsed;
                if (nn < (int)ts.TotalSeconds)
                {
                    // Checked again because a disconnect or navigation can stop the stopwatch from
                    // another thread after the loop test.
                    if (stopWatch.IsRunning)
                    {
                        // With the watch preference set and no BLE device, each second's reading
                        // comes from UserDefaultService instead of from notifications.
                        if (Preferences.Get("AppleWatchUsed", false) && ConnectedHRD == null)
                        {
                            HeartRate = UserDefaultService.GetHeartRate();
                        }

                        nn = (int)ts.TotalSeconds;

                        TimeRemaining -= 1;
                        TotalHR += HeartRate;

                        if (nn >= 180)
                        {
                            // 3분 지나면 스탑
                            stopWatch.Stop();
                            MeasureCmd = new Command(CompleteHrMeasure);
                            BtnText = AppResources.Upload;

                            // Integer average over 180 samples, truncated: a constant 70 bpm gives
                            // a sum of 12600 and 70, and a sum of 12659 also gives 70.
                            HRRest = TotalHR / 180;
                            IsComplete = true;
                            break;
                        }
                    }
                }
            }
        }

        async void CancelHrMeasure()
        {
            await StopNotifyHRD();
            await _navigationService.NavigateAsync("DevicesSEPage");
        }

        /// <summary>
        /// Needs internet. After a successful PUT the local member's HrRest is also updated,
        /// notifications stop and the app returns to DevicesSEPage; after a failure the page stays
        /// with the same HRRest, so the upload can be tried again.
        /// </summary>
        async void CompleteHrMeasure()
        {
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                UserDialogs.Instance.Toast(AppResources.NoInternetInfo);
                return;
            }

            using (UserDialogs.Instance.Loading(AppResources.LoadingInfo))
            {
                var response = await _appService.PutHrRestAysnc(HRRest);

                if (response.IsSuccessStatusCode)
                {
                    Member member = App.Database.GetMemberAsync();
                    member.HrRest = HRRest;
                    await App.Database.UpdateMemberDatasAsync(member);

                    await StopNotifyHRD();
                    await _navigationService.NavigateAsync("DevicesSEPage");
                    UserDialogs.Instance.Toast(AppResources.SuccessUpload);
                }
                else
                {
                    UserDialogs.Instance.Toast(AppResources.FailUpload);
                }
            }
        }

        /// <summary>
        /// Unsubscribes the disconnect handler and stops the stopwatch, which also ends a counting
        /// thread that is still running.
        /// </summary>
        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            base.OnNavigatedFrom(parameters);
            adapter.DeviceDisconnected -= Adapter_DeviceDisconnected;
            stopWatch.Stop();
        }

        /// <summary>
        /// Stops heart rate notifications before the base navigation runs.
        /// </summary>
        public async override void NaviToPage(string page)
        {
            await StopNotifyHRD();
            base.NaviToPage(page);
        }
    }
}
