/*
 * Expands a stored schedule program (a JSON list of change points) into one editable row per 30
 * seconds, lets the user add or remove 30-second rows and drag speed, incline or load values, and
 * then saves the rows back. ScheduleType chooses between two program formats: "Personal" saves a
 * compressed list to the local database, and any other value sends every row through the app
 * service. Initialize must call GetSuggest before building rows, because each row's color and MET
 * value are found by parsing the threshold arrays that GetSuggest fills. AddScheduleDetail, the
 * drag handlers and SaveDetail share one limit: a program may hold about 20 runs of equal values.
 * Drag-started handlers record the original value so that the matching drag-completed handler can
 * restore it when that limit is exceeded.
 */
using Acr.UserDialogs;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json.Linq;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Windows.Input;
using RentaVik.Resources;
using Xamarin.Essentials;
using RentaVik.Models.Schedule;
using RentaVik.Models.Machine;
using Xamarin.Forms;
using System.Linq;
using System.Collections.ObjectModel;
using static RentaVik.Models.Member.Member;
using RentaVik.Models.Member;
using RentaVik.Services;
using RentaVik.Models.Fittvp;

namespace RentaVik.ViewModels
{
    public class ScheduleDetailPageViewModel : ViewModelBase
    {
        #region ----- Private Field -----
        INavigationService _navigationService;
        private IAppService _service;
        Member member;
        /// <summary>
        /// "Personal" selects the TreadmillProgram/UtilityProgram format and local saving. Any
        /// other value selects the ProgramsData format and remote saving. It is read by Initialize,
        /// SaveDetailCommand and NaviToPage.
        /// </summary>
        string ScheduleType;
        /// <summary>
        /// Set to true only while rows are built for a treadmill. It is copied into each new row as
        /// Value2Visible, so rows added before it is set, or for other machines, hide the second
        /// value.
        /// </summary>
        bool isTreadmill;
        /// <summary>
        /// True only while Initialize builds the rows. AddScheduleDetail reads it to decide whether
        /// a rejected row should undo the 30 seconds and show a toast.
        /// </summary>
        bool isLoading;
        /// <summary>
        /// Bounds copied into every new row. minValue2 stays 0 unless the machine is a treadmill.
        /// </summary>
        int minValue1, minValue2;
        /// <summary>
        /// Value held before the current drag began. It is restored when the drag-completed handler
        /// rejects the change.
        /// </summary>
        int dragStartedValue1, dragStartedValue2;
        /// <summary>
        /// Four comma-separated thresholds per measure, read at indexes 0 to 3 by GetValueColor and
        /// GetValueMETs. Each array starts with four null entries, so if GetSuggest fails to split
        /// a string, later parsing of that array throws.
        /// </summary>
        string[] inclineArray = new string[4];
        string[] speedArray = new string[4];
        string[] loadArray = new string[4];
        #endregion

        #region ----- Public Property -----
        /// <summary>
        /// Shared schedule record. It is edited in place: TargetSeconds, METs, Program, IsTemplate
        /// and the summary values Value1/Value2 are changed directly by this view model.
        /// </summary>
        ScheduleItem _scheduleItem;
        public ScheduleItem ScheduleItem { get => _scheduleItem; set => SetProperty(ref _scheduleItem, value); }

        MachineModel _machine;
        public MachineModel Machine { get => _machine; set => SetProperty(ref _machine, value); }

        /// <summary>
        /// Row i stands for the 30 seconds starting at i*30. Saving derives each time from the
        /// row's index rather than from its Seconds field.
        /// </summary>
        ObservableCollection<ScheduleDetailItem> _scheduleDetailList;
        public ObservableCollection<ScheduleDetailItem> ScheduleDetailList { get => _scheduleDetailList; set => SetProperty(ref _scheduleDetailList, value); }

        /// <summary>
        /// Default of 100 is kept for the second value on non-treadmill machines, because only
        /// treadmill branches overwrite maxValue2.
        /// </summary>
        int maxValue1 = 100, maxValue2 = 100;
        #endregion

        #region ----- Public Command -----
        public ICommand IncreaseTimeCommand { get; }
        public ICommand DecreaseTimeCommand { get; }
        public DelegateCommand SaveDetailCommand { get; }
        public ICommand NaviToScheduleTemplateCommand { get; }
        public DelegateCommand GoBackCommand { get; }
        #endregion

