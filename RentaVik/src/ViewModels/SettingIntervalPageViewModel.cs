/*
 * Backs a page where a member sets up an interval workout: high and low intensity percentages, the
 * time spent at each, and a loop count. Initialize must run before any command, since it loads the
 * machine model, then either fetches a stored parameter record by id or starts a fresh one, and
 * then computes TotalTime. Commands edit ExParam through action sheets, or save it as a named
 * record or overwrite the loaded one. Starting the workout builds a JSON schedule that alternates
 * low and high phases, stores the parameters as a history record and navigates to the exercise
 * page with that schedule.
 */
using System;
using System.Collections.Generic;
using Acr.UserDialogs;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using RentaVik.Models.ExParam;
using RentaVik.Models.Machine;
using RentaVik.Consts;
using ProductModel = LanteVio.Cores.Enums.FitnessTypes;
using RentaVik.Models.Schedule;
using Xamarin.Forms;
using RentaVik.Resources;
using Newtonsoft.Json;
using System.Threading.Tasks;

namespace RentaVik.ViewModels
{
    public class SettingIntervalPageViewModel : ViewModelBase
    {
        INavigationService _navigationService;
        IPageDialogService _pageDialogService;
        Models.Member.Member member;
        /// <summary>
        /// Zero means no stored record is loaded. A nonzero value enables the overwrite option in
        /// SaveExParamCmd, and InsertExParam resets it to the id of the first row of the list it
        /// re-reads.
        /// </summary>
        private int paramId;
        MachineModel machineModel;
        /// <summary>
        /// Filled by SetSchedule and handed to the exercise page; it stays null until GoExerciseCmd
        /// runs.
        /// </summary>
        public List<ScheduleItem> Schedules;

        private ExParam_Interval _exParam;
        public ExParam_Interval ExParam
        {
            get { return _exParam; }
            set { SetProperty(ref _exParam, value); }
        }
        /// <summary>
        /// Length of the whole workout in seconds; it matches ExParam only after CountTotalTime has
        /// run.
        /// </summary>
        private int _totalTime;
        public int TotalTime
        {
            get { return _totalTime; }
            set { SetProperty(ref _totalTime, value); }
        }

        public DelegateCommand GoBackCommand { get; }
        public DelegateCommand GoExParamCmd { get; }
        public DelegateCommand SaveExParamCmd { get; }
        public DelegateCommand SetHighIntensityCmd { get; }
        public DelegateCommand SetLowIntensityCmd { get; }
        public DelegateCommand SetHighIntensityTimeCmd { get; }
        public DelegateCommand SetLowIntensityTimeCmd { get; }
        public DelegateCommand SetLoopCmd { get; }
        public DelegateCommand GoExerciseCmd { get; }


