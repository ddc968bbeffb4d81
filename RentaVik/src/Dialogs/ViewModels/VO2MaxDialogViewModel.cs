/*
 * Shows a VO2Max result and grades it against age- and gender-specific thresholds taken from
 * CustomLists.VO2MaxList. OnDialogOpened reads the value, age and gender from the dialog
 * parameters. It then sets the bound Performance label and Quality color, and CloseCommand closes
 * the dialog without returning data.
 */
using Prism.Commands;
using Prism.Navigation;
using Prism.Services.Dialogs;
using System;
using System.Collections.Generic;
using RentaVik.Consts;
using RentaVik.ViewModels;
using Xamarin.Forms;

namespace RentaVik.Dialogs.ViewModels
{
    public class VO2MaxDialogViewModel:ViewModelBase, IDialogAware
    {
        public VO2MaxDialogViewModel(
            INavigationService navigationService):base(navigationService)
        {
            // Closing hands back empty parameters, so the caller gets no result from this dialog.
            CloseCommand = new DelegateCommand(() => {
                Available = false;
                RequestClose?.Invoke(new DialogParameters());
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

        private double _VO2Max;
        public double VO2Max
        {
            get => _VO2Max;
            set => SetProperty(ref _VO2Max, value);
        }

        private string _performance;

        public string Performance
        {
            get => _performance;
            set => SetProperty(ref _performance, value);
        }

        private Color _quality;

        public Color Quality
        {
            get => _quality;
            set => SetProperty(ref _quality, value);
        }

        /// <summary>
        /// Ascending cut-off values for the rating bands. It is exposed so the view can show them
        /// alongside the result.
        /// </summary>
        private List<double> _VO2MaxList;

        public List<double> VO2MaxList
        {
            get => _VO2MaxList;
            set => SetProperty(ref _VO2MaxList, value);
        }

        /// <summary>
        /// The grade is the index of the first threshold strictly above VO2Max. For example, with
        /// thresholds 30, 35, 40, 45, 50, a value of 42 stops at index 3 and is rated Good. A value
        /// equal to a threshold moves up a band.
        /// </summary>
        public void OnDialogOpened(IDialogParameters parameters)
        {
            VO2Max = parameters.GetValue<double>("VO2Max");
            int age = parameters.GetValue<int>("Age");
            int gender = parameters.GetValue<int>("Gender");
            VO2MaxList = CustomLists.VO2MaxList(age, gender);

            for (int i = 0; i < VO2MaxList.Count; i++)
            {
                if (VO2Max < VO2MaxList[i])
                {
                    switch (i)
                    {
                        case 0:
                            Performance = "Very Poor";
                            Quality = Color.FromHex("#808080");
                            return;
                        case 1:
                            Performance = "Poor";
                            Quality = Color.FromHex("#E5E500");
                            return;
                        case 2:
                            Performance = "Fair";
                            Quality = Color.FromHex("#006400");
                            return;
                        case 3:
                            Performance = "Good";
                            Quality = Color.FromHex("#00008B");
                            return;
                        case 4:
                            Performance = "Excellent";
                            Quality = Color.FromHex("#9400D3");
                            return;
                    }
                }

                // Only the first five thresholds are checked. A value at or above the fifth
                // reaches this point at index 4 and is rated Superior.
                if (i == 4)
                {
                    Performance = "Superior";
                    Quality = Color.FromHex("#EEBC1D");
                    return;
                }
            }
        }

        public DelegateCommand CloseCommand { get; } 
    }
}
