/*
 * Backs an attendance page that shows one group's attendance records for a chosen month, week or
 * day, fetched from the app service. Initialize takes the group list and current group from
 * navigation parameters and loads the current month. The commands then move the date range or
 * switch group and reload. The range sits in StartTime and EndTime, and TimeType records which
 * period length they cover. Each load goes through GetAttendance, which refreshes the token first
 * and then replaces Attendances and NoAttendances with the server result.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using Acr.UserDialogs;
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using RentaVik.Helpers;
using RentaVik.Models.Member;
using RentaVik.Models.Schedule;
using RentaVik.Resources;
using RentaVik.Services;

namespace RentaVik.ViewModels
{
    public class AttendancePageViewModel : ViewModelBase
    {
        //变量/属性
        IAppService _service;
        readonly IPageDialogService _pageDialogService;
        private bool _noAttendances;

        /// <summary>
        /// The default range is the whole current month, from day 1 to the month's last day; in a
        /// 30-day month EndTime falls on day 30.
        /// </summary>
        DateTime _startTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
        DateTime _endTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.DaysInMonth(DateTime.Now.Year, DateTime.Now.Month));
        private ObservableCollection<GroupItem> _groups;
        private GroupItem _selectedGroup;
        private ObservableCollection<Attendance> _attendances;
        /// <summary>
        /// 0 means month, 1 week and 2 day, as set by SearchQuickCmd; the LastTime and NextTime
        /// steps use it to decide how far to move.
        /// </summary>
        private int _timeType;
        /// <summary>
        /// Button captions for the previous and next steps, rewritten whenever the period type
        /// changes.
        /// </summary>
        private string _lastTime = "上一月";
        private string _nextTime = "下一月";

        public bool NoAttendances
        {
            get => _noAttendances;
            set => SetProperty(ref _noAttendances, value);
        }

        public ObservableCollection<GroupItem> Groups
        {
            get => _groups;
            set => SetProperty(ref _groups, value);
        }

        public GroupItem SelectedGroup
        {
            get => _selectedGroup;
            set => SetProperty(ref _selectedGroup, value);
        }

        public ObservableCollection<Attendance> Attendances
        {
            get => _attendances;
            set => SetProperty(ref _attendances, value);
        }

        public DateTime StartTime
        {
            get => _startTime;
            set
            {
                // Setting a start later than the current end pulls the end forward to the start,
                // so the range never inverts.
                if (SetProperty(ref _startTime, value))
                {
                    if (_endTime < _startTime)
                        EndTime = _startTime;
                }
            }
        }

        public DateTime EndTime
        {
            get => _endTime;
            set
            {
                // An end earlier than the start is clamped to the start by re-entering this
                // setter. On that second pass the two values are equal, so the recursion stops.
                if (SetProperty(ref _endTime, value))
                {
                    if (_endTime < _startTime)
                        EndTime = _startTime;
                }
            }
        }

        public int TimeType
        {
            get => _timeType;
            set => SetProperty(ref _timeType, value);
        }

        public string LastTime
        {
            get => _lastTime;
            set => SetProperty(ref _lastTime, value);
        }

        public string NextTime
        {
            get => _nextTime;
            set => SetProperty(ref _nextTime, value);
        }

        //委托
        public DelegateCommand SearchCmd { get; }
        public DelegateCommand<string> SearchQuickCmd { get; }
        public DelegateCommand SelectGroupsCmd { get; }

        public AttendancePageViewModel(INavigationService navigationService, IAppService service, IPageDialogService pageDialogService) : base(navigationService)
        {
            _service = service;
            _pageDialogService = pageDialogService;

            // Reloads the current range for the selected group without changing it.
            SearchCmd = new DelegateCommand(() =>
            {
                GetAttendance(SelectedGroup.GroupID,StartTime,EndTime);
            });
            // Takes "ThisMonth", "ThisWeek" or "ThisDay" to jump to the period around today, or
            // "LastTime"/"NextTime" to step by the current TimeType. Any other string changes
            // nothing but still reloads. StartTime is always set before EndTime because the end is
            // computed from the new start.
            SearchQuickCmd = new DelegateCommand<string>(x =>
            {
                switch (x)
                {
                    case "ThisMonth":
                    {
                        TimeType = 0;
                        LastTime = "上一月";
                        NextTime = "下一月";
                        StartTime = StartOfMonth(DateTime.Today);
                        // The end is the day before the next month's first day, so the month's
                        // length comes from the calendar rather than a fixed count.
                        EndTime = StartTime.AddMonths(1).AddDays(-1);
                        break;
                    }
                    case "ThisWeek":
                    {
                        TimeType = 1;
                        LastTime = "上一周";
                        NextTime = "下一周";
                        StartTime = StartOfWeek(DateTime.Today);
                        EndTime = StartTime.AddDays(6);
                        break;
                    }
                    case "ThisDay":
                    {
                        TimeType = 2;
                        LastTime = "上一日";
                        NextTime = "下一日";
                        // Unlike the month and week cases, the day range uses DateTime.Now, so
                        // both ends keep the current time of day.
                        StartTime = DateTime.Now;
                        EndTime = DateTime.Now;
                        break;
                    }
                    case "LastTime":
                    {
                        switch (TimeType)
                        {
                            case 0:
                            {
                                // Steps back one month from the current start and snaps to that
                                // month's day 1. Snapping means a range that no longer begins on
                                // day 1 still lands on a whole month.
                                StartTime = StartOfMonth(StartTime.AddMonths(-1));
                                EndTime = StartTime.AddMonths(1).AddDays(-1);
                                break;
                            }
                            case 1:
                            {
                                // Moves back seven days and re-aligns to Sunday, giving the
                                // previous Sunday-to-Saturday week.
                                StartTime = StartOfWeek(StartTime.AddDays(-7));
                                EndTime = StartTime.AddDays(6);
                                break;
                            }
                            case 2:
                            {
                                // Day mode keeps a single-day range by setting the end equal to
                                // the shifted start.
                                StartTime = StartTime.AddDays(-1);
                                EndTime = StartTime;
                                break;
                            }
                        }
                        break;
                    }
                    case "NextTime":
                    {
                        switch (TimeType)
                        {
                            case 0:
                            {
                                StartTime = StartOfMonth(StartTime.AddMonths(1));
                                EndTime = StartTime.AddMonths(1).AddDays(-1);
                                break;
                            }
                            case 1:
                            {
                                StartTime = StartOfWeek(StartTime.AddDays(7));
                                EndTime = StartTime.AddDays(6);
                                break;
                            }
                            case 2:
                            {
                                StartTime = StartTime.AddDays(1);
                                EndTime = StartTime;
                                break;
                            }
                        }
                        break;
                    }
                }

                GetAttendance(SelectedGroup.GroupID, StartTime, EndTime);
            });
            // Offers the groups in an action sheet and, after a pick, switches SelectedGroup and
            // reloads the same date range.
            SelectGroupsCmd = new DelegateCommand(async () =>
            {
                if (Groups == null||Groups.Count == 0) return;
                var groups=new List<string>();
                for (var i = 0; i < Groups.Count; i++)
                {
                    // Each button is labelled "ID.Name" so the chosen group can be found again
                    // from the returned label text.
                    groups.Add(Groups[i].GroupID+"."+ Groups[i].GroupName);
                }

                var buttons = groups.ToArray();
                var cancel = AppResources.Cancel;

                var result = await _pageDialogService.DisplayActionSheetAsync(AppResources.SelectGroupInfo,
                    null, cancel, buttons);

                if (result != null)
                {
                    if (!result.Equals(cancel))
                    {
                        // The ID is the text before the first '.' and is matched against each
                        // group's GroupID as a string.
                        var selectedGroupId = result.Split('.')[0];
                        SelectedGroup = Groups.FirstOrDefault(g => g.GroupID.ToString() == selectedGroupId);
                        GetAttendance(SelectedGroup.GroupID, StartTime, EndTime);
                    }
                }
            });
        }

        //Bindable-Functional
        public override void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);

            // Both navigation parameters are read here, and the first load runs with the default
            // current-month range.
            Groups = parameters.GetValue<ObservableCollection<GroupItem>>("Groups");
            SelectedGroup = parameters.GetValue<GroupItem>("SelectedGroup");
            GetAttendance(SelectedGroup.GroupID, StartTime, EndTime);
        }

        /// <summary>
        /// 获取一段日期的考勤信息
        /// </summary>
        /// <param name="groupId">群组ID</param>
        /// <param name="startDate">起始日期</param>
        /// <param name="endDate">截止日期</param>
        public async void GetAttendance(string groupId, DateTime startDate, DateTime endDate)
        {
            try
            {
                // The loading indicator is disposed when the using block exits, including through
                // the early returns below.
                using (UserDialogs.Instance.Loading(AppResources.LoadingInfo, null, null, true, null))
                {
                    // Only a refresh result of 2 lets the request go ahead. Any other value shows
                    // a failure toast and leaves the current list untouched.
                    var result = await CommonHelper.RefreshTokenAsync(_service);
                    if (result != 2)
                    {
                        UserDialogs.Instance.Toast(AppResources.FailLoading);
                        return;
                    }

                    HttpResponseMessage response =
                        await _service.GetAttendanceAysnc(groupId, startDate, endDate);
                    if (response.IsSuccessStatusCode)
                    {
                        var content = await response.Content.ReadAsStringAsync();
                        // Attendances is replaced with a new collection rather than changed in
                        // place, and NoAttendances is set to match the record count.
                        List<Attendance> models = JsonConvert.DeserializeObject<List<Attendance>>(content);
                        // Empty content clears the list and marks the page as having no
                        // attendances.
                        if (string.IsNullOrEmpty(content))
                        {
                            Attendances = new ObservableCollection<Attendance>();
                            NoAttendances = true;
                            return;
                        }
                        Attendances = new ObservableCollection<Attendance>(models);
                        if (models.Count == 0)
                        {
                            NoAttendances = true;
                        }
                        else
                        {
                            NoAttendances = false;
                        }
                        return;
                    }
                    else
                    {
                        UserDialogs.Instance.Toast(AppResources.FailLoading);
                    }
                }
            }
            catch (Exception e)
            {
                // Because the method is async void, callers cannot observe failures. Exceptions
                // are caught here and only written to the console.
                Console.WriteLine(e);
            }
        }

        public DateTime StartOfWeek(DateTime dt)
        {
            // Counts the days back to the preceding Sunday. A Wednesday (value 3) gives (3 - 0 +
            // 7) % 7 = 3, and a Sunday gives 0, so weeks start on Sunday.
            int diff = ((int)dt.DayOfWeek - (int)DayOfWeek.Sunday + 7) % 7;
            // Taking .Date drops the time of day so the week starts at midnight.
            return dt.AddDays(-1 * diff).Date;
        }

        public DateTime StartOfMonth(DateTime dt)
        {
            // Keeps the year and month and resets the day to 1; the time of day becomes midnight.
            return new DateTime(dt.Year, dt.Month, 1);
        }
    }
}