        public SettingIntervalPageViewModel(INavigationService navigationService, IPageDialogService pageDialogService)
            : base(navigationService)
        {
            _navigationService = navigationService;
            _pageDialogService = pageDialogService;
            // The member is read once at construction, and its MemberID is stamped onto every
            // record that InsertExParam writes.
            member = App.Database.GetMemberAsync();

            GoBackCommand = new DelegateCommand(() =>
            {
                NaviToPageWithParam(PageUrl.DevicesPage, new NavigationParameters { { NaviKey.ExerciseType, ExerciseType.Interval } });
            });

            GoExParamCmd = new DelegateCommand(() =>
             {
                 var p = new NavigationParameters {
                     {NaviKey.MachineModel, machineModel },
                     {NaviKey.ExerciseType, ExerciseType.Interval },
                 };
                 NaviToPageWithParam(PageUrl.ExParameterPage, p);
             });

            SaveExParamCmd = new DelegateCommand(async () =>
            {
                string[] pageArray;
                // Overwrite is offered only when a stored record was loaded and that record is a
                // named save, not a history row. New parameters and loaded history rows can only
                // be saved as a new record.
                if (paramId != 0 && !ExParam.IsHistory)
                {
                    pageArray = new string[] { AppResources.SaveARecord, AppResources.OverwriteARecord };
                }
                else
                {
                    pageArray = new string[] { AppResources.SaveARecord };
                }

                var action = await Xamarin.Forms.Application.Current.MainPage.DisplayActionSheet(AppResources.SelectWindow, null, AppResources.Cancel, pageArray);
                // A null result, or the Cancel button, leaves the record and the database
                // unchanged.
                if (action == null)
                    return;
                if (action.Equals(AppResources.Cancel))
                    return;

                // The chosen label is mapped back to its position, so the switch does not depend
                // on the localized text. Index 1 exists only when the overwrite option was
                // offered.
                var index = Array.IndexOf(pageArray, action);
                switch (index)
                {
                    case 0:
                        await InsertExParam(false);
                        UserDialogs.Instance.Toast(AppResources.SuccessAdd);
                        break;
                    case 1:
                        var r = await App.Database.UpdateExParam_IntervalAsync(ExParam);
                        // If the update changed zero rows, the parameters are inserted as a new
                        // named record instead, and the toast says so.
                        if (r == 0)
                        {
                            await InsertExParam(false);
                            UserDialogs.Instance.Toast(AppResources.InsertARecordInstead);
                        }
                        else
                        {
                            UserDialogs.Instance.Toast(AppResources.SuccessUpdate);
                        }
                        break;
                }
            });
            SetHighIntensityCmd = new DelegateCommand(async () =>
            {
                var array = Consts.CustomLists.IntensityPercentList();
                var item = await _pageDialogService.DisplayActionSheetAsync(AppResources.HighIntensityDifficulty, null, AppResources.Cancel, array);
                if (!string.IsNullOrEmpty(item) && !item.Equals(AppResources.Cancel))
                {
                    // The percent sign is stripped so the remaining text can be parsed as an
                    // integer.
                    item = item.Replace("%", "");
                    ExParam.HighIntensity = int.Parse(item);

                    // Keeps low at or below high. Choosing high 40 while low is 50 moves low to
                    // 35. Choosing high 3 while low is 10 gives low -2, which the next check
                    // raises to 0.
                    if (ExParam.HighIntensity < ExParam.LowIntensity)
                    {
                        ExParam.LowIntensity = ExParam.HighIntensity - 5;
                    }

                    if (ExParam.LowIntensity < 0)
                    {
                        ExParam.LowIntensity = 0;
                    }
                }
            });

            SetLowIntensityCmd = new DelegateCommand(async () =>
            {
                var array = Consts.CustomLists.IntensityPercentList();
                var item = await _pageDialogService.DisplayActionSheetAsync(AppResources.LowIntensityDifficulty, null, AppResources.Cancel, array);
                if (!string.IsNullOrEmpty(item) && !item.Equals(AppResources.Cancel))
                {
                    item = item.Replace("%", "");
                    ExParam.LowIntensity = int.Parse(item);

                    // Mirror of the high-intensity rule. Low 90 with high 80 pushes high to 95,
                    // while low 98 would push high to 103, which is capped at 100.
                    if (ExParam.LowIntensity > ExParam.HighIntensity)
                    {
                        ExParam.HighIntensity = ExParam.LowIntensity + 5;
                    }

                    if (ExParam.HighIntensity > 100)
                    {
                        ExParam.HighIntensity = 100;
                    }
                }

            });
            // The time fields are not changed here; this only refreshes TotalTime from the current
            // ExParam values.
            SetHighIntensityTimeCmd = new DelegateCommand(() =>
             {
                 CountTotalTime();
             });
            SetLowIntensityTimeCmd = new DelegateCommand(() =>
            {
                CountTotalTime();
            });
            SetLoopCmd = new DelegateCommand(async () =>
            {
                var list = new List<string>();
                // Loop choices are 1 through 9.
                for (int i = 1; i < 10; i++)
                {
                    list.Add(i.ToString());
                }
                var array = list.ToArray();
                var item = await _pageDialogService.DisplayActionSheetAsync(AppResources.Loop, null, AppResources.Cancel, array);
                if (!string.IsNullOrEmpty(item) && !item.Equals(AppResources.Cancel))
                {
                    ExParam.Loop = int.Parse(item);
                    CountTotalTime();
                }
            });
            GoExerciseCmd = new DelegateCommand(async () =>
            {
                // The loading dialog is disposed when the block ends, which is after navigation
                // has been awaited.
                using (UserDialogs.Instance.Loading(AppResources.LoadingInfo))
                {
                    // The schedule is built from the current ExParam and TotalTime before the same
                    // parameters are stored as a history record.
                    SetSchedule();
                    await InsertExParam(true);
                    var p = new NavigationParameters {
                        {NaviKey.MachineModel, machineModel },
                        {NaviKey.Schedules,  Schedules},
                        {NaviKey.ExerciseType, ExerciseType.Interval },
                    };
                    await _navigationService.NavigateAsync(PageUrl.ExercisePage, p);
                }
            });

        }
        public override void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);
            machineModel = parameters.GetValue<MachineModel>(NaviKey.MachineModel);
            // A zero ParamId selects a new blank record below instead of a database lookup.
            paramId = parameters.GetValue<int>(NaviKey.ParamId);

