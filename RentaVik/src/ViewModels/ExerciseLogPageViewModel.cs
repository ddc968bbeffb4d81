/*
 * Drives a list page of exercise logs, loading them from the app service, paging in more as the
 * list scrolls, and deleting, sharing or uploading single entries to Strava. The constructor loads
 * page 1, which replaces Exerciselogs. ListItemAppearedEvents then appends later pages through
 * AddExerciseLog, and currentPage tracks how far loading has got. GetExerciseTest swaps in test
 * logs and sets IsExerciseTest, which switches paging off until GetExerciseLog clears it again.
 * Each load or delete first needs CommonHelper.RefreshTokenAsync to report Refreshed, and NoLogs
 * is kept in step with whether the shown list is empty.
 */
using Acr.UserDialogs;
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Input;
using RentaVik.Helpers;
using RentaVik.Models;
using RentaVik.Models.ExerciseLog;
using RentaVik.Models.Member;
using RentaVik.Resources;
using RentaVik.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
namespace RentaVik.ViewModels
{
    public class ExerciseLogPageViewModel : ViewModelBase
    {
        private INavigationService _navigationService;
        private IAppService _service;
        private IPageDialogService _pageDialogService;
        /// <summary>
        /// Loaded once in the constructor; its MemberID identifies whose log DeleteLogAsync removes
        /// on the server.
        /// </summary>
        private Member member;
        /// <summary>
        /// True while the list shows test logs; ListItemAppearedEvents checks it to skip paging,
        /// since test logs are loaded in one request.
        /// </summary>
        private bool _isExerciseTest;
        public bool IsExerciseTest
        {
            get { return _isExerciseTest; }
            set
            {
                SetProperty(ref _isExerciseTest, value);
            }
        }

        private bool _noLogs;
        public bool NoLogs
        {
            get { return _noLogs; }
            set
            {
                SetProperty(ref _noLogs, value);
            }
        }

