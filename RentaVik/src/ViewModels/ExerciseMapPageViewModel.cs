using System;
using Prism.Navigation;
using Prism.Services;
using Prism.Services.Dialogs;
using RentaVik.Services;

namespace RentaVik.ViewModels
{
    /// <summary>
    /// The map mode ("MapMyRoute"): the exercise page's workout on a route. The page notifies the
    /// machine and starts the exercise once a route and a difficulty are picked, and sets the load
    /// by the slope of each segment the pin reaches.
    /// </summary>
    public class ExerciseMapPageViewModel : ExercisePageViewModel
    {
        public ExerciseMapPageViewModel(INavigationService navigationService, IPageDialogService pageDialogService, IAppService appService, IDialogService dialogService)
            : base(navigationService, pageDialogService, appService, dialogService)
        {
        }

        public void StartExercise()
        {
            StartStopWatch();
        }

        /// <summary>
        /// Each whole percent of uphill grade adds difficulty (1 easy, 2 normal, 3 hard) machine steps
        /// over the minimum load, resistance level or target watts in watt mode; flat and downhill ride
        /// at the minimum, and the maximum caps it. Example: 5 % on normal is level 1 + 10 = 11.
        /// </summary>
        public async void AdjustBySlopeGrade(double slopeGrade, int difficulty)
        {
            EPData.SlopeGrade = $"{slopeGrade} %";
            int steps = (int)Math.Max(slopeGrade, 0) * difficulty;
            if (EPData.IsWattVisible)
            {
                int watt = Math.Min(SelectedMachine.MinWatt.Value + steps * SelectedMachine.MIncreWatt.Value, SelectedMachine.MaxWatt.Value);
                await AdjustTargetWatt(watt - EPData.TargetWatt - countWaitToSend);
            }
            else
            {
                int level = Math.Min(SelectedMachine.MinLoad.Value + (int)(steps * SelectedMachine.MIncreLoad.Value), SelectedMachine.MaxLoad.Value);
                await AdjustLevel(level - EPData.Level - countWaitToSend);
            }
        }
    }
}
