/*
 * Dialog view model for viewing, editing, saving and resetting one machine's four intensity
 * levels. When the dialog opens, it takes the machine from the dialog parameters and parses its
 * comma-separated level strings into an IntensityItem that the view binds to. Treadmills get speed
 * and incline; any other machine type gets load only. Saving joins the four values back into
 * strings and stores the machine through App.Database, and resetting does the same from the
 * minimums after the user confirms. The two internal slider handlers push the levels into
 * ascending order inside the item's range after a drag.
 */
using System;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services.Dialogs;
using RentaVik.Models.Machine;
using RentaVik.ViewModels;
using System.Windows.Input;
using Xamarin.Forms;
using Acr.UserDialogs;
using RentaVik.Resources;

namespace RentaVik.Dialogs.ViewModels
{
    /// <summary>
    /// A Prism dialog: IDialogAware supplies the open and close hooks, and RequestClose is what
    /// actually closes the dialog.
    /// </summary>
    public class IntensityDialogViewModel : ViewModelBase, IDialogAware
    {
        /// <summary>
        /// Set only in OnDialogOpened. Every other method reads it without a null check, so the
        /// dialog must be opened with this parameter before any command runs.
        /// </summary>
        private MachineModel machineModel;
        private IntensityItem _intensityItem;
        /// <summary>
        /// SetProperty raises change notification when the whole item is replaced, as
        /// GetMachineIntensity does on open and after a reset.
        /// </summary>
        public IntensityItem IntensityItem { get => _intensityItem; set => SetProperty(ref _intensityItem, value); }
        public DelegateCommand CloseCommand { get; }
        public ICommand UpdateMachineCmd { get; }
        public ICommand ResetMachineCmd { get; }

        public IntensityDialogViewModel(INavigationService navigationService) : base(navigationService)
        {
            // Clears Available, then closes with empty parameters, so whoever opened the dialog
            // gets no result back from it.
            CloseCommand = new DelegateCommand(() =>
            {
                Available = false;
                RequestClose(new DialogParameters());
            });
            // Both commands wrap async void methods, so the command returns before the database
            // write finishes.
            UpdateMachineCmd = new Command(UpdateMachineIntensity);
            ResetMachineCmd = new Command(ResetMachineIntensity);
        }

        public event Action<IDialogParameters> RequestClose;

        public bool CanCloseDialog()
        {
            // No guard is applied, so the dialog can close even while a save or reset is still in
            // progress.
            return true;
        }

        public void OnDialogClosed()
        {
        }

        public void OnDialogOpened(IDialogParameters parameters)
        {
            // The caller must pass the machine under the key "machineModel".
            machineModel = parameters.GetValue<MachineModel>("machineModel");
            GetMachineIntensity();
        }

