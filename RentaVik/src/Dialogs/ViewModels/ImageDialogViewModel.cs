/*
 * Fetches a QR code image and staff duty status through the app service and shows them in a
 * dialog. It also loads lesson caches that can be approved or cancelled. OnDialogOpened starts the
 * first GetQRCode call. The commands then call the async void request methods without awaiting
 * them, so each command sets CachesVisible before its request finishes. QRModel from the last
 * successful GetQRCode is shared state, and PostQRCode reuses it for its Points check. Each
 * request shows a loading indicator and writes any exception to the console instead of rethrowing
 * it.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Input;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Prism.Services.Dialogs;
using SkiaSharp;
using Xamarin.Forms;
using ZXing.Mobile;
using Xamarin.Essentials;
using System.Net.Http;
using Acr.UserDialogs;
using Microsoft.AppCenter.Analytics;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RentaVik.Models.Member;
using RentaVik.Services;
using RentaVik.ViewModels;
using static RentaVik.Resources.AppResources;
using ZXing;
using ZXing.Common;
using ZXing.QrCode;
using FFImageLoading;
using Application = Xamarin.Forms.Application;
using DependencyService = Xamarin.Forms.DependencyService;

namespace RentaVik.Dialogs.ViewModels
{
    /// <summary>
    /// QR dialog for members and staff. It shows a QR code, clocks staff in or out, and approves or
    /// cancels lesson attendance. Screen brightness is raised to full while it is open and restored
    /// when it closes.
    /// </summary>
    public class ImageDialogViewModel : ViewModelBase, IDialogAware
    {
        private IAppService _appService;
        private IPageDialogService _pageDialogService;
        /// <summary>
        /// Brightness level read from IBrightnessService in OnDialogOpened and written back in
        /// OnDialogClosed.
        /// </summary>
        private float originalBright;
        
        #region Properties
        
        /// <summary>
        /// Replaced as a whole by GetQRCode and PostQRCode, so the bound image changes only after a
        /// successful response.
        /// </summary>
        private ImageSource _imageSource;
        public ImageSource ImageSource
        {
            get { return _imageSource; }
            set
            {
                SetProperty(ref _imageSource, value);
            }
        }
        
        /// <summary>
        /// Starts as an empty model rather than null, so the Employee check in GetQRCode can run
        /// after a failed first request, and PostQRCode can read it before any GetQRCode has
        /// succeeded.
        /// </summary>
        private QRModel _qRModel = new QRModel();
        public QRModel QRModel
        {
            get { return _qRModel; }
            set
            {
                SetProperty(ref _qRModel, value);
            }
        }
        
        /// <summary>
        /// Controls the points display and is raised by either QR request when QRModel lists at
        /// least one point.
        /// </summary>
        private bool _pointVisible;
        public bool PointVisible
        {
            get { return _pointVisible; }
            set
            {
                SetProperty(ref _pointVisible, value);
            }
        }
        
        /// <summary>
        /// Switches the dialog between the QR view (false) and the lesson list (true).
        /// </summary>
        private bool _cachesVisible;
        public bool CachesVisible
        {
            get { return _cachesVisible; }
            set
            {
                SetProperty(ref _cachesVisible, value);
            }
        }
        
        /// <summary>
        /// Text under the QR code: the member id plus an optional status suffix.
        /// </summary>
        private string _message;
        public string Message
        {
            get { return _message; }
            set
            {
                SetProperty(ref _message, value);
            }
        }
        
        /// <summary>
        /// Always replaced with a new collection, never changed in place. Clearing it means
        /// assigning an empty collection.
        /// </summary>
        private ObservableCollection<LessonCache> lessonCaches;
        public ObservableCollection<LessonCache> LessonCaches
        {
            get { return lessonCaches; }
            set
            {
                SetProperty(ref lessonCaches, value);
            }
        }

        /// <summary>
        /// Built lazily on first read and then reused, so every binding gets the same command
        /// instance.
        /// </summary>
        private ICommand cancelLessonCmd;
        public ICommand CancelLessonCmd
        {
            get
            {
                // The parameter is the LessonCache of the row whose cancel button was used.
                return cancelLessonCmd ??
                       (cancelLessonCmd = new Xamarin.Forms.Command<LessonCache>(async (cache) =>
                       {
                           // A cache with no approvals has nothing to cancel, so the action sheet
                           // is never shown with an empty list.
                           if (cache.ApprovalCount == 0)
                           {
                               UserDialogs.Instance.Toast(NoApprovalInfo);
                               return;
                           }

                           // Approvals are listed by completion time formatted to the second. The
                           // chosen text is matched back with the same format, so two approvals in
                           // the same second resolve to the first match.
                           string[] list = cache.Approval.Select(m => m.CompletionDate.ToString("yyyy-MM-dd HH:mm:ss")).ToList().ToArray();
                           // Returns the chosen date text, the Cancel label, or null when the
                           // sheet is dismissed.
                           string timePick = await _pageDialogService.DisplayActionSheetAsync(ApprovalHistory, null, Cancel, list);
                           
                           if (timePick == null || timePick.Equals(Cancel))
                           {
                               return;
                           }

                           // timePick came from the same formatted list, so a match exists unless
                           // two entries share the same second.
                           var approval = cache.Approval
                               .Where(m => m.CompletionDate.ToString("yyyy-MM-dd HH:mm:ss").Equals(timePick)).FirstOrDefault();
                           
                           // The prompt repeats the menu name and the full completion date so the
                           // user can check which approval will be removed.
                           var result = await _pageDialogService.DisplayPromptAsync(ConfirmWindow,
                               $"{CancelApprovalInfo}({cache.MenuName})\n{approval.CompletionDate}", 
                               Confirm, Cancel, EnterOKInfo);

                           // The prompt must return exactly "ok" (case-sensitive), so any other
                           // entry aborts the cancellation.
                           if (result == null || result.Equals(Cancel) || !result.Equals("ok"))
                           {
                               return;
                           }

                           // Not awaited. CancelLessonApproval reports its own success or failure
                           // through dialogs.
                           CancelLessonApproval(cache, approval);
                       }));
            }
        }

        #endregion

        /// <summary>
        /// Reloads the QR code and returns to the QR view.
        /// </summary>
        public DelegateCommand GetQRCodeCmd { get; }
        /// <summary>
        /// Takes a duty status string from the view and sends it to the server.
        /// </summary>
        public DelegateCommand<string> PostQRCodeCmd { get; }
        /// <summary>
        /// Loads lesson caches and switches to the list view.
        /// </summary>
        public DelegateCommand GetLessonsCacheCmd { get; }
        /// <summary>
        /// Approves the tapped cache after a yes/no confirmation.
        /// </summary>
        public DelegateCommand<LessonCache> ItemTappedCommand { get; }
        public DelegateCommand CloseCommand { get; }

        /// <summary>
        /// Only wires up commands. No request starts until OnDialogOpened runs.
        /// </summary>
        public ImageDialogViewModel(INavigationService navigationService, IAppService appService, IPageDialogService pageDialogService) : base(navigationService)
        {
            _appService = appService;
            _pageDialogService = pageDialogService;

            GetQRCodeCmd = new DelegateCommand(() =>
            {
                GetQRCode();
                // GetQRCode is async void, so the view switches back right away, before the new
                // image arrives.
                CachesVisible = false;
            });
            
            PostQRCodeCmd = new DelegateCommand<string>((status) =>
            {
                PostQRCode(status);
                // Same ordering as GetQRCodeCmd: the view switches before the post completes.
                CachesVisible = false;
            });
            
            GetLessonsCacheCmd = new DelegateCommand(() =>
            {
                GetLessonsCache();
                // The list view is shown at once and fills in when GetLessonsCache assigns
                // LessonCaches.
                CachesVisible = true;
            });

            ItemTappedCommand = new DelegateCommand<LessonCache>(async cache =>
            {
                // DisplayAlertAsync returns true only for the Confirm button.
                var result = await _pageDialogService.DisplayAlertAsync(ConfirmWindow,
                    $"{ApproveLessonInfo}({cache.MenuName})？", Confirm, Cancel);
                
                if (result)
                {
                    // Not awaited. PostLessonApproval clears and hides the list itself on success.
                    PostLessonApproval(cache);
                }
            });
            
            CloseCommand = new DelegateCommand(() =>
            {
                // Available is cleared before RequestClose, so the dialog is marked unavailable as
                // it closes.
                Available = false;
                RequestClose.Invoke(new DialogParameters());
            });
        }
        
        /// <summary>
        /// The loading indicator is disposed when the using block exits, including when an
        /// exception jumps to the catch block.
        /// </summary>
        public async void GetQRCode()
        {
            try
            {
                using (UserDialogs.Instance.Loading(LoadingInfo))
                {
                    var response = await _appService.GetHCQRCodeAysnc();
                    if (response.IsSuccessStatusCode)
                    {
                        // The whole QRModel is replaced by the response, which then drives the
                        // image, the points flag and the Employee suffix.
                        QRModel = JsonConvert.DeserializeObject<QRModel>(await response.Content.ReadAsStringAsync());

                        // The factory runs when the image is loaded and decodes QRModel.Image into
                        // a new MemoryStream on each call.
                        ImageSource = ImageSource.FromStream(() =>
                        {
                            return new MemoryStream(Convert.FromBase64String(QRModel.Image));
                        });

                        // Points must be non-null here, or the catch block swallows the exception.
                        // PointVisible is only ever set true, never reset.
                        if (QRModel.Points.Count > 0)
                        {
                            PointVisible = true;
                        }
                    }

                    // The member lookup runs whether or not the QR request succeeded.
                    var member = App.Database.GetMemberAsync();
                    if (member != null)
                    {
                        Message = member.MemberID;
                    }
                    // Staff get a CheckIn suffix. The flag comes from whatever QRModel is current,
                    // even if this request failed.
                    if (QRModel.Employee)
                    {
                        Message += $" {CheckIn}";
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("System Error: " + ex);
            }
        }
        
        /// <summary>
        /// Sends a duty status and shows the image that the server returns for it.
        /// </summary>
        public async void PostQRCode(string status)
        {
            try
            {
                using (UserDialogs.Instance.Loading(LoadingInfo))
                {
                    // The status string is passed through unchanged.
                    var response = await _appService.PostHCQRCodeAysnc(status);
                    if (response.IsSuccessStatusCode)
                    {
                        var jsonData = await response.Content.ReadAsStringAsync();

                        // The response body itself is treated as base64 image data. The Points
                        // check below uses the QRModel from the earlier GetQRCode call, not this
                        // response.
                        ImageSource = ImageSource.FromStream(() => { return new MemoryStream(Convert.FromBase64String(jsonData)); });

                        if (QRModel.Points.Count > 0)
                        {
                            PointVisible = true;
                        }
                    }

                    // Message is set to the member id again before the status suffix is added.
                    var member = App.Database.GetMemberAsync();
                    if (member != null)
                    {
                        Message = member.MemberID;
                    }
                    // Only "ONDUTY" and "OFFDUTY" add a suffix, and any other status leaves just
                    // the member id.
                    switch (status)
                    {
                        case "ONDUTY":
                            Message += $" {ClockIn}";
                            break;
                        case "OFFDUTY":
                            Message += $" {ClockOut}";
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("System Error: " + ex);
            }
        }
        
        /// <summary>
        /// Fills LessonCaches from the server, or with an empty list when the server reports an
        /// error.
        /// </summary>
        public async void GetLessonsCache()
        {
            try
            {
                using (UserDialogs.Instance.Loading(LoadingInfo))
                {
                    var response = await _appService.GetLessonsCacheAysnc();
                    if (response.IsSuccessStatusCode)
                    {
                        // A JSON body of null would leave LessonCaches null instead of empty.
                        LessonCaches =
                            JsonConvert.DeserializeObject<ObservableCollection<LessonCache>>(
                                await response.Content.ReadAsStringAsync());
                    }
                    else
                    {
                        // The error body is expected to be JSON with an "error" field. A non-JSON
                        // body throws in JObject.Parse and ends in the catch block, so the list is
                        // not reset.
                        var error = JObject.Parse(await response.Content.ReadAsStringAsync())["error"]?.ToString();
                        UserDialogs.Instance.Toast($"{FailLoading}({error})");
                        // After a readable error the list is emptied, so stale entries are not
                        // shown next to the failure toast.
                        LessonCaches = new ObservableCollection<LessonCache>();
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("System Error: " + ex);
            }
        }
        
        /// <summary>
        /// Approves one lesson cache for the current member.
        /// </summary>
        public async void PostLessonApproval(LessonCache cache)
        {
            try
            {
                var member = App.Database.GetMemberAsync();
                // The timestamp is in UTC. The member row must exist, since MemberID is read
                // without a null check.
                ApprovalData data = new ApprovalData
                {
                    MemberId = member.MemberID,
                    GroupId = cache.GroupId,
                    OrderId = cache.OrderId,
                    MenuId = cache.MenuId,
                    DateTime = DateTime.UtcNow
                };
                using (UserDialogs.Instance.Loading(LoadingInfo))
                {
                    // The loading indicator covers only the request, not the member lookup or the
                    // ApprovalData setup above.
                    var response = await _appService.PostLessonApprovalAysnc(data);
                    if (response.IsSuccessStatusCode)
                    {
                        // After a successful approval the list is cleared and hidden, so the same
                        // cache entry cannot be tapped again without reloading.
                        CachesVisible = false;
                        LessonCaches = new ObservableCollection<LessonCache>();
                        UserDialogs.Instance.Alert($"{SuccessApprove} {cache.MenuName}");
                    }
                    else
                    {
                        // If the error object has no "error" field, the null-conditional gives
                        // null and the toast shows empty parentheses.
                        var error = JObject.Parse(await response.Content.ReadAsStringAsync())["error"]?.ToString();
                        UserDialogs.Instance.Toast($"{FailSend}({error})");
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("System Error: " + ex);
            }
        }
        
        /// <summary>
        /// Cancels one chosen approval of a lesson cache. It mirrors PostLessonApproval but sends
        /// the approval Id instead of a time.
        /// </summary>
        public async void CancelLessonApproval(LessonCache cache, Approval approval)
        {
            try
            {
                // As in PostLessonApproval, a missing member row makes MemberID throw, and the
                // catch block only logs it.
                var member = App.Database.GetMemberAsync();
                // Cancelling identifies the approval by its Id instead of by a time.
                ApprovalData data = new ApprovalData
                {
                    MemberId = member.MemberID,
                    GroupId = cache.GroupId,
                    OrderId = cache.OrderId,
                    MenuId = cache.MenuId,
                    Id = approval.Id
                };
                using (UserDialogs.Instance.Loading(LoadingInfo))
                {
                    // On success the list is cleared and hidden, so ApprovalCount is only
                    // refreshed by reloading.
                    var response = await _appService.CancelLessonApprovalAysnc(data);
                    if (response.IsSuccessStatusCode)
                    {
                        CachesVisible = false;
                        LessonCaches = new ObservableCollection<LessonCache>();
                        UserDialogs.Instance.Alert($"{SuccessCancel} {cache.MenuName}\n{approval.CompletionDate}");
                    }
                    else
                    {
                        // Error handling matches PostLessonApproval, including empty parentheses
                        // when "error" is absent.
                        var error = JObject.Parse(await response.Content.ReadAsStringAsync())["error"]?.ToString();
                        UserDialogs.Instance.Toast($"{FailSend}({error})");
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("System Error: " + ex);
            }
        }
    
        /// <summary>
        /// Raised by CloseCommand with empty parameters, so the caller receives no result from this
        /// dialog.
        /// </summary>
        public event Action<IDialogParameters> RequestClose;

        /// <summary>
        /// Closing is never blocked, even while a request is still running.
        /// </summary>
        public bool CanCloseDialog()
        {
            // 對話框是否可關閉
            return true;
        }

        /// <summary>
        /// Restores the level saved in OnDialogOpened. Requests still running after the dialog
        /// closes can still set properties on this view model.
        /// </summary>
        public void OnDialogClosed()
        {
            // 關閉視窗之前
            DependencyService.Get<IBrightnessService>().SetBrightness(originalBright);
        }

        /// <summary>
        /// Brightness is saved before being set to full, and OnDialogClosed restores this saved
        /// value. GetQRCode is async void and does not block this step.
        /// </summary>
        public void OnDialogOpened(IDialogParameters parameters)
        {
            //QRCode
            GetQRCode();

            //調整亮度
            originalBright = DependencyService.Get<IBrightnessService>().GetBrightness();
            DependencyService.Get<IBrightnessService>().SetBrightness(1f);
        }
    }
}
