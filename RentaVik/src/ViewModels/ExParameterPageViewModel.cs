/*
 * Lists the current member's saved exercise parameters for one exercise type ("Interval", "Power"
 * or "ExerciseTest") in two collections, ExParamItemsH and ExParamItemsS. Initialize reads the
 * machine and the type from navigation. GetExParamByType then loads two record lists for that type
 * from App.Database, keeps them in the ep_ fields and turns each record into an ExParamItem with a
 * formatted Description. Tapping an item opens that type's settings page with the item's Id. The
 * option command renames or deletes an ExParamItemsS entry by finding its record by Id in the
 * matching ep_ list. Both commands read exerciseType, so they act as intended only after
 * Initialize has run.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Prism.Commands;
using Prism.Navigation;
using RentaVik.Helpers;
using DeviceStatusCode = LanteVio.Cores.Enums.FitnessTypes;
using RentaVik.Models.ExParam;
using RentaVik.Models.Member;
using RentaVik.Views;
using Xamarin.Forms;
using RentaVik.Models.Machine;
using System;
using RentaVik.Resources;
using System.Linq;

namespace RentaVik.ViewModels
{
    public class ExParameterPageViewModel : ViewModelBase
    {
        #region ----- Properties -----
        /// <summary>
        /// Loaded once in the constructor; GetExParamByType reads its MemberID, so it has to be set
        /// before Initialize runs.
        /// </summary>
        private Member member;
        /// <summary>
        /// Set in Initialize and compared with the three literal type names in every switch here;
        /// any other value loads nothing and makes a tap navigate nowhere.
        /// </summary>
        private string exerciseType;
        private MachineModel machineModel;
        /// <summary>
        /// Records fetched with the flag true (ep_ih, ep_ph, ep_th) feed ExParamItemsH, and those
        /// fetched with false (ep_is, ep_ps, ep_ts) feed ExParamItemsS; each load fills only the
        /// pair for the current exerciseType.
        /// </summary>
        private List<ExParam_Interval> ep_ih;
        private List<ExParam_Interval> ep_is;
        private List<ExParam_Power> ep_ph;
        private List<ExParam_Power> ep_ps;
        private List<ExParam_ExTest> ep_th;
        private List<ExParam_ExTest> ep_ts;

        /// <summary>
        /// Both collections start empty and GetExParamByType only adds to them, so a second load
        /// would append to the items already there.
        /// </summary>
        private ObservableCollection<ExParamItem> _exParamItemsH = new ObservableCollection<ExParamItem>();
        public ObservableCollection<ExParamItem> ExParamItemsH
        {
            get => _exParamItemsH;
            set => SetProperty(ref _exParamItemsH, value);
        }

        private ObservableCollection<ExParamItem> _exParamItemsS = new ObservableCollection<ExParamItem>();
        public ObservableCollection<ExParamItem> ExParamItemsS
        {
            get => _exParamItemsS;
            set => SetProperty(ref _exParamItemsS, value);
        }

        /// <summary>
        /// Built in the constructor; it takes the tapped item and picks the target page from
        /// exerciseType.
        /// </summary>
        public DelegateCommand<ExParamItem> ItemTappedCommand { get; }

        // 選項按鈕
        private ICommand optionExParamS;
        public ICommand OptionExParamS
        {
            get
            {
                // The command is created on the first read of the property and the same instance
                // is returned afterwards through the ?? assignment.
                return optionExParamS ?? (
                    optionExParamS = new Command<ExParamItem>(async item =>
                    {
                        string[] pageArray = new string[] { AppResources.UpdateName, AppResources.DeleteRecord };
                        // No destruction button is passed, so the sheet offers the two pageArray
                        // titles plus Cancel, and the returned string is the chosen title.
                        string action = await Application.Current.MainPage.DisplayActionSheet(AppResources.SelectWindow, null, AppResources.Cancel, pageArray);
                        // A sheet dismissed without a choice returns null; null and Cancel both
                        // end the command with no change.
                        if (action == null)
                        {
                            return;
                        }
                        else if (action.Equals(AppResources.Cancel))
                        {
                            return;
                        }
                        else
                        {
                            // The chosen title's position in pageArray picks the action: choosing
                            // the delete title gives 1, the rename title gives 0.
                            int index = Array.IndexOf(pageArray, action);
                            switch (index)
                            {
                                // 修改運動名稱 
                                case 0:

                                    string name = await Application.Current.MainPage.DisplayPromptAsync(AppResources.UpdateName, null, AppResources.Confirm, AppResources.Cancel);
                                    // A cancelled prompt returns null and nothing changes; any
                                    // other answer, even an empty one, becomes the new title.
                                    if (name is not null)
                                    {
                                        switch (exerciseType)
                                        {
                                            case "Interval":
                                                // The record is looked up by the item's Id in ep_is
                                                // rather than ep_ih, because this command works on
                                                // ExParamItemsS entries.
                                                ExParam_Interval ep_i = ep_is.FirstOrDefault(x => x.Id == item.Id); 
                                                ep_i.Title = name;
                                                await App.Database.UpdateExParam_IntervalAsync(ep_i);
                                                break;
                                            case "Power":
                                                ExParam_Power ep_p = ep_ps.FirstOrDefault(x => x.Id == item.Id); 
                                                ep_p.Title = name;
                                                await App.Database.UpdateExParam_PowerAsync(ep_p);
                                                break;
                                            case "ExerciseTest":
                                                ExParam_ExTest ep_t = ep_ts.FirstOrDefault(x => x.Id == item.Id);
                                                ep_t.Title = name;
                                                await App.Database.UpdateExParam_ExTestAsync(ep_t);
                                                break;
                                        }
                                        // Set after the switch, so the shown item takes the new
                                        // name once the matching database update has been awaited.
                                        item.Title = name;
                                    }

                                    break;
                                // 刪除紀錄
                                case 1:
                                    // Deletion needs a second confirmation; false leaves both the
                                    // database and the list untouched.
                                    var confirm = await Application.Current.MainPage.DisplayAlert(AppResources.ConfirmWindow, AppResources.DeleteRecordInfo, AppResources.Confirm, AppResources.Cancel);
                                    if (confirm)
                                    {
                                        switch (exerciseType)
                                        {
                                            case "Interval":
                                                await App.Database.DeleteExParam_IntervalAsync(ep_is.FirstOrDefault(x => x.Id == item.Id));
                                                break;
                                            case "Power":
                                                await App.Database.DeleteExParam_PowerAsync(ep_ps.FirstOrDefault(x => x.Id == item.Id));
                                                break;
                                            case "ExerciseTest":
                                                await App.Database.DeleteExParam_ExTestAsync(ep_ts.FirstOrDefault(x => x.Id == item.Id));
                                                break;
                                        }
                                        // The item leaves the list only after the database delete
                                        // has been awaited.
                                        ExParamItemsS.Remove(item);
                                    }
                                    break;
                            }
                        }
                    })
                );
            }
        }

        #endregion

        public ExParameterPageViewModel(INavigationService navigationService)
            : base(navigationService)
        {
            member = App.Database.GetMemberAsync();

            // Event of parameter item Tapped
            ItemTappedCommand = new DelegateCommand<ExParamItem>(item =>
            {
                // A null tap argument is ignored.
                if (item is not null)
                {
                    // Every target page gets the same two parameters: the machine received in
                    // Initialize and the tapped item's Id.
                    NavigationParameters parameters = new NavigationParameters { { "MachineModel", machineModel }, { "ParamId", item.Id } };
           
                    switch (exerciseType)
                    {
                        case "Interval":
                            NaviToPageWithParam(nameof(SettingIntervalPage), parameters);
                            break;
                        case "Power":
                            NaviToPageWithParam(nameof(SettingWattModePage), parameters);
                            break;
                        case "ExerciseTest":
                            NaviToPageWithParam(nameof(SettingExerciseTestPage), parameters);
                            break;
                    }
                }
            });
        }
        public override void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);

            // Both values come from the caller's navigation parameters; machineModel is
            // dereferenced on the next call for its DeviceID, so the caller has to supply it.
            machineModel = parameters.GetValue<MachineModel>("MachineModel");
            exerciseType = parameters.GetValue<string>("ExerciseType");

            // Runs once per Initialize, and its items are appended to the collections rather than
            // replacing them.
            GetExParamByType(exerciseType, machineModel.DeviceID);
        }

        private void GetExParamByType(string type, int deviceID)
        {
            // Only the Power and ExerciseTest cases compute isRowing; the Interval queries take no
            // such flag.
            bool isRowing = false;
            switch (type)
            {
                case "Interval":
                    ep_ih = App.Database.GetExParam_IntervalsAsync(member.MemberID, true);
                    for (int i = 0; i < ep_ih.Count; i++)
                    {
                        // Description spans two lines. For example, LowIntensity 40 with a
                        // LowIntensityTime of 1 min 30 s gives "<IntensityLow>：40%, 01:30" on line
                        // one, and line two holds the high values and Loop. The mm':'ss format
                        // shows minutes and seconds only.
                        ExParamItemsH.Add(new ExParamItem
                        {
                            Id = ep_ih[i].Id,
                            Title = ep_ih[i].Title,
                            Description = string.Format($"{AppResources.IntensityLow}：{ep_ih[i].LowIntensity}%, {ep_ih[i].LowIntensityTime:mm':'ss}\n") +
                                                     string.Format($"{AppResources.IntensityHigh}：{ep_ih[i].HighIntensity}%, {ep_ih[i].HighIntensityTime:mm':'ss}       ") +
                                                     string.Format($"{AppResources.Loop}：{ep_ih[i].Loop}"),
                        });
                    }

                    // Same build with the false flag, filling ExParamItemsS with the same text
                    // layout.
                    ep_is = App.Database.GetExParam_IntervalsAsync(member.MemberID, false);
                    for (int i = 0; i < ep_is.Count; i++)
                    {
                        ExParamItemsS.Add(new ExParamItem
                        {
                            Id = ep_is[i].Id,
                            Title = ep_is[i].Title,
                            Description = string.Format($"{AppResources.IntensityLow}：{ep_is[i].LowIntensity}%, {ep_is[i].LowIntensityTime:mm':'ss}\n") +
                                                        string.Format($"{AppResources.IntensityHigh}：{ep_is[i].HighIntensity}%, {ep_is[i].HighIntensityTime:mm':'ss}        ") +
                                                        string.Format($"{AppResources.Loop}：{ep_is[i].Loop}")
                        });
                    }
                    break;
                case "Power":
                    // The mask keeps the low 8 bits of DeviceID, so 0x1234 & 0xFF gives 0x34; only
                    // that byte is compared with the Rower value, and higher bits are ignored.
                    if ((deviceID & 0xFF) == (int)DeviceStatusCode.Rower)
                    {
                        isRowing = true;
                    }
                    // isRowing is passed to the query, and the same flag decides whether each item
                    // shows stroke text in spm or RPM text.
                    ep_ph = App.Database.GetExParam_PowersAsync(member.MemberID, true, isRowing);
                    for (int i = 0; i < ep_ph.Count; i++)
                    {
                        string rowOrBikeText;

                        if (isRowing)
                        {
                            // Rowing shows TargetStroke in spm; any other device shows TargetRPM
                            // in rpm.
                            rowOrBikeText = string.Format($"{AppResources.TargetStroke}：{ep_ph[i].TargetStroke} spm");
                        }
                        else
                        {
                            rowOrBikeText = string.Format($"{AppResources.TargetRPM}：{ep_ph[i].TargetRPM} rpm");
                        }

                        // Line one is the target watts; line two is the stroke or RPM text
                        // followed by TotalTime as mm:ss.
                        ExParamItemsH.Add(new ExParamItem
                        {
                            Id = ep_ph[i].Id,
                            Title = ep_ph[i].Title,
                            Description = string.Format($"{AppResources.TargetWatt}：{ep_ph[i].TargetWatt} watt\n") +
                                                    string.Format($"{rowOrBikeText}        {AppResources.TotalTime}：{ep_ph[i].TotalTime:mm':'ss}"),
                        });
                    }

                    // The false-flag query uses the same isRowing value and goes to ExParamItemsS.
                    ep_ps = App.Database.GetExParam_PowersAsync(member.MemberID, false, isRowing);
                    for (int i = 0; i < ep_ps.Count; i++)
                    {
                        string rowOrBikeText;

                        if (isRowing)
                        {
                            rowOrBikeText = string.Format($"{AppResources.TargetStroke}：{ep_ps[i].TargetStroke} spm");
                        }
                        else
                        {
                            rowOrBikeText = string.Format($"{AppResources.TargetRPM}：{ep_ps[i].TargetRPM} rpm");
                        }
                        ExParamItemsS.Add(new ExParamItem
                        {
                            Id = ep_ps[i].Id,
                            Title = ep_ps[i].Title,
                            Description = string.Format($"{AppResources.TargetWatt}：{ep_ps[i].TargetWatt} watt\n") +
                                                        string.Format($"{rowOrBikeText}        {AppResources.TotalTime}：{ep_ps[i].TotalTime:mm':'ss}"),
                        });
                    }
                    break;
                case "ExerciseTest":
                    // Same low-byte test as in the Power case.
                    if ((deviceID & 0xFF) == (int)DeviceStatusCode.Rower)
                    {
                        isRowing = true;
                    }
                    ep_th = App.Database.GetExParam_ExTestsAsync(member.MemberID, true, isRowing);
                    for (int i = 0; i < ep_th.Count; i++)
                    {
                        string rowOrBikeText;

                        if (isRowing)
                        {
                            rowOrBikeText = string.Format($"{AppResources.TargetStroke}：{ep_th[i].TargetStroke} spm");
                        }
                        else
                        {
                            // For exercise tests, the rpm text reads TargetCadence rather than
                            // TargetRPM.
                            rowOrBikeText = string.Format($"{AppResources.TargetRPM}：{ep_th[i].TargetCadence} rpm");
                        }

                        // Line one holds the warm-up time and target watts; line two holds the
                        // cool-down time and the stroke or cadence text.
                        ExParamItemsH.Add(new ExParamItem
                        {
                            Id = ep_th[i].Id,
                            Title = ep_th[i].Title,
                            Description = string.Format($"{AppResources.WarmUpTime}：{ep_th[i].WarmUpTime:mm':'ss}        {AppResources.TargetWatt}：{ep_th[i].TargetWatt} watt\n") +
                                                    string.Format($"{AppResources.CoolDownTime}：{ep_th[i].CoolDownTime:mm':'ss}        {rowOrBikeText}"),
                        });
                    }

                    // Records from the false flag go to ExParamItemsS, formatted as above.
                    ep_ts = App.Database.GetExParam_ExTestsAsync(member.MemberID, false, isRowing);
                    for (int i = 0; i < ep_ts.Count; i++)
                    {
                        string rowOrBikeText;

                        if (isRowing)
                        {
                            rowOrBikeText = string.Format($"{AppResources.TargetStroke}：{ep_ts[i].TargetStroke} spm");
                        }
                        else
                        {
                            rowOrBikeText = string.Format($"{AppResources.TargetRPM}：{ep_ts[i].TargetCadence} rpm");
                        }
                        ExParamItemsS.Add(new ExParamItem
                        {
                            Id = ep_ts[i].Id,
                            Title = ep_ts[i].Title,
                            Description = string.Format($"{AppResources.WarmUpTime}：{ep_ts[i].WarmUpTime:mm':'ss}        {AppResources.TargetWatt}：{ep_ts[i].TargetWatt} watt\n") +
                                                     string.Format($"{AppResources.CoolDownTime}：{ep_ts[i].CoolDownTime:mm':'ss}        {rowOrBikeText}"),
                        });
                    }
                    break;
            }
        }

    }
}
