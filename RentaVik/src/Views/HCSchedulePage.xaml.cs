using System;
using Telerik.XamarinForms.Input;
using Telerik.XamarinForms.Input.Calendar;
using Telerik.XamarinForms.Common;
using Telerik.XamarinForms.DataControls.ListView;
using RentaVik.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Telerik.XamarinForms.DataControls;
using Xamarin.CommunityToolkit.Helpers;
using RentaVik.Resources;

namespace RentaVik.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HCSchedulePage : ContentPage
    {
        public HCSchedulePage()
        {
            InitializeComponent();

            calendar.ApplyVisualStyle(CalendarVisualStyle.CreateForMaterial());

            _vm = (HCSchedulePageViewModel)this.BindingContext;

            // The top padding of 21 is applied only when the current build string is exactly "40"
            // and the page content is a Layout; any other content keeps its XAML padding.
            if(VersionTracking.CurrentBuild.Equals("40"))
            {
                if (this.Content is Layout layout)
                {
                    layout.Padding = new Thickness(0, 21, 0, 0);
                }
            }

            // Both heights are fractions of the main page height, so a 800-unit page gives the
            // calendar 320 and the list 560.
            calendar.HeightRequest = Application.Current.MainPage.Height * 0.4;
            list.HeightRequest = Application.Current.MainPage.Height * 0.7;
            // The saved value is read back with the current culture's rules, since it is written
            // with ToString() after a selection change; a value that does not parse, such as one
            // saved under another language, gives today.
            DateTime selectedDate;
            // The default is only used when no date has been saved yet.
            if (!DateTime.TryParse(Preferences.Get("SelectedDate", DateTime.Now.ToString("yyyy-MM-dd")), out selectedDate))
            {
                selectedDate = DateTime.Now;
            }
            calendar.SelectedDate = selectedDate;

            // AppResources.Culture is set from the manager afterwards, so later resource lookups
            // on this page follow the manager's current culture.
            LocalizationResourceManager.Current.Init(AppResources.ResourceManager);
            RentaVik.Resources.AppResources.Culture = LocalizationResourceManager.Current.CurrentCulture;
        }

        protected override bool OnBackButtonPressed()
        {
            (this.BindingContext as HCSchedulePageViewModel)?.NaviToPage("MainPage");
            // Returning true consumes the back press, so the platform does not pop the page;
            // leaving goes through the view model's navigation to MainPage instead.
            return true;
        }

        /// <summary>
        /// The counter lives for the page instance and is never reset, so only the very first
        /// selection change of each page is skipped.
        /// </summary>
        int first = 0;
        private void Calendar_SelectionChanged(object sender, ValueChangedEventArgs<object> e)
        {
            //碰到StackLayout重新產生時會自動改變選取日期到當天!!!???
            //BUG? 此判斷式為部分初始化日期自動改變時不產生ScheduleEvents，之後再手動更改另作更新ScheduleEvents
            first++;
            // First call leaves first at 1 and returns; the second call reaches 2, updates the
            // events and saves the date.
            if (first <= 1)
            {
                return;
            }
            var viewModel = base.BindingContext as HCSchedulePageViewModel;
            if (viewModel != null)
            {
                viewModel.UpdateSelectedEvents(calendar.SelectedDate);
                Preferences.Set("SelectedDate", calendar.SelectedDate.ToString());
            }
        }

        /// <summary>
        /// The list handlers forward to the view model and silently do nothing when the binding
        /// context is another type.
        /// </summary>
        private void List_ReorderEnded(object sender, ReorderEndedEventArgs e)
        {
            (base.BindingContext as HCSchedulePageViewModel)?.ReorderEndedEvents();
        }

        private void List_LoadOnDemand(object sender, EventArgs e)
        {
            (base.BindingContext as HCSchedulePageViewModel)?.LoadOnDemandEvents();
        }

        private void List_RefreshRequested(object sender, PullToRefreshRequestedEventArgs e)
        {
            (base.BindingContext as HCSchedulePageViewModel)?.RefreshEvents();
        }
    }
}