            if (paramId != 0)
            {
                ExParam = App.Database.GetExParam_IntervalAsync(paramId);
            }
            else
            {
                ExParam = new ExParam_Interval();
            }

            CountTotalTime();
        }

        private void CountTotalTime()
        {
            // Example: 30 s high, 60 s low and Loop 3 give (30 + 60) * 3 = 270 seconds. Fractional
            // seconds are truncated only after the multiplication.
            TotalTime = (int)((ExParam.HighIntensityTime.TotalSeconds + ExParam.LowIntensityTime.TotalSeconds) * ExParam.Loop);
        }

        private void SetSchedule()
        {
            int seconds = 0;
            string program;
            // Only the low byte of DeviceID is compared with the product type. Treadmills get
            // incline steps, and every other machine gets load steps.
            if ((machineModel.DeviceID & 0xFF) == (byte)ProductModel.Treadmill)
            {
                var programs = new List<TreadmillProgram>();
                for (int i = 0; i < ExParam.Loop; i++)
                {
                    // Each loop adds a low phase and then a high phase, and Seconds is the start
                    // offset of each step. With low 60 s, high 30 s and two loops, the offsets are
                    // 0, 60, 90 and 150. Incline is MaxIncline scaled by the percentage and
                    // truncated, so MaxIncline 15 at 40% gives 6.
                    programs.Add(new TreadmillProgram { Speed = 1, Stamp = true, Incline = (byte)(machineModel.MaxIncline * ((double)ExParam.LowIntensity / 100.0)), InclineStamp = true, Seconds = seconds });
                    seconds += (int)ExParam.LowIntensityTime.TotalSeconds;
                    programs.Add(new TreadmillProgram { Speed = 1, Stamp = true, Incline = (byte)(machineModel.MaxIncline * ((double)ExParam.HighIntensity / 100.0)), InclineStamp = true, Seconds = seconds });
                    seconds += (int)ExParam.HighIntensityTime.TotalSeconds;
                }
                program = JsonConvert.SerializeObject(programs);
            }
            else
            {
                var programs = new List<UtilityProgram>();
                for (int i = 0; i < ExParam.Loop; i++)
                {
                    // Load steps use the same low-then-high layout. Load is MaxLoad scaled by the
                    // percentage and truncated to a byte, so MaxLoad 32 at 75% gives 24.
                    programs.Add(new UtilityProgram { Loads = (byte)(machineModel.MaxLoad * ((double)ExParam.LowIntensity / 100.0)), Seconds = seconds, Stamp = true });
                    seconds += (int)ExParam.LowIntensityTime.TotalSeconds;
                    programs.Add(new UtilityProgram { Loads = (byte)(machineModel.MaxLoad * ((double)ExParam.HighIntensity / 100.0)), Seconds = seconds, Stamp = true });
                    seconds += (int)ExParam.HighIntensityTime.TotalSeconds;
                }
                program = JsonConvert.SerializeObject(programs);
            }

            // The schedule is a single item whose target duration is TotalTime and whose program
            // is the JSON list of steps.
            Schedules = new List<ScheduleItem> { new ScheduleItem { TargetSeconds = TotalTime, Program = program, MachineGuid = machineModel.MachineGuid } };
        }

        /// <summary>
        /// Stamps the member, current time and a title onto ExParam, then inserts it. History rows
        /// are titled with the current time, and named saves get a fixed resource title. isHistory
        /// also selects which list is re-read afterwards.
        /// </summary>
        private async Task InsertExParam(bool isHistory)
        {
            ExParam.MemberID = member.MemberID;
            ExParam.LogTime = DateTime.Now;
            ExParam.IsHistory = isHistory;
            ExParam.Title = isHistory ? $"{DateTime.Now}" : AppResources.ExerciseInterval;
            await App.Database.InsertExParam_IntervalAsync(ExParam);

            //檢查歷史資料是否多於10個，多的話要刪除舊的(參數傳入trun只取歷史資料)
            var history = App.Database.GetExParam_IntervalsAsync(member.MemberID, isHistory);
            // Trimming happens only for history rows and removes just the last element of the
            // re-read list, at most one per call.
            if (history.Count > 10 & isHistory)
            {
                await App.Database.DeleteExParam_IntervalAsync(history[history.Count - 1]);
            }

            //重設目前的參數
            paramId = history[0].Id;
        }
    }
}
