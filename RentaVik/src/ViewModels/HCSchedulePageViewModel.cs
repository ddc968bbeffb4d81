/*
 * Runs a day's schedule page that merges two kinds of rows into one ScheduleList: planned circuit
 * entries fetched from the app service, and paged exercise logs for the selected date. Picking a
 * date calls UpdateSelectedEvents, which sets SelectedDate and builds the machine catalogue on
 * first use. GetScheduleList then loads the planned rows, sums their METs and calls AddExerciseLog
 * for page 1. LoadOnDemandEvents fetches further log pages. Planned rows can be reordered and
 * saved, deleted or opened for editing; log rows can be deleted or opened. SelectedDate,
 * MachineList, member and the Field/FieldID preferences are shared by these calls, so a date has
 * to be selected before loads, saves or the add page use them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Windows.Input;
using Acr.UserDialogs;
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Common;
using Prism.Navigation;
using Prism.Services;
using RentaVik.Models.Machine;
using RentaVik.Models.ExerciseLog;
using RentaVik.Models.Fittvp;
using RentaVik.Models.Member;
using RentaVik.Models.Schedule;
using RentaVik.Resources;
using RentaVik.Services;
using Telerik.XamarinForms.Primitives;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace RentaVik.ViewModels
{
    public class HCSchedulePageViewModel : ViewModelBase
    {
        /// <summary>
        /// Number of the last exercise-log page requested. It is reset to 1 on every date change
        /// and full reload, and only LoadOnDemandEvents moves it forward.
        /// </summary>
        int currentPage = 1;

        INavigationService _navigationService;

        IAppService _service;

        IPageDialogService _pageDialogService;

        /// <summary>
        /// Turns true the first time GetMachineList builds MachineList, so the catalogue is built
        /// once per view model and later calls only reload the schedule.
        /// </summary>
        bool hasFieldInfo = false;

        /// <summary>
        /// Read from the local database in the constructor. Its MemberID goes into every schedule,
        /// log and group request, and its week and total METs seed _MetsKit.
        /// </summary>
        Member member;

        /// <summary>
        /// Holds the member's week and total METs plus CurrentMets, the sum of the day's planned
        /// METs. GetScheduleList sets CurrentMets, DeleteScheduleAsync lowers it, and the add page
        /// receives the same instance.
        /// </summary>
        MetsKit _metsKit;
        public MetsKit _MetsKit
        {
            get => _metsKit;
            set => SetProperty(ref _metsKit, value);
        }

        string _selectedDate;
        public string SelectedDate
        {
            get => _selectedDate;
            set => SetProperty(ref _selectedDate, value);
        }

        string _field;
        public string Field
        {
            get => _field;
            set => SetProperty(ref _field, value);
        }

        bool _switchStatus;
        public bool SwitchStatus
        {
            get => _switchStatus;
            set => SetProperty(ref _switchStatus, value);
        }

        bool _noSchedule;
        public bool NoSchedule
        {
            get => _noSchedule;
            set => SetProperty(ref _noSchedule, value);
        }

        /// <summary>
        /// Set by CheckDate: true when the selected date is today or later, false for earlier days.
        /// </summary>
        bool _noPast;
        public bool NoPast
        {
            get => _noPast;
            set => SetProperty(ref _noPast, value);
        }

        /// <summary>
        /// Set true when a drag ends and cleared only after ReorderAsync saves successfully, so it
        /// stays true while a new order is unsaved.
        /// </summary>
        bool _isReorder;
        public bool IsReorder
        {
            get => _isReorder;
            set => SetProperty(ref _isReorder, value);
        }

        bool _isRefresh = true;
        public bool IsRefresh
        {
            get => _isRefresh;
            set => SetProperty(ref _isRefresh, value);
        }

        string _switchInfo;
        public string SwitchInfo
        {
            get => _switchInfo;
            set => SetProperty(ref _switchInfo, value);
        }


        /// <summary>
        /// Planned entries from the last GetScheduleList response, sorted by Order. Each one
        /// becomes one planned row of ScheduleList.
        /// </summary>
        ObservableCollection<Fittvp> fittvps;
        public ObservableCollection<Fittvp> Fittvps
        {
            get => fittvps;
            set => SetProperty(ref fittvps, value);
        }

        ObservableCollection<ScheduleItem> _scheduleList;
        public ObservableCollection<ScheduleItem> ScheduleList
        {
            get => _scheduleList;
            set => SetProperty(ref _scheduleList, value);
        }

        /// <summary>
        /// Fixed catalogue built by GetMachineList and null until the first date is selected. Rows
        /// match entries by MeterID, both to show a machine name and to pick the machine to edit.
        /// </summary>
        public ObservableCollection<MachineModel> MachineList;
        /// <summary>
        /// Log items from every loaded page, in load order. EditSchedule finds the item behind a
        /// log row through the LogSeq copied onto that row.
        /// </summary>
        public ObservableCollection<ExerciseLogItem> ExerciseLogList;
        public ICommand CalendarSwitchCommand { private set; get; }
        #region FieldInfo
        public ICommand ShowFieldListCommand { private set; get; }
        #endregion
        public ICommand NaviToAddScheduleCommand { private set; get; }
        public ICommand ReorderCommand { private set; get; }
        ICommand deleteSchedule;
        /// <summary>
        /// Created on first access and reused after that. It asks for confirmation, with wording
        /// that depends on whether the row is planned or logged, and deletes only after the user
        /// confirms.
        /// </summary>
        public ICommand DeleteSchedule
        {
            get
            {
                if (deleteSchedule == null)
                {
                    deleteSchedule = new Command<ScheduleItem>(async (item) =>
                    {
                        var info = item.IsSchedule
                            ? AppResources.DeleteScheduleInfo
                            : AppResources.DeleteExerciseLogInfo;
                        bool answer = await Application.Current.MainPage.DisplayAlert(AppResources.ConfirmWindow,
                            info, AppResources.Confirm, AppResources.Cancel);
                        if (answer)
                        {
                            DeleteScheduleAsync(item);
                        }
                    });
                }
                return deleteSchedule;
            }
        }
        /// <summary>Called by the page when it gets this view model: the schedule cards' swipe buttons run these.</summary>
        public void SetRemoveCommands(ICommand edit, ICommand delete)
        {
            // The commands are assigned on ScheduleOpButton rather than kept on this view model,
            // so the swipe buttons read them from there.
            Converters.ScheduleOpButton.EditCommand = edit;
            Converters.ScheduleOpButton.DeleteCommand = delete;
        }
        ICommand editSchedule;
        /// <summary>
        /// Created on first access. Planned rows open ScheduleDetailPage with the catalogue machine
        /// whose MeterID matches the row. Log rows open ExerciseLogDetailPage with the log whose
        /// LogSeq matches.
        /// </summary>
        public ICommand EditSchedule
        {
            get
            {
                if (editSchedule == null)
                {
                    editSchedule = new Command<ScheduleItem>(async (item) =>
                    {
                        if (item.IsSchedule)
                        {
                            var selectedMachine = MachineList.FirstOrDefault(x => x.MeterID == item.MeterID);
                            #region For Non-FP Machine empty Program
                            // Only the treadmill catalogue entry has a low byte of 0xd2 (0x100d2 &
                            // 0xff = 0xd2), and its program is speed plus incline. The other
                            // entries fall through to the load branch: for example the indoor
                            // bike, 0x810000 & 0xff = 0x00.
                            if ((selectedMachine.DeviceID & 0xff) == 0xd2)
                            {
                                // Four-step defaults are filled in only when both strings are
                                // missing, counting up from the minimums. For example, MinSpeed 1
                                // gives Speed "2,3,4,5". An existing Speed or Incline is left
                                // unchanged.
                                if (selectedMachine.Incline == null && selectedMachine.Speed == null)
                                {
                                    selectedMachine.Speed = string.Format("{0},{1},{2},{3}",
                                    selectedMachine.MinSpeed + 1, selectedMachine.MinSpeed + 2,
                                    selectedMachine.MinSpeed + 3, selectedMachine.MinSpeed + 4);
                                    selectedMachine.Incline = string.Format("{0},{1},{2},{3}",
                                    selectedMachine.MinIncline + 1, selectedMachine.MinIncline + 2,
                                    selectedMachine.MinIncline + 3, selectedMachine.MinIncline + 4);
                                }
                            }
                            else
                            {
                                // A missing Load gets four steps above MinLoad, and a missing
                                // MinLoad is treated as 0 first. For example, MinLoad null gives
                                // MinLoad 0 and Load "1,2,3,4".
                                if (selectedMachine.Load == null)
                                {
                                    if (selectedMachine.MinLoad == null)
                                    {
                                        selectedMachine.MinLoad = 0;
                                    }
                                    for (int i = 0; i < 4; i++)
                                    {
                                        selectedMachine.Load = string.Format("{0},{1},{2},{3}",
                                            selectedMachine.MinLoad + 1, selectedMachine.MinLoad + 2,
                                            selectedMachine.MinLoad + 3, selectedMachine.MinLoad + 4);
                                    }
                                }

                            }
                            #endregion
                            // The detail page receives the row, the machine with any defaults
                            // filled in above, and a fixed schedule-type tag.
                            var navigationParams = new NavigationParameters()
                            {
                                { "ScheduleItem", item },
                                { "SelectedMachine", selectedMachine },
                                { "ScheduleType", "Health Circuit"},
                            };
                            await _navigationService.NavigateAsync("ScheduleDetailPage", navigationParams);
                        }
                        else
                        {
                            // Matches on the LogSeq that AddExerciseLog copied from the log item
                            // onto the row.
                            var selectedItem = ExerciseLogList.FirstOrDefault(x => x.LogSeq == item.LogSeq);

                            var navigationParams = new NavigationParameters()
                            {
                                { "SelectedItem", selectedItem },
                            };
                            await _navigationService.NavigateAsync("ExerciseLogDetailPage", navigationParams);
                        }

                    });
                }
                return editSchedule;
            }
        }
        #region GoBack
        public DelegateCommand GoBackCommand { private set; get; }
        #endregion
        public HCSchedulePageViewModel(INavigationService navigationService, IAppService service, IPageDialogService pageDialogService) : base(navigationService)
        {
            _navigationService = navigationService;
            _service = service;
            _pageDialogService = pageDialogService;
            // Restores the saved calendar view state before the page binds to SwitchStatus and
            // SwitchInfo.
            CheckCalendar();
            member = App.Database.GetMemberAsync();
            // Starts the METs summary from the stored member totals. CurrentMets stays at its
            // default until a schedule has loaded.
            _MetsKit = new MetsKit()
            {
                WeekMets = member.WeekMets,
                TotalMets = member.TotalMets
            };
            CalendarSwitchCommand = new Command(CalendarSwitch);
            ShowFieldListCommand = new Command(ShowFieldList);
            NaviToAddScheduleCommand = new Command(NaviToAddSchedule);
            ReorderCommand = new Command(ReorderAsync);
            // Back navigation always targets MainPage by name, using the base class's NaviToPage.
            GoBackCommand = new DelegateCommand(() => NaviToPage("MainPage"));
        }

        /// <summary>
        /// Entry point from the page's calendar. A null date is ignored and leaves the current list
        /// unchanged. Otherwise the date is stored as yyyy-MM-dd, the form sent by the schedule and
        /// log requests and parsed back by ReorderAsync. The past/future flag is updated, paging is
        /// reset, and the full load chain runs.
        /// </summary>
        internal void UpdateSelectedEvents(DateTime? value)
        {
            if (value == null)
            {
                return;
            }
            var selectedDate = (DateTime)value;
            SelectedDate = selectedDate.ToString("yyyy-MM-dd");
            CheckDate(selectedDate);
            currentPage = 1;
            GetMachineList();
        }
        internal void ReorderEndedEvents()
        {
            IsReorder = true;
        }
        /// <summary>
        /// Only log rows are counted, because planned rows are not paged. Another page is requested
        /// only when every page so far came back full. For example, 20 logs after page 1 gives 20
        /// == 1 * 20, so page 2 is requested. If page 2 then brings 13, 33 != 40 and no further
        /// page is asked for.
        /// </summary>
        internal void LoadOnDemandEvents()
        {
            if (ScheduleList == null)
            {
                return;
            }
            if(ScheduleList.Where(x=>!x.IsSchedule).Count() == currentPage * 20)
            {
                currentPage++;
                AddExerciseLog(currentPage);
            }
            
        }
        
        /// <summary>
        /// Reloads planned rows and log page 1 for the current SelectedDate and group without
        /// touching the machine catalogue.
        /// </summary>
        internal void RefreshEvents()
        {
            IsRefresh = true;
            GetScheduleList();
            IsRefresh = false;
        }

        /// <summary>
        /// The catalogue's MeterIDs are the values that planned entries' DeviceType and the edit
        /// lookup are matched against. Both branches end in GetScheduleList, so the only difference
        /// is whether the catalogue is built first.
        /// </summary>
        private void GetMachineList()
        {
            try
            {
                if (hasFieldInfo == false)
                {
                    hasFieldInfo = true;
                    MachineList = new ObservableCollection<MachineModel>()
                    {
                        new MachineModel(){DeviceID=0x810000,MeterID = 0x00,MachineName = AppResources.IndoorBike,DefaultLoad = 20,MaxLoad = 100,MinLoad = 1, Load = "20,40,60,85"},
                        new MachineModel(){DeviceID=0x210040,MeterID = 0x40,MachineName = AppResources.Recumbent,DefaultLoad = 20,MaxLoad = 100,MinLoad = 1, Load = "20,40,60,85"},
                        new MachineModel(){DeviceID=0x110020,MeterID = 0x20,MachineName = AppResources.CrossTrainer,DefaultLoad = 20,MaxLoad = 100,MinLoad = 1, Load = "20,40,60,85"},
                        new MachineModel(){DeviceID=0xE6,MeterID = 0xE6,MachineName = AppResources.Rower,DefaultLoad = 20,MaxLoad = 100,MinLoad = 1, Load = "20,40,60,85"},
                        new MachineModel(){DeviceID=0x100d2,MeterID = 0xd2,MachineName = AppResources.Treadmill,DefaultSpeed = 20, DefaultIncline = 20,MaxIncline = 100,MinIncline = 1, MaxSpeed = 100, MinSpeed = 1, Incline = "20,40,60,85", Speed = "20,40,60,85"},
                    };
                    GetScheduleList();
                }
                else
                {
                    GetScheduleList();
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("System Error:" + e);
            }
        }
        /// <summary>
        /// Reads the group name and ID saved by ShowFieldList and requests the member's planned
        /// entries for SelectedDate and that group. It turns each entry into a display row and then
        /// appends log page 1. A non-success status only shows a toast and keeps the old list. An
        /// exception replaces the list with an empty one.
        /// </summary>
        private async void GetScheduleList()
        {
            try
            {
                Field = Preferences.Get("Field", string.Empty);
                ObservableCollection<ScheduleItem> data = new ObservableCollection<ScheduleItem>();
                ScheduleItem scheduleItem = new ScheduleItem()
                {
                    MemberID = member.MemberID,
                    LogTime = SelectedDate,
                    GroupID = Preferences.Get("FieldID", string.Empty)
                };

                double currentMets = 0;
                HttpResponseMessage response;
                // The loading dialog is disposed when the request returns, so it covers only the
                // network call and not the parsing below.
                using (UserDialogs.Instance.Loading(AppResources.LoadingInfo))
                {
                    response = await _service.GetHCScheduleAysnc(scheduleItem);
                }
                if (response.IsSuccessStatusCode)
                {
                    var res = JsonConvert.DeserializeObject<ObservableCollection<Fittvp>>(await response.Content.ReadAsStringAsync());
                    // Sorted by Order so rows appear in the order last saved by ReorderAsync.
                    var fittvpsOrdered = res.OrderBy(x => x.Order);                   
                    Fittvps = new ObservableCollection<Fittvp>(fittvpsOrdered);

                    for (int i = 0; i < Fittvps.Count; i++)
                    {

                        string min;
                        string max;
                        string value;
                        string value2 = "    ";
                        string mainInfo = "    ";
                        bool isTemplate = false;
                        // Treadmill entries (device type 0xd2, the catalogue treadmill's MeterID)
                        // show speed and incline. Every other type shows one load value.
                        if (Fittvps[i].DeviceType == 0xd2)
                        {
                            // Program is JSON for a list of segments. The summary shows the first
                            // segment's value when the list's average equals it, and Customize
                            // otherwise. For example, speeds 5,5,5,5 average 5, which equals the
                            // first value 5, so the row shows "5". Speeds 4,6,5,5 average 5
                            // against a first value of 4, so the row shows Customize.
                            var difficult = JsonConvert.DeserializeObject<List<ProgramsData>>(Fittvps[i].Program);
                            min = AppResources.Speed;
                            max = AppResources.Incline;
                            if (difficult.Average(x => (int?)x.Speed) == (byte?)difficult[0].Speed)
                            {
                                // Incline is compared only after speed has matched. A mismatch in
                                // either one shows Customize for both values.
                                if (difficult.Average(x => (int?)x.Incline) == (byte?)difficult[0].Incline)
                                {
                                    value = ((byte?)difficult[0].Speed).ToString();
                                    value2 = ((byte?)difficult[0].Incline).ToString();
                                }
                                else
                                {
                                    value = AppResources.Customize;
                                    value2 = AppResources.Customize;
                                }
                            }
                            else
                            {
                                value = AppResources.Customize;
                                value2 = AppResources.Customize;
                            }
                        }
                        else
                        {
                            var difficult = JsonConvert.DeserializeObject<List<ProgramsData>>(Fittvps[i].Program);
                            min = AppResources.Load;
                            max = "    ";
                            // Non-treadmill machines use ResistanceLevel alone, and the second
                            // value and its title stay blank.
                            if (difficult.Average(x => (int?)x.ResistanceLevel) == (byte?)difficult[0].ResistanceLevel)
                            {
                                value = ((byte?)difficult[0].ResistanceLevel).ToString();
                                value2 = "    ";
                            }
                            else
                            {
                                value = AppResources.Customize;
                                value2 = "    ";
                            }
                        }
                        // The machine name comes from the catalogue entry whose MeterID equals the
                        // device type. TargetSeconds and Mets arrive as strings and are parsed
                        // here. Planned rows always carry IsSchedule true and the planned banner
                        // colour, and they keep FittvpID for later edit and delete calls.
                        data.Add(new ScheduleItem()
                        {
                            Field = Field,
                            Machine = MachineList.FirstOrDefault(x => x.MeterID == Fittvps[i].DeviceType).MachineName,
                            TargetSeconds = int.Parse(Fittvps[i].TargetSeconds),
                            Value1T = min,
                            Value2T = max,
                            Value1 = value,
                            Value2 = value2,
                            MemberID = scheduleItem.MemberID,
                            LogTime = scheduleItem.LogTime,
                            Order = Fittvps[i].Order,
                            GroupID = scheduleItem.GroupID,
                            METs = double.Parse(Fittvps[i].Mets),
                            Program = Fittvps[i].Program,
                            IsSchedule = true,
                            BannerColor = "#6495ED",
                            FittvpID = Fittvps[i].FittvpId,
                            MeterID = Fittvps[i].DeviceType,
                            IsTemplate = isTemplate,
                            TemplateTitle = mainInfo,
                            TemplateName = mainInfo
                        });
                        // Running total that becomes _MetsKit.CurrentMets. It includes planned
                        // rows only.
                        currentMets += double.Parse(Fittvps[i].Mets);
                    }
                    // Replaces the whole collection, so log rows from an earlier load are dropped
                    // before AddExerciseLog appends page 1 again.
                    ScheduleList = data;
                    _MetsKit.CurrentMets = currentMets;
                    // At this point NoSchedule reflects planned rows only. AddExerciseLog clears
                    // it again if any logs arrive.
                    if (data.Count == 0)
                    {
                        NoSchedule = true;
                    }
                    else
                    {
                        NoSchedule = false;
                    }
                    // Logged workouts are appended after the planned rows, so the planned rows
                    // always come first in the list. Loading starts again from page 1.
                    currentPage = 1;
                    AddExerciseLog(currentPage);
                }
                else
                {
                    UserDialogs.Instance.Toast(AppResources.FailLoading);
                }
            }
            
            catch (Exception e)
            {
                Console.WriteLine("System Error:" + e);
                ScheduleList = new ObservableCollection<ScheduleItem>();
                UserDialogs.Instance.Toast(AppResources.FailLoading);
            }
        }

        /// <summary>
        /// Requests one page of logs for SelectedDate with the All filter and appends one
        /// grey-banner row per new log after the rows already in ScheduleList. A non-success status
        /// changes nothing. An exception is only written to the console.
        /// </summary>
        public async void AddExerciseLog(int page)
        {
            try
            {
                var response = await _service.GetExerciseLogAysnc(page, AppResources.All, SelectedDate);
                if (response.IsSuccessStatusCode)
                {
                    // ExerciseLogList gathers every loaded page and starts over at page 1.
                    var pageLogs = JsonConvert.DeserializeObject<ObservableCollection<ExerciseLogItem>>(await response.Content.ReadAsStringAsync());
                    if (page == 1 || ExerciseLogList == null)
                    {
                        ExerciseLogList = new ObservableCollection<ExerciseLogItem>();
                    }
                    foreach (var log in pageLogs)
                    {
                        ExerciseLogList.Add(log);
                    }
                    // Starts at the first item added by this page, so rows are created only for
                    // new logs. For example, with 20 logs loaded and 7 more on page 2, i runs from
                    // 20 to 26.
                    for (int i = ExerciseLogList.Count - pageLogs.Count; i < ExerciseLogList.Count; i++)
                    {
                        // Log rows get Order -1. Planned orders are never negative, so
                        // NaviToAddSchedule's maximum ignores log rows unless there are no planned
                        // ones. METs are rounded to one decimal, for example 3.46 becomes 3.5.
                        ScheduleList.Add(new ScheduleItem()
                        {
                            Field = string.Empty,
                            Machine = ExerciseLogList[i].MachineName,
                            TargetSeconds = ExerciseLogList[i].TargetSeconds,
                            Value1T = "    ",
                            Value2T = "    ",
                            Value1 = "    ",
                            Value2 = "    ",
                            MemberID = member.MemberID,
                            LogTime = ExerciseLogList[i].LogTime,
                            Order = -1,
                            METs = Math.Round(ExerciseLogList[i].METs,1),
                            IsSchedule = false,
                            BannerColor = "#808080",
                            LogSeq = ExerciseLogList[i].LogSeq,
                            IsTemplate=false
                        });
                    }
                    // NoSchedule stays true only when there were no planned rows and this page
                    // brought no logs. For example, 0 planned rows and 0 logs keeps it true, while
                    // 0 planned rows and 3 logs clears it. Any non-empty page clears it.
                    if (pageLogs.Count == 0 && NoSchedule == true)
                    {
                        NoSchedule = true;
                    }
                    else
                    {
                        NoSchedule = false;
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                return;
            }

        }
        #region ReOrder
        /// <summary>
        /// Saves the current on-screen order of planned rows for the selected group and date. Each
        /// planned row takes its list index as its new Order. Log rows are skipped but still occupy
        /// positions, so planned, log, planned gives orders 0 and 2. Order is narrowed to a byte
        /// for the request.
        /// </summary>
        public async void ReorderAsync()
        {
            try
            {
                List<Fittvp> edit = new List<Fittvp>();
                for (int i = 0; i < ScheduleList.Count; i++)
                {
                    if (ScheduleList[i].IsSchedule)
                    {
                        ScheduleList[i].Order = i;
                        edit.Add(new Fittvp()
                        {
                            FittvpId = ScheduleList[i].FittvpID,
                            Order = (byte)ScheduleList[i].Order,
                            DeviceType = ScheduleList[i].MeterID,
                            TargetSeconds = ScheduleList[i].TargetSeconds.ToString(),
                            Mets = ScheduleList[i].METs.ToString(),
                            Program = ScheduleList[i].Program
                        });
                    }

                }
                // EventTime is parsed back from the yyyy-MM-dd SelectedDate string. The group
                // comes from the same FieldID preference used to load the list.
                EditFittvp editFittvp = new EditFittvp()
                {
                    GroupId = Preferences.Get("FieldID", string.Empty),
                    EventTime = DateTime.Parse(SelectedDate),
                    Data = edit
                };
                using (UserDialogs.Instance.Loading(AppResources.LoadingInfo))
                {
                    var response = await _service.EditHCScheduleAysnc(editFittvp);
                    if (response.IsSuccessStatusCode)
                    {
                        UserDialogs.Instance.Toast(AppResources.SuccessSave);
                        // Only a successful save clears IsReorder. After a failure the new order
                        // stays on screen, marked as unsaved.
                        IsReorder = false;
                    }
                    else
                    {
                        UserDialogs.Instance.Toast(AppResources.FailSave);
                    }
                    // Runs after both outcomes and resets every planned row to the planned banner
                    // colour.
                    for (int i = 0; i < ScheduleList.Count; i++)
                    {
                        if (ScheduleList[i].IsSchedule)
                        {
                            ScheduleList[i].BannerColor = "#6495ED";
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("System Error:" + e);
                UserDialogs.Instance.Toast(AppResources.FailSave);
            }
        }
        #endregion
        /// <summary>
        /// Deletes one row on the server and then locally. Planned rows are deleted by FittvpID,
        /// and log rows by MemberID and LogSeq. On failure the row stays and a toast is shown. An
        /// exception is only logged.
        /// </summary>
        private async void DeleteScheduleAsync(ScheduleItem scheduleItem)
        {
            try
            {
                using (UserDialogs.Instance.Loading(AppResources.LoadingInfo))
                {
                    HttpResponseMessage response;
                    if (scheduleItem.IsSchedule)
                    {
                        response = await _service.DeleteHCScheduleAysnc(scheduleItem.FittvpID);
                    }
                    else
                    {
                        response = await _service.DeleteExerciseLogAysnc(scheduleItem.MemberID, scheduleItem.LogSeq);
                    }
                    if (response.IsSuccessStatusCode)
                    {
                        // CurrentMets is the sum of planned METs from the last load, so only a
                        // deleted planned row is subtracted from it.
                        if (scheduleItem.IsSchedule)
                        {
                            _MetsKit.CurrentMets -= scheduleItem.METs;
                        }
                        // IndexOf finds the same row object that the swipe command passed in, and
                        // that row is then removed by position.
                        var index = ScheduleList.IndexOf(scheduleItem);
                        ScheduleList.RemoveAt(index);
                        // NoSchedule turns true only once no rows of either kind remain.
                        if (ScheduleList.Count == 0)
                        {
                            NoSchedule = true;
                        }
                    }
                    else
                    {
                        UserDialogs.Instance.Toast(AppResources.FailDelete);
                    }
                }

            }
            catch (Exception e)
            {
                Console.WriteLine("System Error:" + e);
            }
        }
        /// <summary>
        /// Loads the member's groups and shows them as numbered choices such as "1. Name". The
        /// chosen label is parsed back: the text after the first space becomes the saved name, and
        /// the number before the first '.' minus one indexes GroupItems. For example, "2. Gym A"
        /// saves "Gym A" and GroupItems[1].GroupID. Navigating to HCSchedulePage afterwards lets
        /// the page load with the new group.
        /// </summary>
        public async void ShowFieldList()
        {
            try
            {
                using (UserDialogs.Instance.Loading(AppResources.LoadingInfo))
                {
                    var response = await _service.GetGroupAysnc(member.MemberID);
                    if (response.IsSuccessStatusCode)
                    {
                        var res = JsonConvert.DeserializeObject<List<GroupItem>>(await response.Content.ReadAsStringAsync());
                        ObservableCollection<GroupItem> GroupItems = new ObservableCollection<GroupItem>(res);
                        List<string> Actions = new List<string>();
                        for (int i = 0; i < GroupItems.Count; i++)
                        {
                            Actions.Add((i + 1) + ". " + GroupItems[i].GroupName);
                        }
                        var actionArr = Actions.ToArray();
                        // No destructive button is passed. Cancel or dismissal leaves both
                        // preferences unchanged.
                        var action = await _pageDialogService.DisplayActionSheetAsync(AppResources.SelectGroupInfo, null, AppResources.Cancel, actionArr);
                        if (action != null && !action.Equals(AppResources.Cancel))
                        {
                            Preferences.Set("Field", action.Substring(action.IndexOf(' ') + 1));
                            Preferences.Set("FieldID", GroupItems[int.Parse(action.Substring(0, action.IndexOf('.'))) - 1].GroupID);
                            await _navigationService.NavigateAsync("HCSchedulePage");
                        }
                    }
                    else
                    {
                        UserDialogs.Instance.Toast(AppResources.FailSearchGroup);
                    }
                }

            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }

        }
        #region Calendar
        /// <summary>
        /// Flips the calendar view state and keeps SwitchInfo paired with it, using the same
        /// pairing as CheckCalendar. The new state is stored under CSwitchStatus, so it survives
        /// until the next view model restores it.
        /// </summary>
        void CalendarSwitch()
        {
            if (SwitchStatus)
            {
                SwitchStatus = false;
                SwitchInfo = "\uF073";
            }
            else
            {
                SwitchStatus = true;
                SwitchInfo = "\uF273";
            }
            Preferences.Set("CSwitchStatus", SwitchStatus);
        }
        void CheckCalendar()
        {
            // When nothing has been saved yet, the calendar starts in the true state.
            SwitchStatus = Preferences.Get("CSwitchStatus", true);
            if (SwitchStatus)
            {
                SwitchInfo = "\uF273";
            }
            else
            {
                SwitchInfo = "\uF073";
            }
        }
        #endregion
        #region Date Part
        /// <summary>
        /// DateTime.Today is midnight, so any time on the current day compares as not earlier and
        /// sets NoPast true. Only dates before today set it false.
        /// </summary>
        void CheckDate(DateTime selectedDate)
        {
            var today = DateTime.Today;
            int result = DateTime.Compare(selectedDate, today);
            if (result < 0)
            {
                NoPast = false;
            }
            else
            {
                NoPast = true;
            }
        }
        #endregion

        /// <summary>
        /// Opens the add page with the catalogue, the highest Order among current rows and the
        /// shared METs kit. With no rows, or with log rows only, the value passed is -1, so the add
        /// page can place a new entry after every existing planned entry.
        /// </summary>
        void NaviToAddSchedule()
        {
            try
            {
                int lastestOrder = -1;
                if (ScheduleList.Count > 0)
                {
                    lastestOrder = ScheduleList.Max(x => x.Order);
                }
                var navigationParams = new NavigationParameters()
                {
                    { "MachineList", MachineList },
                    { "lastestOrder", lastestOrder },
                    { "MetsKit", _MetsKit }
                };
                _navigationService.NavigateAsync("HCScheduleAddPage", navigationParams);
            }
            catch (Exception e)
            {
                Console.WriteLine("This Way:" + e);
            }
        }
    }
}