        void GetMachineIntensity()
        {
            // Ordinal, case-sensitive comparison. Any other value, including another casing, takes
            // the load branch, and MachineType must not be null.
            if (machineModel.MachineType.Equals("Treadmill"))
            {
                // Each string must hold at least four integers in the order D,L,M,H, and parts
                // beyond the fourth are ignored. For example, "3,5,8,10" gives D=3, L=5, M=8,
                // H=10. int.Parse throws on a non-integer part, and indexing throws if there are
                // fewer than four parts. The Max and Min values must be non-null, because .Value
                // throws otherwise.
                var getIncline = machineModel.Incline.Split(',');
                var getSpeed = machineModel.Speed.Split(',');
                IntensityItem = new IntensityItem
                {
                    MachineName = machineModel.MachineName,
                    DeviceID = machineModel.DeviceID,
                    Status = AppResources.IntensityStatusTrue,
                    Value1T = AppResources.Speed,
                    Value1D = int.Parse(getSpeed[0]),
                    Value1L = int.Parse(getSpeed[1]),
                    Value1M = int.Parse(getSpeed[2]),
                    Value1H = int.Parse(getSpeed[3]),
                    MaxValue1 = machineModel.MaxSpeed.Value,
                    MinValue1 = machineModel.MinSpeed.Value,
                    Value2T = AppResources.Incline,
                    Value2D = int.Parse(getIncline[0]),
                    Value2L = int.Parse(getIncline[1]),
                    Value2M = int.Parse(getIncline[2]),
                    Value2H = int.Parse(getIncline[3]),
                    MaxValue2 = machineModel.MaxIncline.Value,
                    MinValue2 = machineModel.MinIncline.Value,
                    Value2Visible = true
                };
            }
            else
            {
                // In the load branch the first slider's minimum is fixed at 0 rather than MinLoad.
                // The second slider is hidden, and its four levels are left at their defaults.
                var getLoad = machineModel.Load.Split(',');
                IntensityItem = new IntensityItem
                {
                    MachineName = machineModel.MachineName,
                    DeviceID = machineModel.DeviceID,
                    Status = AppResources.IntensityStatusTrue,
                    Value1T = AppResources.Load,
                    Value1D = int.Parse(getLoad[0]),
                    Value1L = int.Parse(getLoad[1]),
                    Value1M = int.Parse(getLoad[2]),
                    Value1H = int.Parse(getLoad[3]),
                    MaxValue1 = machineModel.MaxLoad.Value,
                    MinValue1 = 0,
                    Value2T = "    ",
                    MaxValue2 = 100,
                    MinValue2 = 0,
                    Value2Visible = false
                };
            }
        }

        /// <summary>
        /// Writes the values in the same D,L,M,H order that GetMachineIntensity parses, so a saved
        /// string reads back unchanged. The slider clamps are not re-run here, so the values are
        /// saved exactly as they stand.
        /// </summary>
        async void UpdateMachineIntensity()
        {
            if (machineModel.MachineType.Equals("Treadmill"))
            {
                machineModel.Speed = IntensityItem.Value1D.ToString() + "," +
                    IntensityItem.Value1L.ToString() + "," +
                    IntensityItem.Value1M.ToString() + "," +
                    IntensityItem.Value1H.ToString();

                machineModel.Incline = IntensityItem.Value2D.ToString() + "," +
                    IntensityItem.Value2L.ToString() + "," +
                    IntensityItem.Value2M.ToString() + "," +
                    IntensityItem.Value2H.ToString();
            }
            else
            {
                machineModel.Load = IntensityItem.Value1D.ToString() + "," +
                    IntensityItem.Value1L.ToString() + "," +
                    IntensityItem.Value1M.ToString() + "," +
                    IntensityItem.Value1H.ToString();
            }
            // The machine object received from the caller was changed in place above, so the
            // caller's instance reflects the edit as well. The toast shows only after the update
            // call completes.
            await App.Database.UpdateMachineModelAsync(machineModel);
            UserDialogs.Instance.Toast(AppResources.SuccessSave);
        }

        async void ResetMachineIntensity()
        {
            // DisplayAlert returns true only for the Confirm button. Cancelling leaves both the
            // model and the database untouched.
            if (await Application.Current.MainPage.DisplayAlert(AppResources.ConfirmWindow, AppResources.ResetIntensityInfo, AppResources.Confirm, AppResources.Cancel))
            {
                if (machineModel.MachineType.Equals("Treadmill"))
                {
                    // Each level is spaced one step above the minimum. For example, MinSpeed 2
                    // gives "3,4,5,6".
                    machineModel.Speed = string.Format("{0},{1},{2},{3}", machineModel.MinSpeed + 1, machineModel.MinSpeed + 2, machineModel.MinSpeed + 3, machineModel.MinSpeed + 4);
                    machineModel.Incline = string.Format("{0},{1},{2},{3}", machineModel.MinIncline + 1, machineModel.MinIncline + 2, machineModel.MinIncline + 3, machineModel.MinIncline + 4);
                }
                else
                {
                    // Uses MinLoad, although the load slider's minimum was set to 0 when the item
                    // was built.
                    machineModel.Load = string.Format("{0},{1},{2},{3}", machineModel.MinLoad + 1, machineModel.MinLoad + 2, machineModel.MinLoad + 3, machineModel.MinLoad + 4);
                }
                await App.Database.UpdateMachineModelAsync(machineModel);
                // Re-parses the strings just written, so the bound item shows the reset levels.
                GetMachineIntensity();
                UserDialogs.Instance.Toast(AppResources.SuccessReset);
            }
        }

