/*
 * View model for a page that lists locally stored machine models and either manages them or turns
 * a tapped one into a schedule item, depending on the page title. Initialize sets Title from
 * navigation parameters and starts a Bluetooth scan. Opening the add dialog and leaving the page
 * both stop that scan. Each dialog callback reloads the machine list and sets Available back to
 * true. A tap builds a one-step JSON program and a suggested METs value, stores the schedule item
 * through App.Database and navigates to DevicesSEPage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Acr.UserDialogs;
using Newtonsoft.Json;
using Plugin.BLE;
using Plugin.BLE.Abstractions.Contracts;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services.Dialogs;
using RentaVik.Consts;
using RentaVik.Models.Machine;
using RentaVik.Models.Member;
using RentaVik.Resources;
using Xamarin.Forms;
using RentaVik.Models.Schedule;

namespace RentaVik.ViewModels
{
    public class MachinesPageViewModel : ViewModelBase
    {
        INavigationService _navigationService;
        IDialogService _dialogService;
        Member member;

        /// <summary>
        /// Starts true; GetLocalMachines then sets it from the loaded list, so it is true only when
        /// no machine is stored.
        /// </summary>
        bool _noMachine = true;

        public bool NoMachine
        {
            get { return _noMachine; }
            set { SetProperty(ref _noMachine, value); }
        }


        List<MachineModel> _machineModels;
        /// <summary>
        /// Adapter taken once when the view model is built; Initialize starts scanning on it, and
        /// ShowMachineDialog and OnNavigatedFrom stop it.
        /// </summary>
        IAdapter adapter = CrossBluetoothLE.Current.Adapter;

        public List<MachineModel> MachineModels
        {
            get { return _machineModels; }
            set { SetProperty(ref _machineModels, value); }
        }

        public ICommand ShowMachineDialogCmd { get; }

        ICommand _expandOptions;
        /// <summary>
        /// Created on first access and reused; the edit dialog may change stored machines, so its
        /// close callback reloads the list.
        /// </summary>
        public ICommand ExpandOptions => _expandOptions ??= new Command<MachineModel>((MachineModel item) =>
        {
            Available = false;
            _dialogService.ShowDialog("OptionDialog", new DialogParameters()
            {
                { "optionType",OptionType.MachineEdit},
                { "machineModel",item}
            }, (result) =>
            {
                GetLocalMachines();
                Available = true;
            });
        });

        public DelegateCommand<MachineModel> ItemTappedCommand { get; }
        public DelegateCommand GoBackCommand { get; }

        public MachinesPageViewModel(INavigationService navigationService, IDialogService dialogService) : base(navigationService)
        {
            _navigationService = navigationService;
            _dialogService = dialogService;

            // The list is loaded before member is fetched; member must be set before a tap,
            // because ItemTappedCommand and GetSuggest both read it.
            GetLocalMachines();
            member = App.Database.GetMemberAsync();

            ShowMachineDialogCmd = new Command(ShowMachineDialog);

            ItemTappedCommand = new DelegateCommand<MachineModel>(async (MachineModel machineModel) =>
             {
                 // With the management title a tap only returns, leaving Available unchanged;
                 // Initialize decides which title is active.
                 if (Title.Equals(AppResources.MachineManagement))
                 {
                     return;
                 }

                 Available = false;

                 //ItemTapped
                 if (machineModel != null)
                 {
                     string value1T, value2T, value1, value2, iconUrl, program;

                     // A low byte of 0xD2 selects the treadmill branch, the same test GetSuggest
                     // uses; for example DeviceID 0x12D2 gives 0xD2 and is a treadmill, while
                     // 0x12D3 takes the other branch.
                     if ((machineModel.DeviceID & 0xFF) == 0xD2)
                     {
                         value1T = AppResources.Speed;
                         value2T = AppResources.Incline;
                         // ToString on an empty nullable gives an empty string, so a missing
                         // default shows as blank text while the program stores zero.
                         value1 = machineModel.DefaultSpeed.ToString();
                         value2 = machineModel.DefaultIncline.ToString();
                         iconUrl = "treadmill_icon.png";

                         //program
                         program = JsonConvert.SerializeObject(new List<TreadmillProgram>
                         {
                             new TreadmillProgram
                             {
                                 // A missing default speed, incline or load is stored as zero
                                 // in the program.
                                 Speed=machineModel.DefaultSpeed.GetValueOrDefault(),
                                 Stamp=true,
                                 Incline=machineModel.DefaultIncline.GetValueOrDefault() ,
                                 InclineStamp=true,
                                 Seconds=0
                             }
                         });
                     }
                     else
                     {
                         value1T = AppResources.Load;
                         // Non-treadmill machines show only a load value, so the second label and
                         // value are padded with four spaces.
                         value2T = "    ";
                         value1 = machineModel.DefaultLoad.ToString();
                         value2 = "    ";
                         // Stays empty for any MachineType the switch below does not match.
                         iconUrl = ""; //utility

                         switch (machineModel.MachineType)
                         {
                             case "CrossTrainer":
                                 iconUrl = "crosstrainer_icon.png";
                                 break;
                             case "Rower":
                                 iconUrl = "rower_icon.png";
                                 break;
                             case "IndoorBike":
                                 iconUrl = "indoorbike_icon.png";
                                 break;
                         }

                         //program
                         program = JsonConvert.SerializeObject(new List<UtilityProgram>
                         {
                             new UtilityProgram
                             {
                                 // As with the treadmill branch, a missing default load is stored
                                 // as zero.
                                 Loads=machineModel.DefaultLoad.GetValueOrDefault(),
                                 Stamp=true,
                                 Seconds=0
                             }
                         });
                     }

                     // Builds an ID in 8-4-4-4-12 groups of uppercase letters and digits joined by
                     // hyphens.
                     string FittvpID = RandomString(8) + "-" + RandomString(4) + "-" + RandomString(4) + "-" + RandomString(4) + "-" + RandomString(12);
                     // TargetSeconds of 300 matches the 300-second factor in GetSuggest, and Order
                     // comes from the database's latest schedule order.
                     var scheduleItem = new ScheduleItem()
                     {
                         FittvpID = FittvpID,
                         Field = AppResources.PersonalField,
                         Machine = machineModel.MachineName,
                         IconUrl = iconUrl,
                         TargetSeconds = 300,
                         Value1T = value1T,
                         Value2T = value2T,
                         Value1 = value1,
                         Value2 = value2,
                         OnSchedule = true,
                         BannerColor = "#6495ED",
                         MemberID = member.MemberID,
                         LogTime = DateTime.Now.ToString("yyyy-MM-dd"),
                         Order = App.Database.GetLastestScOrderAsync(),
                         MachineGuid = machineModel.MachineGuid,
                         METs = Math.Round(GetSuggest(machineModel), 1),
                         Program = program
                     };

                     // The item is stored before navigating, so it is already in the database when
                     // DevicesSEPage opens.
                     await App.Database.InsertScheduleItemAsync(scheduleItem);

                     await _navigationService.NavigateAsync("DevicesSEPage");
                 }
                 // Also reached when machineModel is null, so the page becomes available again
                 // without inserting anything.
                 Available = true;
             });
            // Back goes to DevicesSEPage in selection mode and to MainPage otherwise; the
            // navigation task is not awaited.
            GoBackCommand = new DelegateCommand(() =>
            {
                if (Title.Equals(AppResources.SelectMachinePage))
                {
                    _navigationService.NavigateAsync("DevicesSEPage");
                }
                else
                {
                    _navigationService.NavigateAsync("MainPage");
                }
            });
        }

        public override void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);

            // The assignment inside the test sets Title from the parameter; a missing or empty
            // value falls back to the selection title, so taps create schedule items by default.
            if (string.IsNullOrEmpty(Title = parameters.GetValue<string>("Title")))
            {
                Title = AppResources.SelectMachinePage;
            }

            // Scanning is limited to devices advertising this one service UUID; the call is not
            // awaited.
            adapter.StartScanningForDevicesAsync(new Guid[] { Guid.Parse("00001826-0000-1000-8000-00805F9B34FB") });
        }

        /// <summary>
        /// Picks a band for the default value from four comma-separated thresholds: above t3 gives
        /// 0, (t2,t3] gives 0.85, (t1,t2] 0.59, (t0,t1] 0.39, and t0 or less gives 0. The result is
        /// MoC × factor / 3.5 / 60 × 300. For example MoC 35 with factor 0.59 gives 35 × 0.59 / 3.5
        /// = 5.9, then 5.9 / 60 × 300 = 29.5. A null default compares false everywhere and ends in
        /// the final 0.
        /// </summary>
        private double GetSuggest(MachineModel machineModel)
        {
            try
            {
                double MoC = member.MoC;

                string[] speed_value = new string[4];
                string[] incline_value = new string[4];
                string[] load_value = new string[4];

                //Treadmill
                if ((machineModel.DeviceID & 0xFF) == 0xD2)
                {
                    // Treadmill bands are taken from the Speed thresholds only.
                    speed_value = machineModel.Speed.Split(',');
                    incline_value = machineModel.Incline.Split(',');
                    if (machineModel.DefaultSpeed > short.Parse(speed_value[3]))
                        return 0;
                    else if (machineModel.DefaultSpeed > short.Parse(speed_value[2]) && machineModel.DefaultSpeed <= short.Parse(speed_value[3]))
                        return MoC * 0.85 / 3.5 / 60 * 300;
                    else if (machineModel.DefaultSpeed > short.Parse(speed_value[1]) && machineModel.DefaultSpeed <= short.Parse(speed_value[2]))
                        return MoC * 0.59 / 3.5 / 60 * 300;
                    else if (machineModel.DefaultSpeed > short.Parse(speed_value[0]) && machineModel.DefaultSpeed <= short.Parse(speed_value[1]))
                        return MoC * 0.39 / 3.5 / 60 * 300;
                    else
                        return 0;
                }

                //Utility
                load_value = machineModel.Load.Split(',');

                // Non-treadmill machines use the same bands and factors over the Load thresholds.
                if (machineModel.DefaultLoad > short.Parse(load_value[3]))
                    return 0;
                else if (machineModel.DefaultLoad > short.Parse(load_value[2]) && machineModel.DefaultLoad <= short.Parse(load_value[3]))
                    return MoC * 0.85 / 3.5 / 60 * 300;
                else if (machineModel.DefaultLoad > short.Parse(load_value[1]) && machineModel.DefaultLoad <= short.Parse(load_value[2]))
                    return MoC * 0.59 / 3.5 / 60 * 300;
                else if (machineModel.DefaultLoad > short.Parse(load_value[0]) && machineModel.DefaultLoad <= short.Parse(load_value[1]))
                    return MoC * 0.39 / 3.5 / 60 * 300;
                else
                    return 0;
            }
            catch (Exception x)
            {
                // A null threshold string, fewer than four values or a value short.Parse rejects
                // ends here, and the suggestion becomes 0.
                Console.WriteLine("This way:" + x.ToString());
                return 0;
            }
        }

        private async void ShowMachineDialog()
        {
            // With Bluetooth off only a toast is shown; Available and the running scan are left as
            // they are.
            if (!CrossBluetoothLE.Current.IsOn)
            {
                UserDialogs.Instance.Toast(AppResources.NoBluetoothInfo, null);
                return;
            }

            Available = false;

            // The scan is stopped before DeviceListDialog opens and is not restarted in the close
            // callback.
            await adapter.StopScanningForDevicesAsync();

            _dialogService.ShowDialog("DeviceListDialog", new DialogParameters()
            {
                { "deviceType", DeviceType.MachineAdd }
            }, (result) =>
            {
                GetLocalMachines();
                Available = true;
            });
        }

        /// <summary>
        /// Replaces the whole list with a fresh one from the database, so SetProperty raises a
        /// change and bound views refresh.
        /// </summary>
        private void GetLocalMachines()
        {
            var models = App.Database.GetMachineModelsAsync();

            MachineModels = models;

            if (MachineModels.Count == 0)
                NoMachine = true;
            else
                NoMachine = false;
        }

        public static string RandomString(int length)
        {

            // Each call makes its own Random and draws every character independently from the
            // 36-character alphabet; length 4 yields four such characters.
            Random random = new Random();
            return new string(Enumerable.ToArray(Enumerable.Select(Enumerable.Repeat("ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789", length), s => s[random.Next(s.Length)])));

        }
        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            base.OnNavigatedFrom(parameters);
            // Stops the scan when leaving the page; the returned task is not awaited.
            adapter.StopScanningForDevicesAsync();
        }
    }
}
