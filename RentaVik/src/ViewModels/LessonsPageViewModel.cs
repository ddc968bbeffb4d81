/*
 * Loads the coach's lessons once, then filters them in memory into three views: lessons of menu
 * type 1, a list of members, or lessons of menu type 0 or 2. The selected group id is kept in
 * Preferences and limits both lesson views, while the member view covers every loaded lesson.
 * HashTag shows the current group and grows with the chosen member and lesson, and
 * SelectedMemberId carries the member choice on to LessonsDetailPage. TypeFilter rebuilds the
 * views after a tab or group change and resets both of them.
 */
using Acr.UserDialogs;
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using RentaVik.Helpers;
using RentaVik.Models.Member;
using RentaVik.Resources;
using RentaVik.Services;
using Xamarin.Essentials;

namespace RentaVik.ViewModels
{
    public class LessonsPageViewModel : ViewModelBase
    {
        INavigationService _navigationService;
        IAppService _service;
        IPageDialogService _pageDialogService;

        private bool _noLessons;
        private bool _isLessons = true;
        private int _selectedIndex;
        private string _hashTag = "";

        /// <summary>
        /// Every loaded lesson, in reverse of the server order; all filters start from it, and it
        /// is null until loading succeeds.
        /// </summary>
        private ObservableCollection<Lesson> LessonsOrigin;
        private ObservableCollection<Lesson> _lessons;

        /// <summary>
        /// Entries of the form "id. name" with All at the front; ShowFieldList and the hash tag
        /// both parse this format.
        /// </summary>
        private List<string> Groups;
        private string GroupID;

        private ObservableCollection<LessonDetail> _lessonDetail;
        string SelectedMemberId = "";

        public bool NoLessons { get { return _noLessons; } set { SetProperty(ref _noLessons, value); } }
        public bool IsLessons { get { return _isLessons; } set { SetProperty(ref _isLessons, value); } }
        public int SelectedIndex { get { return _selectedIndex; } set { SetProperty(ref _selectedIndex, value); } }
        
        public string HashTag { get { return _hashTag; } set { SetProperty(ref _hashTag, value); } }

        public ObservableCollection<Lesson> Lessons { get { return _lessons; } set { SetProperty(ref _lessons, value); } }

        public ObservableCollection<LessonDetail> LessonDetails { get { return _lessonDetail; } set { SetProperty(ref _lessonDetail, value); } }

        public DelegateCommand<string> TypeFilterCmd { get; }
        public DelegateCommand SelectGroupCmd { get; }
        public DelegateCommand<Lesson> LessonItemTappedCmd { get; }
        public DelegateCommand<LessonDetail> LessonDetailItemTappedCmd { get; }

        public LessonsPageViewModel(INavigationService navigationService, IAppService service, IPageDialogService pageDialogService) : base(navigationService)
        {
            _navigationService = navigationService;
            _service = service;
            _pageDialogService = pageDialogService;
            
            // Read before GetLessons so that the first filtered list already uses the stored
            // group.
            GroupID = Preferences.Get("GroupID", "");

            GetLessons();
            TypeFilterCmd = new DelegateCommand<string>((index) =>
            {
                // Tabs tapped before lessons load do nothing; the string parameter is parsed as
                // the tab index, 0 to 2.
                if (LessonsOrigin == null)
                {
                    return;
                }

                SelectedIndex = int.Parse(index);
                TypeFilter(SelectedIndex);
            });

            SelectGroupCmd = new DelegateCommand(() =>
            {
                ShowFieldList();
            });

            LessonItemTappedCmd = new DelegateCommand<Lesson>(async (lesson) =>
            {
                // Only menu type 1 lessons open a detail page; the tag gains the lesson name, so
                // "#Yoga" with lesson "Basics" becomes "#Yoga #Basics".
                if (lesson.MenuType != 1)
                {
                    return;
                }

                NavigationParameters param = new NavigationParameters
                {
                    { "LessonDetails", lesson.Details }, 
                    { "HashTag", HashTag + " #" + lesson.MenuName },
                    { "SelectedMemberId", SelectedMemberId}
                };

                await _navigationService.NavigateAsync("LessonsDetailPage", param);
            });

            LessonDetailItemTappedCmd = new DelegateCommand<LessonDetail>(detail =>
            {
                // From the member list, switches to the menu type 1 lessons that include that
                // member, across all groups, and appends the member name to the tag.
                Lessons = new ObservableCollection<Lesson>(LessonsOrigin.Where(lesson => lesson.Details.Any(d => d.MemberId == detail.MemberId) && lesson.MenuType == 1).ToList());
                IsLessons = true;

                HashTag = HashTag + " #" + detail.MemberName; 
                SelectedMemberId = detail.MemberId;
            });
        }

