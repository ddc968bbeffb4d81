/*
 * Shows the lesson details passed in through navigation, optionally narrowed to one member, and
 * lists a detail's approval completion times when it is tapped. Initialize reads "LessonDetails",
 * "HashTag" and "SelectedMemberId" from the navigation parameters, then builds the shown list and
 * the empty flag that ItemTappedCmd and the page rely on.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Acr.UserDialogs;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using RentaVik.Models.Member;
using RentaVik.Resources;
using RentaVik.Services;

namespace RentaVik.ViewModels
{
    public class LessonsDetailPageViewModel : ViewModelBase
    {
        IAppService _service;
        IPageDialogService _pageDialogService;

        private bool _noDetails;
        private ObservableCollection<LessonDetail> _lessonDetails;

        /// <summary>
        /// Starts empty, meaning no member filter, until Initialize replaces it with the passed
        /// value.
        /// </summary>
        string SelectedMemberId = "";
        private string _hashTag = "";

        public bool NoDetails { get { return _noDetails; } set { SetProperty(ref _noDetails, value); } }
        public string HashTag { get { return _hashTag; } set { SetProperty(ref _hashTag, value); } }
        public ObservableCollection<LessonDetail> LessonDetails { get { return _lessonDetails; } set { SetProperty(ref _lessonDetails, value); } }

        public DelegateCommand<LessonDetail> ItemTappedCmd { get; }

        public LessonsDetailPageViewModel(INavigationService navigationService , IAppService service, IPageDialogService pageDialogService) : base(navigationService)
        {
            _service = service;
            _pageDialogService = pageDialogService;

            // The toast branch is chosen by ApprovalCount, not by the length of Approval, so the
            // two must agree for the sheet to list anything.
            ItemTappedCmd = new DelegateCommand<LessonDetail>(async (detail) =>
            {
                // A detail with no approvals shows a toast instead of an empty action sheet.
                if (detail.ApprovalCount == 0)
                {
                    UserDialogs.Instance.Toast(AppResources.NoApprovalInfo);
                    return;
                }
                else
                {
                    // Shows each completion time as text; the chosen entry is not used.
                    string[] actions = detail.Approval.Select(m => m.CompletionDate.ToString("yyyy-MM-dd HH:mm:ss")).ToList().ToArray();

                    string result = await _pageDialogService.DisplayActionSheetAsync(AppResources.ApprovalHistory, null, null, actions);
                }
            });
        }

        public override void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);

            // The "LessonDetails" entry must be present, because the filter below calls Where on
            // it directly.
            var details = parameters.GetValue<ObservableCollection<LessonDetail>>("LessonDetails");
            HashTag = parameters.GetValue<string>("HashTag");
            // A null value here also means no filter, since the test uses IsNullOrEmpty; a value
            // such as "m7" keeps only details whose MemberId equals "m7".
            SelectedMemberId = parameters.GetValue<string>("SelectedMemberId");

            // An empty SelectedMemberId means no member filter, so every detail of the lesson is
            // shown.
            LessonDetails = new ObservableCollection<LessonDetail>(details.Where(x => string.IsNullOrEmpty(SelectedMemberId) || x.MemberId == SelectedMemberId));
            
            // True when no detail is shown.
            NoDetails = !LessonDetails.Any();
        }
    }
}
