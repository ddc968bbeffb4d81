/*
 * A view model that offers one five-minute exercise entry for each machine passed in on
 * navigation, and lets the user pick entries while a running METs total is kept in the received
 * MetsKit. It then sends the picked entries to the app service as one batch for the selected date.
 * Initialize must run before any command is used, because it supplies MachineList, LastestOrder
 * and MetsKit and then builds ScheduleList, calling GetSuggest once per machine. Saving numbers
 * the picked entries on from LastestOrder and takes that numbering back if the request fails.
 */
using Acr.UserDialogs;
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Common;
using Prism.Events;
using Prism.Mvvm;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Timers;
using System.Windows.Input;
using Telerik.XamarinForms.DataControls.ListView.Commands;
using RentaVik.Models.Fittvp;
using RentaVik.Models.Member;
using RentaVik.Models.Schedule;
using RentaVik.Resources;
using RentaVik.Services;
using RentaVik.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Switch = Xamarin.Forms.Switch;

namespace RentaVik.ViewModels
{
    /// <summary>
    /// The page state is the machines received on navigation, the candidate entries built from them
    /// and the order counter. Only entries whose OnSchedule flag is set are saved.
    /// </summary>
    public class HCScheduleAddPageViewModel : ViewModelBase
    {
        private INavigationService _navigationService;
        private IAppService _service;

        /// <summary>
        /// Loaded once in the constructor. Its MoC serves as the weight in GetSuggest, and its
        /// MemberID is stamped on every built entry.
        /// </summary>
        private Models.Member.Member member;

        /// <summary>
        /// Kept as a yyyy-MM-dd string. It is used as each entry's LogTime and parsed back into
        /// EventTime when saving.
        /// </summary>
        private string _selectedDate;
        public string SelectedDate
        {
            get { return _selectedDate; }
            set { SetProperty(ref _selectedDate, value); }
        }
        /// <summary>
        /// The highest order number already used. SaveSchedule raises it by one for each saved
        /// entry and lowers it again on a failed response.
        /// </summary>
        private int _lastestOrder;
        public int LastestOrder
        {
            get { return _lastestOrder; }
            set { SetProperty(ref _lastestOrder, value); }
        }
        /// <summary>
        /// Request body whose properties serialize under the JSON keys groupID and memberID.
        /// </summary>
        public class SuggestListBody
        {
            [JsonProperty(PropertyName = "groupID")]
            public string GroupID { get; set; }

            [JsonProperty(PropertyName = "memberID")]
            public string MemberID { get; set; }
        }

        /// <summary>
        /// The MetsKit instance taken from the navigation parameters. AddSchedule raises or lowers
        /// its CurrentMets as entries are toggled.
        /// </summary>
        private MetsKit _metsKit;
        public MetsKit _MetsKit
        {
            get { return _metsKit; }
            set { SetProperty(ref _metsKit, value); }
        }

        /// <summary>
        /// Replaced as a whole by GetScheduleList rather than filled in place.
        /// </summary>
        private ObservableCollection<ScheduleItem> _scheduleList;
        public ObservableCollection<ScheduleItem> ScheduleList
        {
            get { return _scheduleList; }
            set
            {
                SetProperty(ref _scheduleList, value);
            }
        }
        /// <summary>
        /// A plain field, so assigning it raises no change notification. It is set in Initialize
        /// and read by index in the builders.
        /// </summary>
        public ObservableCollection<Models.Machine.MachineModel> MachineList;

        public ICommand SaveScheduleCommand { get; }
        
        /// <summary>
        /// Created on first access and reused afterwards.
        /// </summary>
        ICommand addSchedule;
        public ICommand AddSchedule
        {
            get
            {
                if(addSchedule == null)
                {
                    // Flips the entry in or out of the selection and moves CurrentMets by the
                    // entry's METs the same way. Selecting an entry worth 4.2 adds 4.2, and
                    // deselecting it takes the same 4.2 back off.
                    addSchedule = new Command<ScheduleItem>((item) =>
                    {
                        if (item.OnSchedule)
                        {
                            item.OnSchedule = false;
                            item.StatusText = "";
                            _MetsKit.CurrentMets -= item.METs;
                        }
                        else
                        {
                            item.OnSchedule = true;
                            item.StatusText = "";
                            _MetsKit.CurrentMets += item.METs;
                        }
                    });
                }
                return addSchedule;
            }
            
        }
        public DelegateCommand GoBackCommand { get; }

