/*
 * Pages through the guide items for one exercise type and records, in a bitmask preference, which
 * guides should stop appearing. Initialize reads the exercise type, picks its bit and loads the
 * list; NextCmd and PreviousCmd move through it, and CompleteCmd saves the mask and goes on to the
 * device page for that type.
 */
using System.Collections.ObjectModel;
using Prism.Commands;
using Prism.Navigation;
using RentaVik.Consts;
using RentaVik.Models;
using RentaVik.Resources;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace RentaVik.ViewModels
{
    public class IntroPageViewModel : ViewModelBase
    {
        private string _skipText = AppResources.GuideSkip;
        private string _pageText;
        private IntroItem _introItem;

        /// <summary>
        /// Zero-based position in IntroList; NextPage and PreviousPage keep it inside the list.
        /// </summary>
        private int index = 0;
        /// <summary>
        /// Bit for this exercise type in the IntroState mask, set in Initialize; it stays 0 for an
        /// unlisted type, so OR-ing it in changes nothing.
        /// </summary>
        private int introEnum = 0;
        private string exerciseType;

        private ObservableCollection<IntroItem> IntroList;

        public string SkipText { get { return _skipText; } set { SetProperty(ref _skipText, value); } }
        public string PageText { get { return _pageText; } set { SetProperty(ref _pageText, value); } }
        public IntroItem IntroItem { get { return _introItem; } set { SetProperty(ref _introItem, value); } }

        public DelegateCommand NextCmd { get; }
        public DelegateCommand PreviousCmd { get; }
        public DelegateCommand CompleteCmd { get; }
        public DelegateCommand GoBackCommand { get; }

        public IntroPageViewModel(INavigationService navigationService) : base(navigationService)
        {
            // Read once here and captured by CompleteCmd, which ORs in one bit and writes the mask
            // back; for example, a stored 1 with the Power guide finished gives 1 | 4 = 5.
            var introState = Preferences.Get("IntroState", 0);

            NextCmd = new DelegateCommand(() => NextPage());
            PreviousCmd = new DelegateCommand(() => PreviousPage());
            CompleteCmd = new DelegateCommand(async () =>
            {
                // Reaching the last page counts as seen. On any other page a sheet asks:
                // dismissing it cancels without saving or navigating, DontShowAgain sets the bit,
                // and RemindMeLater saves the mask unchanged and still navigates.
                if (index == IntroList.Count - 1)
                {
                    introState |= introEnum;
                }
                else
                {
                    var selection = await Application.Current.MainPage.DisplayActionSheet(AppResources.GuideSkipInfo, null, null, AppResources.DontShowAgain, AppResources.RemindMeLater);

                    if (selection == null)
                        return;

                    if (selection.Equals(AppResources.DontShowAgain))
                    {
                        introState |= introEnum;
                    }
                }

                Preferences.Set("IntroState", introState);

                NavigationParameters para = new NavigationParameters { { "ExerciseType", exerciseType } };

                // The exercise type is passed on; SmartExercise goes to DevicesSEPage and every
                // other type goes to DevicesPage.
                if (exerciseType.Equals("SmartExercise"))
                {
                    NaviToPageWithParam("DevicesSEPage", para);
                }
                else
                {
                    NaviToPageWithParam("DevicesPage", para);
                }

            });
            GoBackCommand = new DelegateCommand(() => NaviToPage("MainPage"));
        }

        internal void NextPage()
        {
            if (index + 1 >= IntroList.Count)
                return;

            index++;
            IntroItem = IntroList[index];
            // The last page labels the skip button as complete; PageText is 1-based, so index 2 of
            // 5 items shows "3/5".
            SkipText = (index == IntroList.Count - 1) ? AppResources.GuideComplete : AppResources.GuideSkip;
            PageText = (index + 1) + "/" + IntroList.Count;
        }

        internal void PreviousPage()
        {
            if (index - 1 < 0)
                return;

            index--;
            IntroItem = IntroList[index];
            SkipText = (index == IntroList.Count - 1) ? AppResources.GuideComplete : AppResources.GuideSkip;
            PageText = index + 1 + "/" + IntroList.Count;
        }

        /// <summary>
        /// Must run before NextCmd, PreviousCmd or CompleteCmd, which all read IntroList or
        /// exerciseType.
        /// </summary>
        public override void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);
            exerciseType = parameters.GetValue<string>("ExerciseType");

            switch (exerciseType)
            {
                case "SmartExercise":
                    introEnum = 1;
                    break;
                case "Interval":
                    introEnum = 2;
                    break;
                case "Power":
                    introEnum = 4;
                    break;
                case "MapMyRoute":
                    introEnum = 8;
                    break;
                case "ExerciseTest":
                    introEnum = 16;
                    break;
            }

            IntroList = CustomLists.IntroList(exerciseType);
            IntroItem = IntroList[index];
            PageText = (index + 1) + "/" + IntroList.Count;
        }
    }
}
