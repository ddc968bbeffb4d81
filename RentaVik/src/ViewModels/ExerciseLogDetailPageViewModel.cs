/*
 * Backs a page that shows one exercise log entry, passed in as the navigation parameter
 * "SelectedItem". Initialize takes one of two paths. A test entry gets a VO2Max rating from the
 * member's age and gender, then loads per-second test samples. Any other entry loads a detail
 * record whose heart-rate time totals fill HRTimeData and whose samples and heart-rate zones can
 * fill the combined heart-rate/watt chart. That chart is built at once for workouts of 600 seconds
 * or less, otherwise only after the user confirms through ShowHWChartCmd. Both paths write the
 * shared bound state IsLoading, IsHWChartShow, TickInterval, YAxisMaximum and ChartDatas.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Acr.UserDialogs;
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Navigation;
using RentaVik.Consts;
using RentaVik.Helpers;
using RentaVik.Models.ExerciseLog;
using RentaVik.Resources;
using RentaVik.Services;
using Xamarin.Forms;

namespace RentaVik.ViewModels
{
    public class ExerciseLogDetailPageViewModel : ViewModelBase
    {
        private INavigationService _navigationService;
        private IAppService _service;
        private bool _isLoading;
        private bool _isHWChartShow;
        /// <summary>
        /// Set only by GetExerciseLogDetail; while it is null, ShowHWChartCmd does nothing.
        /// </summary>
        private ExerciseLogDetailItem _exerciseLogDetailItem;
        private WorkoutModel _workoutModel;
        private ObservableCollection<HWChartData> _chardatas;
        private ObservableCollection<CategoricalData> _hrTimeData;
        /// <summary>
        /// The four zone series are parallel: each holds one point per second from 0 to
        /// TargetSeconds, so they line up on the same category axis.
        /// </summary>
        private ObservableCollection<CategoricalData> _hrZoneBottom;
        private ObservableCollection<CategoricalData> _hrZoneLow;
        private ObservableCollection<CategoricalData> _hrZoneMedium;
        private ObservableCollection<CategoricalData> _hrZoneHigh;
        private ExerciseLogItem _headData;
        private ObservableCollection<ExerciseTestData> _testDatas;
        private double _VO2Max;
        private string _performance;
        private Color _quality;
        private List<double> _VO2MaxList;

        public bool IsLoading
        {
            get { return _isLoading; }
            set { SetProperty(ref _isLoading, value); }
        }
        public bool IsHWChartShow
        {
            get { return _isHWChartShow; }
            set { SetProperty(ref _isHWChartShow, value); }
        }

        public ExerciseLogDetailItem ExerciseLogDetailItem
        {
            get { return _exerciseLogDetailItem; }
            set { SetProperty(ref _exerciseLogDetailItem, value); }
        }
        public WorkoutModel WorkoutModel
        {
            get { return _workoutModel; }
            set { SetProperty(ref _workoutModel, value); }
        }

        public ObservableCollection<HWChartData> ChartDatas
        {
            get { return _chardatas; }
            set { SetProperty(ref _chardatas, value); }
        }

        public ObservableCollection<CategoricalData> HRTimeData
        {
            get { return _hrTimeData; }
            set { SetProperty(ref _hrTimeData, value); }
        }

        public ObservableCollection<CategoricalData> HRZoneBottom
        {
            get { return _hrZoneBottom; }
            set { SetProperty(ref _hrZoneBottom, value); }
        }
        public ObservableCollection<CategoricalData> HRZonwLow
        {
            get { return _hrZoneLow; }
            set { SetProperty(ref _hrZoneLow, value); }
        }
        public ObservableCollection<CategoricalData> HRZoneMedium
        {
            get { return _hrZoneMedium; }
            set { SetProperty(ref _hrZoneMedium, value); }
        }
        public ObservableCollection<CategoricalData> HRZoneHigh
        {
            get { return _hrZoneHigh; }
            set { SetProperty(ref _hrZoneHigh, value); }
        }
        public ExerciseLogItem HeadData
        {
            get { return _headData; }
            set { SetProperty(ref _headData, value); }
        }
        /// <summary>
        /// Spacing of labels on the time axis; both loaders overwrite it with a quarter of the
        /// target duration.
        /// </summary>
        private int _tickInterval = 2;
        public int TickInterval
        {
            get { return _tickInterval; }
            set { SetProperty(ref _tickInterval, value); }
        }
        /// <summary>
        /// Starts at 200 and is only ever raised by the AddChartData overloads, so the watt axis
        /// never shrinks below 200 or below an earlier load's peak.
        /// </summary>
        private int _yAxisMaximum = 200;
        public int YAxisMaximum
        {
            get { return _yAxisMaximum; }
            set { SetProperty(ref _yAxisMaximum, value); }
        }
        public ObservableCollection<ExerciseTestData> TestDatas
        {
            get { return _testDatas; }
            set { SetProperty(ref _testDatas, value); }
        }
        public double VO2Max
        {
            get { return _VO2Max; }
            set { SetProperty(ref _VO2Max, value); }
        }

        public string Performance
        {
            get { return _performance; }
            set { SetProperty(ref _performance, value); }
        }
        public Color Quality
        {
            get { return _quality; }
            set { SetProperty(ref _quality, value); }
        }
        public List<double> VO2MaxList
        {
            get { return _VO2MaxList; }
            set { SetProperty(ref _VO2MaxList, value); }
        }

        public ICommand ShowChartCommand { get; }
        public DelegateCommand ShowHWChartCmd { get; }
        public ExerciseLogDetailPageViewModel(INavigationService navigationService, IAppService service) : base(navigationService)
        {
            _navigationService = navigationService;
            _service = service;
            // Builds the chart on demand for workouts longer than 600 seconds. The user must
            // confirm first, and any exception is swallowed so a failed build leaves the page as
            // it was.
            ShowHWChartCmd = new DelegateCommand(async() =>
            {
                try
                {
                    // Detail has not loaded yet, or loading failed, so there is no data to chart.
                    if (ExerciseLogDetailItem == null) return;
                    if(await Application.Current.MainPage.DisplayAlert(AppResources.ConfirmWindow, AppResources.LoadChartInfo, AppResources.LoadChart ,AppResources.Cancel))
                    {
                        IsHWChartShow = true;
                        SetHWChart(ExerciseLogDetailItem);
                    }
                   
                }
                catch (Exception) { }
                
            });
        }

        public override void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);
            // The entry chosen on the previous page; its IsExerciseTest flag selects which service
            // call loads the detail.
            HeadData = parameters.GetValue<ExerciseLogItem>("SelectedItem");
            if (HeadData.IsExerciseTest)
            {
                // Uses only HeadData and the local member record, so the rating is set before the
                // asynchronous test load starts.
                SetVO2Max();
                // 測試
                GetExercisTestDetail(HeadData.LogSeq);
            }
            else
            {
                // async void: Initialize returns before the response arrives, and the properties
                // fill in later.
                GetExerciseLogDetail(HeadData.LogSeq);
            }
        }

        public async void GetExerciseLogDetail(int logSeq)
        {
            try
            {
                IsLoading = true;
                // IsLoading stays true until a response is handled; the catch block resets it so
                // the page never stays in a loading state after an error.
                var response = await _service.GetExerciseLogDetailAysnc(logSeq);
                if (response.IsSuccessStatusCode)
                {
                    System.Console.WriteLine("responseCode=" + response.StatusCode.ToString());
                    var jsonBody = await response.Content.ReadAsStringAsync();
                    ExerciseLogDetailItem = JsonConvert.DeserializeObject<ExerciseLogDetailItem>(jsonBody);
                    // SetHWChart reads TargetSeconds from WorkoutModel, so this must be assigned
                    // before the chart is built.
                    WorkoutModel = ExerciseLogDetailItem.Workout;
                    HRTimeData = AddHRTimeData(ExerciseLogDetailItem.HeartRateTime);

                    // 檢查 圖表類別 0~10分鐘 才需要顯示
                    if (ExerciseLogDetailItem.Workout.TargetSeconds <= 600)
                    {
                        // Short workouts chart immediately; longer ones wait for ShowHWChartCmd,
                        // since each chart series gets one point per second.
                        IsHWChartShow = true;
                        SetHWChart(ExerciseLogDetailItem);
                    }
                }
                else
                {
                    // The flag is set to true even on failure, so the chart area shows, with
                    // whatever series it last held.
                    IsHWChartShow = true;
                    UserDialogs.Instance.Toast(AppResources.FailLoading);
                }
                IsLoading = false;
            }
            catch (Exception e)
            {
                IsHWChartShow = true;
                IsLoading = false;
                // Also dismisses any loading dialog shown through UserDialogs.
                UserDialogs.Instance.HideLoading();
                System.Console.WriteLine(e);
            }
           
        }

        public ObservableCollection<CategoricalData> AddHRTimeData(HeartRateTimeModel heartRateTimeModel)
        {
            // The order and labels are fixed: the bottom, low, medium, high and danger totals map
            // to warm-up through danger intensity, one bar each.
            return new ObservableCollection<CategoricalData>
            {
                new CategoricalData { Category = AppResources.IntensityWarmUp, Value = heartRateTimeModel.bottom },
                new CategoricalData { Category = AppResources.IntensityLow, Value = heartRateTimeModel.low },
                new CategoricalData { Category = AppResources.IntensityMedium, Value = heartRateTimeModel.medium },
                new CategoricalData { Category = AppResources.IntensityHigh, Value = heartRateTimeModel.high },
                new CategoricalData { Category = AppResources.IntensityDanger, Value = heartRateTimeModel.danger },
            };
        }
      
        public void AddHRZoneData(int targetSeconds, HeartRateZoneModel heartRateZoneModel)
        {
            // The series are stacked, so each holds the width of its band rather than its upper
            // bound. For bottom 100, low 120, medium 150 and high 180, the values are 100, 20, 30
            // and 30, which stack to 100, 120, 150 and 180.
            ObservableCollection<CategoricalData> tmpbottom = new ObservableCollection<CategoricalData>();
            ObservableCollection<CategoricalData> tmplow = new ObservableCollection<CategoricalData>();
            ObservableCollection<CategoricalData> tmpmedium = new ObservableCollection<CategoricalData>();
            ObservableCollection<CategoricalData> tmphight = new ObservableCollection<CategoricalData>();

            // The bound is inclusive, so a 600-second workout yields 601 points per series,
            // matching the leading zero point plus one point per second in ChartDatas.
            for (int i = 0; i <= targetSeconds; i++)
            {
                tmpbottom.Add(new CategoricalData() { Category = i.ToString(), Value = heartRateZoneModel.bottom });
                tmplow.Add(new CategoricalData() { Category = i.ToString(), Value = heartRateZoneModel.low - heartRateZoneModel.bottom });
                tmpmedium.Add(new CategoricalData() { Category = i.ToString(), Value = heartRateZoneModel.medium - heartRateZoneModel.low });
                tmphight.Add(new CategoricalData() { Category = i.ToString(), Value = heartRateZoneModel.high - heartRateZoneModel.medium });
            }
            // The collections are swapped in whole, so each chart series is replaced by one
            // property change rather than by thousands of Add notifications.
            HRZoneBottom = tmpbottom;
            HRZonwLow = tmplow;
            HRZoneMedium = tmpmedium;
            HRZoneHigh = tmphight;
        }

        /// <summary>
        /// 取得詳細資料 ，交錯圖
        /// </summary>
        public void AddChartData(ExerciseLogDetailItem exerciseLogDetailItem)
        {
            // Every chart starts with a zero point at time "0", before the first sample.
            ObservableCollection<HWChartData> cdata = new ObservableCollection<HWChartData>
            {
                new HWChartData(){ Time = "0", HR=0, Watt=0},
            };

            // Exactly TargetSeconds points follow the leading one: real samples while Detail has
            // them, then zero points. For TargetSeconds 3 and two samples, the times are "0",
            // Detail[0].Time, Detail[1].Time and "3".
            for (int i = 0; i < exerciseLogDetailItem.Workout.TargetSeconds; i++)
            {
                if (i < exerciseLogDetailItem.Detail.Count)
                {
                    cdata.Add(new HWChartData() { Time = exerciseLogDetailItem.Detail[i].Time.ToString(), HR = exerciseLogDetailItem.Detail[i].HR, Watt = exerciseLogDetailItem.Detail[i].Watt });

                    // Raises the axis so the highest watt sample fits; it never lowers it.
                    if (YAxisMaximum < exerciseLogDetailItem.Detail[i].Watt){
                        YAxisMaximum = exerciseLogDetailItem.Detail[i].Watt;
                    }
                }
                else
                {
                    // Padding points use i + 1 as their time, continuing the one-second spacing
                    // after the last real sample.
                    cdata.Add(new HWChartData() { Time = (i + 1).ToString(), HR = 0, Watt = 0 });
                }
            }
            ChartDatas = cdata;
        }

        private void SetHWChart(ExerciseLogDetailItem data)
        {
            // Integer division: 600 seconds gives ticks every 150; anything under 4 seconds gives
            // 0, which is raised to 1.
            TickInterval = WorkoutModel.TargetSeconds / 4;
            if (TickInterval < 1) TickInterval = 1;
            // The zones are built before the samples; both use the detail record's own Workout and
            // HeartRateZone.
            AddHRZoneData(data.Workout.TargetSeconds, data.HeartRateZone);
            AddChartData(data);
        }

        public async void GetExercisTestDetail(int logSeq)
        {
            try
            {
                IsLoading = true;
                // Test entries come from a separate service call whose body is a bare list of
                // samples, not a detail record.
                var response = await _service.GetExerciseTestDetailAysnc(logSeq);
                if (response.IsSuccessStatusCode)
                {
                    var jsonBody = await response.Content.ReadAsStringAsync();
                    TestDatas = JsonConvert.DeserializeObject<ObservableCollection<ExerciseTestData>>(jsonBody);
                    // Test charts are always shown, with no duration limit or confirmation.
                    IsHWChartShow = true;
                    // Ticks use the duration of the selected entry, since test samples carry no
                    // workout model.
                    TickInterval = HeadData.TargetSeconds / 4;

                    // Resolves to the overload taking test samples; no heart-rate zones are built
                    // on this path.
                    AddChartData(TestDatas);
                }
                else
                {
                    IsHWChartShow = true;
                    UserDialogs.Instance.Toast(AppResources.FailLoading);
                }
                IsLoading = false;
            }
            catch (Exception e)
            {
                IsHWChartShow = true;
                IsLoading = false;
                UserDialogs.Instance.HideLoading();
                System.Console.WriteLine(e);
            }
          
        }

        /// <summary>
        /// Same layout as the detail overload: a leading zero point, then HeadData.TargetSeconds
        /// points padded with zeros once the samples run out.
        /// </summary>
        public void AddChartData(ObservableCollection<ExerciseTestData> testDatas)
        {
            ObservableCollection<HWChartData> cdata = new ObservableCollection<HWChartData>
            {
                new HWChartData(){ Time = "0", HR=0, Watt=0},
            };

            for (int i = 0; i < HeadData.TargetSeconds; i++)
            {
                if (i < testDatas.Count)
                {
                    // Test watt values are divided by ten before plotting, and the axis check uses
                    // the same scaled value: a sample of 2500 plots as 250 and lifts YAxisMaximum
                    // from 200 to 250.
                    cdata.Add(new HWChartData() { Time = testDatas[i].Time.ToString(), HR = testDatas[i].HR, Watt = testDatas[i].Watt/10 });

                    // 求出最大Y
                    if (YAxisMaximum < testDatas[i].Watt / 10)
                    {
                        YAxisMaximum = testDatas[i].Watt / 10 ;
                    }
                }
                else
                {
                    cdata.Add(new HWChartData() { Time = (i + 1).ToString(), HR = 0, Watt = 0 });
                }
            }
            ChartDatas = cdata;
        }

        /// <summary>
        /// Rates VO2Max against thresholds from CustomLists.VO2MaxList for the member's age and
        /// gender, then sets a label and a colour. The first threshold above the value picks the
        /// grade by its index: with thresholds 30, 35, 40, 45 and 50, a value of 42 stops at index
        /// 3, "Good". A value at or above the fifth threshold reaches the i == 4 check and gets
        /// "Superior". If the list has fewer than five entries and no threshold is above the value,
        /// Performance and Quality keep their earlier values.
        /// </summary>
        private void SetVO2Max()
        {
            // 運動與測驗的紀錄有VO2MAx
            VO2Max = HeadData.VO2Max;

            #region 計算VO2Max 分級

            // 取得計算VO2MAxList所需條件
            var member = App.Database.GetMemberAsync();
            // The member is read from the local database, not from the server response.
            int age = CommonHelper.CalculateAge(member.Birth);
            int gender = member.Gender;
            // 取得依照條件計算出來的VO2Max list。
            VO2MaxList = CustomLists.VO2MaxList(age,gender);

            // 1.比較使用者的VO2Max值可以對應的等級 
            for (int i = 0; i < VO2MaxList.Count; i++)
            {
                // Strict comparison: a value equal to a threshold counts toward the next grade up.
                if (VO2Max < VO2MaxList[i])
                {
                    switch (i)
                    {
                        case 0:
                            Performance = "Very Poor";
                            Quality= Color.FromHex("#808080");
                            return;
                        case 1:
                            Performance = "Poor";
                            Quality = Color.FromHex("#E5E500");
                            return;
                        case 2:
                            Performance = "Fair";
                            Quality = Color.FromHex("#006400");
                            return;
                        case 3:
                            Performance = "Good";
                            Quality = Color.FromHex("#00008B");
                            return;
                        case 4:
                            Performance = "Excellent";
                            Quality = Color.FromHex("#9400D3");
                            return;
                        // Indexes past 4 are never reached with a matching grade, because index 4
                        // always returns.
                        default:
                            break;
                    }      
                }
                // 最後一個值時
                if (i == 4)
                {
                    Performance = "Superior";
                    Quality = Color.FromHex("#EEBC1D");
                    return;
                }
            }
            #endregion
        }

        /// <summary>
        /// Builds 181 points, for times 0 to 180, with heart rate between 50 and 199 and watts
        /// between 20 and 599, drawn from Random.Next's exclusive upper bounds.
        /// </summary>
        ObservableCollection<HWChartData> GetCategoricalData()
        {
            Random rnd = new Random();
            ObservableCollection<HWChartData> data = new ObservableCollection<HWChartData>();
            for (int i = 0; i <= 180; i++)
            {
                data.Add(new HWChartData { Time = i, HR = rnd.Next(50, 200), Watt = rnd.Next(20, 600) });
            }
            return data;
        }
    }
}