        public HCScheduleAddPageViewModel(INavigationService navigationService, IAppService service) : base(navigationService)
        {
            _navigationService = navigationService;
            _service = service;
            member = App.Database.GetMemberAsync();

            // Reads the stored date, defaulting to today, and reformats it to yyyy-MM-dd. A stored
            // string that DateTime.Parse cannot read throws here, outside any try.
            SelectedDate = DateTime.Parse(Preferences.Get(nameof(SelectedDate), DateTime.Now.ToString("yyyy-MM-dd"))).ToString("yyyy-MM-dd");

            SaveScheduleCommand = new Command(SaveSchedule);

            GoBackCommand = new DelegateCommand(() => NaviToPage("HCSchedulePage"));
        }
        public override void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);

            // The next three values must be in place before GetScheduleList runs, since it and
            // GetSuggest index MachineList.
            MachineList = parameters.GetValue<ObservableCollection<Models.Machine.MachineModel>>("MachineList");
            LastestOrder = parameters.GetValue<int>("lastestOrder");
            _MetsKit = parameters.GetValue<MetsKit>("MetsKit");
            GetScheduleList();
        }
        /// <summary>
        /// Picks one of four tiers by where the machine's default speed (for 0xD2 devices) or
        /// default load (for others) falls among four ascending thresholds, then returns weight ×
        /// factor / 3.5 / 60 × 300. For weight 70 and factor 0.59: 70 × 0.59 = 41.3, divided by 3.5
        /// gives 11.8, divided by 60 gives about 0.1967, times 300 gives 59.0.
        /// </summary>
        private double GetSuggest(int machineIndex)
        {
            try
            {
               
                double weight = member.MoC;
                
                string[] inclines = new string[4];
                string[] speeds = new string[4];
                string[] loads = new string[4];

                // Only the low byte of DeviceID decides the branch.
                if ((MachineList[machineIndex].DeviceID & 0xFF) == 0xD2)
                {
                    if (MachineList[machineIndex].Incline != null && MachineList[machineIndex].Speed != null)
                    {

                        // Thresholds come from comma-separated strings. If there are fewer than
                        // four parts, speeds[3] throws, the catch block runs and the result is 0.
                        // Inclines are filled in but never read by the tiering.
                        speeds = MachineList[machineIndex].Speed.Split(new char[] { ',' });
                        inclines = MachineList[machineIndex].Incline.Split(new char[] { ',' });
                    }
                    else
                    {
                        // With no stored lists, the thresholds are MinSpeed+1 through MinSpeed+4,
                        // so a MinSpeed of 2 gives 3, 4, 5 and 6.
                        for (int i = 0; i < 4; i++)
                        {
                            speeds.SetValue(((short?)(MachineList[machineIndex].MinSpeed + i + 1)).ToString(), i);
                            inclines.SetValue(((byte?)(MachineList[machineIndex].MinIncline + i + 1)).ToString(), i);
                        }
                    }


                    // Tiers run from the top: at or above the fourth threshold gives 0, [third,
                    // fourth) uses factor 0.85, [second, third) uses 0.59, [first, second) uses
                    // 0.39, and below the first gives 0. With thresholds 3, 4, 5, 6 and
                    // DefaultSpeed 4, factor 0.59 is chosen.
                    if (MachineList[machineIndex].DefaultSpeed >= short.Parse(speeds[3]))
                    {
                        return 0;
                    }
                    else if (MachineList[machineIndex].DefaultSpeed >= short.Parse(speeds[2]) && MachineList[machineIndex].DefaultSpeed < short.Parse(speeds[3]))
                    {
                        return weight * 0.85 / 3.5 / 60 * 300;
                        
                    }
                    else if (MachineList[machineIndex].DefaultSpeed >= short.Parse(speeds[1]) && MachineList[machineIndex].DefaultSpeed < short.Parse(speeds[2]))
                    {
                        return weight * 0.59 / 3.5 / 60 * 300; 
                    }
                    else if (MachineList[machineIndex].DefaultSpeed >= short.Parse(speeds[0]) && MachineList[machineIndex].DefaultSpeed < short.Parse(speeds[1]))
                    {

                        return weight * 0.39 / 3.5 / 60 * 300;
                        

                    }
                    else
                    {

                        return 0;
                        

                    }

                }
                else
                {
                    if (MachineList[machineIndex].Load != null)
                    {
                        loads = MachineList[machineIndex].Load.Split(new char[] { ',' });
                    }
                    else
                    {
                        for (int i = 0; i < 4; i++)
                        {
                            // Fallback load thresholds are the fixed strings "1" to "4".
                            loads.SetValue((byte)(i + 1) + "", i);
                        }
                    }
                    // Same tiering as the speed branch, applied to DefaultLoad.
                    if (MachineList[machineIndex].DefaultLoad >= short.Parse(loads[3]))
                    {
                        return 0;
                    }
                    else if (MachineList[machineIndex].DefaultLoad >= short.Parse(loads[2]) && MachineList[machineIndex].DefaultLoad < short.Parse(loads[3]))
                    {
                        
                        return weight * 0.85 / 3.5 / 60 * 300;
                        
                    }
                    else if (MachineList[machineIndex].DefaultLoad >= short.Parse(loads[1]) && MachineList[machineIndex].DefaultLoad < short.Parse(loads[2]))
                    {

                        return weight * 0.59 / 3.5 / 60 * 300;
                        
                    }
                    else if (MachineList[machineIndex].DefaultLoad >= short.Parse(loads[0]) && MachineList[machineIndex].DefaultLoad < short.Parse(loads[1]))
                    {

                        return weight * 0.39 / 3.5 / 60 * 300;
                        
                    }
                    else
                    {

                        return 0;
                        
                    }
                }
               
            }
            catch (Exception ex)
            {
                // Any parse or index failure is logged, and the method then falls through to
                // return 0.
                Console.WriteLine("This way:" + ex.ToString());
            }
            return 0;
        } 
        /// <summary>
        /// Builds one unselected ScheduleItem per machine, in MachineList order, each set to 300
        /// seconds with a program of steady default settings.
        /// </summary>
        private void GetScheduleList()
        {
            try
            {
                
                ObservableCollection<ScheduleItem> list = new ObservableCollection<ScheduleItem>();
                for (int i = 0; i < MachineList.Count; i++)
                {

                    string value1T, value1, value2T, value2, program;


                    if ((MachineList[i].DeviceID & 0xFF) == 0xD2)
                    {
                        value1T = AppResources.Speed;
                        value2T = AppResources.Incline;
                        value1 = MachineList[i].DefaultSpeed.ToString();
                        value2 = MachineList[i].DefaultIncline.ToString();
                        ObservableCollection<ProgramsData> Programs = new ObservableCollection<ProgramsData>();
                        // Ten steps at 0, 30, …, 270 seconds, covering the 300-second target.
                        // Every step repeats the same defaults.
                        for (int j = 0; j < 300; j += 30)
                        {

                            Programs.Add(new ProgramsData() { Speed = (byte?)MachineList[i].DefaultSpeed, Incline = MachineList[i].DefaultIncline, Second = j });

                        }

                        program = JsonConvert.SerializeObject(Programs);


                    }
                    else
                    {
                        value1T = AppResources.Load;
                        // Load machines have no second value, so both its title and its value are
                        // blank padding.
                        value2T = "    ";
                        value1 = MachineList[i].DefaultLoad.ToString();
                        value2 = "    ";
                        ObservableCollection<ProgramsData> Programs = new ObservableCollection<ProgramsData>();
                        for (int j = 0; j < 300; j += 30)
                        {
                            Programs.Add(new ProgramsData() { ResistanceLevel = MachineList[i].DefaultLoad, Second = j });
                        }
                        program = JsonConvert.SerializeObject(Programs);
                    }


                    // Order stays 0 until saving assigns the real number. METs is rounded to one
                    // decimal. If MeterID has no value, .Value throws and the catch skips the rest
                    // of the list.
                    list.Add(new ScheduleItem()
                    {
                        Field = Preferences.Get("Field", ""),
                        Machine = MachineList[i].MachineName,
                        TargetSeconds = 300,
                        Value1T = value1T,
                        Value2T = value2T,
                        Value1 = value1,
                        Value2 = value2,
                        OnSchedule = false,
                        MemberID = member.MemberID,
                        LogTime = SelectedDate,
                        Order = 0,
                        GroupID = Preferences.Get("FieldID", ""),
                        MeterID = MachineList[i].MeterID.Value,
                        METs = Math.Round(GetSuggest(i), 1),
                        Program = program
                    });
                }
                // Assigned only after every machine succeeds, so a failure leaves the previous
                // ScheduleList in place.
                ScheduleList = list;

            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
        }
        /// <summary>
        /// Runs as async void from the command, so all errors are caught inside instead of reaching
        /// the caller.
        /// </summary>
        async void SaveSchedule()
        {
            try
            {
                List<Fittvp> selectedFittvps = new List<Fittvp>();
                for (int i = 0; i < ScheduleList.Count; i++)
                {
                    if (ScheduleList[i].OnSchedule == true)
                    {
                        // Pre-increment continues the numbering. With LastestOrder at 5 and three
                        // entries picked, they get 6, 7 and 8 and the counter ends at 8. Order is
                        // cast to byte, so it is sent unchanged only up to 255.
                        ScheduleList[i].Order = ++LastestOrder;
                        selectedFittvps.Add(new Fittvp()
                        {
                            FittvpId = ScheduleList[i].FittvpID,
                            Order = (byte)ScheduleList[i].Order,
                            DeviceType =  ScheduleList[i].MeterID,
                            TargetSeconds = ScheduleList[i].TargetSeconds.ToString(),
                            Mets = ScheduleList[i].METs.ToString(),
                            Program = ScheduleList[i].Program,
                        });
                }
                }
                // All picked entries go in one request for the group stored under FieldID and the
                // date parsed from SelectedDate.
                EditFittvp editFittvps = new EditFittvp()
                {
                    GroupId = Preferences.Get("FieldID", ""),
                    EventTime = DateTime.Parse(SelectedDate),
                    Data = selectedFittvps
                   

                };
                // If nothing was picked, no request is sent and LastestOrder is untouched, since
                // it was only raised for picked entries.
                if (selectedFittvps.Count > 0)
                {
                    // The loading dialog closes when the using block exits, whatever the response.
                    using(UserDialogs.Instance.Loading(AppResources.LoadingInfo))
                    {
                        if((await _service.EditHCScheduleAysnc(editFittvps)).IsSuccessStatusCode)
                        {
                            // On success every entry is unselected and its status cleared.
                            // CurrentMets is not changed here.
                            for (int i = 0; i < ScheduleList.Count; i++)
                            {
                                ScheduleList[i].OnSchedule = false;
                                ScheduleList[i].StatusText = "";
                            }
                            UserDialogs.Instance.Toast(AppResources.SuccessAdd);
                        }
                        else
                        {
                            UserDialogs.Instance.Toast(AppResources.FailAdd);
                            // Subtracting the count returns the counter to its value before this
                            // save. The Order values already written to the entries stay as they
                            // are.
                            LastestOrder -= selectedFittvps.Count;

                        }
                    }
                    
                }
                else
                {
                    UserDialogs.Instance.Toast(AppResources.NoScheduleAlert);
                }
                
               
            } catch(Exception ex)
            {
                Console.WriteLine("System Error:" + ex.ToString());
            }

        }
    }



}