        /// <summary>
        /// Applies the clamps in order D, L, M, H. Each level is raised above the previous one and
        /// capped so that one slot remains above it for each later level, giving Min &lt; D &lt; L
        /// &lt; M &lt; H ≤ Max−1 when the range is wide enough. For example, with Min 0 and Max 20,
        /// the values 0,0,25,3 become 1,2,18,19. If the range is too narrow, the upper cap applies
        /// last and wins.
        /// </summary>
        internal void Slider1DragCompletedEvents()
        {
            if (IntensityItem != null)
            {
                if (IntensityItem.Value1D <= IntensityItem.MinValue1)
                {
                    IntensityItem.Value1D = IntensityItem.MinValue1 + 1;
                }
                if (IntensityItem.Value1D >= IntensityItem.MaxValue1 - 4)
                {
                    IntensityItem.Value1D = IntensityItem.MaxValue1 - 4;
                }

                if (IntensityItem.Value1L <= IntensityItem.Value1D)
                {
                    IntensityItem.Value1L = IntensityItem.Value1D + 1;
                }
                if (IntensityItem.Value1L >= IntensityItem.MaxValue1 - 3)
                {
                    IntensityItem.Value1L = IntensityItem.MaxValue1 - 3;
                }

                if (IntensityItem.Value1M <= IntensityItem.Value1L)
                {
                    IntensityItem.Value1M = IntensityItem.Value1L + 1;
                }
                if (IntensityItem.Value1M >= IntensityItem.MaxValue1 - 2)
                {
                    IntensityItem.Value1M = IntensityItem.MaxValue1 - 2;
                }

                if (IntensityItem.Value1H <= IntensityItem.Value1M)
                {
                    IntensityItem.Value1H = IntensityItem.Value1M + 1;
                }
                if (IntensityItem.Value1H >= IntensityItem.MaxValue1 - 1)
                {
                    IntensityItem.Value1H = IntensityItem.MaxValue1 - 1;
                }
            }
        }

        /// <summary>
        /// Same clamping chain for the second slider, which is visible only for treadmills
        /// (incline). With Min 0 and Max 100 on a hidden slider, the default levels would become
        /// 1,2,3,4 if this were called.
        /// </summary>
        internal void Slider2DragCompletedEvents()
        {
            if (IntensityItem != null)
            {
                if (IntensityItem.Value2D <= IntensityItem.MinValue2)
                {
                    IntensityItem.Value2D = IntensityItem.MinValue2 + 1;
                }
                if (IntensityItem.Value2D >= IntensityItem.MaxValue2 - 4)
                {
                    IntensityItem.Value2D = IntensityItem.MaxValue2 - 4;
                }

                if (IntensityItem.Value2L <= IntensityItem.Value2D)
                {
                    IntensityItem.Value2L = IntensityItem.Value2D + 1;
                }
                if (IntensityItem.Value2L >= IntensityItem.MaxValue2 - 3)
                {
                    IntensityItem.Value2L = IntensityItem.MaxValue2 - 3;
                }

                if (IntensityItem.Value2M <= IntensityItem.Value2L)
                {
                    IntensityItem.Value2M = IntensityItem.Value2L + 1;
                }
                if (IntensityItem.Value2M >= IntensityItem.MaxValue2 - 2)
                {
                    IntensityItem.Value2M = IntensityItem.MaxValue2 - 2;
                }

                if (IntensityItem.Value2H <= IntensityItem.Value2M)
                {
                    IntensityItem.Value2H = IntensityItem.Value2M + 1;
                }
                if (IntensityItem.Value2H >= IntensityItem.MaxValue2 - 1)
                {
                    IntensityItem.Value2H = IntensityItem.MaxValue2 - 1;
                }
            }
        }
    }
}