        /// <summary>
        /// Loading stops with a toast when the token refresh returns anything other than 2 or when
        /// the request fails; exceptions are only written to the console.
        /// </summary>
        public async void GetLessons()
        {
            try
            {
                using (UserDialogs.Instance.Loading(AppResources.LoadingInfo))
                {
                    var httpCode = await CommonHelper.RefreshTokenAsync(_service);

                    if (httpCode != 2)
                    { 
                         UserDialogs.Instance.Toast(AppResources.FailLoading);
                        return;
                    }

                    var response = await _service.GetLessonsCoachAysnc();

                    if (response.IsSuccessStatusCode)
                    {
                        List<Lesson> lessons = JsonConvert.DeserializeObject<List<Lesson>>(await response.Content.ReadAsStringAsync());
                        
                        ObservableCollection<Lesson> temp = new ObservableCollection<Lesson>(lessons);

                        LessonsOrigin = new ObservableCollection<Lesson>(temp.Reverse());

                        Lessons = new ObservableCollection<Lesson>(LessonsOrigin.Where(x => (string.IsNullOrEmpty(GroupID) || x.GroupId == GroupID) && x.MenuType == 1));

                        // Groups come from all loaded lessons, so the sheet offers every group and
                        // "All" whichever group is stored.
                        Groups = LessonsOrigin.Select(x => x.GroupId + ". " + x.GroupName).Distinct().ToList();
                        Groups.Insert(0, AppResources.All);

                        // Finds the group entry that starts with GroupID and a dot and shows the
                        // text after ". ", so GroupID "3" with entry "3. Yoga" gives "#Yoga"; when
                        // nothing matches, the tag falls back to All.
                        HashTag = "#" + (Groups.FirstOrDefault(g => g.StartsWith(GroupID + ".", StringComparison.Ordinal))?.Split(new string[] { ". " }, StringSplitOptions.None)[1] ?? AppResources.All);

                        // NoLessons reflects the whole download, not the filtered list.
                        if (lessons.Count == 0)
                        {
                            NoLessons = true;
                        }
                        else
                        {
                            NoLessons = false;
                        }
                    }
                    else
                    {
                        UserDialogs.Instance.Toast(AppResources.FailLoading);
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }

        /// <summary>
        /// Indexes 0 and 2 filter by the stored group and by menu type; any other index leaves both
        /// collections as they were. Afterwards the tag is rebuilt from the group alone and the
        /// member choice is cleared, which drops any names that taps appended.
        /// </summary>
        public void TypeFilter(int index)
        {
            switch (index)
            {
                case 0:
                    Lessons = new ObservableCollection<Lesson>(LessonsOrigin.Where(x => (string.IsNullOrEmpty(GroupID) || x.GroupId == GroupID) && x.MenuType == 1));
                    IsLessons = true;
                    break;
                case 1:
                    // 수강생별 수업개수
                    LessonDetails = new ObservableCollection<LessonDetail>(LessonsOrigin
                        .SelectMany(lesson => lesson.Details)
                            .GroupBy(detail => detail.MemberId)
                                .Select(group => group.OrderByDescending(detail => detail.OrderTime).First())
                    );
                    IsLessons = false;
                    break;
                case 2:
                    Lessons = new ObservableCollection<Lesson>(LessonsOrigin.Where(x => (string.IsNullOrEmpty(GroupID) || x.GroupId == GroupID) && (x.MenuType == 0 || x.MenuType == 2)));
                    IsLessons = true;
                    break;
            }

            HashTag = "#" + (Groups.FirstOrDefault(g => g.StartsWith(GroupID + ".", StringComparison.Ordinal))?.Split(new string[] { ". " }, StringSplitOptions.None)[1] ?? AppResources.All);
            SelectedMemberId = "";
        }

        /// <summary>
        /// Offers the groups in a sheet; Cancel or a dismissed sheet changes nothing. All clears
        /// GroupID, and any other entry keeps the text before its first dot, so "3. Yoga" gives
        /// "3". The choice is saved to Preferences and the current tab is rebuilt with it.
        /// </summary>
        public async void ShowFieldList()
        {
            try
            {
                if (Groups.Count == 0)
                {
                    UserDialogs.Instance.Toast(AppResources.NoPurchaseRemind);
                    return;
                }

                string[] actions = Groups.ToArray();
                var action = await _pageDialogService.DisplayActionSheetAsync(AppResources.SelectGroupInfo, null, AppResources.Cancel, actions);

                if (action != null && !action.Equals(AppResources.Cancel))
                {
                    if (action == AppResources.All)
                    {
                        GroupID = "";
                    }
                    else
                    {
                        GroupID = action.Substring(0, action.IndexOf('.'));
                    }

                    Preferences.Set("GroupID", GroupID);

                    TypeFilter(SelectedIndex);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }
    }
}
