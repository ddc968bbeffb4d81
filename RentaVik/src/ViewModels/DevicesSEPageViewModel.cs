/*
 * Each time the page is shown, it loads the member's schedule items for SelectedDate from the
 * local database, and loads them again after each delete. The list, the empty-state flag, the METs
 * box and the play state are all derived from these items. Edit passes the item, its registered
 * machine and the "Personal" type to ScheduleDetailPage. Play passes the items not yet done and
 * all registered machine models to ExercisePage. The heart-rate dialog refreshes only the footer.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Plugin.BLE;
using Plugin.BLE.Abstractions.Contracts;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services.Dialogs;
using RentaVik.Consts;
using RentaVik.Models.Machine;
using RentaVik.Models.Member;
using RentaVik.Models.Schedule;
using Xamarin.Forms;

namespace RentaVik.ViewModels
{
    /// <summary>
    /// The smart exercise ("ExerciseType" SmartExercise): the member's schedule of the day, kept in
    /// the database. "+" adds a machine (MachinesPage in selection mode), a card's swipe edits it
    /// (ScheduleDetailPage, "Personal") or deletes it; play runs the items not yet done one after
    /// another on ExercisePage.
    /// </summary>
    public class DevicesSEPageViewModel : DevicesViewModelBase
    {
        private readonly IDialogService _dialogService;
        private readonly IAdapter adapter = CrossBluetoothLE.Current.Adapter;
        private Member member;

        public DelegateCommand GoBackCommand { get; }
        public DelegateCommand DeleteAllScheduleCmd { get; }
        public DelegateCommand<ScheduleItem> EditScheduleCmd { get; }
        public DelegateCommand<ScheduleItem> DeleteScheduleCmd { get; }
        public DelegateCommand ShowHRDDialogCommand { get; }
        public DelegateCommand GoHrRestCmd { get; }
        public DelegateCommand GoExerciseCmd { get; }

        private ObservableCollection<ScheduleItem> _schedules; public ObservableCollection<ScheduleItem> Schedules { get => _schedules; set => SetProperty(ref _schedules, value); }
        private bool _noSchedule = true; public bool NoSchedule { get => _noSchedule; set => SetProperty(ref _noSchedule, value); }
        /// <summary>
        /// Fixed when the view model is created, as today's date in yyyy-MM-dd form. It is compared
        /// with each item's LogTime by plain string equality, so both must use this format.
        /// </summary>
        private string _selectedDate = DateTime.Now.ToString("yyyy-MM-dd"); public string SelectedDate { get => _selectedDate; set => SetProperty(ref _selectedDate, value); }
        private MetsKit _metsKit; public MetsKit _MetsKit { get => _metsKit; set => SetProperty(ref _metsKit, value); }
        private int _hrRest; public int HrRest { get => _hrRest; set => SetProperty(ref _hrRest, value); }
        private Color _playColor = Color.Gray; public Color PlayColor { get => _playColor; set => SetProperty(ref _playColor, value); }
        /// <summary>
        /// True once at least one loaded item is still OnSchedule; it also sets PlayColor.
        /// </summary>
        private bool _isReady; public bool IsReady { get => _isReady; set => SetProperty(ref _isReady, value); }

        public DevicesSEPageViewModel(INavigationService navigationService, IDialogService dialogService) : base(navigationService)
        {
            _dialogService = dialogService;
            GoBackCommand = new DelegateCommand(() => NaviToPage("MainPage"));
            DeleteAllScheduleCmd = new DelegateCommand(async () =>
            {
                // The list is reloaded afterwards, so the cards and the METs box match the
                // database.
                await App.Database.DeleteScheduleItemsAsync();
                LoadSchedules();
            });
            EditScheduleCmd = new DelegateCommand<ScheduleItem>(item =>
            {
                // The item's machine is found by Guid among the registered models. It is null if
                // none matches, and is passed on as it is.
                var machine = App.Database.GetMachineModelsAsync().FirstOrDefault(x => x.MachineGuid == item.MachineGuid);
                NaviToPageWithParam("ScheduleDetailPage", new NavigationParameters
                {
                    { "ScheduleItem", item },
                    { "SelectedMachine", machine },
                    { "ScheduleType", "Personal" }
                });
            });
            DeleteScheduleCmd = new DelegateCommand<ScheduleItem>(async item =>
            {
                // The item is deleted first and the whole day is then reloaded, rather than
                // removing one card, so the totals are recomputed.
                await App.Database.DeleteScheduleItemAsync(item);
                LoadSchedules();
            });
            ShowHRDDialogCommand = new DelegateCommand(() =>
            {
                Available = false;
                // Only heart-rate devices are offered. Closing the dialog refreshes the footer but
                // not the schedule.
                _dialogService.ShowDialog("DeviceListDialog", new DialogParameters { { "deviceType", DeviceType.HeartRate } }, async result =>
                {
                    await NotifyHRD();
                    Available = true;
                });
            });
            GoHrRestCmd = new DelegateCommand(() => NaviToPage("HrRestMeasurePage"));
            // All registered machine models are passed, not only those named by the items that
            // will run.
            GoExerciseCmd = new DelegateCommand(() =>
            {
                // Only the items not yet done today are run, in their order.
                NaviToPageWithParam("ExercisePage", new NavigationParameters
                {
                    { "ExerciseType", "SmartExercise" },
                    { "Schedules", Schedules.Where(x => x.OnSchedule).ToList() },
                    { "MachineModels", App.Database.GetMachineModelsAsync() }
                });
            });
        }

        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            LoadSchedules();
            await NotifyHRD();
        }

        /// <summary>
        /// Today's items of the member; the METs box shows the weekly target, the day's total and
        /// what is left to do.
        /// </summary>
        private void LoadSchedules()
        {
            // The member is read again on every load, so HrRest and WeekMets follow any change
            // made on other pages.
            member = App.Database.GetMemberAsync();
            HrRest = member.HrRest;
            var items = App.Database.GetScheduleItemsAsync(member.MemberID).Where(x => x.LogTime == SelectedDate).ToList();
            Schedules = new ObservableCollection<ScheduleItem>(items);
            NoSchedule = items.Count == 0;
            // Example: items of 3.2, 2.5 and 4.1 METs, with the 2.5 one done, give TotalMets 9.8
            // and CurrentMets 7.3, each rounded to one decimal.
            _MetsKit = new MetsKit
            {
                WeekMets = member.WeekMets,
                TotalMets = Math.Round(items.Sum(x => x.METs), 1),
                CurrentMets = Math.Round(items.Where(x => x.OnSchedule).Sum(x => x.METs), 1)
            };
            IsReady = items.Any(x => x.OnSchedule);
            PlayColor = IsReady ? Color.FromHex("#3E53A1") : Color.Gray;
        }
    }
}
