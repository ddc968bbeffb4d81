/*
 * Runs one workout screen. It connects to a fitness machine over Bluetooth LE and turns its
 * notifications into EPData fields. A machine with no MeterID uses the standard fitness machine
 * characteristics; one with a MeterID uses the vendor frames and writes in BLEHelper. Heart rate
 * and crank cadence sensors can feed in as well. Initialize reads the mode from the navigation
 * parameters and subscribes. A background stopwatch thread then runs CountStopWatch, which, once
 * per new second, updates heart rate metrics, averages and distance, stores a database row and
 * applies the program steps of the current schedule item. Level, watt and incline changes all go
 * through one isSending flag and one countWaitToSend queue. ChangeSummaryPage ends the session by
 * unsubscribing, disconnecting and, for an exercise test, checking the stored data.
 */
using Acr.UserDialogs;
using LanteVio.Cores;
using LanteVio.Cores.Enums;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using Plugin.BLE;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;
using Plugin.BLE.Abstractions.Extensions;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Prism.Services.Dialogs;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using RentaVik.BLE.FTMS;
using RentaVik.BLE.FTMS.Data;
using RentaVik.Consts;
using RentaVik.Helpers;
using RentaVik.Models;
using RentaVik.Models.Exercise;
using RentaVik.Models.Machine;
using RentaVik.Models.Member;
using RentaVik.Models.Schedule;
using RentaVik.Resources;
using RentaVik.Services;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace RentaVik.ViewModels
{
    /// <summary>
    /// The fields below are read and written by the UI commands, the BLE notification callbacks,
    /// the stopwatch thread and the short-lived send and reconnect threads. Changing one usually
    /// means checking every place it is touched.
    /// </summary>
    public class ExercisePageViewModel : ViewModelBase
    {
        private INavigationService _navigationService { get; }
        private IPageDialogService _pageDialogService { get; }
        private IAppService _appService { get; }
        private readonly IDialogService _dialogService;

        /// <summary>
        /// The Bluetooth adapter comes from the plugin's shared instance. Its connect and
        /// disconnect events are attached in SetBLEAdapter and detached in DisposeBLEAdapter.
        /// </summary>
        private IAdapter adapter = CrossBluetoothLE.Current.Adapter;
        /// <summary>
        /// This service is only used to read a heart rate when the watch preference is set and no
        /// heart rate sensor is connected.
        /// </summary>
        private IUserDefaultService UserDefaultService = DependencyService.Get<IUserDefaultService>();
        /// <summary>
        /// This is the single time source for the session. It is Reset between schedule items, so
        /// each item counts from zero.
        /// </summary>
        private Stopwatch stopWatch = new Stopwatch();
        private IDevice ConnectedMachine;
        private IService ServiceMachine;
        /// <summary>
        /// These are seconds spent in each of the five heart rate reserve zones, indexes 0 to 4,
        /// counted by AddHRZoneValue. ResetTotal does not clear them, so they span all schedule
        /// items.
        /// </summary>
        private List<int> hrZoneList = new List<int> { 0, 0, 0, 0, 0 };
        /// <summary>
        /// These are the standard-path data characteristics, one per machine type, plus
        /// CharacteristicCYD for the vendor notify path. Keeping them lets UnNotifyMachine detach
        /// the same handler it attached.
        /// </summary>
        private ICharacteristic CharacteristicIBD, CharacteristicTD, CharacteristicCTD, CharacteristicRD, CharacteristicCYD;
        private IDevice ConnectedHRD;
        private IService ServiceHRD;
        private ICharacteristic CharacteristicHRM;
        private IDevice ConnectedCSCD;
        private IService ServiceCSCD;
        private ICharacteristic CharacteristicCSCM;

        private int lastDistance;
        /// <summary>
        /// This sequence number tags every stored row. It starts from the latest one in the
        /// database and goes up by one for each new schedule item.
        /// </summary>
        private int logSeq;
        /// <summary>
        /// These are all log sequences used in this session. The upload dialog receives this list.
        /// </summary>
        private List<int> logSeqList = new List<int>();
        /// <summary>
        /// This is the sum of adjustment steps queued while a write is in flight. The level, watt
        /// and incline paths all share it, and it drains back to zero as the send loop writes.
        /// </summary>
        protected int countWaitToSend;
        /// <summary>
        /// This counts seconds below the cadence or stroke target. It is -1 while no shortfall is
        /// running.
        /// </summary>
        private int timeCadenceUnreached = -1;
        /// <summary>
        /// This counts seconds above the high heart rate limit during an exercise test. It is -1
        /// while the heart rate is within range.
        /// </summary>
        private int timeHROverHigh = -1;
        /// <summary>
        /// This is the index into Schedules of the item being exercised.
        /// </summary>
        private int phase;
        /// <summary>
        /// These seconds are added to the stopwatch reading. Any nonzero value means a cool-down
        /// was forced; it also turns off the step preview and changes the end animation.
        /// </summary>
        private int timeAddition;
        /// <summary>
        /// This counts seconds since the last tip warning. It drives when the tip hides.
        /// </summary>
        private int showTipTime;
        /// <summary>
        /// This is the last whole second already processed. It is -1 before the first tick and
        /// after ResetTotal.
        /// </summary>
        private int lastSecond = -1;

        /// <summary>
        /// isNotifying starts true, so level, watt and incline writes and StartStopWatch are
        /// blocked until the first NotifyMachine finishes. isReceive false means a locally set
        /// value has not been echoed by the machine yet. tryUpdated records that an upload was
        /// attempted, which keeps GoMainPage from deleting the logs.
        /// </summary>
        private bool isSending = false, isDragging = false, isReceive = true, isNotifying = true, tryUpdated = false;
        /// <summary>
        /// The token is read once at construction. A non-empty value is what allows METs and
        /// calories to accumulate.
        /// </summary>
        private readonly string token = Preferences.Get("Token", "");
        /// <summary>
        /// These running sums are divided by lastSecond in CountAvgMax, and ResetTotal zeroes them
        /// for each schedule item.
        /// </summary>
        private int HRTotal = 0;
        private int LevelTotal = 0, WattTotal = 0, CadenceTotal = 0, InclineTotal = 0, StrokeTotal = 0;
        private double SpeedTotal = 0, VO2Max = 0;
        /// <summary>
        /// This is the stored maximum heart rate. Zero makes GetHrrP return 0, so every tick falls
        /// into zone 0.
        /// </summary>
        private int hrMax = Preferences.Get("HrMax", 0);
        private Member member;
        private string exerciseType, machineType, etStatus;
        private FitnessTypes fitnessType;
        /// <summary>
        /// This holds the last parsed vendor frame, replaced on each notification. The timer thread
        /// reads its countdown status, Speed, Time500 and MachineSeconds.
        /// </summary>
        private Fitness FitnessData = new Fitness();
        /// <summary>
        /// These are the program steps of the current schedule item. programT is used for
        /// treadmills (DeviceID low byte 0xD2) and programU for all others. Each step's Seconds is
        /// the elapsed second at which it applies.
        /// </summary>
        private List<UtilityProgram> programU = new List<UtilityProgram>();
        private List<TreadmillProgram> programT = new List<TreadmillProgram>();
        private List<ScheduleItem> Schedules;
        private List<MachineModel> machineModels;
        /// <summary>
        /// This is the last row written to the database. Starting at Statusseconds -1 lets the
        /// first second be stored.
        /// </summary>
        private ExerciseData lastExData = new ExerciseData { Statusseconds = -1 };
        private IndoorBike IndoorBikeData;
        private Treadmill TreadmillData;
        private CrossTrainer CrossTrainerData;
        private Rower RowerData;
        /// <summary>
        /// These are the previous crank revolution count and crank event time from the cadence
        /// sensor. They are the baseline for the next cadence difference.
        /// </summary>
        private int lastLCETv = 0, lastCRv = 0;

        #region -----Binding Property -----
        public DelegateCommand GoMainPageCmd { get; }
        public DelegateCommand IncreaseLevelCommand { get; }
        public DelegateCommand DecreaseLevelCommand { get; }
        public DelegateCommand IncreaseTargetWattCommand { get; }
        public DelegateCommand DecreaseTargetWattCommand { get; }
        public DelegateCommand IncreaseInclineCommand { get; }
        public DelegateCommand DecreaseInclineCommand { get; }
        public DelegateCommand ConnectedToMachineCmd { get; }
        public DelegateCommand UploadExerciseDatasCmd { get; }
        public ICommand StartStopWatchCommand { get; }
        public ICommand StopStopWatchCommand { get; }
        public ICommand StopExerciseCommand { get; }
        public ICommand ShowControlListCommand { get; }

        /// <summary>
        /// All live values shown on the page are here. The handlers change its properties rather
        /// than replacing the object.
        /// </summary>
        private ExercisePageData _epData = new ExercisePageData();
        public ExercisePageData EPData
        {
            get { return _epData; }
            set
            {
                SetProperty(ref _epData, value);
            }
        }
        /// <summary>
        /// This is the machine in use. In SmartExercise it is replaced for each schedule item.
        /// </summary>
        private MachineModel _selectedMachine; public MachineModel SelectedMachine { get => _selectedMachine; set => SetProperty(ref _selectedMachine, value); }
        /// <summary>
        /// The per-second work in CountStopWatch only runs while this is true, and StopStopWatch
        /// clears it.
        /// </summary>
        private bool _isStart = false; public bool IsStart { get => _isStart; set => SetProperty(ref _isStart, value); }
        /// <summary>
        /// This is false between schedule items and after the session ends. It stops the reconnect
        /// loops and the send loops.
        /// </summary>
        private bool _isExercise = true; public bool IsExercise { get => _isExercise; set => SetProperty(ref _isExercise, value); }
        private bool _isEnd = false; public bool IsEnd { get => _isEnd; set => SetProperty(ref _isEnd, value); }
        /// <summary>
        /// This starts true. When it is false, StartStopWatch and StopStopWatch both do nothing.
        /// </summary>
        private bool _isConnected = true; public bool IsConnected { get => _isConnected; set => SetProperty(ref _isConnected, value); }
        private bool _isLogin = false; public bool IsLogin { get => _isLogin; set => SetProperty(ref _isLogin, value); }
        private bool _isExerciseTest = false; public bool IsExerciseTest { get => _isExerciseTest; set => SetProperty(ref _isExerciseTest, value); }
        private bool _isSignalWeak = false; public bool IsSignalWeak { get => _isSignalWeak; set => SetProperty(ref _isSignalWeak, value); }
        private string _hint = ""; public string Hint { get => _hint; set => SetProperty(ref _hint, value); }
        /// <summary>
        /// NeedCountdown shows the waiting state before a treadmill starts. IsCountdown is set once
        /// the machine's own countdown is seen.
        /// </summary>
        private bool _needCountdown = false; public bool NeedCountdown { get => _needCountdown; set => SetProperty(ref _needCountdown, value); }
        private bool _isCountdown = false; public bool IsCountdown { get => _isCountdown; set => SetProperty(ref _isCountdown, value); }
        /// <summary>
        /// IsChanging and Countdown drive the preview shown in the five seconds before a program
        /// step.
        /// </summary>
        private bool _isChanging = false; public bool IsChanging { get => _isChanging; set => SetProperty(ref _isChanging, value); }
        private string _lottieEnd = "blank.json"; public string LottieEnd { get => _lottieEnd; set => SetProperty(ref _lottieEnd, value); }
        private string _uploadText = AppResources.Upload; public string UploadText { get => _uploadText; set => SetProperty(ref _uploadText, value); }
        private int _countdown = 3; public int Countdown { get => _countdown; set => SetProperty(ref _countdown, value); }
        private int _targetRPM; public int TargetRPM { get => _targetRPM; set => SetProperty(ref _targetRPM, value); }
        private int _targetStroke; public int TargetStroke { get => _targetStroke; set => SetProperty(ref _targetStroke, value); }
        private int _targetValue; public int TargetValue { get => _targetValue; set => SetProperty(ref _targetValue, value); }
        private List<int> _cadenceIntervals; public List<int> CadenceIntervals { get => _cadenceIntervals; set => SetProperty(ref _cadenceIntervals, value); }
        /// <summary>
        /// These six values come from SetHRInterval. Index 3 is also the high heart rate limit and
        /// the reliability threshold.
        /// </summary>
        private List<int> _hrIntervals; public List<int> HrIntervals { get => _hrIntervals; set => SetProperty(ref _hrIntervals, value); }
        private ObservableCollection<CategoricalData> _hrZoneData; public ObservableCollection<CategoricalData> HRZoneData { get => _hrZoneData; set => SetProperty(ref _hrZoneData, value); }
        private ObservableCollection<IntervalItem> _levelIntervals; public ObservableCollection<IntervalItem> LevelIntervals { get => _levelIntervals; set => SetProperty(ref _levelIntervals, value); }
        private ObservableCollection<IntervalItem> _wattIntervals; public ObservableCollection<IntervalItem> WattIntervals { get => _wattIntervals; set => SetProperty(ref _wattIntervals, value); }
        private ObservableCollection<IntervalItem> _inclineIntervals; public ObservableCollection<IntervalItem> InclineIntervals { get => _inclineIntervals; set => SetProperty(ref _inclineIntervals, value); }
        #endregion
        /// <summary>
        /// The call order matters. Adapter events are attached first. Then the login flag is read.
        /// Then SetValueBase loads the member and log sequence, which GetHrrP, AddMETsCalories and
        /// InsertExercsieData use on every tick.
        /// </summary>
        public ExercisePageViewModel(INavigationService navigationService, IPageDialogService pageDialogService, IAppService appService, IDialogService dialogService) : base(navigationService)
        {
            _navigationService = navigationService;
            _pageDialogService = pageDialogService;
            _appService = appService;
            _dialogService = dialogService;

            SetBLEAdapter();
            CheckLogin();
            SetValueBase();

            ShowControlListCommand = new Command(ShowLevelList);
            IncreaseLevelCommand = new DelegateCommand(async () => await AdjustLevel(1));
            DecreaseLevelCommand = new DelegateCommand(async () => await AdjustLevel(-1));
            IncreaseTargetWattCommand = new DelegateCommand(async () => await AdjustTargetWatt(1));
            DecreaseTargetWattCommand = new DelegateCommand(async () => await AdjustTargetWatt(-1));
            IncreaseInclineCommand = new DelegateCommand(async () => await AdjustTargetIncline(1));
            DecreaseInclineCommand = new DelegateCommand(async () => await AdjustTargetIncline(-1));
            // Every line of output is "N: text", placed above line N.
            StartStopWatchCommand = new Command(StartStopWatch);
            StopStopWatchCommand = new Command(StopStopWatch);
            StopExerciseCommand = new Command(StopExercise);
            GoMainPageCmd = new DelegateCommand(async () => await GoMainPage());
            // This retries the connection for the current SelectedMachine, and its result becomes
            // IsConnected.
            ConnectedToMachineCmd = new DelegateCommand(async () => IsConnected = await ConnectedToMachine(SelectedMachine));
            // The loading indicator only covers the synchronous part of UploadExerciseData: the
            // network check and opening the dialog.
            UploadExerciseDatasCmd = new DelegateCommand(() =>
            {
                using (UserDialogs.Instance.Loading(AppResources.LoadingInfo))
                {
                    UploadExerciseData();
                }
            });
        }

        /// <summary>
        /// NotifyHRD and NotifyCSCD run first, so sensor values can arrive while the mode is set
        /// up. QuickStart, Interval, Power and ExerciseTest all end the switch and reach the
        /// machine subscription and StartStopWatch at the bottom. MapMyRoute and SmartExercise
        /// return early.
        /// </summary>
        public override async void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);
            await NotifyHRD();
            await NotifyCSCD();

            // The exercise type is also shown as the page title exactly as passed.
            exerciseType = parameters.GetValue<string>("ExerciseType");
            Title = exerciseType;
            switch (exerciseType)
            {
                case "QuickStart":
                    SelectedMachine = parameters.GetValue<MachineModel>("MachineModel");
                    // SetFrameByMachine runs before machineType is set. It uses DeviceID only,
                    // while machineType drives the subscription switch in NotifyMachine.
                    SetFrameByMachine();
                    machineType = SelectedMachine.MachineType;
                    break;
                case "MapMyRoute":
                    SelectedMachine = parameters.GetValue<MachineModel>("MachineModel");
                    SetFrameByMachine();
                    machineType = SelectedMachine.MachineType;
                    // The map page notifies the machine and starts the exercise once a route is picked.
                    return;
                // Each SmartExercise item can use a different machine. SwitchScheduleItem picks
                // it, connects and, when connected, notifies and starts timing. It is queued on
                // the main thread and runs after Initialize returns.
                case "SmartExercise":
                    Schedules = parameters.GetValue<List<ScheduleItem>>("Schedules");
                    machineModels = parameters.GetValue<List<MachineModel>>("MachineModels");
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await SwitchScheduleItem(0);
                    });
                    return;
                // An Interval session uses the first schedule item's program. Its phase text later
                // alternates between low and high intensity as steps are applied.
                case "Interval":
                    Schedules = parameters.GetValue<List<ScheduleItem>>("Schedules");
                    SelectedMachine = parameters.GetValue<MachineModel>("MachineModel");
                    SetFrameByMachine();
                    machineType = SelectedMachine.MachineType;
                    EPData.IsPhaseVisible = true;
                    GetScheduleProgram(Schedules[0], SelectedMachine);
                    break;
                // A Power session is controlled by target watts, not level, and its cadence band
                // is centred on the target.
                case "Power":
                    Schedules = parameters.GetValue<List<ScheduleItem>>("Schedules");
                    SelectedMachine = parameters.GetValue<MachineModel>("MachineModel");
                    SetFrameByMachine();
                    // TargetRPM is read after SetFrameByMachine. That call may have set a default
                    // of 90, which this value overwrites.
                    TargetRPM = parameters.GetValue<int>("TargetRPM");
                    TargetStroke = parameters.GetValue<int>("TargetStroke");
                    machineType = SelectedMachine.MachineType;
                    EPData.IsWattVisible = true;
                    EPData.IsLevelControllable = false;
                    // The non-default cadence bands replace the default bands that
                    // SetFrameByMachine set just before.
                    SetCadenceInterval(false, SelectedMachine.DeviceID);
                    GetScheduleProgram(Schedules[0], SelectedMachine);
                    WattIntervals = CustomLists.WattIntervals(SelectedMachine);
                    break;
                // An exercise test locks the level, watt and time controls, so only program steps
                // change the load. RPE starts at 6 and etStatus starts at "B".
                case "ExerciseTest":
                    Schedules = parameters.GetValue<List<ScheduleItem>>("Schedules");
                    SelectedMachine = parameters.GetValue<MachineModel>("MachineModel");
                    SetFrameByMachine();
                    TargetRPM = parameters.GetValue<int>("TargetRPM");
                    TargetStroke = parameters.GetValue<int>("TargetStroke");
                    machineType = SelectedMachine.MachineType;
                    IsExerciseTest = true;
                    EPData.RPE = 6;
                    etStatus = "B";
                    EPData.PhaseText = AppResources.PhaseWarmUp;
                    EPData.IsPhaseVisible = true;
                    EPData.IsWattVisible = true;
                    EPData.IsLevelControllable = false;
                    EPData.IsWattControllable = false;
                    EPData.IsTimeControllable = false;
                    SetCadenceInterval(false, SelectedMachine.DeviceID);
                    GetScheduleProgram(Schedules[0], SelectedMachine);
                    WattIntervals = CustomLists.WattIntervals(SelectedMachine);
                    break;
            }
            // NotifyMachine is awaited, so isNotifying is false again before StartStopWatch checks
            // it.
            await NotifyMachine();
            StartStopWatch();
        }

        /// <summary>
        /// The handlers are attached to the shared adapter. DisposeBLEAdapter must detach them when
        /// the session ends, or they keep firing.
        /// </summary>
        public override void SetBLEAdapter()
        {
            base.SetBLEAdapter();
            adapter.DeviceConnected += Adapter_DeviceConnected;
            adapter.DeviceDisconnected += Adapter_DeviceDisconnected;
        }

        /// <summary>
        /// The device Id is compared with the stored machine, heart rate and cadence sensor ids. A
        /// reconnected machine is subscribed again and timing resumes. A reconnected sensor is only
        /// subscribed again.
        /// </summary>
        private async void Adapter_DeviceConnected(object sender, DeviceEventArgs e)
        {
            UserDialogs.Instance.Toast($"{AppResources.DeviceConnect}: {e.Device.Name}");
            var guid = e.Device.Id;
            if (guid == machineGuid)
            {
                await NotifyMachine();
                StartStopWatch();
            }
            else if (guid == hrdGuid) await NotifyHRD();
            else if (guid == cscdGuid) await NotifyCSCD();
            else UserDialogs.Instance.Toast("Unkown Device Guid");
        }
        /// <summary>
        /// A machine disconnect pauses timing and, during an exercise, marks the page disconnected.
        /// A sensor disconnect starts a background reconnect loop instead.
        /// </summary>
        private void Adapter_DeviceDisconnected(object sender, DeviceEventArgs e)
        {
            var guid = e.Device.Id;
            if (guid == machineGuid)
            {
                StopStopWatch();
                // Between schedule items IsExercise is false, so an expected machine disconnect is
                // silent.
                if (IsExercise) IsConnected = false;
                else return;
            }
            else if (guid == hrdGuid) new Thread(() => Reconnecting(ConnectedHRD, e.Device.Id)).Start();
            else if (guid == cscdGuid) new Thread(() => Reconnecting(ConnectedCSCD, e.Device.Id)).Start();
            // The disconnect toast is shown for sensors and for a machine lost during an exercise.
            UserDialogs.Instance.Toast($"{AppResources.DeviceDisconnect}: {e.Device.Name}");
        }
        /// <summary>
        /// The loop tests the State of the IDevice object stored for the sensor, so it ends when
        /// that object reports connected again or when the exercise stops.
        /// </summary>
        private async void Reconnecting(IDevice device, Guid guid)
        {
            try
            {
                // This retries every 6 s while the device stays disconnected and the exercise is
                // active. It runs on its own thread, so the sleep does not block the UI.
                while (device.State == DeviceState.Disconnected && IsExercise)
                {
                    await adapter.ConnectToKnownDeviceAsync(guid);
                    Thread.Sleep(6000);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
            }
        }

        /// <summary>
        /// This only detaches the connect and disconnect handlers. Notifications are stopped
        /// separately by the UnNotify methods.
        /// </summary>
        private async Task DisposeBLEAdapter()
        {
            adapter.DeviceConnected -= Adapter_DeviceConnected;
            adapter.DeviceDisconnected -= Adapter_DeviceDisconnected;
        }

        /// <summary>
        /// Subscribes to the connected machine and sends its start commands. isNotifying is held
        /// true for the whole call, which blocks control writes and StartStopWatch. The finally
        /// block clears it even after an early return or an exception.
        /// </summary>
        internal async Task NotifyMachine()
        {
            try
            {
                isNotifying = true;
                // A null result shows a toast and returns. The machine must connect and raise
                // DeviceConnected before setup can go on.
                ConnectedMachine = GetConnectMachine();
                if (ConnectedMachine == null)
                {
                    UserDialogs.Instance.Toast(AppResources.MachineNotConnect);
                    return;
                }
                // No MeterID means the machine is driven through the standard fitness machine
                // service and control point.
                if (SelectedMachine.MeterID == null)
                {
                    ServiceMachine = await ConnectedMachine.GetServiceAsync(new Guid("00001826-0000-1000-8000-00805f9b34fb"));
                    // The data characteristic and handler are chosen by the machineType string. A
                    // type not listed here subscribes nothing, but the control point writes below
                    // still run.
                    switch (machineType)
                    {
                        case "Treadmill":
                            CharacteristicTD = await ServiceMachine.GetCharacteristicAsync(new Guid("00002acd-0000-1000-8000-00805f9b34fb"));
                            await StartCharaUpdate(CharacteristicTD, TreadmillDataOnValueUpdated);
                            break;
                        case "CrossTrainer":
                            CharacteristicCTD = await ServiceMachine.GetCharacteristicAsync(new Guid("00002ace-0000-1000-8000-00805f9b34fb"));
                            await StartCharaUpdate(CharacteristicCTD, CrossTrainerDataOnValueUpdated);
                            break;
                        case "Rower":
                            CharacteristicRD = await ServiceMachine.GetCharacteristicAsync(new Guid("00002ad1-0000-1000-8000-00805f9b34fb"));
                            await StartCharaUpdate(CharacteristicRD, RowerDataOnValueUpdated);
                            break;
                        case "IndoorBike":
                            CharacteristicIBD = await ServiceMachine.GetCharacteristicAsync(new Guid("00002ad2-0000-1000-8000-00805f9b34fb"));
                            await StartCharaUpdate(CharacteristicIBD, IndoorBikeDataOnValueUpdated);
                            break;
                    }
                    // The same control point is fetched again in SetLevel, SetTargetWatt and
                    // SetTargetIncline, where values are written with opcodes 0x04, 0x05 and 0x03.
                    var Characteristic1 = await ServiceMachine.GetCharacteristicAsync(new Guid("00002ad9-0000-1000-8000-00805f9b34fb"));
                    // Two control point writes are sent. The first byte chosen is the opcode: 0x00
                    // first, then 0x07.
                    await Characteristic1.WriteAsync(new byte[1]);
                    await Characteristic1.WriteAsync(new byte[] { 0x07 });
                }
                else
                {
                    // A machine with a MeterID uses the vendor service, which BLEHelper looks up
                    // by the machine's UUIDType.
                    ServiceMachine = await BLEHelper.GetLanteVioService(ConnectedMachine, SelectedMachine.UUIDType);
                    // fitnessType tells FitnessEx.B2ToFitness how to parse the vendor frames. Any
                    // MeterID not listed is treated as a bike.
                    switch (SelectedMachine.MeterID)
                    {
                        case 0xD2:
                            fitnessType = FitnessTypes.Treadmill;
                            break;
                        case 0x20:
                            fitnessType = FitnessTypes.Elliptical;
                            break;
                        case 0xE6:
                            fitnessType = FitnessTypes.Rower;
                            break;
                        case 0x40:
                            fitnessType = FitnessTypes.Recumbent;
                            break;
                        default:
                            fitnessType = FitnessTypes.Bike;
                            break;
                    }
                    // A metered treadmill inside a schedule gets the whole program and total
                    // duration with its start command, and resumes from lastSecond.
                    if (Schedules != null && SelectedMachine.MeterID == (byte)FitnessTypes.Treadmill) await BLEHelper.WriteLanteVioStart(ServiceMachine, SelectedMachine, member, programT, lastSecond, Schedules.Sum(x => x.TargetSeconds));
                    else
                    {
                        // Power and ExerciseTest start the vendor machine in watt mode. Other
                        // sessions start it with the member's data.
                        if (exerciseType.Equals("Power") || exerciseType.Equals("ExerciseTest")) await BLEHelper.WriteLanteVioStart_WattMode(ServiceMachine, SelectedMachine);
                        else await BLEHelper.WriteLanteVioStart(ServiceMachine, SelectedMachine, member);
                    }
                    if (SelectedMachine.UUIDType.Equals("Short"))
                        CharacteristicCYD = await ServiceMachine.GetCharacteristicAsync(UUIDs.SHORT_GATT_NOTIFY_CHARACTERISTIC);
                    else
                        CharacteristicCYD = await ServiceMachine.GetCharacteristicAsync(UUIDs.LONG_GATT_NOTIFY_CHARACTERISTIC);
                    await StartCharaUpdate(CharacteristicCYD, LanteVioB2OnValueUpdatedAsync);
                }
            }
            catch (Exception ex)
            {
                // The full exception text is shown as a toast. ConnectedMachine may then be set
                // while some characteristics were never obtained.
                UserDialogs.Instance.Toast($"{ex.ToString()}");
            }
            finally
            {
                isNotifying = false;
            }
        }
        /// <summary>
        /// Reverses NotifyMachine for the same path and machine type. The null checks skip
        /// characteristics that were never obtained. Any failure is reported through
        /// Crashes.TrackError and not shown.
        /// </summary>
        private async Task UnNotifyMachine()
        {
            try
            {
                if (SelectedMachine.MeterID == null)
                {
                    switch (machineType)
                    {
                        case "Treadmill":
                            if (CharacteristicTD != null) await StopCharaUpdate(CharacteristicTD, TreadmillDataOnValueUpdated);
                            break;
                        case "CrossTrainer":
                            if (CharacteristicCTD != null) await StopCharaUpdate(CharacteristicCTD, CrossTrainerDataOnValueUpdated);
                            break;
                        case "Rower":
                            if (CharacteristicRD != null) await StopCharaUpdate(CharacteristicRD, RowerDataOnValueUpdated);
                            break;
                        case "IndoorBike":
                            if (SelectedMachine.MachineName.Contains("T-SoX"))
                            {
                                // This returns a T-SoX bike's load to zero before unsubscribing,
                                // with queued steps included.
                                if (EPData.IsWattVisible) await AdjustTargetWatt(0 - EPData.TargetWatt - countWaitToSend);
                                else await AdjustLevel(0 - EPData.Level - countWaitToSend);
                            }
                            if (CharacteristicIBD != null) await StopCharaUpdate(CharacteristicIBD, IndoorBikeDataOnValueUpdated);
                            break;
                    }
                }
                else
                {
                    // The vendor stop command is written before the notification handler is
                    // removed.
                    await BLEHelper.WriteLanteVioStop(ServiceMachine, SelectedMachine);
                    if (CharacteristicCYD != null) await StopCharaUpdate(CharacteristicCYD, LanteVioB2OnValueUpdatedAsync);
                }
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
                return;
            }
        }

        #region FTMS Event
        /// <summary>
        /// Parses a standard indoor bike data packet. The raw speed is in hundredths, and the
        /// result is the km/h value that CountDistance uses; for example 2500 gives 25.0. Any parse
        /// or conversion error drops the rest of that packet silently.
        /// </summary>
        private void IndoorBikeDataOnValueUpdated(object sender, CharacteristicUpdatedEventArgs characteristicUpdatedEventArgs)
        {
            try
            {
                var c = characteristicUpdatedEventArgs.Characteristic;
                IndoorBikeData = FTMSEx.ToIndoorBike(c.Value);
                EPData.Speed = Convert.ToDouble(IndoorBikeData.InstantaneousSpeed * 0.01);
                EPData.Watt = Convert.ToInt16(IndoorBikeData.InstantaneousPower);
                // The reported cadence is halved here. A separate cadence sensor, when connected,
                // takes over this value.
                var cadence = Convert.ToInt16(IndoorBikeData.InstantaneousCadence / 2);
                if (ConnectedCSCD == null && cadence >= 0) EPData.Cadence = cadence;
                // Machine reports are ignored while the user drags or a set value is pending.
                // isReceive becomes true again once the machine echoes the shown level.
                if (!isDragging && isReceive)
                {
                    // Multiplying and then dividing by MIncreLoad gives the reported level again,
                    // so the value shown is the machine's level cast to short.
                    if (IndoorBikeData.ResistanceLevel != null)
                        EPData.Level = (short)((double)IndoorBikeData.ResistanceLevel * SelectedMachine.MIncreLoad / SelectedMachine.MIncreLoad);//target level = level * 100 / 100
                    // LevelSeg maps the level onto a 0–10 scale. Example: level 12 with MaxLoad 24
                    // gives 5.
                    EPData.LevelSeg = (short)Math.Round(EPData.Level / (double)SelectedMachine.MaxLoad.Value * 10, 0);
                }
                // This echo check runs after the update block. A report that matches the shown
                // level lets the next packet update the display again.
                if (EPData.Level == IndoorBikeData.ResistanceLevel) isReceive = true;
            }
            catch (Exception) { return; }
        }
        /// <summary>
        /// Parses a standard treadmill data packet. Before elapsed time appears, it only signals
        /// the countdown and ignores the rest of the packet.
        /// </summary>
        private void TreadmillDataOnValueUpdated(object sender, CharacteristicUpdatedEventArgs characteristicUpdatedEventArgs)
        {
            try
            {
                var c = characteristicUpdatedEventArgs.Characteristic;
                TreadmillData = FTMSEx.ToTreadMill(c.Value);
                // A treadmill that reports speed but no elapsed time is still in its own
                // countdown. This sets IsCountdown, which the StartStopWatch thread waits on
                // before timing starts.
                if ((TreadmillData.ElapsedTime == null || TreadmillData.ElapsedTime == 0) && TreadmillData.InstantaneousSpeed > 0)
                {
                    IsCountdown = true;
                    return;
                }
                if (!isDragging && isReceive)
                {
                    // Inclination is read in tenths and truncated to whole units for display and
                    // comparison.
                    EPData.Incline = (short)(TreadmillData.Inclination * 0.1);
                    EPData.InclineSeg = (short)Math.Round(EPData.Incline / (double)SelectedMachine.MaxIncline.Value * 10, 0);
                }
                // The same truncation is used as above, so 55 tenths compares as 5 and clears the
                // wait for a shown incline of 5.
                if (EPData.Incline == (short)(TreadmillData.Inclination * 0.1)) isReceive = true;
                // Speed is updated last and in hundredths, like the bike; for example 1000 gives
                // 10.0.
                EPData.Speed = Convert.ToDouble(TreadmillData.InstantaneousSpeed * 0.01);
            }
            catch (Exception) { return; }

        }
        /// <summary>
        /// Parses a standard cross trainer packet. Speed and power are always updated, and the
        /// level only when nothing local is pending.
        /// </summary>
        private void CrossTrainerDataOnValueUpdated(object sender, CharacteristicUpdatedEventArgs characteristicUpdatedEventArgs)
        {
            try
            {
                var c = characteristicUpdatedEventArgs.Characteristic;
                CrossTrainerData = FTMSEx.ToCrossTrainer(c.Value);
                EPData.Speed = Convert.ToDouble(CrossTrainerData.InstantaneousSpeed * 0.01);
                EPData.Watt = Convert.ToInt16(CrossTrainerData.InstantaneousPower);
                if (!isDragging && isReceive)
                {
                    EPData.Level = (short)((double)CrossTrainerData.ResistanceLevel * SelectedMachine.MIncreLoad / SelectedMachine.MIncreLoad);
                    EPData.LevelSeg = (short)Math.Round(EPData.Level / (double)SelectedMachine.MaxLoad.Value * 10, 0);
                }
                if (EPData.Level == CrossTrainerData.ResistanceLevel) isReceive = true;
            }
            catch (Exception) { return; }
        }
        /// <summary>
        /// Parses a standard rower packet. The stroke rate is halved. Reading Value on a missing
        /// stroke count or pace throws, and the rest of that packet is then skipped.
        /// </summary>
        private void RowerDataOnValueUpdated(object sender, CharacteristicUpdatedEventArgs characteristicUpdatedEventArgs)
        {
            try
            {
                var c = characteristicUpdatedEventArgs.Characteristic;
                RowerData = FTMSEx.ToRower(c.Value);
                EPData.Stroke = (short)(RowerData.StrokeRate * 0.5);
                EPData.StrokeCount = RowerData.StrokeCount.Value;
                EPData.Pace = RowerData.InstantaneousPace.Value;
                EPData.Watt = Convert.ToInt16(RowerData.InstantaneousPower);
                if (!isDragging && isReceive)
                {
                    EPData.Level = (short)((double)RowerData.ResistanceLevel * SelectedMachine.MIncreLoad / SelectedMachine.MIncreLoad);
                    EPData.LevelSeg = (short)Math.Round(EPData.Level / (double)SelectedMachine.MaxLoad.Value * 10, 0);
                }
                if (EPData.Level == RowerData.ResistanceLevel) isReceive = true;
            }
            catch (Exception) { return; }
        }
        /// <summary>
        /// Returns the new running distance rather than an increment. It is called once per tick,
        /// so each call adds one second of travel.
        /// </summary>
        private double CountDistance(MachineModel machine)
        {
            // With no machine the running distance is returned as it is.
            if (machine == null) return EPData.TotalDistance;
            // A standard-path rower reports its own total distance, and that replaces the
            // accumulated value.
            if (machine.MeterID == null && machine.MachineType.Equals("Rower") && RowerData != null)
            {
                return Convert.ToDouble(RowerData.TotalDistance);
            }
            if (machine.MeterID != null)
            {
                if (machine.MeterID == 0xE6)
                {
                    // A Time500 of zero skips the pace formula and falls through to the speed
                    // formula below.
                    if ((FitnessData.Time500 == 0) == false)
                    {
                        // For this rower meter, distance grows by 500 / Time500 each second, with
                        // Time500 read as seconds per 500 m. Example: 120 s per 500 m adds 4.17 m.
                        double distancePace = EPData.TotalDistance + (500 / FitnessData.Time500).Value;
                        return Math.Round(distancePace, 1);
                    }
                }
            }
            // Otherwise distance grows by one second of speed at km/h. Example: 18 km/h adds 5 m.
            // The result is rounded to 0.1 m.
            return Math.Round(EPData.TotalDistance + (EPData.Speed / 3600 * 1000), 1);
        }
        /// <summary>
        /// Parses vendor notify frames. Fields are mapped to EPData by MeterID and use the same
        /// isDragging and isReceive rules as the standard handlers. A buffer shorter than two bytes
        /// throws, and the error is tracked.
        /// </summary>
        private void LanteVioB2OnValueUpdatedAsync(object sender, CharacteristicUpdatedEventArgs characteristicUpdatedEventArgs)
        {
            try
            {
                var buffer = characteristicUpdatedEventArgs.Characteristic.Value;
                // Only frames whose second byte is 0xB2 are parsed, and everything else on this
                // characteristic is dropped.
                if (!BitConverter.ToString(buffer, 1, 1).Equals("B2")) return;
                // Each frame replaces FitnessData. The timer thread reads it for the countdown
                // status and the treadmill stop check.
                FitnessData = FitnessEx.B2ToFitness(buffer, fitnessType);
                switch (SelectedMachine.MeterID)
                {
                    case 0xD2:
                        // Vendor speed is in tenths; for example 123 gives 12.3.
                        EPData.Speed = (double)(FitnessData.Speed * 0.1);
                        if (!isDragging && isReceive)
                        {
                            EPData.Incline = (short)FitnessData.Incline;
                            EPData.InclineSeg = (short)Math.Round(EPData.Incline / (double)SelectedMachine.MaxIncline.Value * 10, 0);
                        }
                        if (EPData.Incline == FitnessData.Incline) isReceive = true;
                        break;
                    case 0x20:
                        EPData.Speed = (double)(FitnessData.Speed * 0.1);
                        // Power arrives in 0.1 W, so dividing by 10 gives watts. Example: 1234
                        // becomes 123.
                        EPData.Watt = (short)(FitnessData.Watt / 10);//canData 0.1w
                        if (!isDragging && isReceive)
                        {
                            EPData.Level = (short)FitnessData.Loads;
                            EPData.LevelSeg = (short)Math.Round(EPData.Level / (double)SelectedMachine.MaxLoad.Value * 10, 0);
                        }
                        if (EPData.Level == FitnessData.Loads) isReceive = true;
                        break;
                    case 0xE6:
                        // A rower meter's RPM field is shown as the stroke rate, and its stroke
                        // field as the stroke count.
                        EPData.Stroke = FitnessData.RPM.Value;
                        EPData.StrokeCount = FitnessData.Stroke.Value;
                        EPData.Pace = FitnessData.Time500.Value;
                        EPData.Watt = (short)(FitnessData.Watt / 10);
                        if (!isDragging && isReceive)
                        {
                            EPData.Level = (short)FitnessData.Loads;
                            EPData.LevelSeg = (short)Math.Round(EPData.Level / (double)SelectedMachine.MaxLoad.Value * 10, 0);
                        }
                        if (EPData.Level == FitnessData.Loads) isReceive = true;
                        break;
                    default:
                        EPData.Speed = (double)(FitnessData.Speed * 0.1);
                        EPData.Watt = (short)(FitnessData.Watt / 10);
                        // Cadence from the meter is only used when no separate cadence sensor is
                        // connected.
                        var cadence = (short)FitnessData.RPM;
                        if (ConnectedCSCD == null && cadence >= 0) EPData.Cadence = cadence;
                        if (!isDragging && isReceive)
                        {
                            EPData.Level = (short)FitnessData.Loads;
                            EPData.LevelSeg = (short)Math.Round(EPData.Level / (double)SelectedMachine.MaxLoad.Value * 10, 0);
                        }
                        if (EPData.Level == FitnessData.Loads) isReceive = true;
                        break;
                }
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
                return;
            }
        }
        /// <summary>
        /// Starts the session clock on a new thread. Machines that need a countdown block that
        /// thread first, and the UI thread does not wait.
        /// </summary>
        protected void StartStopWatch()
        {
            // The watch starts only once per connection: it needs a connection, it must not
            // already be running, and the machine setup must be finished.
            if(!IsConnected || stopWatch.IsRunning || isNotifying) return;
            IsStart = true;
            // The thread first waits for any treadmill countdown, then starts the watch and runs
            // the per-second loop.
            new Thread(async () =>
            {
                // On the standard path only a treadmill, where the DeviceID low byte is 0xD2,
                // waits. Other machines go straight to timing.
                if (SelectedMachine.MeterID == null)
                {
                    // This busy-waits with no sleep until the treadmill's notify handler sets
                    // IsCountdown.
                    while ((SelectedMachine.DeviceID & 0xFF) == 0xD2)
                    {
                        NeedCountdown = true;
                        if (IsCountdown)
                        {
                            NeedCountdown = false;
                            IsCountdown = false;
                            break;
                        }
                    }
                }
                else
                {
                    while (SelectedMachine.MeterID == (byte)FitnessTypes.Treadmill)
                    {
                        // For the metered treadmill the thread polls once a second. It sends the
                        // start command while the meter waits, and leaves once the meter reports
                        // that its countdown has started.
                        await BLEHelper.WriteLanteVioA2(ServiceMachine, SelectedMachine);
                        NeedCountdown = true;
                        if (FitnessData.CountdownStatus == FitnessCountdownStatus.None) await BLEHelper.WriteLanteVioA5(ServiceMachine, SelectedMachine, FitnessStartCommand.Start);
                        if (FitnessData.CountdownStatus == FitnessCountdownStatus.Countdown) IsCountdown = true;
                        if (IsCountdown)
                        {
                            NeedCountdown = false;
                            IsCountdown = false;
                            break;
                        }
                        Thread.Sleep(1000);
                    }
                }
                // Counting begins only after the treadmill countdown ends, so the first recorded
                // second lines up with the machine moving.
                stopWatch.Start();
                // CountStopWatch runs its loop on this path until the watch is stopped.
                CountStopWatch();
            }).Start();

        }
        /// <summary>
        /// Each new whole second it runs these steps in order: status request, RSSI check,
        /// lastSecond update, heart rate metrics and averages, distance, a database row, the time
        /// display and program steps, and finally the treadmill stop check.
        /// </summary>
        private async void CountStopWatch()
        {
            while (stopWatch.IsRunning)
            {
                // The loop polls Elapsed without a delay and only does work when the whole second
                // changes.
                TimeSpan ts = stopWatch.Elapsed;
                // This ticks once per new whole second. timeAddition jumps the clock forward when
                // a forced cool-down is triggered.
                if (lastSecond < (int)ts.TotalSeconds + timeAddition && IsStart)
                {
                    // The status request is skipped while a control write is in progress, to avoid
                    // two writes at once.
                    if (SelectedMachine.MeterID != null && !isSending) await BLEHelper.WriteLanteVioA2(ServiceMachine, SelectedMachine);
                    await UpdteRssi();
                    // lastSecond includes timeAddition, so after a forced jump the step lookups
                    // and the countdown see the jumped time.
                    lastSecond = (int)ts.TotalSeconds + timeAddition;
                    // A heart rate from the watch service is only used when no heart rate sensor
                    // is connected.
                    if (Preferences.Get("AppleWatchUsed", false) && ConnectedHRD == null) EPData.HeartRate = UserDefaultService.GetHeartRate();
                    // Second 0 is skipped because the averages divide by lastSecond.
                    if (lastSecond > 0)
                    {
                        // The reserve fraction is computed once and shared by the calorie, zone
                        // and display updates.
                        var hrrP = GetHrrP();
                        EPData.HRR = Math.Round(hrrP * 100, 1);
                        AddMETsCalories(hrrP);
                        AddHRZoneValue(hrrP);
                        SetHRZoneData();
                        CountAvgMax();
                    }
                    // Distance is still updated at second 0, so the first tick already adds one
                    // second of speed.
                    EPData.TotalDistance = CountDistance(SelectedMachine);
                    // The row is inserted after the metrics, so it carries this second's totals.
                    await InsertExercsieData();
                    switch (exerciseType)
                    {
                        case "QuickStart":
                        case "MapMyRoute":
                            // The display counts up; for example 125 s shows 02:05. From one hour
                            // on, hours are added, so 3725 s shows 01:02:05.
                            if (ts.TotalSeconds < 3600) EPData.TotalTime = string.Format("{0:00}:{1:00}", ts.Minutes, ts.Seconds);
                            else EPData.TotalTime = string.Format("{0:00}:{1:00}:{2:00}", ts.Hours, ts.Minutes, ts.Seconds);
                            break;
                        case "SmartExercise":
                        case "Interval":
                        case "Power":
                        case "ExerciseTest":
                            // The display counts down to the current schedule item's target
                            // seconds, and time 0 ends the item.
                            var time = Schedules[phase].TargetSeconds - lastSecond;
                            // For example, TargetSeconds 600 and lastSecond 590 show 00:10.
                            TimeSpan ts2 = TimeSpan.FromSeconds(time);
                            if (ts2.TotalSeconds < 3600) EPData.TotalTime = string.Format("{0:00}:{1:00}", ts2.Minutes, ts2.Seconds);
                            else EPData.TotalTime = string.Format("{0:00}:{1:00}:{2:00}", ts2.Hours, ts2.Minutes, ts2.Seconds);
                            if (time == 0)
                            {
                                // The watch is stopped and Reset, so the next item starts from
                                // zero. The finished item is then marked complete in the database.
                                StopStopWatch();
                                stopWatch.Reset();
                                CompeletedSchedule(Schedules[phase]);
                                // phase moves to the next item. On the last item it is moved back
                                // so that Schedules[phase] stays valid for the summary and
                                // database writes.
                                phase++;
                                if (Schedules.Count > phase)
                                {
                                    // IsExercise goes false before the machine is disconnected, so
                                    // the send loops stop and the disconnect handler stays quiet.
                                    IsExercise = false;
                                    EPData.IsTipVisible = false;
                                    IsSignalWeak = false;
                                    // The vendor stop is written while the machine is still
                                    // connected, and only then is it disconnected.
                                    await UnNotifyMachine();
                                    if (ConnectedMachine != null) await adapter.DisconnectDeviceAsync(ConnectedMachine);
                                    new Thread(async () =>
                                    {
                                        // There is a 10-second gap between items. At zero the
                                        // totals are reset, a new log sequence is started for the
                                        // next item, and its machine is connected.
                                        for (int t = 9; t >= 0; t--)
                                        {
                                            Hint = $"{AppResources.NextSchedule} {t}";
                                            if (t == 0)
                                            {
                                                ResetTotal();
                                                logSeq++;
                                                logSeqList.Add(logSeq);
                                                IsExercise = true;
                                                Hint = "";
                                                await SwitchScheduleItem(phase);
                                            }
                                            Thread.Sleep(1000);
                                        }

                                    }).Start();
                                }
                                else
                                {
                                    phase--;
                                    ChangeSummaryPage();
                                }
                                // Returning ends this loop for the finished item. The next item's
                                // StartStopWatch starts a new loop.
                                return;
                            }
                            else
                            {
                                // The tip logic only runs in Power and ExerciseTest sessions,
                                // which have a cadence or stroke target.
                                if (exerciseType.Equals("ExerciseTest") || exerciseType.Equals("Power"))
                                {
                                    // This counter is reset to 0 whenever a warning is shown this
                                    // second.
                                    showTipTime++;
                                    EPData.Tip = "";
                                    string tipText = "";
                                    int targetV = 0, nowV = 0;
                                    // A rower is checked against its stroke rate and other
                                    // machines against their cadence.
                                    if (machineType.Equals("Rower"))
                                    {
                                        tipText = AppResources.TipRemainStroke;
                                        targetV = TargetStroke;
                                        nowV = EPData.Stroke;
                                    }
                                    else
                                    {
                                        tipText = AppResources.TipRemainRPM;
                                        targetV = TargetRPM;
                                        nowV = EPData.Cadence;
                                    }
                                    //over low intensity keep time
                                    if (nowV < targetV - 5 && timeAddition == 0)
                                    {
                                        // The counter starts at -1, so the first miss reads 0 and
                                        // "30 sec" shows on the first warning.
                                        timeCadenceUnreached++;
                                        showTipTime = 0;
                                        // For example, after 11 seconds below target,
                                        // timeCadenceUnreached is 10 and the tip shows 20sec left.
                                        EPData.Tip = $"{tipText}\n{AppResources.TimeUntilForceCoolDown}{30 - timeCadenceUnreached}sec";
                                        if (timeCadenceUnreached == 30)
                                        {
                                            // The -1 lands one second early, so the next tick
                                            // matches the last step's Seconds exactly and applies
                                            // it.
                                            timeAddition = programU[programU.Count - 1].Seconds - lastSecond - 1;
                                            // A Power session skips to the end of its only
                                            // schedule item, not to a program step.
                                            if (exerciseType.Equals("Power")) timeAddition = Schedules[0].TargetSeconds - lastSecond - 1;
                                        }
                                    }
                                    else
                                    {
                                        // Back in range, the counter restarts at -1. The tip keeps
                                        // its plain text until showTipTime hides it.
                                        EPData.Tip = tipText ?? "";
                                        timeCadenceUnreached = -1;
                                    }
                                    //over warning heartrate
                                    if (EPData.HeartRate > HrIntervals[3] && timeAddition == 0 && exerciseType.Equals("ExerciseTest"))
                                    {
                                        // This warning uses HrIntervals[3], the 85% reserve mark,
                                        // and only applies in ExerciseTest.
                                        timeHROverHigh++;
                                        showTipTime = 0;
                                        if (!string.IsNullOrEmpty(EPData.Tip)) EPData.Tip = EPData.Tip + "\n";
                                        EPData.Tip = $"{AppResources.TipHrOverHigh}\n{AppResources.TimeUntilForceCoolDown}{30 - timeHROverHigh}sec";
                                        // Thirty seconds above the limit jumps to the cool-down
                                        // step in the same way as the cadence rule.
                                        if (timeHROverHigh == 30) timeAddition = programU[programU.Count - 1].Seconds - lastSecond - 1;
                                    }
                                    else
                                    {
                                        timeHROverHigh = -1;
                                    }
                                    // A tip stays visible for 6 seconds after the last warning and
                                    // is shown again on a new one.
                                    if (showTipTime == 6) EPData.IsTipVisible = false;
                                    else if (showTipTime == 0) EPData.IsTipVisible = true;
                                }

                                TreadmillProgram programTNow;
                                int countdown;
                                // The step preview only runs for sessions driven by a stepped
                                // program. Power has a single target and no preview.
                                if (exerciseType.Equals("ExerciseTest") || exerciseType.Equals("Interval") || exerciseType.Equals("SmartExercise"))
                                {
                                    // During the 5 seconds before a program step, IsChanging shows
                                    // a countdown and the upcoming target. A forced cool-down
                                    // turns this off.
                                    if (lastSecond > 0 && timeAddition == 0)
                                    {
                                        if ((SelectedMachine.DeviceID & 0xFF) == 0xD2)
                                        {
                                            // This finds a step that starts between now and five
                                            // seconds ahead.
                                            programTNow = programT.FirstOrDefault(x => x.Seconds <= lastSecond + 5 && x.Seconds >= lastSecond);
                                            if (programTNow != null)
                                            {
                                                IsChanging = true;
                                                // Countdown resets to 6 at five seconds out and is
                                                // then decremented at once, so it shows 5 down to 0.
                                                if (lastSecond == programTNow.Seconds - 5) Countdown = 6;
                                                countdown = Countdown;
                                                Countdown = countdown - 1;
                                                // For a treadmill the preview shows the upcoming
                                                // incline.
                                                TargetValue = programTNow.Incline;
                                            }
                                            else
                                            {
                                                IsChanging = false;
                                            }
                                        }
                                        else
                                        {
                                            UtilityProgram ProgramUNow = programU.FirstOrDefault(x => x.Seconds <= lastSecond + 5 && x.Seconds >= lastSecond);
                                            if (ProgramUNow != null)
                                            {
                                                IsChanging = true;
                                                if (lastSecond == ProgramUNow.Seconds - 5) Countdown = 6;
                                                countdown = Countdown;
                                                Countdown = countdown - 1;
                                                // The preview shows watts when watt control is
                                                // visible and level otherwise.
                                                if (EPData.IsWattVisible) TargetValue = ProgramUNow.Watt;
                                                else TargetValue = ProgramUNow.Loads;
                                            }
                                            else
                                            {
                                                IsChanging = false;
                                            }
                                        }
                                        if (Countdown == 0) IsChanging = false;
                                    }
                                    else IsChanging = false;
                                }
                                else IsChanging = false;

                                // A treadmill applies incline steps. Every other machine applies a
                                // watt or level step.
                                if ((SelectedMachine.DeviceID & 0xFF) == 0xD2)
                                {
                                    if (SelectedMachine.MeterID == null)
                                    {
                                        // Steps are applied on the exact second they start. The
                                        // metered treadmill is skipped here because its program
                                        // was sent with the start command.
                                        programTNow = programT.FirstOrDefault(x => x.Seconds == lastSecond);
                                        if (programTNow != null)
                                        {
                                            if (exerciseType.Equals("Interval"))
                                            {
                                                // In Interval sessions even-indexed steps are low
                                                // intensity and odd-indexed ones high.
                                                if (programT.IndexOf(programTNow) % 2 == 0) EPData.PhaseText = AppResources.PhaseLowIntensity;
                                                else EPData.PhaseText = AppResources.PhaseHighIntensity;
                                            }
                                            // The step change is relative to the shown incline
                                            // minus pending queued steps.
                                            await AdjustTargetIncline(programTNow.Incline - EPData.Incline - countWaitToSend);
                                        }
                                    }
                                }
                                else
                                {
                                    // This finds a step that starts exactly on this second. Any
                                    // second without a match leaves the load as it is.
                                    UtilityProgram ProgramUNow = programU.FirstOrDefault(x => x.Seconds == lastSecond);
                                    if (ProgramUNow != null)
                                    {
                                        // The change is relative. For example, a step of 8 with
                                        // level 5 and 1 queued adjusts by 2, which reaches 8 once
                                        // the queue drains.
                                        if (EPData.IsWattVisible) await AdjustTargetWatt(ProgramUNow.Watt - EPData.TargetWatt - countWaitToSend);
                                        else await AdjustLevel(ProgramUNow.Loads - EPData.Level - countWaitToSend);
                                        if (exerciseType.Equals("Interval"))
                                        {
                                            if (programU.IndexOf(ProgramUNow) % 2 == 0) EPData.PhaseText = AppResources.PhaseLowIntensity;
                                            else EPData.PhaseText = AppResources.PhaseHighIntensity;
                                        }
                                        if (exerciseType.Equals("ExerciseTest"))
                                        {
                                            // In ExerciseTest every step except the first
                                            // (warm-up) and the last (cool-down) asks for RPE.
                                            // etStatus holds the step index in hex.
                                            if (programU.IndexOf(ProgramUNow) != 0 && programU.IndexOf(ProgramUNow) != programU.Count - 1)
                                            {
                                                // The hex index is stored in each row's Status; for
                                                // example step 10 gives "A".
                                                etStatus = programU.IndexOf(ProgramUNow).ToString("X");
                                                EPData.PhaseText = AppResources.PhaseExerciseTest;
                                                Device.BeginInvokeOnMainThread(() =>
                                                {
                                                    // The RPE dialog opens on the main thread. Its
                                                    // result updates the shown RPE and colour, which are
                                                    // stored with the following rows.
                                                    _dialogService.ShowDialog("RPEDialog", new DialogParameters { { "RPE", EPData.RPE } }, (result) =>
                                                    {
                                                        EPData.RPE = result.Parameters.GetValue<short>("RPE");
                                                        EPData.RPEColor = result.Parameters.GetValue<Color>("RPEColor");
                                                        // An RPE of 20 during a test stage forces the
                                                        // cool-down, unless the cool-down has already
                                                        // started.
                                                        if (EPData.RPE == 20 && !etStatus.Equals("E")) timeAddition = programU[programU.Count - 1].Seconds - lastSecond - 1;

                                                    });
                                                });
                                            }
                                            // The last step is the cool-down. Marking it "E" also
                                            // stops an RPE of 20 from forcing another jump.
                                            if (programU.IndexOf(ProgramUNow) == programU.Count - 1)
                                            {
                                                etStatus = "E";
                                                EPData.PhaseText = AppResources.PhaseCoolDown;
                                            }
                                        }
                                    }
                                }
                            }
                            break;
                    }
                    // A treadmill ends the session when the machine reports speed 0 after its
                    // clock has started.
                    if (SelectedMachine.MeterID == null)
                    {
                        if ((SelectedMachine.DeviceID & 0xFF) == 0xD2)
                        {
                            // A treadmill that reports elapsed time and then speed 0 is taken to
                            // have been stopped on the machine, which ends the session.
                            if (TreadmillData.ElapsedTime != null)
                            {
                                if (TreadmillData.InstantaneousSpeed == 0)
                                {
                                    StopStopWatch();
                                    ChangeSummaryPage();
                                }
                            }
                        }
                    }
                    else
                    {
                        if (SelectedMachine.MeterID == (byte)FitnessTypes.Treadmill)
                        {
                            if (FitnessData.MachineSeconds != null)
                            {
                                if (FitnessData.Speed == 0)
                                {
                                    StopStopWatch();
                                    ChangeSummaryPage();
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Clearing IsStart stops the per-second work. Stopping the watch ends the CountStopWatch
        /// loop at its next check. The call does nothing when the machine is disconnected or the
        /// watch is already stopped.
        /// </summary>
        internal void StopStopWatch()
        {
            if (!IsConnected || !stopWatch.IsRunning) return;
            IsStart = false;
            stopWatch.Stop();
        }
        #endregion
        #region HRD Event
        /// <summary>
        /// Subscribes to the connected heart rate sensor, if one is found. With no sensor it does
        /// nothing, and errors are shown as a toast.
        /// </summary>
        private async Task NotifyHRD()
        {
            try
            {
                ConnectedHRD = GetConnectHRD();
                if (ConnectedHRD != null)
                {
                    ServiceHRD = await ConnectedHRD.GetServiceAsync(new Guid("0000180d-0000-1000-8000-00805f9b34fb"));
                    CharacteristicHRM = await ServiceHRD.GetCharacteristicAsync(new Guid("00002a37-0000-1000-8000-00805f9b34fb"));
                    await StartCharaUpdate(CharacteristicHRM, HeartRateMeasurementOnValueUpdated);
                }
            }
            catch (Exception e)
            {
                UserDialogs.Instance.Toast($"{e.ToString()}");
            }
        }
        /// <summary>
        /// Removes the heart rate handler. A sensor that was never subscribed is skipped.
        /// </summary>
        private async Task UnNotifyHRD()
        {
            if (CharacteristicHRM != null) await StopCharaUpdate(CharacteristicHRM, HeartRateMeasurementOnValueUpdated);
        }
        private void HeartRateMeasurementOnValueUpdated(object sender, CharacteristicUpdatedEventArgs characteristicUpdatedEventArgs)
        {
            var c = characteristicUpdatedEventArgs.Characteristic;
            // Only byte 1 is read, as an 8-bit heart rate. When the packet is null, c?.Value[1] ??
            // 0 gives 0.
            var buffer = new byte[] { c?.Value[1] ?? 0 };
            // This parses hex back to an int, so the result equals the byte value and always falls
            // in 0–255.
            int result = int.Parse(buffer.ToHexString().Replace("-", ""), System.Globalization.NumberStyles.HexNumber);
            // The value is used on the next tick for the reserve fraction, the zones, the averages
            // and the stored row.
            EPData.HeartRate = result;
        }
        /// <summary>
        /// Builds a new collection each tick, so setting the property raises a change for the zone
        /// chart.
        /// </summary>
        private void SetHRZoneData()
        {
            HRZoneData = new ObservableCollection<CategoricalData> {
                new CategoricalData { Category=AppResources.IntensityWarmUp, Value = hrZoneList[0]},
                new CategoricalData { Category=AppResources.IntensityLow, Value = hrZoneList[1]},
                new CategoricalData { Category=AppResources.IntensityMedium, Value = hrZoneList[2]},
                new CategoricalData { Category=AppResources.IntensityHigh, Value = hrZoneList[3]},
                new CategoricalData { Category=AppResources.IntensityDanger, Value = hrZoneList[4]}
            };
        }
        /// <summary>
        /// Example: rest 60 and max 180 give 84, 108, 132, 162, 59 and 61. With no member,
        /// HrIntervals stays null.
        /// </summary>
        private void SetHRInterval()
        {
            if (member == null) return;
            // The first four entries are HR at 20/40/60/85% of reserve. The last two bracket the
            // resting HR by ±1. Index 3 is the test's high-HR limit.
            HrIntervals = new List<int> {
                Convert.ToInt32(member.HrRest + (hrMax - member.HrRest) * 0.2),
                Convert.ToInt32(member.HrRest + (hrMax - member.HrRest) * 0.4),
                Convert.ToInt32(member.HrRest + (hrMax - member.HrRest) * 0.6),
                Convert.ToInt32(member.HrRest + (hrMax - member.HrRest) * 0.85),
                member.HrRest - 1,
                member.HrRest + 1
            };
        }

        /// <summary>
        /// This is the heart rate reserve fraction, (HR − rest) / (max − rest), floored at 0.
        /// Example: rest 60, max 180, HR 120 gives 0.5. With no stored max it is 0.
        /// </summary>
        private double GetHrrP()
        {
            double hrrP;
            if (hrMax != 0)
            {
                hrrP = (double)(EPData.HeartRate - member.HrRest) / (hrMax - member.HrRest);
                if (hrrP < 0) hrrP = 0;
            }
            else
            {
                hrrP = 0;
            }
            return hrrP;
        }
        private void AddMETsCalories(double hrrP)
        {
            // For example, MoC 40 and hrrP 0.5 give 0.0952 METs, and for 70 kg that is 0.117
            // calories per second. The totals are rounded to two decimals after each addition, and
            // the rounded value carries forward.
            if (!string.IsNullOrEmpty(token) && hrrP >= 0.2 && hrrP < 0.85)
            {
                // METs and calories are added only for logged-in users with a reserve fraction in
                // 0.2–0.85. Each tick adds one second's share of a per-minute value.
                double Mets = (member.MoC * hrrP) / 60 / 3.5;
                double cal = (Mets * 3.5 * member.Weight) / 200;
                EPData.TotalMETs = Math.Round(EPData.TotalMETs + Mets, 2);
                EPData.TotalCalories = Math.Round(EPData.TotalCalories + cal, 2);
            }
        }
        /// <summary>
        /// The zones are reserve fractions &lt;0.2, 0.2–0.4, 0.4–0.6, 0.6–0.85 and ≥0.85. Each tick
        /// adds one second to a zone and sets the HR colour.
        /// </summary>
        private void AddHRZoneValue(double hrrP)
        {
            if (hrrP >= 0.2 && hrrP < 0.4)
            {
                hrZoneList[1]++;
                EPData.HRColor = Color.FromHex("#00BB00");
            }
            else if (hrrP >= 0.4 && hrrP < 0.6)
            {
                hrZoneList[2]++;
                EPData.HRColor = Color.FromHex("#FFE153");
            }
            else if (hrrP >= 0.6 && hrrP < 0.85)
            {
                hrZoneList[3]++;
                EPData.HRColor = Color.FromHex("#FFC87D");
            }
            else if (hrrP >= 0.85)
            {
                hrZoneList[4]++;
                EPData.HRColor = Color.FromHex("#FF7A7A");
            }
            else
            {
                hrZoneList[0]++;
                EPData.HRColor = Color.FromHex("#0080FF");
            }
        }
        #endregion
        #region CSCD Event
        /// <summary>
        /// Subscribes to the connected cadence sensor, if one is found. Once subscribed, its
        /// cadence takes the place of the machine-reported cadence.
        /// </summary>
        private async Task NotifyCSCD()
        {
            try
            {
                ConnectedCSCD = GetConnectCSCD();
                if (ConnectedCSCD != null)
                {
                    ServiceCSCD = await ConnectedCSCD.GetServiceAsync(new Guid("00001816-0000-1000-8000-00805f9b34fb"));
                    CharacteristicCSCM = await ServiceCSCD.GetCharacteristicAsync(new Guid("00002a5b-0000-1000-8000-00805f9b34fb"));
                    await StartCharaUpdate(CharacteristicCSCM, CSCMeasurementOnValueUpdated);
                }
            }
            catch (Exception e)
            {
                UserDialogs.Instance.Toast($"{e.ToString()}");
            }
        }
        /// <summary>
        /// Removes the cadence handler. A sensor that was never subscribed is skipped.
        /// </summary>
        private async Task UnNotifyCSCD()
        {
            if (CharacteristicCSCM != null) await StopCharaUpdate(CharacteristicCSCM, CSCMeasurementOnValueUpdated);
        }
        private void CSCMeasurementOnValueUpdated(object sender, CharacteristicUpdatedEventArgs characteristicUpdatedEventArgs)
        {
            try
            {
                var c = characteristicUpdatedEventArgs.Characteristic;
                int crv = 0, lcetv = 0;
                // The crank fields sit at a fixed offset from the end, so the packet length picks
                // where they are read. Any other length leaves crv and lcetv at 0, and that 0 then
                // becomes the new baseline.
                switch (c.Value.Length)
                {
                    case 11:
                        crv = BitConverter.ToInt16(c.Value, 7);
                        lcetv = BitConverter.ToInt16(c.Value, 9);
                        break;
                    case 9:
                        crv = BitConverter.ToInt16(c.Value, 5);
                        lcetv = BitConverter.ToInt16(c.Value, 7);
                        break;
                    case 7:
                        crv = BitConverter.ToInt16(c.Value, 3);
                        lcetv = BitConverter.ToInt16(c.Value, 5);
                        break;
                    case 5:
                        crv = BitConverter.ToInt16(c.Value, 1);
                        lcetv = BitConverter.ToInt16(c.Value, 3);
                        break;
                }
                // Cadence comes from the change in the crank revolution count over the change in
                // the last crank event time, which is in 1/1024 s units but divided here by 1000.
                // Example: 2 revolutions over 1024 ticks gives 2 / 1.024 * 60 = 117. If the event
                // time has not changed, the division is by zero and gives infinity or NaN, so that
                // cast result must not be trusted.
                short cadence = (short)((double)(crv - lastCRv) / ((lcetv - lastLCETv) / 1000.0) * 60.0);
                if (cadence >= 0) EPData.Cadence = cadence;
                // The baseline is updated after every packet, including a negative result, so a
                // counter wrap only throws away one reading.
                lastCRv = crv;
                lastLCETv = lcetv;
            }
            catch (Exception e)
            {
                UserDialogs.Instance.Toast($"{e.ToString()}");
            }
        }
        /// <summary>
        /// The default bands are 0, 42 and 50 for a rower and 0, 150 and 180 otherwise. With a
        /// target of 60 RPM the non-default bands are 55, 65 and 120.
        /// </summary>
        private void SetCadenceInterval(bool isDefault, int deviceID)
        {
            if (isDefault)
            {
                CadenceIntervals = deviceID == 0xE6 ?
                new List<int> { 0, 42, 50 } :
                new List<int> { 0, 150, 180 };
                return;
            }
            // The bands are the target ±5 and twice the target, for stroke rate on a rower and RPM
            // otherwise.
            CadenceIntervals = deviceID == 0xE6 ?
                new List<int> { TargetStroke - 5, TargetStroke + 5, TargetStroke * 2 } :
                new List<int> { TargetRPM - 5, TargetRPM + 5, TargetRPM * 2 };
        }
        #endregion
        /// <summary>
        /// Ends a session after confirmation. The watch is paused while the alert is open, so no
        /// ticks are counted during the prompt.
        /// </summary>
        private async void StopExercise()
        {
            // Treadmill sessions can only be ended on the machine, which is picked up by the
            // speed-0 check in the timer loop.
            if ((SelectedMachine.DeviceID & 0xFF) == 0xD2)
            {
                UserDialogs.Instance.Toast($"{AppResources.TreadmillControlInfo}");
                return;
            }
            // This records whether the watch was already paused, so Cancel only resumes a session
            // this method paused itself.
            bool alreadyStop = false;
            if (!stopWatch.IsRunning) alreadyStop = true;
            StopStopWatch();
            bool isFinish = await _pageDialogService.DisplayAlertAsync(AppResources.ExerciseFinish, AppResources.ExerciseFinishInfo, AppResources.Confirm, AppResources.Cancel);
            if (isFinish) ChangeSummaryPage();
            else if (!alreadyStop) StartStopWatch();
        }
        /// <summary>
        /// This can run from the timer thread or from the UI. The order is detach adapter events,
        /// unsubscribe the machine and sensors, update flags and the end animation, disconnect,
        /// then check the exercise test data.
        /// </summary>
        internal async void ChangeSummaryPage()
        {
            Title = AppResources.Summary;
            Hint = AppResources.HintComplete;
            using (UserDialogs.Instance.Loading(AppResources.LoadingInfo))
            {
                // Adapter events are detached first, so the disconnect below does not trigger
                // reconnect logic.
                await DisposeBLEAdapter();
                await UnNotifyMachine();
                await UnNotifyHRD();
                await UnNotifyCSCD();
                IsExercise = false;
                IsEnd = true;
                EPData.IsTipVisible = false;
                IsSignalWeak = false;
                // A nonzero timeAddition means the cool-down was forced, so a "time up" ending is
                // shown instead of "complete".
                if (timeAddition == 0)
                {
                    LottieEnd = "complete.json";
                    UserDialogs.Instance.Toast($"{AppResources.ExerciseComplete}");
                }
                else
                {
                    LottieEnd = "timeup.json";
                    UserDialogs.Instance.Toast($"{AppResources.ExerciseEnd}");
                }
                // The disconnect comes after the handlers are detached, so no reconnect or
                // lost-connection state follows.
                if (ConnectedMachine != null) await adapter.DisconnectDeviceAsync(ConnectedMachine);
                // Only ExerciseTest sessions do anything in this check.
                await CheckDataReliability();
            }
        }

        /// <summary>
        /// Offers levels up to MaxLoad in an action sheet. Dismissing it returns null and Cancel
        /// returns the cancel text, and both do nothing.
        /// </summary>
        private async void ShowLevelList()
        {
            try
            {
                string position;
                position = await _pageDialogService.DisplayActionSheetAsync(AppResources.AdjustLoadTitle, null, AppResources.Cancel, CustomLists.LevelList(SelectedMachine.MaxLoad.Value));
                if (position != null && !position.Equals(AppResources.Cancel))
                {
                    // Pending queued steps are subtracted so the absolute value picked in the list
                    // is still the result once the queue drains.
                    await AdjustLevel(Convert.ToInt32(position) - EPData.Level - countWaitToSend);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
                UserDialogs.Instance.Toast("Error");
            }

        }
        /// <summary>
        /// Applies a relative level change. A result outside MinLoad to MaxLoad is ignored without
        /// changing anything. For example, level 5 with +1 shows 6 at once and writes 6.
        /// </summary>
        protected async Task AdjustLevel(int adjustVal)
        {
            int val;
            try
            {
                val = EPData.Level + adjustVal;
                if (val > SelectedMachine.MaxLoad || val < SelectedMachine.MinLoad) return;
                EPData.Level = (short)val;
                EPData.LevelSeg = (short)Math.Round(EPData.Level / (double)SelectedMachine.MaxLoad.Value * 10, 0);
                // Incoming machine values stop overwriting the level until the machine reports the
                // same value again, so the UI does not jump back while the write is in flight.
                isReceive = false;
                // Only one send loop runs at a time. Taps that arrive during a send pile up in
                // countWaitToSend, and the background loop flushes them until the sum reaches zero
                // or the exercise stops.
                if (!isSending)
                {
                    isSending = true;
                    // The first write is awaited on the caller. Any steps queued during it are
                    // sent by the loop thread below.
                    await SetLevel(val);
                    new Thread(async () =>
                    {
                        while (countWaitToSend != 0 && IsExercise)
                        {
                            // The amount being sent is snapshotted, so taps that arrive during the
                            // await stay queued for the next pass and are not lost.
                            int countNowToSend = countWaitToSend;
                            // val stays absolute. Each pass adds the snapshot and writes the new
                            // total.
                            val += countNowToSend;
                            await SetLevel(val);
                            countWaitToSend -= countNowToSend;
                        }
                        isSending = false;
                    }).Start();
                }
                else countWaitToSend += adjustVal;
            }
            catch (Exception e)
            {
                // Clearing the flag after an error lets later taps start a new send.
                isSending = false;
                Console.WriteLine(e.ToString());
                UserDialogs.Instance.Toast($"Adjust Level Error:\n{e.ToString()}");
            }
        }
        /// <summary>
        /// Writes an absolute level. It is clamped to the machine range and encoded as hex after
        /// the opcode. For example, 12 becomes "040C", which is written as bytes 0x04 and 0x0C.
        /// </summary>
        private async Task SetLevel(int val)
        {
            // Writes are dropped while NotifyMachine is running, because ServiceMachine may still
            // be getting replaced.
            if (isNotifying) return;
            if (val < SelectedMachine.MinLoad) val = SelectedMachine.MinLoad.Value;
            if (val > SelectedMachine.MaxLoad) val = SelectedMachine.MaxLoad.Value;
            // Dividing by MIncreLoad and multiplying back gives the same number here because the
            // result is a double, so only the cast to int truncates.
            val = (int)((double)val / SelectedMachine.MIncreLoad * SelectedMachine.MIncreLoad);//target watt = watt * 10 / 10
            string hex;
            // Level uses no byte swap. A value over 0xFF is sent high byte first, unlike the watt
            // path.
            if (val > 0xFF) hex = val.ToString("X4");//Dec to Hex
            else hex = val.ToString("X2");
            if (SelectedMachine.MeterID == null)
            {
                var Characteristic2 = await ServiceMachine.GetCharacteristicAsync(new Guid("00002ad9-0000-1000-8000-00805f9b34fb"));
                await Characteristic2.WriteAsync(ToByteArray("04" + hex));
            }
            else
            {
                // The vendor write takes one byte, so the value is cast to byte.
                await BLEHelper.WriteLanteVioLoad(ServiceMachine, SelectedMachine, (byte)val);
            }

        }
        /// <summary>
        /// While dragging, machine reports do not overwrite the slider.
        /// </summary>
        internal void LevelDragStartedEvents() { isDragging = true; }
        /// <summary>
        /// The slider value is turned into a relative change that allows for queued steps.
        /// isDragging is only cleared after the adjustment has been awaited.
        /// </summary>
        internal async void LevelDragCompletedEvents(double value)
        {
            await AdjustLevel(Convert.ToInt32(value) - EPData.Level - countWaitToSend);
            isDragging = false;
        }
        /// <summary>
        /// Same queuing as AdjustLevel, but isReceive is left alone. Machine reports set Watt,
        /// never TargetWatt, so nothing overwrites the target.
        /// </summary>
        protected async Task AdjustTargetWatt(int adjustVal)
        {
            int val;
            try
            {
                val = EPData.TargetWatt + adjustVal;
                if (val > SelectedMachine.MaxWatt || val < SelectedMachine.MinWatt) return;
                EPData.TargetWatt = (short)val;
                EPData.WattSeg = (short)Math.Round(EPData.TargetWatt / (double)SelectedMachine.MaxWatt.Value * 10, 0);
                if (!isSending)
                {
                    isSending = true;
                    await SetTargetWatt(val);
                    new Thread(async () =>
                    {
                        while (countWaitToSend != 0 && IsExercise)
                        {
                            int countNowToSend = countWaitToSend;
                            val += countNowToSend;
                            await SetTargetWatt(val);
                            countWaitToSend -= countNowToSend;
                        }
                        isSending = false;
                    }).Start();
                }
                else countWaitToSend += adjustVal;
            }
            catch (Exception e)
            {
                isSending = false;
                Console.WriteLine(e.ToString());
                UserDialogs.Instance.Toast($"Adjust TargetWatt Error:\n{e.ToString()}");
            }
        }
        /// <summary>
        /// Writes an absolute target power. It is clamped to MinWatt and MaxWatt and sent as two
        /// bytes after opcode 0x05. For example, 200 is written as 05 C8 00.
        /// </summary>
        private async Task SetTargetWatt(int val)
        {
            if (isNotifying) return;
            if (val < SelectedMachine.MinWatt) val = SelectedMachine.MinWatt.Value;
            if (val > SelectedMachine.MaxWatt) val = SelectedMachine.MaxWatt.Value;
            string hex;
            if (val > 0xFF)
            {
                hex = val.ToString("X4");
                // The power value is written least-significant byte first. Example: 300 = 0x012C
                // is sent as "2C01".
                hex = hex.Substring(2, 2) + hex.Substring(0, 2);//reverse big ending
            }
            else
            {
                hex = val.ToString("X2");
                // A value of 0xFF or less is still padded to two bytes. Example: 200 becomes
                // "C800", the same layout as the wide case.
                hex = hex + "00";
            }
            if (SelectedMachine.MeterID == null)
            {
                var Characteristic2 = await ServiceMachine.GetCharacteristicAsync(new Guid("00002ad9-0000-1000-8000-00805f9b34fb"));
                await Characteristic2.WriteAsync(ToByteArray("05" + hex));
            }
            else
            {
                // The vendor path passes the value as a short and does its own encoding.
                await BLEHelper.WriteLanteVioWatt(ServiceMachine, SelectedMachine, (short)val);
            }
        }
        /// <summary>
        /// As for the level slider, machine incline or level reports are held off during the drag.
        /// </summary>
        internal void WattDragStartedEvents() { isDragging = true; }
        internal async void WattDragCompletedEvents(double value)
        {
            // The target watt slider uses the same relative conversion as the level slider,
            // allowing for queued steps.
            await AdjustTargetWatt(Convert.ToInt32(value) - EPData.TargetWatt - countWaitToSend);
            isDragging = false;
        }
        /// <summary>
        /// Same queuing as AdjustLevel, applied to the incline and its segment display.
        /// </summary>
        private async Task AdjustTargetIncline(int adjustVal)
        {
            int val;
            try
            {
                // The target is kept in whole percent, the scale of MaxIncline/MinIncline and of the
                // shown incline.
                val = EPData.Incline + adjustVal;
                if (val > SelectedMachine.MaxIncline || val < SelectedMachine.MinIncline) return;
                EPData.Incline = (short)val;
                EPData.InclineSeg = (short)Math.Round(EPData.Incline / (double)SelectedMachine.MaxIncline.Value * 10, 0);
                isReceive = false;
                if (!isSending)
                {
                    isSending = true;
                    await SetTargetIncline(val);
                    new Thread(async () =>
                    {
                        while (countWaitToSend != 0 && IsExercise)
                        {
                            int countNowToSend = countWaitToSend;
                            val += countNowToSend;
                            await SetTargetIncline(val);
                            countWaitToSend -= countNowToSend;
                        }
                        isSending = false;
                    }).Start();
                }
                else countWaitToSend += adjustVal;
            }
            catch (Exception e)
            {
                isSending = false;
                Console.WriteLine(e.ToString());
                UserDialogs.Instance.Toast($"Adjust Incline Error:\n{e.ToString()}");
            }
        }
        /// <summary>
        /// Writes an absolute incline to the standard control point. There is no MeterID branch, so
        /// every machine uses this write.
        /// </summary>
        private async Task SetTargetIncline(int val)
        {
            if (isNotifying) return;
            var Characteristic2 = await ServiceMachine.GetCharacteristicAsync(new Guid("00002ad9-0000-1000-8000-00805f9b34fb"));
            if (val < SelectedMachine.MinIncline) val = SelectedMachine.MinIncline.Value;
            if (val > SelectedMachine.MaxIncline) val = SelectedMachine.MaxIncline.Value;
            // The clamped value is divided by the machine's step size before it is sent, so
            // the number on the wire counts steps.
            val = (int)((double)val / SelectedMachine.MIncreIncline);
            string hex;
            // For example, incline 3 with MIncreIncline 0.5 becomes 6 steps and is written as
            // "0306".
            if (val > 0xFF) hex = val.ToString("X4");//Dec to Hex
            else hex = val.ToString("X2");
            // "03", "04" and "05" are the opcodes prefixed to the written control point value for
            // incline, resistance and target power.
            await Characteristic2.WriteAsync(ToByteArray("03" + hex));
        }
        /// <summary>
        /// The incline slider follows the same drag rules as the level slider.
        /// </summary>
        internal void InclineDragStartedEvents() { isDragging = true; }
        internal async void InclineDragCompletedEvents(double value)
        {
            await AdjustTargetIncline(Convert.ToInt32(value) - EPData.Incline - countWaitToSend);
            isDragging = false;
        }
        /// <summary>
        /// The parameter phase shadows the field. The program is parsed before connecting, so its
        /// steps are ready when timing starts. The layout is set after the connect attempt.
        /// </summary>
        private async Task SwitchScheduleItem(int phase)
        {
            // The machine for each schedule item is looked up by its MachineGuid among the models
            // passed in.
            SelectedMachine = machineModels.FirstOrDefault(x => x.MachineGuid == Schedules[phase].MachineGuid);
            GetScheduleProgram(Schedules[phase], SelectedMachine);
            IsConnected = await ConnectedToMachine(SelectedMachine);
            SetFrameByMachine();
        }

        /// <summary>
        /// machineGuid is saved to Preferences before connecting. The DeviceConnected handler
        /// compares against it.
        /// </summary>
        private async Task<bool> ConnectedToMachine(MachineModel machine)
        {
            machineType = machine.MachineType;
            machineGuid = machine.MachineGuid;
            Preferences.Set("MachineGuid", machineGuid.ToString());
            // If the device is already connected it is set up and timed at once. Otherwise, after
            // the connect attempt, the DeviceConnected event finishes setup.
            if (adapter.ConnectedDevices.FirstOrDefault(x => x.Id.Equals(machineGuid)) != null)
            {
                await NotifyMachine();
                StartStopWatch();
                return true;
            }
            else if ((ConnectedMachine = await BLEHelper.GetMachine(machine)) != null) return true;
            else return false;
        }
        /// <summary>
        /// The schedule item's Program holds a JSON array of steps. It replaces the step list for
        /// the machine kind, so only one of the two lists is current.
        /// </summary>
        private void GetScheduleProgram(ScheduleItem scheduleItem, MachineModel machine)
        {
            int i = 0;
            if ((machine.DeviceID & 0xFF) == 0xD2)
            {
                // A treadmill reads incline steps; every other machine reads load and watt steps.
                programT = JsonConvert.DeserializeObject<List<TreadmillProgram>>(scheduleItem.Program);
                for (int t = 0; t < scheduleItem.TargetSeconds / 30; t++)
                {
                    if (programT.Count > 1 && i < programT.Count - 1)
                    {
                        if (programT[i + 1].Seconds == t * 30) i++;
                    }
                }
            }
            else
            {
                programU = JsonConvert.DeserializeObject<List<UtilityProgram>>(scheduleItem.Program);
                for (int t = 0; t < scheduleItem.TargetSeconds / 30; t++)
                {
                    if (programU.Count > 1 && i < programU.Count - 1)
                    {
                        if (programU[i + 1].Seconds == t * 30) i++;
                    }
                }
            }

        }

        /// <summary>
        /// Marks the item finished and greys its banner. The database update is not awaited, so the
        /// timer loop continues at once.
        /// </summary>
        private void CompeletedSchedule(ScheduleItem scheduleItem)
        {
            scheduleItem.OnSchedule = false;
            scheduleItem.BannerColor = "#808080";
            scheduleItem.Order = 0;
            App.Database.UpdateScheduleItemAsync(scheduleItem);
        }

        /// <summary>
        /// Turns a string of hex pairs into bytes; for example "05C800" gives 0x05, 0xC8 and 0x00.
        /// It expects an even number of hex digits.
        /// </summary>
        public static byte[] ToByteArray(string hex)
        {
            return Enumerable.Range(0, hex.Length).Where(x => x % 2 == 0).Select(x => Convert.ToByte(hex.Substring(x, 2), 16)).ToArray();
        }
        /// <summary>
        /// Stores one row per second for the member. Speed and watt are saved times ten; for
        /// example 12.3 km/h is stored as 123.
        /// </summary>
        private async Task InsertExercsieData()
        {
            // Nothing is stored before a member exists or before second 1. Each second is inserted
            // at most once, tracked by Statusseconds.
            if (member == null || lastSecond <= 0) return;
            int targetS = 0;
            // Free sessions store a target of 0. Scheduled sessions store the current item's
            // TargetSeconds.
            if (!exerciseType.Equals("QuickStart") && !exerciseType.Equals("MapMyRoute")) targetS = Schedules[phase].TargetSeconds;
            if (lastExData.Statusseconds < lastSecond)
            {
                lastExData = new ExerciseData
                {
                    LogTime = DateTime.Now,
                    LogSeq = logSeq,
                    MemberID = member.MemberID,
                    Loads = Convert.ToInt32(EPData.Level),
                    Speed = Convert.ToInt32(EPData.Speed * 10),
                    RPM = EPData.Cadence,
                    Watt = EPData.Watt * 10,
                    Incline = EPData.Incline,
                    Stroke = EPData.Stroke,
                    Heartrate = EPData.HeartRate,
                    Statusseconds = lastSecond,
                    Targetseconds = targetS,
                    TotalMets = Convert.ToSingle(EPData.TotalMETs),
                    Distance = Convert.ToInt32(EPData.TotalDistance),
                    Calories = Convert.ToInt32(EPData.TotalCalories),
                    MachineName = SelectedMachine.MachineName,
                    RPE = EPData.RPE,
                    Status = etStatus,
                    HR = EPData.HeartRate,
                    Lastsynctime = DateTime.Now,
                    DeviceID = SelectedMachine.DeviceID,
                    Workout_Type = exerciseType
                };
                await App.Database.InsertExerciseDataAsync(lastExData);
            }
        }
        /// <summary>
        /// tryUpdated is set before the network check, so even an offline attempt keeps GoMainPage
        /// from deleting the logs.
        /// </summary>
        private void UploadExerciseData()
        {
            try
            {
                tryUpdated = true;
                if (Connectivity.NetworkAccess != NetworkAccess.Internet)
                {
                    UserDialogs.Instance.Toast($"{AppResources.NoInternetInfo}");
                    return;
                }
                Available = false;
                // The dialog handles the upload for every listed log sequence. Its countLeft
                // result decides between the success text and re-enabling the button.
                _dialogService.ShowDialog("UploadExDialog", new DialogParameters { { "logSeqList", logSeqList } }, (result) =>
                {
                    int countLeft = result.Parameters.GetValue<int>("countLeft");
                    if (countLeft != 0)
                    {
                        Available = true;
                        UserDialogs.Instance.Toast($"{countLeft}筆數據未上傳");
                        return;
                    }
                    UploadText = AppResources.SuccessUpload;
                    UserDialogs.Instance.Toast($"{AppResources.SuccessUpload}");
                });
            }
            catch (Exception e)
            {
                UserDialogs.Instance.Toast($"{e}");
                Console.WriteLine($"{e}");
            }
        }

        /// <summary>
        /// Judges whether a finished exercise test is usable, from stored heart rates at 110 s and
        /// 150 s of the current log. Any error, such as an empty result, returns quietly.
        /// </summary>
        private async Task CheckDataReliability()
        {
            try
            {
                if (!exerciseType.Equals("ExerciseTest")) return;
                int hr140 = 140;
                // The test's reliability threshold is 140 bpm, lowered to the 85% reserve mark
                // when that is under 140.
                if (HrIntervals[3] < hr140) hr140 = HrIntervals[3];
                // Only the first row returned for each time point is used.
                int hr110 = App.Database.GetDataForVO2Max(logSeq, 110)[0].Heartrate;
                int hrR = App.Database.GetDataForVO2Max(logSeq, 150)[0].Heartrate;
                // The data is dropped when HR at 150 s stays under the threshold or matches HR at
                // 110 s, meaning no usable rise. The log is then deleted and upload disabled.
                if (hrR < hr140 || hrR == hr110)
                {
                    UploadText = AppResources.DataNotEnough;
                    Available = false;
                    await App.Database.DeleteExerciseDatasByLogSeqAsync(logSeq);
                }
                else
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // VO2Max is computed from the stored log, the maximum heart rate and body
                        // weight, and is shown in a dialog.
                        VO2Max = App.Database.CountVO2Max(logSeq, hrMax, member.Weight);
                        // Age is passed as 220 − hrMax, which inverts the common age-based maximum
                        // HR estimate.
                        _dialogService.ShowDialog("VO2MaxDialog", new DialogParameters { { "VO2Max", VO2Max }, {"Age",220 - hrMax},{ "Gender",member.Gender }, }, (result) => { });
                    });
                }
                return;
            }
            catch (Exception e)
            {
                return;
            }
        }
        /// <summary>
        /// Loads the member and latest log sequence and sets up the zone chart and heart rate
        /// bands. The bands need the member.
        /// </summary>
        private void SetValueBase()
        {
            member = App.Database.GetMemberAsync();
            logSeq = App.Database.GetLastestExLogSeq();
            logSeqList.Add(logSeq);
            SetHRZoneData();
            SetHRInterval();
        }
        /// <summary>
        /// A stored token means the user is logged in.
        /// </summary>
        private void CheckLogin() { if (!string.IsNullOrEmpty(Preferences.Get("Token", ""))) IsLogin = true; }

        /// <summary>
        /// Adds this second's values to the totals and updates the averages and maxima. The
        /// averages use integer division; for example, a level total of 25 over 4 s gives 6.
        /// </summary>
        private void CountAvgMax()
        {
            LevelTotal += EPData.Level;
            // Averages are running sums divided by elapsed seconds. lastSecond is at least 1 here
            // because the caller checks it.
            EPData.LevelAvg = (short)(LevelTotal / lastSecond);
            if (EPData.Level > EPData.LevelMax) EPData.LevelMax = EPData.Level;
            SpeedTotal += EPData.Speed;
            EPData.SpeedAvg = Math.Round(SpeedTotal / lastSecond, 2);
            if (EPData.Speed > EPData.SpeedMax) EPData.SpeedMax = EPData.Speed;
            WattTotal += EPData.Watt;
            EPData.WattAvg = (short)(WattTotal / lastSecond);
            if (EPData.Watt > EPData.WattMax) EPData.WattMax = EPData.Watt;
            CadenceTotal += EPData.Cadence;
            EPData.CadenceAvg = (short)(CadenceTotal / lastSecond);
            if (EPData.Cadence > EPData.CadenceMax) EPData.CadenceMax = EPData.Cadence;
            InclineTotal += EPData.Incline;
            EPData.InclineAvg = (short)(InclineTotal / lastSecond);
            if (EPData.Incline > EPData.InclineMax) EPData.InclineMax = EPData.Incline;
            StrokeTotal += EPData.Stroke;
            EPData.StrokeAvg = (short)(StrokeTotal / lastSecond);
            if (EPData.Stroke > EPData.StrokeMax) EPData.StrokeMax = EPData.Stroke;
            HRTotal += EPData.HeartRate;
            EPData.HRAvg = (int)(HRTotal / lastSecond);
            if (EPData.HeartRate > EPData.HRMax) EPData.HRMax = EPData.HeartRate;
        }
        /// <summary>
        /// hrZoneList, RPE and the log sequence are not touched here. The caller advances logSeq
        /// separately.
        /// </summary>
        private void ResetTotal()
        {
            // lastSecond returns to -1, and the last stored row with it, so the next item's first tick passes the new-second check.
            lastSecond = -1;
            lastExData = new ExerciseData { Statusseconds = -1 };
            EPData.TotalCalories = 0;
            EPData.TotalDistance = 0;
            EPData.TotalMETs = 0;
            LevelTotal = 0;
            SpeedTotal = 0;
            CadenceTotal = 0;
            WattTotal = 0;
            InclineTotal = 0;
            StrokeTotal = 0;
            HRTotal = 0;
            EPData.LevelMax = 0;
            EPData.SpeedMax = 0;
            EPData.CadenceMax = 0;
            EPData.WattMax = 0;
            EPData.InclineMax = 0;
            EPData.StrokeMax = 0;
            EPData.HRMax = 0;
        }
        /// <summary>
        /// Sets which fields and controls the page shows, and the interval lists for the gauges.
        /// </summary>
        private void SetFrameByMachine()
        {
            // The low byte of DeviceID picks the layout: 0xD2 treadmill, 0xE6 rower, and otherwise
            // bike-like with a default target of 90 RPM.
            switch (SelectedMachine.DeviceID & 0xFF)
            {
                case 0xD2:
                    EPData.IsLevelVisible = false;
                    EPData.IsInclineVisible = true;
                    EPData.IsSpeedVisible = true;
                    EPData.IsCadenceVisible = false;
                    EPData.IsStrokeVisible = false;
                    EPData.IsTimeControllable = false;
                    InclineIntervals = CustomLists.InclineIntervals(SelectedMachine);
                    break;
                case 0xE6:
                    EPData.IsLevelVisible = true;
                    EPData.IsInclineVisible = false;
                    EPData.IsSpeedVisible = false;
                    EPData.IsCadenceVisible = false;
                    EPData.IsStrokeVisible = true;
                    EPData.IsTimeControllable = true;
                    SetCadenceInterval(true, 0xE6);
                    LevelIntervals = CustomLists.LevelIntervals(SelectedMachine);
                    break;
                default:
                    EPData.IsLevelVisible = true;
                    EPData.IsInclineVisible = false;
                    EPData.IsSpeedVisible = true;
                    EPData.IsCadenceVisible = true;
                    EPData.IsStrokeVisible = false;
                    EPData.IsTimeControllable = true;
                    if (TargetRPM == 0) TargetRPM = 90;
                    SetCadenceInterval(true, 0);
                    LevelIntervals = CustomLists.LevelIntervals(SelectedMachine);
                    break;
            }
        }
        /// <summary>
        /// Refreshes the signal strength of the connected machine. Errors show only their message
        /// as a toast.
        /// </summary>
        private async Task UpdteRssi()
        {
            if (ConnectedMachine == null) return;
            try
            {
                await ConnectedMachine.UpdateRssiAsync();
                // The signal is flagged weak below −80 dBm and checked once per second tick.
                if (ConnectedMachine.Rssi < -80) IsSignalWeak = true;
                else IsSignalWeak = false;
            }
            catch (Exception e)
            {
                UserDialogs.Instance.Toast(e.Message);
            }
        }
        /// <summary>
        /// Leaves for the main page. Logs are deleted first unless an upload was tried. MapMyRoute
        /// and unknown types keep their logs.
        /// </summary>
        internal async Task GoMainPage()
        {
            // Unuploaded workout logs are deleted on leaving, unless an upload was attempted.
            if (!tryUpdated)
            {
                switch (exerciseType)
                {
                    case "QuickStart":
                    case "Interval":
                    case "Power":
                    case "ExerciseTest":
                        // Only the current log sequence is removed, because these modes use one
                        // sequence.
                        await App.Database.DeleteExerciseDatasByLogSeqAsync(logSeq);
                        break;
                    case "SmartExercise":
                        // For SmartExercise, each item added its own log sequence, so everything
                        // from the first one onward is removed when not uploaded.
                        await App.Database.DeleteExerciseDatasAfterLogSeqAsync(logSeq - phase);
                        break;
                    default:
                        break;
                }
            }
            await _navigationService.NavigateAsync("MainPage");
        }
    }
}