        #region ----- Constructor -----
        public ScheduleDetailPageViewModel(INavigationService navigationService, IAppService service)
            : base(navigationService)
        {
            _navigationService = navigationService;
            _service = service;
            IncreaseTimeCommand = new Command(IncreaseTime);
            DecreaseTimeCommand = new Command(DecreaseTime);
            NaviToScheduleTemplateCommand = new Command(NaviToScheduleTemplate);
            SaveDetailCommand = new DelegateCommand(() =>
            {
                // The same ScheduleType test as in Initialize, so the format used for saving
                // matches the format used for loading.
                if (ScheduleType.Equals("Personal"))
                {
                    SaveDetail();
                }
                else
                {
                    SaveDetail_Fittvp();
                }
            });

            GoBackCommand = new DelegateCommand(() =>
            {
                // The argument is ignored, because NaviToPage picks the target page from
                // ScheduleType.
                NaviToPage("");
            });
        }
        #endregion

        #region ----- Override Methods -----
        /// <summary>
        /// Reads ScheduleItem, SelectedMachine and ScheduleType from the navigation parameters,
        /// loads the member used for MET estimates, and rebuilds the row list from scratch.
        /// </summary>
        public override void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);

            ScheduleItem = parameters.GetValue<ScheduleItem>("ScheduleItem");

            Machine = parameters.GetValue<MachineModel>("SelectedMachine");
            ScheduleType = parameters.GetValue<String>("ScheduleType");
            member = App.Database.GetMemberAsync();
            ScheduleDetailList = new ObservableCollection<ScheduleDetailItem>();
            // Must run before the rows are built, since AddScheduleDetail colors each row from the
            // threshold arrays.
            GetSuggest();

