/*
 * Shows the summary rows of one exercise log. Initialize reads the "LogSeq" navigation value,
 * loads that log's rows from App.Database and assigns them to ExSummaryItems, whose setter raises
 * change notification so that bindings refresh.
 */
using System.Collections.Generic;
using Prism.Navigation;
using RentaVik.Models.Exercise;

namespace RentaVik.ViewModels
{
    public class ExerciseSummaryPageViewModel : ViewModelBase
    {
        #region ----- Properties -----

        private List<ExSummaryItem> _exSummaryItems;
        public List<ExSummaryItem> ExSummaryItems
        {
            get => _exSummaryItems;
            set => SetProperty(ref _exSummaryItems, value);
        }

        #endregion

        public ExerciseSummaryPageViewModel(INavigationService navigationService)
            : base(navigationService)
        {

        }

        public override void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);

            int LogSeq = parameters.GetValue<int>("LogSeq");
            ExSummaryItems = App.Database.GetExSummaryValue(LogSeq);
        }
    }
}