        private ObservableCollection<ExerciseLogItem> _exerciselogs;
        public ObservableCollection<ExerciseLogItem> Exerciselogs
        {
            get { return _exerciselogs; }
            set
            {
                this.SetProperty(ref _exerciselogs, value);
            }
        }
        ICommand deleteLog;
        public ICommand DeleteLog
        {
            // The command is created on first read and reused afterwards. DeleteLogAsync is async
            // void, so the command finishes as soon as the delete is started, not when it
            // completes.
            get => deleteLog ??= new Command<ExerciseLogItem>(async (item) =>
            {
                var result = await Application.Current.MainPage.DisplayAlert(AppResources.ConfirmWindow, AppResources.DeleteExerciseLogInfo, AppResources.Confirm, AppResources.Cancel);
                if (result)
                {
                    DeleteLogAsync(item);
                }
            });

        }
        ICommand shareLog;
        public ICommand ShareLog
        {
            // The tapped item is not used: every entry shares the same fixed address and title.
            get => shareLog ??= new Command<ExerciseLogItem>(async (item) =>
            {
                await Share.RequestAsync(new ShareTextRequest
                {
                    Uri = "https://fitlink.example/",
                    Title = AppResources.ShareWorkoutInfo
                });
            });

        }
        ICommand stravaLog;
        public ICommand StravaLog
        {
            // After the user confirms, the Strava token state picks the path. Fail ends silently.
            // NeedToRefresh runs a browser sign-in, swaps the returned code for tokens and stores
            // them before uploading. Refreshed uploads straight away. CanUse shows the FailLoading
            // toast and uploads nothing. Any exception, including a cancelled sign-in or one
            // thrown by ShareStravaAsync, lands in the alert below.
            get => stravaLog ??= new Command<ExerciseLogItem>(async (item) =>
            {
                var result = await Application.Current.MainPage.DisplayAlert(AppResources.ConfirmWindow, AppResources.UploadStravaInfo, AppResources.Confirm, AppResources.Cancel);
                if (!result)
                {
                    return;
                }
                try
                {
                    switch (await CommonHelper.RefreshTokenAsync_Strava(_service))
                    {
                        case LoginStatus.Fail:
                            return;
                        case LoginStatus.NeedToRefresh:
                            var authResult = await WebAuthenticator.AuthenticateAsync(
                             new Uri((Environment.GetEnvironmentVariable("RENTAVIK_SERVER") ?? "https://www.strava.com") + "/api/v3/oauth/authorize?client_id=YOUR_STRAVA_CLIENT_ID&redirect_uri=myapp://myapp.com&response_type=code&approval_prompt=auto&scope=activity:read,activity:write&"),
                             new Uri("myapp://myapp.com"));
                            // The "code" property comes from the redirect to the callback URI
                            // given above. If the redirect carries no code, the indexer throws and
                            // the catch reports it.
                            var response = await _service.PostStravaToken(authResult.Properties["code"]);
                            var token = JsonConvert.DeserializeObject<StravaToken>(await response.Content.ReadAsStringAsync());
                            // These three preferences hold the stored Strava session: access
                            // token, refresh token and expiry.
                            Preferences.Set("Strava_Token", token.Access_Token);
                            Preferences.Set("Strava_Refresh", token.Refresh_Token);
                            Preferences.Set("Strava_ExpireTime", token.Expires_at);
                            await ShareStravaAsync(item);
                            break;
                        case LoginStatus.CanUse:
                            UserDialogs.Instance.Toast(AppResources.FailLoading ?? "");
                            break;
                        case LoginStatus.Refreshed:
                            await ShareStravaAsync(item);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    UserDialogs.Instance.Alert("Failed: " + ex.Message);
                    Console.WriteLine("Failed: " + ex.Message);
                }
            });

        }
        /// <summary>
        /// Number of the last page loaded into Exerciselogs. ListItemAppearedEvents multiplies it
        /// by 20 to find the item that triggers the next load.
        /// </summary>
        private int currentPage = 1;
        public DelegateCommand<object> ItemTappedCommand { get; }
        public ExerciseLogPageViewModel(INavigationService navigationService, IAppService service, IPageDialogService pageDialogService) : base(navigationService)
        {
            _navigationService = navigationService;
            _service = service;
            _pageDialogService = pageDialogService;
            // Read synchronously, so member is set before any delete can run.
            member = App.Database.GetMemberAsync();
            // Async void: the constructor returns before the first page arrives, and errors are
            // only logged inside GetExerciseLog.
            GetExerciseLog(1);
            ItemTappedCommand = new DelegateCommand<object>(ItemTapped);
        }
        /// <summary>
        /// Replaces the list with one page of normal logs and resets paging to that page. NoLogs is
        /// updated only for page 1, the one page from which the list can come back empty.
        /// </summary>
        internal async void GetExerciseLog(int page)
        {
            try
            {
                // Cleared before the token check, so paging is back on even if this load then
                // fails.
                IsExerciseTest = false;
                // Disposing the loading dialog closes it, so the early return below also closes
                // it.
                using (UserDialogs.Instance.Loading(AppResources.LoadingInfo))
                {
                    if (await CommonHelper.RefreshTokenAsync(_service) != LoginStatus.Refreshed)
                    {
                        UserDialogs.Instance.Toast(AppResources.FailLoading);
                        return;
                    }
                    var response = await _service.GetExerciseLogAysnc(page, AppResources.All, "");
                    if (response.IsSuccessStatusCode)
                    {
                        Console.WriteLine("responseCode=" + response.StatusCode);
                        List<ExerciseLogItem> output = JsonConvert.DeserializeObject<List<ExerciseLogItem>>(await response.Content.ReadAsStringAsync());
                        // The whole collection is replaced, dropping any appended pages, so the
                        // page counter starts again from this page.
                        Exerciselogs = new ObservableCollection<ExerciseLogItem>(output);
                        currentPage = page;
                        if (page == 1)
                        {
                            if (output.Count == 0)
                            {
                                NoLogs = true;
                            }
                            else
                            {
                                NoLogs = false;
                            }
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
        /// Appends one more page to the current list, used by ListItemAppearedEvents while
        /// scrolling. If Exerciselogs is still null, the Add call throws and the exception is only
        /// logged.
        /// </summary>
        public async void AddExerciseLog(int page)
        {
            try
            {
                using (UserDialogs.Instance.Loading(AppResources.LoadingInfo))
                {
                    if (await CommonHelper.RefreshTokenAsync(_service) != LoginStatus.Refreshed)
                    {
                        UserDialogs.Instance.Toast(AppResources.FailLoading);
                        return;
                    }
                    var response = await _service.GetExerciseLogAysnc(page, AppResources.All, "");
                    if (response.IsSuccessStatusCode)//取得成功
                    {
                        Console.WriteLine("responseCode=" + response.StatusCode);
                        // Incremented rather than set from page. This matches because the only
                        // caller passes currentPage + 1.
                        currentPage++;
                        var output = new ObservableCollection<ExerciseLogItem>(JsonConvert.DeserializeObject<List<ExerciseLogItem>>(await response.Content.ReadAsStringAsync()));
                        for (int i = 0; i < output.Count; i++)
                        {
                            // Each entry is a new item with only these ten properties copied, so
                            // any other property keeps its default value.
                            Exerciselogs.Add(new ExerciseLogItem
                            {
                                LogSeq = output[i].LogSeq,
                                LogTime = output[i].LogTime,
                                StatusSeconds = output[i].StatusSeconds,
                                TargetSeconds = output[i].TargetSeconds,
                                Calories = output[i].Calories,
                                Distance = output[i].Distance,
                                METs = output[i].METs,
                                HRAverage = output[i].HRAverage,
                                HRMax = output[i].HRMax,
                                MachineName = output[i].MachineName
                            }); ;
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
        /// Deletes the log on the server first and removes it from the list only if that succeeds,
        /// so a failed request leaves the list unchanged.
        /// </summary>
        private async void DeleteLogAsync(ExerciseLogItem exerciseLogItem)
        {
            try
            {
                using (UserDialogs.Instance.Loading(AppResources.LoadingInfo))
                {
                    var result = await CommonHelper.RefreshTokenAsync(_service);
                    if (result != LoginStatus.Refreshed)
                    {
                        UserDialogs.Instance.Toast(AppResources.FailDelete);
                        return;
                    }
                    var response = await _service.DeleteExerciseLogAysnc(member.MemberID, exerciseLogItem.LogSeq);
                    if (response.IsSuccessStatusCode)
                    {
                        // If the item is not in the collection, IndexOf returns -1 and RemoveAt
                        // throws; the catch below logs it.
                        int index = Exerciselogs.IndexOf(exerciseLogItem);
                        Exerciselogs.RemoveAt(index);
                        // Deleting the last visible entry turns on the empty state.
                        if (Exerciselogs.Count == 0)
                        {
                            NoLogs = true;
                        }
                        else
                        {
                            NoLogs = false;
                        }
                    }
                    else
                    {
                        UserDialogs.Instance.Toast(AppResources.FailDelete);
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("System Error:" + ex.ToString());
            }
        }
        /// <summary>
        /// Loads test logs in a single request and replaces the list with them. The token check
        /// runs before the loading dialog opens, and IsExerciseTest is set only once the check
        /// passes.
        /// </summary>
        internal async void GetExerciseTest()
        {
            try
            {
                if (await CommonHelper.RefreshTokenAsync(_service) != LoginStatus.Refreshed)
                {
                    UserDialogs.Instance.Toast(AppResources.FailLoading);
                    return;
                }
                IsExerciseTest = true;
                using (UserDialogs.Instance.Loading(AppResources.LoadingInfo))
                {
                    HttpResponseMessage response = await _service.GetExerciseTestLogAysnc();
                    if (response.IsSuccessStatusCode)
                    {
                        List<ExerciseLogItem> output = JsonConvert.DeserializeObject<List<ExerciseLogItem>>(await response.Content.ReadAsStringAsync());
                        foreach (var item in output)
                        {
                            // Flags each item as a test log, which item-level bindings or the
                            // detail page can read.
                            item.IsExerciseTest = true;
                        }
                        Exerciselogs = new ObservableCollection<ExerciseLogItem>(output);
                        if(output.Count == 0)
                        { 
                        NoLogs= true;
                        }
                        else
                        {
                        NoLogs = false;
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
        /// Sends the tapped item to the detail page under the "SelectedItem" key. The cast throws
        /// if the sender is not an ExerciseLogItem, and the navigation task is not awaited.
        /// </summary>
        public void ItemTapped(object sender)
        {
            ExerciseLogItem item = ((ExerciseLogItem)sender);
            var navigationParams = new NavigationParameters
            {
                { "SelectedItem", item }
            };
            _navigationService.NavigateAsync("ExerciseLogDetailPage", navigationParams);
        }
        internal void ListItemAppearedEvents(int index)
        {
            if (IsExerciseTest)
            {
                return;
            }
            // With currentPage 1, only index 20 fires and requests page 2; after that succeeds,
            // index 40 requests page 3. Other indices, and any index while test logs are shown, do
            // nothing.
            if (index == (currentPage * 20))
            {
                // The next page is requested. AddExerciseLog raises currentPage only after a
                // successful response, so a failed request is retried the next time the same index
                // appears.
                AddExerciseLog(currentPage + 1);
            }
        }
        /// <summary>
        /// Posts the log's start time, duration and distance as a Strava workout. LogTime goes
        /// through DateTime.Parse with the current culture, so text that cannot be parsed throws a
        /// FormatException, which StravaLog's catch shows to the user.
        /// </summary>
        private async Task ShareStravaAsync(ExerciseLogItem item)
        {
            var res = await _service.PostWorkoutAsync_Strava(DateTime.Parse(item.LogTime), item.StatusSeconds, item.Distance);
            switch (res.StatusCode)
            {
                // Created (201) means the activity was made, and Conflict (409) gets its own
                // message. Any other status counts as failure.
                case HttpStatusCode.Created:
                    UserDialogs.Instance.Toast(AppResources.SuccessUpload ?? "");
                    break;
                case HttpStatusCode.Conflict:
                    UserDialogs.Instance.Toast(AppResources.ConflictUpload ?? "");
                    break;
                default:
                    UserDialogs.Instance.Toast(AppResources.FailUpload ?? "");
                    break;
            }
        }
    }
}
