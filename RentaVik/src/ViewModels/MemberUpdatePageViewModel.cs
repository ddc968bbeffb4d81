/*
 * Lets a user create or edit a member profile and upload a headshot or a face image to the server.
 * Initialize reads the member, the create-or-update flag and a token pair from navigation
 * parameters, builds three picker lists and turns the member's stored codes into picker indices.
 * UpdateMemberAsync then either posts a new profile, saves the returned tokens and replaces the
 * local member row, or refreshes the token, sends an update and writes the chosen picker values
 * back locally. ShowMemberOptionList sends the user to UploadHeadshot or to UploadFaceRecognition.
 * UploadFaceRecognition keeps the image under 409600 bytes and hands it to PostFaceRecognition
 * through a confirmation dialog.
 */
using Acr.UserDialogs;
using LanteVio.Core.Models;
using FFImageLoading.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Prism.Common;
using Prism.Navigation;
using Prism.Services;
using Prism.Services.Dialogs;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IdentityModel.Tokens.Jwt;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Windows.Input;
using TcxTools;
using RentaVik.Helpers;
using RentaVik.Models;
using RentaVik.Models.Member;
using RentaVik.Resources;
using RentaVik.Services;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace RentaVik.ViewModels
{
    /// <summary>
    /// Holds the picker state and commands for the member page. The picker index properties and the
    /// Selected* properties are kept separately, and only the Selected* items are read when data is
    /// sent.
    /// </summary>
    public class MemberUpdatePageViewModel : ViewModelBase
    {
        private INavigationService _navigationService;
        private IPageDialogService _pageDialogService;
        private IAppService _appService;
        private IDialogService _dialogService;
        private PickerItem _selectedGender;
        private ObservableCollection<PickerItem> _genderList;
        private Member _member;
        /// <summary>
        /// Starts as an empty instance, but Initialize replaces it with the "Token2" navigation
        /// parameter, so the create path depends on the caller passing one.
        /// </summary>
        private Token2 Token2 = new Token2();
        private bool _isMemberUpdate;
        private PickerItem _selectedEXType;
        private ObservableCollection<PickerItem> _exTypeList;
        private PickerItem _selectedPerDate;
        private ObservableCollection<PickerItem> _perDateList;

        public PickerItem SelectedGender { get => _selectedGender; set => SetProperty(ref _selectedGender, value); }
        public ObservableCollection<PickerItem> GenderList { get => _genderList; set => SetProperty(ref _genderList, value); }
        public Member Member { get => _member; set => SetProperty(ref _member, value); }
        /// <summary>
        /// The three index properties start the pickers on the member's stored values. Initialize
        /// derives them from Member.Gender, Member.ExType and Member.PerDate.
        /// </summary>
        public int GenderIndex { get => _genderIndex; set => SetProperty(ref _genderIndex, value); }
        public int EXTypeIndex { get => _exTypeIndex; set => SetProperty(ref _exTypeIndex, value); }
        public int PerDateIndex { get => _perDateIndex; set => SetProperty(ref _perDateIndex, value); }
        public bool IsMemberUpdate { get => _isMemberUpdate; set => SetProperty(ref _isMemberUpdate, value); }
        public PickerItem SelectedEXType { get => _selectedEXType; set => SetProperty(ref _selectedEXType, value); }
        public ObservableCollection<PickerItem> EXTypeList { get => _exTypeList; set => SetProperty(ref _exTypeList, value); }
        public PickerItem SelectedPerDate { get => _selectedPerDate; set => SetProperty(ref _selectedPerDate, value); }
        public ObservableCollection<PickerItem> PerDateList { get => _perDateList; set => SetProperty(ref _perDateList, value); }

        #region == Private ==
        /// <summary>
        /// -1 is the Xamarin.Forms Picker value for "nothing selected", so a picker stays empty
        /// until Initialize sets a valid index.
        /// </summary>
        private int _genderIndex = -1;
        private int _exTypeIndex = -1;
        private int _perDateIndex = -1;

        private ICommand _updateMemberCommand;
        public ICommand UpdateMemberCommand => _updateMemberCommand;

        private ICommand _showMemberOptionListCmd;
        public ICommand ShowMemberOptionListCmd => _showMemberOptionListCmd;

        private ICommand _postFaceRecognitionCmd;
        public ICommand PostFaceRecognitionCmd => _postFaceRecognitionCmd;
        #endregion

        #region == Public ==  
        public MemberUpdatePageViewModel(INavigationService navigationService, IAppService appService, IPageDialogService pageDialogService, IDialogService dialogService) : base(navigationService)
        {
            _navigationService = navigationService;
            _pageDialogService = pageDialogService;
            _appService = appService;
            _dialogService = dialogService;

            // The two commands wrap async void methods, so the command returns before the work
            // ends, and any errors are handled inside each method.
            _updateMemberCommand = new Command(UpdateMemberAsync);
            _showMemberOptionListCmd = new Command(ShowMemberOptionList);
        }
        /// <summary>
        /// Runs once when the page is navigated to. Member must be present in the parameters,
        /// because its fields are read below without a null check.
        /// </summary>
        public override void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);
            Title = parameters.GetValue<String>("Title");
            Member = parameters.GetValue<Member>("Member");
            IsMemberUpdate = parameters.GetValue<bool>("IsMemberUpdate");

            Token2 = parameters.GetValue<Token2>("Token2");

            // The method called here has an empty body, so this call has no effect on the steps
            // that follow.
            CheckLanteVioCreated();

            // The lists must exist before the indices below are set, because each index points
            // into one of these collections.
            SetGenderList();
            SetEXTypeList();
            SetPerDateList();
            // Gender codes match list positions, 0 for Female and 1 for Male, so the stored value
            // can be used directly as the index.
            GenderIndex = Member.Gender;
            // Exercise types are stored as 1 to 4 but sit at positions 0 to 3. For example, ExType
            // 3 gives index 2, and ExType 0 gives -1, which leaves the picker empty.
            EXTypeIndex = Member.ExType - 1;
            // PerDate codes follow PerDateList: 0 is every day at index 0, days 1 to 28 sit at
            // indices 8 to 35, and weekday codes 41 to 47 sit at indices 1 to 7. For example,
            // PerDate 15 gives index 22.
            if (Member.PerDate == 0)
                PerDateIndex = 0;
            else if (Member.PerDate <= 28)
                PerDateIndex = Member.PerDate + 7;
            else
            {
                // Each weekday code maps to code minus 40. Codes from 29 to 40, or above 47, match
                // no case, so PerDateIndex keeps its earlier value, which starts at -1.
                switch (Member.PerDate)
                {
                    case 41:
                        PerDateIndex = 1;
                        break;
                    case 42:
                        PerDateIndex = 2;
                        break;
                    case 43:
                        PerDateIndex = 3;
                        break;
                    case 44:
                        PerDateIndex = 4;
                        break;
                    case 45:
                        PerDateIndex = 5;
                        break;
                    case 46:
                        PerDateIndex = 6;
                        break;
                    case 47:
                        PerDateIndex = 7;
                        break;
                }
                    
            }    
        }

        public void SetGenderList()
        {
            try
            {
                // Each item's Value equals its position in the list, which is what lets Initialize
                // use Member.Gender as the index.
                GenderList = new ObservableCollection<PickerItem>
                {
                    new PickerItem { Name = AppResources.Female, Value = 0, },
                    new PickerItem { Name = AppResources.Male, Value = 1, },
                };
            }
            catch (Exception ex)
            {
                System.Console.WriteLine("This Way:" + ex.ToString());
            }
        }

        public void SetEXTypeList()
        {
            try
            {
                // Values start at 1, one more than each position, which is why Initialize
                // subtracts 1 from Member.ExType.
                EXTypeList = new ObservableCollection<PickerItem>
                {
                    new PickerItem { Name = AppResources.ExType1, Value = 1 },
                    new PickerItem { Name = AppResources.ExType2, Value = 2 },
                    new PickerItem { Name = AppResources.ExType3, Value = 3 },
                    new PickerItem { Name = AppResources.ExType4, Value = 4 },
                };
            }
            catch (Exception ex)
            {
                System.Console.WriteLine("This Way:" + ex.ToString());
            }
        }

        public void SetPerDateList()
        {
            try
            {
                // The list order matters: the "every day" entry comes first, then the seven
                // weekday entries with codes 41 to 47, then the monthly days added below.
                // Initialize's index math depends on this layout.
                PerDateList = new ObservableCollection<PickerItem>
                {
                    new PickerItem { Name = AppResources.Everyday, Value = 0},
                    new PickerItem { Name = AppResources.EveryMonday, Value = 41},
                    new PickerItem { Name = AppResources.EveryTuesday, Value = 42},
                    new PickerItem { Name = AppResources.EveryWednesday, Value = 43},
                    new PickerItem { Name = AppResources.EveryThursday, Value = 44},
                    new PickerItem { Name = AppResources.EveryFriday, Value = 45},
                    new PickerItem { Name = AppResources.EverySaturday, Value = 46},
                    new PickerItem { Name = AppResources.EverySunday, Value = 47},
                };
                // Adds days 1 to 28 of the month at indices 8 to 35, with Value equal to the day
                // number.
                for (int i = 1; i <= 28; i++)
                    PerDateList.Add(new PickerItem { Name = String.Format(AppResources.FormatDayOfMonth, i.ToString()), Value = i});
            }
            catch (Exception ex)
            {
                System.Console.WriteLine("This Way:" + ex.ToString());
            }
        }

        /// <summary>
        /// Used both to create a profile and to update one, depending on IsMemberUpdate.
        /// SelectedGender, SelectedEXType and, when updating, SelectedPerDate must be set.
        /// Otherwise dereferencing them throws, and the catch at the end only logs the error with
        /// no toast.
        /// </summary>
        public async void UpdateMemberAsync()
        {
            try
            {
                // An empty name stops the save with the "incomplete" toast before anything else
                // runs.
                if (Member.Name.Equals("") || Member.Height.Equals("") || Member.Weight.Equals(""))
                {
                    UserDialogs.Instance.Toast(AppResources.InfoInCompleteAlert);
                    return;
                }
                // Zero height or weight is rejected on its own with a separate toast, before any
                // network call.
                if (Member.Height == 0 || Member.Weight == 0)
                {
                    UserDialogs.Instance.Toast(AppResources.InfoInHWZero);
                    return;
                }

                // False means a new profile is being created. Only this branch checks connectivity
                // first.
                if (IsMemberUpdate == false)
                {
                    if (Connectivity.NetworkAccess != NetworkAccess.Internet)
                    {
                        UserDialogs.Instance.Toast(AppResources.NoInternetInfo);
                        return;
                    }
                    else
                    {
                        using (UserDialogs.Instance.Loading(AppResources.LoadingInfo))
                        {
                            //Action > Post profile & Update Local MemberData
                            CreateProfileModel createProfileModel = new CreateProfileModel
                            {
                                EXType = (byte)SelectedEXType.Value,
                                Name = Member.Name,
                                Gender = SelectedGender.Value,
                                Birth = Member.Birth,
                                Height = Member.Height,
                                Weight = Member.Weight
                            };

                            // Posts the new profile with the access token from the navigation
                            // parameters, not the one in Preferences.
                            HttpResponseMessage httpResponseMessage = await _appService.PostCreateProfileAysnc(createProfileModel, Token2.AccessToken);
                            // Create success
                            if (httpResponseMessage.IsSuccessStatusCode)
                            {

                                // Update AccessToken/RefreshToken/Renew to preference
                                Preferences.Set("Token", Token2.AccessToken);
                                // The token pair received at navigation is saved only after the
                                // server accepts the profile, so a failed create leaves the stored
                                // tokens unchanged.
                                Preferences.Set("RefreshToken", Token2.RefreshToken);
                                Preferences.Set("RenewToken", Token2.Renew);

                                // Update UserRoles to preference
                                var tokenHandler = new JwtSecurityTokenHandler();
                                // The access token is parsed as a JWT without being validated,
                                // only to read its payload claims.
                                var tokenS = tokenHandler.ReadJwtToken(Token2.AccessToken);
                                Dictionary<string, object> keyValues = tokenS.Payload;
                                // The "roles" claim is saved as a string only when it is present
                                // and not null. Otherwise any earlier UserRoles value is left as
                                // it was.
                                if (keyValues.TryGetValue("roles", out object roles) && roles != null)
                                {
                                    string str = roles.ToString();
                                    Preferences.Set("UserRoles", str);
                                }

                                // Update Local MemberData to SQLite
                                var responseContentString = await httpResponseMessage.Content.ReadAsStringAsync();
                                // The server's response body becomes the local member record. The
                                // old rows are deleted before the insert, so the local table keeps
                                // only this member.
                                Member member = JsonConvert.DeserializeObject<Member>(responseContentString);
                                await App.Database.DeleteMemberDatasAsync();
                                await App.Database.InsertMemberDataAsync(member);

                                // Jump Mainpage
                                await _navigationService.NavigateAsync("MainPage");
                                // The success toast is shown after navigation to MainPage has
                                // completed.
                                UserDialogs.Instance.Toast(AppResources.SuccessBuild);
                            }
                            else
                                UserDialogs.Instance.Toast(AppResources.FailBuild);
                        }
                    }
                       
                }
                else
                {
                    // The update branch has no connectivity check. A network failure shows up as a
                    // failed token refresh or as an exception.
                    using (UserDialogs.Instance.Loading(AppResources.LoadingInfo))
                    {
                        // Gender is sent as a string here but as a number in the create model.
                        // PerDate takes the selected item's code: 0, 1 to 28, or 41 to 47.
                        MemberUpdateItem memberUpdateItem = new MemberUpdateItem
                        {
                            ID = Member.MemberID,
                            Name = Member.Name,
                            Birth = Member.Birth,
                            Gender = SelectedGender.Value.ToString(),
                            Height = Member.Height,
                            Weight = Member.Weight,
                            ExType = (byte)SelectedEXType.Value,
                            TargetMets = Member.WeekMets,
                            PerDate = SelectedPerDate.Value,
                            IdNumber = Member.IdNumber
                        };

                        // The token is refreshed before the update call. If this fails, the update
                        // is not sent.
                        if (await CommonHelper.RefreshTokenAsync(_appService) != ErrorCode.Success)
                        {
                            UserDialogs.Instance.Toast(AppResources.FailUpdate);
                            return;
                        }

                        HttpResponseMessage httpResponseMessage = await _appService.UpdateMemberAysnc(memberUpdateItem);
                        if (httpResponseMessage.IsSuccessStatusCode)
                        {
                            // On success the picker choices are copied back into Member before the
                            // local database row is updated, so the local record matches what was
                            // sent.
                            Console.WriteLine("responseCode=" + httpResponseMessage.StatusCode);
                            // Update SQLite Memberdata.
                            Member.Gender = (byte)SelectedGender.Value;
                            Member.ExType = (byte)SelectedEXType.Value;
                            Member.PerDate = (byte)SelectedPerDate.Value;
                            await App.Database.UpdateMemberDatasAsync(Member);

                            UserDialogs.Instance.Toast(AppResources.SuccessUpdate);
                        }
                        else
                        {
                            Console.WriteLine("responseCode=" + httpResponseMessage.StatusCode);
                            UserDialogs.Instance.Toast(AppResources.FailUpdate);
                        }
                    }
                        
                }             
            }
            catch (Exception ex)
            {
                // Any exception, including one thrown inside the loading scopes, is only logged,
                // and the user sees no toast.
                Console.WriteLine(ex);
            }
        }

        /// <summary>
        /// Camera permission is asked for before either option is offered, even though the headshot
        /// option only picks from the gallery.
        /// </summary>
        public async void ShowMemberOptionList()
        {            
            PermissionStatus permissionStatus = await Permissions.RequestAsync<Permissions.Camera>();
            if (permissionStatus != PermissionStatus.Granted)
            {
                UserDialogs.Instance.Toast(AppResources.CameraPermissionInfo);
                return;
            }
            string[] actionGroup =
            {
                AppResources.UpdateHeadShot,
                AppResources.UploadFaceRecognition,
                };

            // Returns null when the sheet is dismissed, and that ends the method.
            string action = await _pageDialogService.DisplayActionSheetAsync(AppResources.SelectWindow, null, null, actionGroup);
            if (action is null)
                return;
            // The chosen text is mapped back to its position in actionGroup: 0 for the headshot
            // and 1 for face recognition.
            switch (Array.IndexOf(actionGroup, action))
            {
                case 0:
                    await UploadHeadshot();
                    break;
                case 1:
                    await UploadFaceRecognition();
                    break;
            }
        }

        /// <summary>
        /// Picks one photo and uploads it as it is, with no resizing or size limit, then reports
        /// the result in a toast.
        /// </summary>
        public async Task UploadHeadshot()
        {   
            try
            {
                using (UserDialogs.Instance.Loading(AppResources.LoadingInfo))
                {
                    // A cancelled pick returns null, and the method ends without refreshing the
                    // token.
                    FileResult file = await MediaPicker.PickPhotoAsync();
                    if (file == null)
                        return;
                    // The refresh runs before the upload because the request below reads the
                    // "Token" preference.
                    if (await CommonHelper.RefreshTokenAsync(_appService) != ErrorCode.Success)
                    {
                        UserDialogs.Instance.Toast(AppResources.FailUpdateHeadshot);
                        return;
                    }
            
                    // The file is streamed straight into the multipart body from the picker's
                    // stream.
                    MultipartFormDataContent multipartContent = new MultipartFormDataContent();
                    multipartContent.Add(new StreamContent(await file.OpenReadAsync()), "files", file.FileName);//参数(filestream,参数名，文件全名带后缀)  
                    var ManInfofilesDataContent = multipartContent;           
                    // Post Request
                    HttpClient httpClient = new HttpClient
                    {
                        Timeout = TimeSpan.FromSeconds(10),
                        DefaultRequestHeaders =
                            {
                                Authorization = new AuthenticationHeaderValue("Bearer", Preferences.Get("Token", "")),
                            }
                    };
                    // The base URL comes from the RENTAVIK_SERVER environment variable if it is
                    // set, otherwise the built-in default. Each call creates a new HttpClient with
                    // a 10-second timeout.
                    var response = await httpClient.PostAsync((Environment.GetEnvironmentVariable("RENTAVIK_SERVER") ?? "https://app.example") + "/api/profile/UploadImage", ManInfofilesDataContent);
                    if (response.IsSuccessStatusCode)
                    {
                        UserDialogs.Instance.Toast(AppResources.SuccessUpdateHeadshot);
                    }
                    else
                    {
                        UserDialogs.Instance.Toast(AppResources.FailUpdateHeadshot);
                    }           
                }
            }
            catch (Exception ex)
            {
                // Exceptions, such as a timeout, are logged and reported with the same failure
                // toast as an unsuccessful status code.
                Console.WriteLine(ex);
                UserDialogs.Instance.Toast(AppResources.FailUpdateHeadshot);
            }
        }

        /// <summary>
        /// Lets the user pick or take a face photo, keeps it within 409600 bytes, shows it in a
        /// confirmation dialog and uploads it only if the dialog returns needUpload as true.
        /// </summary>
        public async Task UploadFaceRecognition()
        {
            try
            {
                // The loading indicator is shown by hand here, and the finally block hides it, so
                // every early return and exception path clears it.
                UserDialogs.Instance.ShowLoading(AppResources.LoadingInfo);
                // Initialize the cross photo(+video) manager.
                await CrossMedia.Current.Initialize();
                Plugin.Media.Abstractions.MediaFile file = null;
                string[] actionGroup =
                {
                    AppResources.SelectImageAlbum,
                    AppResources.CaptureImageCamera
                };

                // Dismissing the sheet returns null. That return still runs the finally block.
                string action = await _pageDialogService.DisplayActionSheetAsync(AppResources.UploadFaceRecognition, null, null, actionGroup);
                if (action is null)
                    return;

                // The chosen text is matched by its position in actionGroup: 0 opens the photo
                // album and 1 opens the camera.
                switch (Array.IndexOf(actionGroup, action))
                {
                    // Open picture album.
                    case 0:
                        file = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions
                        {
                            PhotoSize = PhotoSize.Medium
                        });
                        break;
                    // Open camera.
                    case 1:
                        // The captured file is named from the local date and time to the second.
                        file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
                        {
                            PhotoSize = PhotoSize.Medium,
                            Name = DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".jpg",
                        });
                        break;
                }
                // Covers cancelled pick or capture, and any action that matched neither case.
                if (file == null)
                {
                    return;
                }
                
                using (Stream inputStream = file.GetStream())
                {
                    // 409600 bytes is the 400K limit. Images at or below it are sent without
                    // re-encoding.
                    if (inputStream.Length <= 409600) // 400K
                    {
                        MemoryStream originalMemoryStream = new MemoryStream();
                        await inputStream.CopyToAsync(originalMemoryStream);                    
                        originalMemoryStream.Position = 0;
                        // The upload data is copied into its own stream, separate from the stream
                        // used for the preview.
                        MemoryStream uploadStream = new MemoryStream(originalMemoryStream.ToArray());
                        // The preview factory builds a new stream from the bytes each time it is
                        // called, so the image can be read more than once without using up
                        // uploadStream.
                        ImageSource imageSource = ImageSource.FromStream(() => new MemoryStream(originalMemoryStream.ToArray()));

                        // ShowDialog returns at once, and the callback runs when the dialog
                        // closes. The upload stream is disposed only after a confirmed upload, so
                        // a cancelled dialog leaves it to the garbage collector.
                        _dialogService.ShowDialog("ImageUploadDialog", new DialogParameters
                        {
                            { "ImageSource", imageSource }
                        }, async result =>
                        {
                            if (!result.Parameters.GetValue<bool>("needUpload"))
                                return;
                            await PostFaceRecognition(uploadStream);
                            uploadStream.Dispose();
                        });
                    }
                    else //force compress image
                    {                   
                            // Larger images are decoded by SkiaSharp and re-encoded as JPEG to
                            // shrink them.
                            SKBitmap original = SKBitmap.Decode(inputStream);

                            int quality = 75;

                            MemoryStream uploadStream;
                            ImageSource imageSource;
                            using (MemoryStream originalMemoryStream = new MemoryStream())
                            {
                                original.Encode(originalMemoryStream, SKEncodedImageFormat.Jpeg, quality);
                                // Quality drops by 10 until the output fits in 409600 bytes or the
                                // quality reaches 10 or below: 75, 65, …, 15, then 5. After
                                // quality 5 the loop stops even if the image is still too large.
                                while (originalMemoryStream.Length > 409600 && quality > 10)
                                {
                                    quality -= 10;
                                    // The stream is truncated before each re-encode, so the new
                                    // JPEG replaces the previous attempt instead of being added
                                    // after it.
                                    originalMemoryStream.SetLength(0);
                                    original.Encode(originalMemoryStream, SKEncodedImageFormat.Jpeg, quality);
                                }
                                // The upload gets its own copy of the bytes because the using
                                // block disposes originalMemoryStream when it ends.
                                uploadStream = new MemoryStream(originalMemoryStream.ToArray());
                                //Copying the stream because ImageSource closes the stream after passing data to dialog.
                                originalMemoryStream.Position = 0;
                                // MemoryStream.ToArray still returns the contents after the stream
                                // is disposed, so this factory keeps working when the dialog reads
                                // it later.
                                imageSource = ImageSource.FromStream(() => new MemoryStream(originalMemoryStream.ToArray()));
                                _dialogService.ShowDialog("ImageUploadDialog", new DialogParameters
                                {
                                    { "ImageSource", imageSource }
                                }, async result =>
                                {
                                    if (!result.Parameters.GetValue<bool>("needUpload"))
                                        return;
                                    await PostFaceRecognition(uploadStream);
                                    uploadStream.Dispose();
                                });
                            }                 
                    }
                }
            }
            
            catch (System.Exception err)
            {
                // Errors are only logged, and the finally block still hides the loading indicator.
                System.Console.WriteLine(err.ToString());
                return;
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
            }
        }

        /// <summary>
        /// Sends the given stream as the multipart field "image" with the file name "face", and
        /// shows the server's error text when the request fails.
        /// </summary>
        public async Task PostFaceRecognition(System.IO.MemoryStream memoryStream)
        {               
            try
            {
                using (UserDialogs.Instance.Loading(AppResources.LoadingInfo))
                {
                    MultipartFormDataContent multipartContent = new MultipartFormDataContent()
                    {
                        { new StreamContent(memoryStream), "image", "face" }
                    };

                    HttpClient httpClient = new HttpClient
                    {
                        Timeout = TimeSpan.FromSeconds(10),
                        DefaultRequestHeaders =
                        {
                            Authorization = new AuthenticationHeaderValue("Bearer", Preferences.Get("Token", "")),
                        }
                    };
                    // Uses the same base URL rule and 10-second timeout as the headshot upload,
                    // with the bearer token read from the "Token" preference at call time.
                    var httpResponseMessage = await httpClient.PostAsync((Environment.GetEnvironmentVariable("RENTAVIK_SERVER") ?? "https://app.example") + "/api/v4/user/upload/face", multipartContent);

                    if (httpResponseMessage.IsSuccessStatusCode)
                        UserDialogs.Instance.Toast(AppResources.SuccessUpload);

                    else
                    {
                        // A failure body is expected to be JSON with an "error" field. A missing
                        // field leaves empty parentheses in the toast, while a body that isn't
                        // JSON throws here and is only logged.
                        var responComm = JObject.Parse(await httpResponseMessage.Content.ReadAsStringAsync());
                        string errMessage = responComm["error"]?.ToString();
                        UserDialogs.Instance.Toast(AppResources.FailUpload + '(' + errMessage + ')');
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("System Error: " + ex?.ToString());
            }
        }
        #endregion

        #region == Functions ==
        public async void CheckLanteVioCreated()
        {
        }
            
            #endregion
        }
    }
