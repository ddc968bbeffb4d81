/*
 * Backs a generic option-list dialog whose contents and tap behaviour depend on the OptionType
 * passed when it opens. OnDialogOpened reads the type, then GetParametersByOptionType picks up
 * extra parameters, and after that SetOptionsByOptionType builds Options; this order matters
 * because the machine-edit list reads machineModel. Taps go through SetTappedCmdByOptionType. For
 * machine editing it deletes the machine, opens child dialogs or starts a test firmware update.
 * For migration it returns the tapped Value to the caller as "index".
 */
using Xamarin.Forms;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Prism.Services.Dialogs;
using System;
using System.Collections.Generic;
using System.Linq;
using RentaVik.Consts;
using RentaVik.Helpers;
using RentaVik.Models;
using RentaVik.Models.Machine;
using RentaVik.ViewModels;
using Xamarin.Essentials;
using Plugin.BLE;
using Acr.UserDialogs;

namespace RentaVik.Dialogs.ViewModels
{
    public class OptionDialogViewModel : ViewModelBase, IDialogAware
    {

        #region field
        /// <summary>
        /// Set once in OnDialogOpened and read by both the list builder and the tap handler; a type
        /// with no case gives an empty list and ignored taps.
        /// </summary>
        private OptionType optionType;

        private Prism.Services.Dialogs.IDialogService _dialogService;
        private IPageDialogService _pageDialogService;
        /// <summary>
        /// Filled only for OptionType.MachineEdit.
        /// </summary>
        private MachineModel machineModel;
        #endregion
        #region properties
        private List<PickerItem> _options;
        public List<PickerItem> Options
        {
            get => _options;
            set => SetProperty(ref _options, value);
        }

        private bool _cancelVisible = true;
        public bool CancelVisible
        {
            get => _cancelVisible;
            set => SetProperty(ref _cancelVisible, value);
        }
        #endregion

        #region commands
        public DelegateCommand CloseCommand { get; }
        public DelegateCommand<PickerItem> ItemTappedCommand { get; }
        #endregion

        public OptionDialogViewModel(INavigationService navigationService, Prism.Services.Dialogs.IDialogService dialogService, IPageDialogService pageDialogService) : base(navigationService)
        {
            _dialogService = dialogService;
            _pageDialogService = pageDialogService;

            CloseCommand = new DelegateCommand(() =>
            {
                Available = false;
                RequestClose(new DialogParameters());
            });

            // Null taps are ignored.
            ItemTappedCommand = new DelegateCommand<PickerItem>((option) =>
            {
                if (option != null)
                {
                    SetTappedCmdByOptionType(option);
                }
            });
        }
        public event Action<IDialogParameters> RequestClose;
        public bool CanCloseDialog()
        {
            return true;
        }


        public void OnDialogClosed()
        {

        }

