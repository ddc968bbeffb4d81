/*
 * Prepares an exercise test: it loads a saved parameter set or creates one, and lets the user pick
 * target watt, cadence or stroke from action sheets. TotalTime is kept as warm-up plus a fixed
 * ten-minute test plus cool-down. Saving either inserts a new record or overwrites the loaded one.
 * Starting the exercise stores the parameters as a history record and builds a single schedule
 * item whose program warms up, ramps the wattage to the target in ten one-minute steps and cools
 * down, then navigates to ExercisePage. Initialize must run before any command, since the commands
 * read machineModel and ExParam.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Acr.UserDialogs;
using FFImageLoading.Forms.Args;
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using RentaVik.Models.ExParam;
using RentaVik.Models.Machine;
using RentaVik.Models.Member;
using RentaVik.Models.Schedule;
using RentaVik.Resources;
using Xamarin.Forms;

namespace RentaVik.ViewModels
{
    public class SettingExerciseTestPageViewModel : ViewModelBase
    {
        INavigationService _navigationService;
        IPageDialogService _pageDialogService;
        Member member;
        /// <summary>
        /// Holds the id of the loaded or last inserted parameter record; 0 means a new, unsaved
        /// set.
        /// </summary>
        int paramId;
        MachineModel machineModel;

        public List<ScheduleItem> Schedules;
        ExParam_ExTest _exParam;
        int _totalTime;

        public ExParam_ExTest ExParam
        {
            get { return _exParam; }
            set { SetProperty(ref _exParam,value); }
        }

        public int TotalTime
        {
            get { return _totalTime; }
            set { SetProperty(ref _totalTime, value); }
        }

        public DelegateCommand GoBackCommand { get; }
        public DelegateCommand GoExParamCmd { get; }

        public DelegateCommand SaveExParamCmd { get; }

        public DelegateCommand SetTargetWattCmd { get; }

        public DelegateCommand SetTargetCadenceCmd { get; }

        public DelegateCommand SetTargetStrokeCmd { get; }
        public DelegateCommand SetWarmUpTimeCmd { get; }

        public DelegateCommand SetCoolDownTimeCmd { get; }

        public DelegateCommand GoExerciseCmd { get; }

        public SettingExerciseTestPageViewModel(INavigationService navigationService
           , IPageDialogService pageDialogService) : base(navigationService)
        {
            _navigationService = navigationService;
            _pageDialogService = pageDialogService;

            // The member is read once, at construction, and InsertExParam stamps its MemberID onto
            // every saved record.
            member = App.Database.GetMemberAsync();

            GoBackCommand = new DelegateCommand(() =>
            {
                NavigationParameters parameters = new NavigationParameters();
                parameters.Add("ExerciseType", "ExerciseTest");
                NaviToPageWithParam("DevicesPage", parameters);
            });

            GoExParamCmd = new DelegateCommand(() =>
            {
                NavigationParameters parameters = new NavigationParameters();
                parameters.Add("MachineModel", machineModel);
                parameters.Add("ExerciseType", "ExerciseTest");
                NaviToPageWithParam("ExParameterPage", parameters);
            });

            SaveExParamCmd = new DelegateCommand(async () =>
            {
                string[] pagestr;
                // Overwriting is offered only for a record that was loaded by id and is not a
                // history entry. Otherwise the sheet holds just the save option, so index 1 cannot
                // occur.
                if (paramId != 0 && ExParam.IsHistory == false)
                    pagestr = new string[] { AppResources.SaveARecord, AppResources.OverwriteARecord };
                else
                    pagestr = new string[] { AppResources.SaveARecord };

                string action = await Application.Current.MainPage.DisplayActionSheet(AppResources.SelectWindow,
            null, AppResources.Cancel, pagestr);
                // Dismissing the sheet returns null, and both that and Cancel leave everything
                // unchanged.
                if (action == null)
                    return;
                else if (action.Equals(AppResources.Cancel))
                    return;
                int selectedIndex = Array.IndexOf(pagestr, action);
                switch (selectedIndex)
                {
                    case 0:
                        await InsertExParam(false);
                        UserDialogs.Instance.Toast(AppResources.SuccessAdd);
                        break;
                    case 1:
                        // A result of 0 means no row was updated, and in that case the parameters
                        // are inserted as a new record instead.
                        int result = await App.Database.UpdateExParam_ExTestAsync(ExParam);
                        if (result == 0)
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

            SetTargetWattCmd = new DelegateCommand(async () =>
            {
                List<string> list = new List<string>();
                // Offers every multiple of ten from 30 up to the machine's MaxWatt; for example,
                // MaxWatt 200 gives 18 choices, 30 to 200. With MaxWatt below 30 the sheet has
                // only Cancel.
                for (int i = 30; i <= machineModel.MaxWatt; i += 10)
                {
                    list.Add(i.ToString());
                }
                string[] menuArray = list.ToArray();
                string result = await _pageDialogService.DisplayActionSheetAsync(AppResources.TargetWatt, null, AppResources.Cancel, menuArray);
                if (!(string.IsNullOrEmpty(result) || result.Equals(AppResources.Cancel)))
                {
                    ExParam.TargetWatt = int.Parse(result);
                }
            });

            SetTargetCadenceCmd = new DelegateCommand(async () =>
            {
                List<string> list = new List<string>();

                // This gives 21 choices, 20 to 120 in steps of 5.
                for (int i = 20; i <= 120; i += 5)
                {
                    list.Add(i.ToString());
                }
                string[] menuArray = list.ToArray();
                string result = await _pageDialogService.DisplayActionSheetAsync(AppResources.TargetCadence, null, AppResources.Cancel, menuArray);
                if (!(string.IsNullOrEmpty(result) || result.Equals(AppResources.Cancel)))
                {
                    ExParam.TargetCadence = int.Parse(result);
                }
            });

            SetTargetStrokeCmd = new DelegateCommand(async () =>
            {
                List<string> list = new List<string>();

                // This gives 16 choices, 10 to 40 in steps of 2.
                for (int i = 10; i <= 40; i += 2)
                {
                    list.Add(i.ToString());
                }
                string[] menuArray = list.ToArray();
                string result = await _pageDialogService.DisplayActionSheetAsync(AppResources.TargetStroke, null, AppResources.Cancel, menuArray);
                if (!(string.IsNullOrEmpty(result) || result.Equals(AppResources.Cancel)))
                {
                    ExParam.TargetStroke = int.Parse(result);
                }
            });

            // These commands only recompute TotalTime from the warm-up and cool-down times already
            // held in ExParam.
            SetWarmUpTimeCmd = new DelegateCommand(() =>
            {
                CountTotalTime();
            });

            SetCoolDownTimeCmd = new DelegateCommand(() =>
            {
                CountTotalTime();
            });

            GoExerciseCmd = new DelegateCommand(async () =>
            {
                using (var progressDialog = Acr.UserDialogs.UserDialogs.Instance.Loading(AppResources.LoadingInfo))
                {
                    // The parameters are stored as a history record, which also updates paramId,
                    // before the schedule is built from them.
                    await InsertExParam(true);
                    SetSchedule();
                    NavigationParameters parameters = new NavigationParameters();
                    parameters.Add("MachineModel", machineModel);
                    parameters.Add("Schedules", Schedules);
                    parameters.Add("ExerciseType", "ExerciseTest");
                    // Machines whose DeviceID low byte equals DeviceID.BK get the target stroke;
                    // all others get the target cadence, under the key "TargetRPM".
                    if ((machineModel.DeviceID & 0xff) == (byte)DeviceID.BK)
                    {
                        parameters.Add("TargetStroke", ExParam.TargetStroke);
                    }
                    else
                    {
                        parameters.Add("TargetRPM", ExParam.TargetCadence);
                    }
                    
                    await _navigationService.NavigateAsync("ExercisePage", parameters);
                }
            });
        }

        public override void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);
            machineModel = parameters.GetValue<MachineModel>("MachineModel");
            paramId = parameters.GetValue<int>("ParamId");

            // A nonzero ParamId loads the stored set. Otherwise a new set is created, flagged as
            // rower for BK machines, with a starting target watt from InitialTargetWatt.
            if(paramId != 0)
            {
                ExParam = App.Database.GetExParam_ExTestAsync(paramId);
            }
            else
            {
                ExParam = new ExParam_ExTest();
                if ((machineModel.DeviceID & 0xff) == (byte)DeviceID.BK)
                    ExParam.IsRower = true;
                ExParam.TargetWatt = InitialTargetWatt();
            }

            CountTotalTime();
        }

        /// <summary>
        /// Takes 60% of MaxWatt, drops the fraction and rounds to the nearest ten. For example,
        /// MaxWatt 250 gives 150, and MaxWatt 205 gives 123, then 12.3, rounded to 12, so 120.
        /// </summary>
        private int InitialTargetWatt()
        {
            var watt = machineModel.MaxWatt * 0.6;
            var targetWatt = (int)(Math.Round((int)watt * 0.1) * 10);
            return targetWatt;
        }

        private void CountTotalTime()
        {
            // The test part always lasts 600 seconds; for example, a 5-minute warm-up and
            // cool-down give 300 + 600 + 300 = 1200.
            TotalTime = (int)(ExParam.WarmUpTime.TotalSeconds + 10 * 60 + ExParam.CoolDownTime.TotalSeconds);
        }

        private void SetSchedule()
        {
            var seconds = 0;
            var watt = 0;
            //暖机
            List<UtilityProgram> PorgramList = new List<UtilityProgram>();
            // The warm-up step starts at 0 seconds at WarmUpWatt.
            PorgramList.Add(new UtilityProgram()
            {
                Watt = (short)ExParam.WarmUpWatt,
                Seconds = seconds,
                Stamp = true
            });
            seconds += (int)ExParam.WarmUpTime.TotalSeconds;

            //测试10分钟
            for (int i=1;i<=10;i++)
            {
                // Integer division happens before the multiplication, so the step size is
                // truncated. For example, TargetWatt 150 gives steps of 12 (42, 54, … 150), while
                // 155 also gives 12 and ends at 150.
                watt = 30 + (ExParam.TargetWatt-30) / 10 * i;
                PorgramList.Add(new UtilityProgram()
                {
                    Watt = (short)watt,
                    Seconds = seconds,
                    Stamp = true
                });
                // Each test step lasts one minute, so the cool-down entry starts at the warm-up
                // time plus 600 seconds.
                seconds += 60;
            }

            //冷身
            PorgramList.Add(new UtilityProgram()
            {
                Watt = (short)ExParam.CoolDownWatt,
                Seconds = seconds,
                Stamp = true
            });

            var program = JsonConvert.SerializeObject(PorgramList);
            Schedules = new List<ScheduleItem>()
            {
                new ScheduleItem
                {
                    // TargetSeconds takes TotalTime as last computed by CountTotalTime.
                    TargetSeconds=TotalTime,
                    Program = program,
                    MachineGuid = machineModel.MachineGuid
                }
            };
        }

        /// <summary>
        /// Stores ExParam as a new record, trims the history list, and updates paramId.
        /// </summary>
        private async Task InsertExParam(bool isHistory)
        {
            // mamber info
            ExParam.MemberID = member.MemberID;

            // exercise info
            ExParam.LogTime = DateTime.Now;
            ExParam.IsHistory = isHistory;
            // History records are titled with the current date and time; saved presets get the
            // localized ExerciseTest name.
            ExParam.Title=isHistory? string.Format("{0}",DateTime.Now):AppResources.ExerciseTest;

            await App.Database.InsertExParam_ExTestAsync(ExParam);

            // The query filters by member, history flag and rower flag, so each of these groups is
            // counted separately.
            List<ExParam_ExTest> exParamList_ExTests = App.Database.GetExParam_ExTestsAsync(member.MemberID, isHistory,ExParam.IsRower);

            // Once the returned list holds more than ten history entries, its last entry is
            // deleted; only one is removed per insert.
            if (exParamList_ExTests.Count > 10 & isHistory == true)
            {
                await App.Database.DeleteExParam_ExTestAsync(exParamList_ExTests[exParamList_ExTests.Count - 1]);
            }

            // paramId takes the Id of the first entry in the list as it was read before any
            // deletion.
            paramId = exParamList_ExTests[0].Id;
        }
    }
}
