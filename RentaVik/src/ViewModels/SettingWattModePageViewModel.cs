/*
 * Backs a page where a member sets a constant-power workout: target watts, a target cadence (RPM)
 * or stroke rate, and a session length. Initialize must run first, since it loads the machine
 * model and then either fetches a stored record by id or creates one. A new record gets a default
 * target of a tenth of MaxWatt and is flagged as rower when the device is a rower. Commands edit
 * ExParam through action sheets and share the save and overwrite flow of the interval page.
 * Starting stores a history record, builds a one-step watt schedule and navigates to the exercise
 * page with the stroke or RPM target, depending on the device.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using RentaVik.Models.ExParam;
using RentaVik.Models.Machine;
using RentaVik.Consts;
using ProductModel = LanteVio.Cores.Enums.FitnessTypes;
using RentaVik.Models.Schedule;
using RentaVik.Resources;
using Xamarin.Forms;

namespace RentaVik.ViewModels
{
    public class SettingWattModePageViewModel : ViewModelBase
    {
        INavigationService _navigationService;
        IPageDialogService _pageDialogService;
        Models.Member.Member member;
        private int paramId;
        MachineModel machineModel;
        /// <summary>
        /// SetSchedule leaves this untouched for treadmills, so for them it stays at whatever value
        /// it already had.
        /// </summary>
        public List<ScheduleItem> Schedules;

        private ExParam_Power _exParam;
        public ExParam_Power ExParam
        {
            get { return _exParam; }
            set { SetProperty(ref _exParam, value); }
        }
        public DelegateCommand SetTargetPowerCmd { get; }
        public DelegateCommand SetTargetRPMCmd { get; }
        public DelegateCommand SetTargetStrokeCmd { get; }
        public DelegateCommand SetTotalTimeCmd { get; }
        public DelegateCommand GoBackCommand { get; }
        public DelegateCommand GoExParamCmd { get; }
        public DelegateCommand SaveExParamCmd { get; }
        public DelegateCommand GoExerciseCmd { get; }
        public SettingWattModePageViewModel(INavigationService navigationService, IPageDialogService pageDialogService)
            : base(navigationService)
        {
            _navigationService = navigationService;
            _pageDialogService = pageDialogService;
            member = App.Database.GetMemberAsync();

            SetTargetPowerCmd = new DelegateCommand(async () =>
              {
                  var list = new List<string>();
                  // Watt choices run from 0 up to MaxWatt in steps of 10. MaxWatt 250 gives 0, 10,
                  // ..., 250, and MaxWatt 255 also stops at 250.
                  for (int i = 0; i <= machineModel.MaxWatt; i += 10)
                  {
                      list.Add(i.ToString());
                  }

                  var array = list.ToArray();
                  var item = await _pageDialogService.DisplayActionSheetAsync(AppResources.TargetPower, null, AppResources.Cancel, array);
                  if (!string.IsNullOrEmpty(item) && !item.Equals(AppResources.Cancel))
                  {
                      ExParam.TargetWatt = int.Parse(item);
                  }
              });

            SetTargetRPMCmd = new DelegateCommand(async () =>
            {
                var list = new List<string>();
                // RPM choices are 20 to 120 in steps of 5, which is 21 options.
                for (int i = 20; i <= 120; i += 5)
                {
                    list.Add(i.ToString());
                }

                var array = list.ToArray();
                var item = await _pageDialogService.DisplayActionSheetAsync(AppResources.TargetRPM, null, AppResources.Cancel, array);
                if (!string.IsNullOrEmpty(item) && !item.Equals(AppResources.Cancel))
                {
                    ExParam.TargetRPM = int.Parse(item);
                }
            });

            SetTargetStrokeCmd = new DelegateCommand(async () =>
            {
                var list = new List<string>();
                // Stroke choices are 10 to 40 in steps of 2, which is 16 options.
                for (int i = 10; i <= 40; i += 2)
                {
                    list.Add(i.ToString());
                }

                var array = list.ToArray();
                var item = await _pageDialogService.DisplayActionSheetAsync(AppResources.TargetStroke, null, AppResources.Cancel, array);
                if (!string.IsNullOrEmpty(item) && !item.Equals(AppResources.Cancel))
                {
                    ExParam.TargetStroke = int.Parse(item);
                }
            });

            SetTotalTimeCmd = new DelegateCommand(async () =>
            {
                var list = new List<string>();
                // Session length choices are 1 to 60 minutes.
                for (int i = 1; i <= 60; i++)
                {
                    list.Add(i.ToString());
                }

                var array = list.ToArray();
                var item = await _pageDialogService.DisplayActionSheetAsync(AppResources.TotalTime, null, AppResources.Cancel, array);
                if (!string.IsNullOrEmpty(item) && !item.Equals(AppResources.Cancel))
                {
                    // The chosen minutes are stored as a TimeSpan, which SetSchedule later turns
                    // into seconds; for example, 25 becomes 1500.
                    ExParam.TotalTime = TimeSpan.FromMinutes(int.Parse(item));
                }
            });

            GoBackCommand = new DelegateCommand(() =>
            {
                NaviToPageWithParam(PageUrl.DevicesPage, new NavigationParameters { { NaviKey.ExerciseType, ExerciseType.Power } });
            });

            GoExParamCmd = new DelegateCommand(() =>
            {
                var p = new NavigationParameters
                {
                    {NaviKey.MachineModel, machineModel },
                    {NaviKey.ExerciseType, ExerciseType.Power },
                };
                NaviToPageWithParam(PageUrl.ExParameterPage, p);
            });

            SaveExParamCmd = new DelegateCommand(async () =>
            {
                string[] pageArray;
                // Overwrite is offered only for a loaded record that is a named save, not a
                // history row.
                if (paramId != 0 && !ExParam.IsHistory)
                {
                    pageArray = new string[] { AppResources.SaveARecord, AppResources.OverwriteARecord };
                }
                else
                {
                    pageArray = new string[] { AppResources.SaveARecord };
                }

                // Dismissing the sheet or pressing Cancel returns before any database call.
                var action = await Xamarin.Forms.Application.Current.MainPage.DisplayActionSheet(AppResources.SelectWindow, null, AppResources.Cancel, pageArray);
                if (action == null)
                    return;
                if (action.Equals(AppResources.Cancel))
                    return;

                // The label's position selects the branch, and index 1 exists only when the
                // overwrite option was offered.
                var index = Array.IndexOf(pageArray, action);
                switch (index)
                {
                    case 0:
                        await InsertExParam(false);
                        UserDialogs.Instance.Toast(AppResources.SuccessAdd);
                        break;
                    case 1:
                        var r = await App.Database.UpdateExParam_PowerAsync(ExParam);
                        // If the update changed zero rows, the parameters are inserted as a new
                        // named record instead.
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

            GoExerciseCmd = new DelegateCommand(async () =>
             {
                 using (UserDialogs.Instance.Loading(AppResources.LoadingInfo))
                 {
                     // The history insert runs before the schedule is built. InsertExParam changes
                     // only MemberID, LogTime, IsHistory and Title, so the targets and time that
                     // SetSchedule reads are the same either way.
                     await InsertExParam(true);
                     SetSchedule();

                     var p = new NavigationParameters
                     {
                         {NaviKey.MachineModel, machineModel },
                         {NaviKey.Schedules,  Schedules},
                         {NaviKey.ExerciseType, ExerciseType.Power },
                     };

                     // Rowers receive the stroke target and all other devices receive the RPM
                     // target; both go alongside the schedule.
                     if ((machineModel.DeviceID & 0xFF) == (byte)ProductModel.Rower)
                     {
                         p.Add(NaviKey.TargetStroke, ExParam.TargetStroke);
                     }
                     else
                     {
                         p.Add(NaviKey.TargetRPM, ExParam.TargetRPM);
                     }

                     await _navigationService.NavigateAsync(PageUrl.ExercisePage, p);
                 }
             });
        }
        public override void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);
            machineModel = parameters.GetValue<MachineModel>(NaviKey.MachineModel);
            paramId = parameters.GetValue<int>(NaviKey.ParamId);

            if (paramId != 0)
            {
                ExParam = App.Database.GetExParam_PowerAsync(paramId);
            }
            else
            {
                ExParam = new ExParam_Power();
                // The rower flag is set from the low byte of DeviceID. InsertExParam later uses it
                // to keep rower and non-rower history apart.
                if ((machineModel.DeviceID & 0xFF) == (byte)ProductModel.Rower)
                {
                    ExParam.IsRower = true;
                }
                // The default target is a tenth of MaxWatt, truncated: 300 gives 30 and 255 gives
                // 25.
                ExParam.TargetWatt = (int)(machineModel.MaxWatt / 10);
            }
        }

        private void SetSchedule()
        {
            int seconds = 0;

            // Treadmills get no watt schedule, so the method returns before Schedules is assigned.
            if ((machineModel.DeviceID & 0xFF) == (byte)ProductModel.Treadmill)
            {
                return;
            }

            string program;
            var programs = new List<UtilityProgram>();
            // A single step at offset zero holds the target watts for the whole session. The
            // item's TargetSeconds supplies the duration, so 30 minutes gives 1800.
            programs.Add(new UtilityProgram { Watt = (short)ExParam.TargetWatt, Seconds = seconds, Stamp = true });
            program = JsonConvert.SerializeObject(programs);

            Schedules = new List<ScheduleItem> { new ScheduleItem
            {
                TargetSeconds = (int)ExParam.TotalTime.TotalSeconds,
                Program = program,
                MachineGuid = machineModel.MachineGuid
            } };
        }

        /// <summary>
        /// Stamps the member, current time and a title onto ExParam, then inserts it. It then
        /// re-reads the member's records, filtered by the history flag and the rower flag, so rower
        /// and non-rower records are counted separately.
        /// </summary>
        private async Task InsertExParam(bool isHistory)
        {
            ExParam.MemberID = member.MemberID;
            ExParam.LogTime = DateTime.Now;
            ExParam.IsHistory = isHistory;
            ExParam.Title = isHistory ? $"{DateTime.Now}" : AppResources.ExerciseWattMode;
            await App.Database.InsertExParam_PowerAsync(ExParam);

            //檢查歷史資料是否多於10個，多的話要刪除舊的(參數傳入trun只取歷史資料)
            var history = App.Database.GetExParam_PowersAsync(member.MemberID, isHistory, ExParam.IsRower);
            // Only history rows are trimmed, and just the last element of the filtered list is
            // removed, at most one per call.
            if (history.Count > 10 & isHistory)
            {
                await App.Database.DeleteExParam_PowerAsync(history[history.Count - 1]);
            }

            //重設目前的參數
            paramId = history[0].Id;
        }
    }
}