        public void OnDialogOpened(IDialogParameters parameters)
        {
            optionType = parameters.GetValue<OptionType>("optionType");
            GetParametersByOptionType(parameters);
            SetOptionsByOptionType();
        }
        private void GetParametersByOptionType(IDialogParameters parameters)
        {
            switch (optionType)
            {
                case OptionType.MachineEdit:
                    machineModel = parameters.GetValue<MachineModel>("machineModel");
                    break;
            }
        }
        private void SetOptionsByOptionType()
        {
            // Each item's Value is the key that SetTappedCmdByOptionType switches on.
            Options = new List<PickerItem>();
            switch (optionType)
            {
                case OptionType.MachineEdit:
                    Options.Add(new PickerItem() { Name = Resources.AppResources.DeleteMachine, Value = 0, Icon = "\uF056", IconColor = Color.Red });
                    Options.Add(new PickerItem() { Name = Resources.AppResources.MachineDetail, Value = 1, Icon = "\uF05A", IconColor = Color.Gray });
                    Options.Add(new PickerItem() { Name = Resources.AppResources.IntervalIntensity, Value = 2, Icon = "\uF690", IconColor = Color.Gray });
                    // The firmware selection entry appears only for machines whose name contains
                    // T-SoX and users whose stored roles string contains Tester.
                    if (machineModel.MachineName.Contains("T-SoX")&&Preferences.Get("UserRoles", "").Contains("Tester"))
                    {
                        Options.Add(new PickerItem() { Name = Resources.AppResources.FirmwareSelection, Value = 3, Icon = "\uF019", IconColor = Color.Blue });
                    }
                    break;
                case OptionType.Migrate:
                    Title = Resources.AppResources.MigrateiConosleTitle;
                    // Cancel is hidden, so migration ends with one of the two choices.
                    CancelVisible = false;
                    Options.Add(new PickerItem() { Name = Resources.AppResources.MigrateOption1, Value = 0, Icon = "\uF007", IconColor = Color.FromHex("#ff541e") });
                    Options.Add(new PickerItem() { Name = Resources.AppResources.MigrateOption3, Value = 1, Icon = "\uF70F", IconColor = Color.Gray });
                    break;
            }
        }
        /// <summary>
        /// async void: called by the command without awaiting, so exceptions raised here don't
        /// reach the caller.
        /// </summary>
        private async void SetTappedCmdByOptionType(PickerItem option)
        {
            switch (optionType)
            {
                case OptionType.MachineEdit:
                    switch (option.Value)
                    {
                        case 0:
                            if (await Application.Current.MainPage.DisplayAlert(Resources.AppResources.ConfirmWindow, Resources.AppResources.DeleteMachineInfo, Resources.AppResources.Confirm, Resources.AppResources.Cancel))
                            {
                                // Schedule items tied to the machine's guid are deleted before the
                                // machine record, and the dialog closes only after the user
                                // confirms.
                                await App.Database.DeleteScheduleItemsByMachineAsync(machineModel.MachineGuid);
                                await App.Database.DeleteMachineModelAsync(machineModel);
                                UserDialogs.Instance.Toast(Resources.AppResources.SuccessDelete);
                                RequestClose(new DialogParameters());
                            }
                            break;
                        case 1:

                            // MachineInfoDialog needs Bluetooth, so the tap is refused while it is
                            // off.
                            if (!CrossBluetoothLE.Current.IsOn)
                            {
                                UserDialogs.Instance.Toast(Resources.AppResources.NoBluetoothInfo);
                                return;
                            }

                            Available = false;
                            // No ExerciseType is passed, so MachineInfoDialog disconnects when it
                            // closes; a returned message (GoSpinDown) closes this dialog as well.
                            _dialogService.ShowDialog("MachineInfoDialog", new DialogParameters { { "machineModel", machineModel } }, (result) =>
                            {
                                if (!String.IsNullOrEmpty(result.Parameters.GetValue<string>("message")))
                                {
                                    RequestClose(new DialogParameters());
                                }
                                Available = true;
                            });

                            break;
                        case 2:

                            Available = false;
                            _dialogService.ShowDialog("IntensityDialog", new DialogParameters { { "machineModel", machineModel } }, (result) =>
                            {
                                Available = true;
                            });
                            break;
                        case 3:
                            // Storage write permission is checked, then requested once; refusal
                            // cancels the action with a toast.
                            var status = Permissions.CheckStatusAsync<Permissions.StorageWrite>().Result;
                            if (status != PermissionStatus.Granted)
                            {
                                if (await Permissions.RequestAsync<Permissions.StorageWrite>() != PermissionStatus.Granted)
                                {
                                    UserDialogs.Instance.Toast(Resources.AppResources.InfoStorageWritePermission);
                                    break;
                                }
                            }

                            // Fixed firmware identifiers offered to testers; the chosen one goes
                            // to DFUDialog as newVerStr with updateType Test.
                            List<string> newVerStr = new List<string>() { "1A00000211", "T_SOX_AVG_2S_V1202", "T_SOX_AVG_3S_V1203" };
                            string v = await _pageDialogService.DisplayActionSheetAsync(Resources.AppResources.FirmwareSelection, null, Resources.AppResources.Cancel, buttons: newVerStr.ToArray());
                            // Null or the Cancel label means nothing was chosen.
                            if (v != null && !v.Equals(Resources.AppResources.Cancel))
                            {
                                _dialogService.ShowDialog("DFUDialog", new DialogParameters {
                                    { "newVerStr", v }
                                    ,{ "machineGuid", String.Format("{0}", machineModel.MachineGuid) }
                                    ,{ "updateType", "Test" }
                                }, (result) =>
                                {

                                });
                            }
                            break;
                    }
                    break;
                case OptionType.Migrate:
                    // Returns the tapped Value, 0 or 1, to the caller as index.
                    RequestClose(new DialogParameters() { { "index", option.Value } });
                    break;
            }
        }
    }
}