            // Marks the build phase, so rows rejected by the run limit are skipped silently
            // instead of changing TargetSeconds.
            isLoading = true;
            if (ScheduleType.Equals("Personal"))
            {
                SetScheduleDetail();
            }
            else
            {
                SetScheduleDetail_Fittvp();
            }
            isLoading = false;
        }

        /// <summary>
        /// Fills the threshold arrays from the machine's comma-separated strings: speed and incline
        /// for treadmills, load for other machines. Failures are reported to App Center and logged,
        /// and the arrays then keep their previous contents.
        /// </summary>
        private void GetSuggest()
        {
            try
            {
                // The low byte of DeviceID identifies the machine type. The same test picks the
                // treadmill branch throughout this class.
                if ((Machine.DeviceID & 0xFF) == (byte)DeviceID.TM)
                {
                    speedArray = Machine.Speed.Split(',');
                    inclineArray = Machine.Incline.Split(',');
                }
                else
                {
                    loadArray = Machine.Load.Split(',');
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                Console.WriteLine("This way:" + ex.ToString());
            }
        }

        /// <summary>
        /// Turns the personal-format program into rows. Change points are walked in order, and each
        /// row reuses the current entry until the next entry's Seconds equals the row's start.
        /// Example: entries at 0 and 90 with TargetSeconds 150 give rows 0, 30 and 60 from the
        /// first entry, and rows 90 and 120 from the second. An empty program throws on index 0,
        /// and the exception is logged.
        /// </summary>
        private void SetScheduleDetail()
        {
            try
            {
                int index = 0;
                if ((Machine.DeviceID & 0xFF) == (byte)DeviceID.TM)
                {
                    isTreadmill = true;
                    List<TreadmillProgram> jsonDetailTreadmill = Newtonsoft.Json.JsonConvert.DeserializeObject<List<TreadmillProgram>>(ScheduleItem.Program);
                    // The machine limits are nullable and are read with .Value, so a treadmill
                    // without them throws here and no rows are built.
                    maxValue1 = Machine.MaxSpeed.Value;
                    minValue1 = Machine.MinSpeed.Value;
                    maxValue2 = Machine.MaxIncline.Value;
                    minValue2 = Machine.MinIncline.Value;

                    // Integer division drops a partial half-minute: TargetSeconds 100 gives 3
                    // rows.
                    for (int i = 0; i < ScheduleItem.TargetSeconds / 30; i++)
                    {
                        // index moves at most one entry per row and only on an exact match. An
                        // entry whose Seconds is not a multiple of 30, or is out of order, stops
                        // all later entries from being used.
                        if (jsonDetailTreadmill.Count > 1 && index < jsonDetailTreadmill.Count - 1 && jsonDetailTreadmill[index + 1].Seconds == i * 30)
                        {
                            index++;
                        }
                        AddScheduleDetail(i * 30, jsonDetailTreadmill[index].Speed, jsonDetailTreadmill[index].Incline);
                    }
                }
                else
                {
                    // Non-treadmill rows carry only a load. Value2 is fixed at 0 and the second
                    // bounds keep their defaults.
                    List<UtilityProgram> jsonDetailUtility = Newtonsoft.Json.JsonConvert.DeserializeObject<List<UtilityProgram>>(ScheduleItem.Program);
                    maxValue1 = Machine.MaxLoad.Value;
                    minValue1 = Machine.MinLoad.Value;

                    for (int i = 0; i < ScheduleItem.TargetSeconds / 30; i++)
                    {
                        if (jsonDetailUtility.Count > 1 && index < jsonDetailUtility.Count - 1 && jsonDetailUtility[index + 1].Seconds == i * 30)
                        {
                            index++;
                        }
                        AddScheduleDetail(i * 30, jsonDetailUtility[index].Loads, 0);
                    }
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                Console.WriteLine("This way:" + ex.ToString());
            }
        }

        /// <summary>
        /// Same row expansion as SetScheduleDetail, but for the ProgramsData format. Entries use
        /// Second, and their values are nullable and read with .Value, so an entry missing the
        /// needed field throws and the exception is logged.
        /// </summary>
        private void SetScheduleDetail_Fittvp()
        {
            try
            {
                int index = 0;
                if ((Machine.DeviceID & 0xFF) == (byte)DeviceID.TM)
                {
                    isTreadmill = true;
                    List<ProgramsData> jsonDetailTreadmill = Newtonsoft.Json.JsonConvert.DeserializeObject<List<ProgramsData>>(ScheduleItem.Program);
                    maxValue1 = Machine.MaxSpeed.Value;
                    minValue1 = Machine.MinSpeed.Value;
                    maxValue2 = Machine.MaxIncline.Value;
                    minValue2 = Machine.MinIncline.Value;

                    for (int i = 0; i < ScheduleItem.TargetSeconds / 30; i++)
                    {
                        if (jsonDetailTreadmill.Count > 1 && index < jsonDetailTreadmill.Count - 1 && jsonDetailTreadmill[index + 1].Second == i * 30)
                        {
                            index++;
                        }
                        AddScheduleDetail(i * 30, jsonDetailTreadmill[index].Speed.Value, jsonDetailTreadmill[index].Incline.Value);
                    }
                }
                else
                {
                    List<ProgramsData> jsonDetailUtility = Newtonsoft.Json.JsonConvert.DeserializeObject<List<ProgramsData>>(ScheduleItem.Program);
                    maxValue1 = Machine.MaxLoad.Value;
                    minValue1 = Machine.MinLoad.Value;

                    for (int i = 0; i < ScheduleItem.TargetSeconds / 30; i++)
                    {
                        if (jsonDetailUtility.Count > 1 && index < jsonDetailUtility.Count - 1 && jsonDetailUtility[index + 1].Second == i * 30)
                        {
                            index++;
                        }
                        AddScheduleDetail(i * 30, jsonDetailUtility[index].ResistanceLevel.Value, 0);
                    }
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                Console.WriteLine("This way:" + ex.ToString());
            }
        }
        #endregion

        #region ----- Private Method -----
        //Add and minus N*30s.
        public void IncreaseTime()
        {
            // An empty list is restarted as a single zero-valued row of 30 seconds instead of
            // being extended.
            if (ScheduleDetailList.Count == 0)
            {
                ScheduleItem.TargetSeconds = 30;
                AddScheduleDetail(0, 0, 0);
                return;
            }
            // TargetSeconds is raised before the row is added. If AddScheduleDetail rejects the
            // row, it takes these 30 seconds back off.
            ScheduleItem.TargetSeconds += 30;
            // While the schedule is still an unedited template with at least 10 rows, new rows
            // repeat the first ten cyclically. For example, with 12 rows the new row copies row 12
            // % 10 = 2. Otherwise the last row is copied, and that copy never starts a new run.
            if (ScheduleItem.IsTemplate && ScheduleDetailList.Count >= 10)
            {
                AddScheduleDetail(ScheduleItem.TargetSeconds - 30, ScheduleDetailList[ScheduleDetailList.Count % 10].Value1, ScheduleDetailList[ScheduleDetailList.Count % 10].Value2);
            }
            else
            {
                AddScheduleDetail(ScheduleItem.TargetSeconds - 30, ScheduleDetailList[ScheduleDetailList.Count - 1].Value1, ScheduleDetailList[ScheduleDetailList.Count - 1].Value2);
            }
        }

        /// <summary>
        /// Removes the last 30-second row, but never goes below one row. On an empty list it adds a
        /// single zero-valued row, the same as IncreaseTime.
        /// </summary>
        public void DecreaseTime()
        {
            if (ScheduleDetailList.Count == 0)
            {
                ScheduleItem.TargetSeconds = 30;
                AddScheduleDetail(0, 0, 0);
                return;
            }
            // At exactly 30 seconds the single remaining row is kept and nothing changes except
            // the MET recount.
            if (ScheduleItem.TargetSeconds != 30)
            {
                ScheduleItem.TargetSeconds -= 30;
                ScheduleDetailList.RemoveAt(ScheduleDetailList.Count - 1);
            }
            // Recomputes the total because the removed row's METs no longer count.
            CountMETs();
        }

        /// <summary>
        /// Only appends a row that starts a new run while the schedule has fewer than 20 value
        /// changes, counted as runs of equal (Value1, Value2) pairs, because that is the number of
        /// stored entries. When the limit is hit outside Initialize, this undoes the 30 seconds
        /// that the caller already added.
        /// </summary>
        public void AddScheduleDetail(int seconds, int value1, int value2)
        {
            // Counts runs of consecutive rows with equal (Value1, Value2). Example: values
            // (5,1),(5,1),(6,1),(6,2) give 3 runs.
            int ScheduleDetailCount = ScheduleDetailList.Count;
            int jsonCount = 1;
            for (int i = 1; i < ScheduleDetailCount; i++)
            {
                if (ScheduleDetailList[i].Value1 != ScheduleDetailList[i - 1].Value1 || ScheduleDetailList[i].Value2 != ScheduleDetailList[i - 1].Value2)
                {
                    jsonCount++;
                }
            }
            // Below 20 runs is required before adding a row that starts a new run. The drag
            // handlers allow up to 20, counting runs only up to the dragged row.
            if (jsonCount < 20 || (ScheduleDetailCount > 0 && ScheduleDetailList[ScheduleDetailCount - 1].Value1 == value1 && ScheduleDetailList[ScheduleDetailCount - 1].Value2 == value2))
            {
                string parameter1, parameter2;
                // The parameter names choose which threshold array colors and METs use. The empty
                // second name for non-treadmill machines falls into the default cases, which give
                // blue and 0.
                if ((Machine.DeviceID & 0xFF) == (byte)DeviceID.TM)
                {
                    parameter1 = "speed";
                    parameter2 = "incline";
                }
                else
                {
                    parameter1 = "loads";
                    parameter2 = "";
                }
                // Each row gets its own copy of the bounds, labels, colors and MET value, so later
                // changes to the fields do not affect existing rows.
                ScheduleDetailList.Add(new ScheduleDetailItem
                {
                    Seconds = seconds,
                    Value1 = value1,
                    Value2 = value2,
                    Value1T = ScheduleItem.Value1T,
                    Value2T = ScheduleItem.Value2T,
                    Value2Visible = isTreadmill,
                    MaxValue1 = maxValue1,
                    MinValue1 = minValue1,
                    MaxValue2 = maxValue2,
                    MinValue2 = minValue2,
                    Color1 = GetValueColor(value1, parameter1),
                    Color2 = GetValueColor(value2, parameter2),
                    METs = GetValueMETs(value1, parameter1),
                });
                // The total is recomputed after every accepted row, including each row added by
                // Initialize.
                CountMETs();
            }
            else
            {
                // Assumes the caller already added 30 to TargetSeconds, as IncreaseTime does.
                // Initialize callers did not, so rows rejected while loading are skipped here.
                if (!isLoading)
                {
                    ScheduleItem.TargetSeconds -= 30;
                    UserDialogs.Instance.Toast(AppResources.JsonOver20Alert);
                }
            }
        }

        /// <summary>
        /// Maps a value to a band color using four ascending thresholds T0..T3: below T0 blue, T0
        /// up to T1 green, T1 up to T2 gold, T2 up to T3 orange, and T3 or more red. Example: with
        /// thresholds 20,40,60,80, a value of 50 is gold and 80 is red.
        /// </summary>
        public Color GetValueColor(int value, string parameter)
        {
            switch (parameter)
            {
                case "loads":
                    // The outer test separates red first. The inner chain then checks the bands
                    // from highest to lowest, so its final else catches values under T0.
                    if (value < short.Parse(loadArray[3]))
                    {
                        if (value >= short.Parse(loadArray[2]) && value < short.Parse(loadArray[3]))
                        {
                            return Color.Orange;
                        }
                        else if(value >= short.Parse(loadArray[1]) && value < short.Parse(loadArray[2]))
                        {
                            return Color.Gold;
                        }
                        else if (value >= short.Parse(loadArray[0]) && value < short.Parse(loadArray[1]))
                        {
                            return Color.Green;
                        }
                        else
                        {
                            return Color.Blue;
                        }
                    }
                    else
                    {
                        return Color.Red;
                    }

                // Incline thresholds are parsed as bytes, while speed and load thresholds are
                // parsed as shorts.
                case "incline":
                    if (value < byte.Parse(inclineArray[3]))
                    {
                        if (value >= byte.Parse(inclineArray[2]) && value < byte.Parse(inclineArray[3]))
                        {
                            return Color.Orange;
                        }
                        else if (value >= byte.Parse(inclineArray[1]) && value < byte.Parse(inclineArray[2]))
                        {
                            return Color.Gold;
                        }
                        else if (value >= byte.Parse(inclineArray[0]) && value < byte.Parse(inclineArray[1]))
                        {
                            return Color.Green;
                        }
                        else
                        {
                            return Color.Blue;
                        }
                    }
                    else
                    {
                        return Color.Red;
                    }

                case "speed":
                    if (value < short.Parse(speedArray[3]))
                    {
                        if (value >= short.Parse(speedArray[2]) && value <short.Parse(speedArray[3]))
                        {
                            return Color.Orange;
                        }
                        else if (value >= short.Parse(speedArray[1]) && value < short.Parse(speedArray[2]))
                        {
                            return Color.Gold;
                        }
                        else if (value >= short.Parse(speedArray[0]) && value < short.Parse(speedArray[1]))
                        {
                            return Color.Green;
                        }
                        else
                        {
                            return Color.Blue;
                        }
                    }
                    else
                    {
                        return Color.Red;
                    }

                // Any other name, including the empty one used for the second value on
                // non-treadmill machines, gives blue.
                default:
                    return Color.Blue;
            }
        }

        /// <summary>
        /// Estimates one 30-second row's METs as moc × band factor / 3.5 / 60 × 30, with factors
        /// 0.39, 0.59 and 0.85 for the green, gold and orange bands. Values below T0 or at T3 and
        /// above give 0.
        /// </summary>
        public double GetValueMETs(int value, string parameter)
        {
            // A member MoC of 0 is replaced by 30.
            var moc = 30.0;
            if (member.MoC != 0)
            {
                moc = (double)member.MoC;
            }
            switch (parameter)
            {
                case "loads":
                    if (value < short.Parse(loadArray[3]))
                    {
                        if (value >= short.Parse(loadArray[2]) && value < short.Parse(loadArray[3]))
                        {
                            // With moc 30: 30 × 0.85 / 3.5 / 60 × 30 ≈ 3.64. The gold factor gives
                            // ≈ 2.53 and the green factor ≈ 1.67.
                            return moc * 0.85 / 3.5 / 60 * 30;
                        }
                        else if (value >= short.Parse(loadArray[1]) && value < short.Parse(loadArray[2]))
                        {
                            return moc * 0.59 / 3.5 / 60 * 30;
                        }
                        else if (value >= short.Parse(loadArray[0]) && value < short.Parse(loadArray[1]))
                        {
                            return moc * 0.39 / 3.5 / 60 * 30;
                        }
                        else
                        {
                            return 0;
                        }
                    }
                    else
                    {
                        return 0;
                    }

                case "speed":
                    if (value < short.Parse(speedArray[3]))
                    {
                        if (value >= short.Parse(speedArray[2]) && value < short.Parse(speedArray[3]))
                        {
                            return moc * 0.85 / 3.5 / 60 * 30;
                        }
                        else if (value >= short.Parse(speedArray[1]) && value < short.Parse(speedArray[2]))
                        {
                            return moc * 0.59 / 3.5 / 60 * 30;
                        }
                        else if (value >= short.Parse(speedArray[0]) && value < short.Parse(speedArray[1]))
                        {
                            return moc * 0.39 / 3.5 / 60 * 30;
                        }
                        else
                        {
                            return 0;
                        }
                    }
                    else
                    {
                        return 0;
                    }

                // Incline has no MET case, so only the first value ever adds METs.
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Sums every row's METs into ScheduleItem.METs, rounded to one decimal. Example: three
        /// rows of 3.643 total 10.929, stored as 10.9.
        /// </summary>
        public void CountMETs()
        {
            double jsonAllMETs = 0;
            for (int i = 0; i < ScheduleDetailList.Count; i++)
            {
                jsonAllMETs += ScheduleDetailList[i].METs;
            }
            ScheduleItem.METs = Math.Round(jsonAllMETs, 1);
        }

        /// <summary>
        /// Asks for storage-write permission if it is not already granted. A refusal shows a toast
        /// and stays on the page, and a grant opens the template page with the current schedule.
        /// </summary>
        async void NaviToScheduleTemplate()
        {
            //權限設定
            if (Permissions.CheckStatusAsync<Permissions.StorageWrite>().Result != PermissionStatus.Granted)
            {
                if (await Permissions.RequestAsync<Permissions.StorageWrite>() != PermissionStatus.Granted)
                {
                    UserDialogs.Instance.Toast(AppResources.InfoStorageWritePermission);
                    return;
                }
            }

            // The same keys that Initialize reads are passed on, together with the loaded member.
            var navParamaters = new NavigationParameters
            {
                { "ScheduleItem", ScheduleItem },
                { "SelectedMachine",Machine},
                { "Member", member },
                { "ScheduleType", ScheduleType }
            };
            await _navigationService.NavigateAsync("ScheduleTemplatePage", navParamaters);
        }

        /// <summary>
        /// Compresses the rows back into personal-format change points, updates the schedule's
        /// summary values and Program, and writes the schedule to the local database.
        /// </summary>
        public async void SaveDetail()
        {
            // Available stays false while saving and is set back to true on both success and
            // failure.
            Available = false;
            string jsonString = ScheduleItem.Program;
            if ((Machine.DeviceID & 0xFF) == (byte)DeviceID.TM)
            {
                List<TreadmillProgram> treadmillPrograms = new List<TreadmillProgram>();
                bool value1Stamp = true, value2Stamp = true;
                // The first row is always stored with both stamps true. A later row is stored only
                // if its speed or incline differs from the previous row, and each stamp marks
                // which of the two changed. Example: speeds 5,5,6 and inclines 1,1,1 store entries
                // at 0 and 60, and the second entry has InclineStamp false.
                for (int i = 0; i < ScheduleDetailList.Count; i++)
                {
                    if (i > 0)
                    {
                        value1Stamp = ScheduleDetailList[i - 1].Value1 == ScheduleDetailList[i].Value1 ? false : true;
                        value2Stamp = ScheduleDetailList[i - 1].Value2 == ScheduleDetailList[i].Value2 ? false : true;
                    }
                    if (value1Stamp | value2Stamp)
                    {
                        treadmillPrograms.Add(new TreadmillProgram()
                        {
                            Speed = (short)ScheduleDetailList[i].Value1,
                            Stamp = value1Stamp,
                            Incline = (byte)ScheduleDetailList[i].Value2,
                            InclineStamp = value2Stamp,
                            Seconds = i * 30
                        });
                    }
                }
                jsonString = Newtonsoft.Json.JsonConvert.SerializeObject(treadmillPrograms);

                // A single speed-stamped entry means speed never changes, so its value is shown.
                // Otherwise, including when there are no rows, the Customize text is shown.
                // Incline follows the same rule.
                if (treadmillPrograms.Where(x => x.Stamp).ToArray().Length == 1)
                {
                    ScheduleItem.Value1 = treadmillPrograms[0].Speed.ToString();
                }
                else
                {
                    ScheduleItem.Value1 = AppResources.Customize;
                }
                if (treadmillPrograms.Where(x => x.InclineStamp).ToArray().Length == 1)
                {
                    ScheduleItem.Value2 = treadmillPrograms[0].Incline.ToString();
                }
                else
                {
                    ScheduleItem.Value2 = AppResources.Customize;
                }
            }
            else
            {
                // Loads are stored only where they change, with the first row always stored. Every
                // stored entry therefore has Stamp true, and the entry count alone decides the
                // summary.
                List<UtilityProgram> utilityPrograms = new List<UtilityProgram>();
                bool value1Stamp = true;
                for (int i = 0; i < ScheduleDetailList.Count; i++)
                {
                    if (i > 0)
                    {
                        value1Stamp = ScheduleDetailList[i - 1].Value1 == ScheduleDetailList[i].Value1 ? false : true;
                    }
                    if (value1Stamp)
                    {
                        utilityPrograms.Add(new UtilityProgram()
                        {
                            Loads = (byte)ScheduleDetailList[i].Value1,
                            Seconds = i * 30,
                            Stamp = value1Stamp
                        });
                    }
                }
                jsonString = Newtonsoft.Json.JsonConvert.SerializeObject(utilityPrograms);
                // Value2 is set to four spaces for non-treadmill machines in both branches.
                if (utilityPrograms.Count == 1)
                {
                    ScheduleItem.Value1 = utilityPrograms[0].Loads.ToString();
                    ScheduleItem.Value2 = "    ";
                }
                else
                {
                    ScheduleItem.Value1 = AppResources.Customize;
                    ScheduleItem.Value2 = "    ";
                }
            }

            // Only the database write is guarded. The failure toast covers exceptions thrown by
            // UpdateScheduleItemAsync.
            try
            {
                ScheduleItem.Program = jsonString;
                await App.Database.UpdateScheduleItemAsync(ScheduleItem);
                UserDialogs.Instance.Toast(AppResources.SuccessSave);
                Available = true;
            }
            catch (Exception)
            {
                UserDialogs.Instance.Toast(AppResources.FailSave);
                Available = true;
            }
        }

        /// <summary>
        /// Unlike SaveDetail, this stores every row as its own entry with no compression, wraps the
        /// program and schedule data in one Fittvp record, and sends it through the app service.
        /// The local ScheduleItem.Program is left unchanged.
        /// </summary>
        public async void SaveDetail_Fittvp()
        {
            Available = false;
            string jsonString = ScheduleItem.Program;
            if ((Machine.DeviceID & 0xFF) == (byte)DeviceID.TM)
            {
                List<ProgramsData> treadmillPrograms = new List<ProgramsData>();
                // Speed is cast to byte here, while the personal format casts it to short.
                for (int i = 0; i < ScheduleDetailList.Count; i++)
                {
                    treadmillPrograms.Add(new ProgramsData()
                    {
                        Speed = (byte)ScheduleDetailList[i].Value1,
                        Incline = (byte)ScheduleDetailList[i].Value2,
                        Second = i * 30
                    });
                }
                jsonString = Newtonsoft.Json.JsonConvert.SerializeObject(treadmillPrograms);
            }
            else
            {
                List<ProgramsData> utilityPrograms = new List<ProgramsData>();
                for (int i = 0; i < ScheduleDetailList.Count; i++)
                {
                    utilityPrograms.Add(new ProgramsData()
                    {
                        ResistanceLevel = (byte)ScheduleDetailList[i].Value1,
                        Second = i * 30
                    });
                }
                jsonString = Newtonsoft.Json.JsonConvert.SerializeObject(utilityPrograms);
            }

            // Exactly one record is sent. TargetSeconds and METs are converted to strings, and
            // Order is cast to byte.
            List<Fittvp> fittvps=new List<Fittvp>
            {
                new Fittvp()
                {
                    FittvpId = ScheduleItem.FittvpID, 
                    Order = (byte)ScheduleItem.Order,
                    DeviceType = ScheduleItem.MeterID,
                    TargetSeconds = ScheduleItem.TargetSeconds.ToString(),
                    Mets = ScheduleItem.METs.ToString(),
                    Program = jsonString,
                }
            };

            try
            {
                // GroupId falls back to an empty string when no "FieldID" preference is stored. A
                // LogTime that DateTime.Parse cannot read throws and ends in the failure toast.
                var editFittvp = new EditFittvp()
                {
                    GroupId = Preferences.Get("FieldID", ""),
                    EventTime = DateTime.Parse(ScheduleItem.LogTime),
                    Data = fittvps
                };

                // The loading dialog is disposed when the block exits, before Available is reset.
                // A non-success HTTP status gives the failure toast without throwing.
                using (UserDialogs.Instance.Loading(AppResources.LoadingInfo))
                {
                    if ((await _service.EditHCScheduleAysnc(editFittvp)).IsSuccessStatusCode)
                    {
                        UserDialogs.Instance.Toast(AppResources.SuccessSave);
                    }
                    else
                    {
                        UserDialogs.Instance.Toast(AppResources.FailSave);
                    }
                }

                Available = true;
            }
            catch (Exception)
            {
                UserDialogs.Instance.Toast(AppResources.FailSave);
                Available = true;
            }
        }

        /// <summary>
        /// Applies a finished drag of the first value to the dragged row and every row after it,
        /// then updates their colors, METs and the total. The change is undone if the runs up to
        /// the dragged row exceed 20.
        /// </summary>
        internal void Value1DragCompletedEvents(ScheduleDetailItem item)
        {
            if (item != null)
            {
                int index = ScheduleDetailList.IndexOf(item);
                string parameter;
                if ((Machine.DeviceID & 0xFF) == (byte)DeviceID.TM)
                {
                    parameter = "speed";
                }
                else
                {
                    parameter = "loads";
                }
                int jsonCount = 1;
                // Only rows 0 to index are counted, so runs after the dragged row do not affect
                // the limit.
                for (int i = 1; i < index + 1; i++)
                {
                    if (ScheduleDetailList[i].Value1 != ScheduleDetailList[i - 1].Value1 || ScheduleDetailList[i].Value2 != ScheduleDetailList[i - 1].Value2)
                    {
                        jsonCount++;
                    }
                }
                // Values below the row's minimum are raised to it. This happens after the runs
                // were counted.
                if (item.Value1 < item.MinValue1)
                {
                    item.Value1 = item.MinValue1;
                }
                if (jsonCount <= 20)
                {
                    // The new value is copied forward. Example: values 5,5,5,5 with row 2 dragged
                    // to 7 become 5,5,7,7, with 2 runs up to row 2.
                    for (int i = index; i < ScheduleDetailList.Count; i++)
                    {
                        ScheduleDetailList[i].Value1 = item.Value1;
                        ScheduleDetailList[i].Color1 = GetValueColor(item.Value1, parameter);
                        ScheduleDetailList[i].METs = GetValueMETs(item.Value1, parameter);
                    }
                    CountMETs();
                }
                else
                {
                    // Only Value1 of the dragged row is restored. Later rows were not changed on
                    // this path.
                    ScheduleDetailList[index].Value1 = dragStartedValue1;
                    UserDialogs.Instance.Toast(AppResources.JsonOver20Alert);
                }
            }
        }

        /// <summary>
        /// Same as Value1DragCompletedEvents for the second value, but it updates only Value2 and
        /// Color2.
        /// </summary>
        internal void Value2DragCompletedEvents(ScheduleDetailItem item)
        {
            if (item != null)
            {
                int index = ScheduleDetailList.IndexOf(item);
                string parameter;
                if ((Machine.DeviceID & 0xFF) == (byte)DeviceID.TM)
                {
                    parameter = "incline";
                }
                else
                {
                    parameter = "";
                }
                int jsonCount = 1;
                for (int i = 1; i < index + 1; i++)
                {
                    if (ScheduleDetailList[i].Value1 != ScheduleDetailList[i - 1].Value1 || ScheduleDetailList[i].Value2 != ScheduleDetailList[i - 1].Value2)
                    {
                        jsonCount++;
                    }
                }
                if (item.Value2 < item.MinValue2)
                {
                    item.Value2 = item.MinValue2;
                }
                if (jsonCount <= 20)
                {
                    for (int i = index; i < ScheduleDetailList.Count; i++)
                    {
                        ScheduleDetailList[i].Value2 = item.Value2;
                        // The second value does not affect METs, so neither the row METs nor the
                        // total are recomputed.
                        ScheduleDetailList[i].Color2 = GetValueColor(item.Value2, parameter);
                    }
                }
                else
                {
                    ScheduleDetailList[index].Value2 = dragStartedValue2;
                    UserDialogs.Instance.Toast(AppResources.JsonOver20Alert);
                }
            }
        }

        /// <summary>
        /// Records the value before the drag so that Value1DragCompletedEvents can restore it.
        /// </summary>
        internal void Value1DragStartedEvents(ScheduleDetailItem item)
        {
            if (item != null)
            {
                dragStartedValue1 = item.Value1;
                // After any manual edit the schedule stops being a template, so IncreaseTime then
                // copies the last row instead of cycling the first ten.
                ScheduleItem.IsTemplate = false;
            }
        }

        internal void Value2DragStartedEvents(ScheduleDetailItem item)
        {
            if (item != null)
            {
                dragStartedValue2 = item.Value2;
                ScheduleItem.IsTemplate = false;
            }
        }

        /// <summary>
        /// The page argument is replaced: "Personal" schedules return to DevicesSEPage, and all
        /// others return to HCSchedulePage.
        /// </summary>
        public override void NaviToPage(string page)
        {
            if (ScheduleType.Equals("Personal"))
            {
                page = "DevicesSEPage";
            }
            else
            {
                page = "HCSchedulePage";
            }
            base.NaviToPage(page);
        }
        #endregion
    }
}
